using System.Collections.Generic;

namespace CYVELIA.ArrayReaderImaging.Algo
{
    /// <summary>
    /// One spot finding method of AlgoSpotFinding: per work image the spot candidates it found.
    /// </summary>
    internal interface ISpotFinding
    {
        IEnumerable<IEnumerable<AlgoSpotFinding.SpotInfo>> Process(List<AlgoSpotFinding.Data> images,
                                                                    double imgResPixPerMmXY,
                                                                    Imaging.SVImageBuffer debugImages);
    }
}
