/*
 * Names each pairing of a flip state with a quarter-turn rotation and maps the reader's separate
 * flip and rotate config modes onto that combined value.
 */
using System;
using System.Collections.Generic;

namespace CYVELIA.SVCARCommon
{
  public static class SVFlipRotateTypes
  {
    /// <summary>
    /// Values come in blocks of four per flip state, with rotation counting quarter turns inside a
    /// block, so FlipBothRotate90 = 12 + 1 = 13.
    /// </summary>
    public enum eFlipRotateType
    {
      FlipNoneRotateNone = 0,
      FlipNoneRotate90 = 1,
      FlipNoneRotate180 = 2,
      FlipNoneRotate270 = 3,
      FlipVerticalRotateNone = 4,
      FlipVerticalRotate90 = 5,
      FlipVerticalRotate180 = 6,
      FlipVerticalRotate270 = 7,
      FlipHorizotalRotateNone = 8,
      FlipHorizotalRotate90 = 9,
      FlipHorizotalRotate180 = 10,
      FlipHorizotalRotate270 = 11,
      FlipBothRotateNone = 12,
      FlipBothRotate90 = 13,
      FlipBothRotate180 = 14,
      FlipBothRotate270 = 15
    };

    /// <summary>
    /// Tuple keys compare by component, so a newly built pair finds its entry; only two pairs are
    /// listed, and the indexer throws KeyNotFoundException for any other pair.
    /// </summary>
    public static Dictionary<Tuple<SVReader.AlgoFlipConfig.eFlipMode, SVReader.AlgoRotateConfig.eRotateMode>, eFlipRotateType>
      FlipRotateModeToTypeMap = new Dictionary<Tuple<SVReader.AlgoFlipConfig.eFlipMode, SVReader.AlgoRotateConfig.eRotateMode>, eFlipRotateType>()
      {
        { new Tuple<SVReader.AlgoFlipConfig.eFlipMode, SVReader.AlgoRotateConfig.eRotateMode>(SVReader.AlgoFlipConfig.eFlipMode.FLIP_NONE, SVReader.AlgoRotateConfig.eRotateMode.ROTATE_NONE), eFlipRotateType.FlipNoneRotateNone },
        { new Tuple<SVReader.AlgoFlipConfig.eFlipMode, SVReader.AlgoRotateConfig.eRotateMode>(SVReader.AlgoFlipConfig.eFlipMode.FLIP_HORIZONTAL, SVReader.AlgoRotateConfig.eRotateMode.ROTATE_NONE), eFlipRotateType.FlipHorizotalRotateNone },
      };

  };
}
