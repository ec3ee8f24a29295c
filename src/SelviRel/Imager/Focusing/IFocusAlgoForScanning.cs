using System.Drawing;

namespace SelviRel.Imager.Focusing
{
  /// <summary>Interface for focusing algos used in scanning</summary>
  public interface IFocusAlgoForScanning
  {
    /// <summary>Set/Get the log path in which to write the file named focusPosX.csv for all pos/tile X</summary>
    string LogDirPath { get; set; }

    /// <summary>Get the focus position in um for the given xy position in mm</summary>
    /// <param name="xyPosOnSlideMm">Position in slide coords mm.</param>
    double GetFocusPosAbsUm(PointF xyPosOnSlideMm);

    /// <summary>Constant offset which should be added to every estimated focus position</summary>
    double FocusOffsetUm { get; set; }

    /// <summary>Whether autofocus is used</summary>
    bool UseAutofocus { get; }
  }
}
