using System;
using CYVELIA.SVReader.RackClasses;

namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    /// <summary>
    /// A jog of the reference position page: the Z axis by a relative step, or the rack (XY) to an
    /// absolute position in the scan area's coordinates (one value per axis).
    /// </summary>
    internal class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(AxesControl.eAxis axis, double[] positionMm, ePosMode posMode)
        {
            Axis = axis;
            PositionMm = positionMm;
            PosMode = posMode;
        }

        public AxesControl.eAxis Axis { get; private set; }
        public double[] PositionMm { get; private set; }
        public ePosMode PosMode { get; private set; }
    }

    /// <summary>
    /// The scan area (and mount) chosen as the reference position.
    /// </summary>
    internal class ReferencePosEventArgs : EventArgs
    {
        public ReferencePosEventArgs(string areaId, int mountId)
        {
            AreaId = areaId;
            MountId = mountId;
        }

        public string AreaId { get; private set; }
        public int MountId { get; private set; }
    }

    /// <summary>
    /// The rack layout (offsets, distances) was edited on the reference position page.
    /// </summary>
    internal class LayoutConfigEventArgs : EventArgs
    {
        public LayoutConfigEventArgs(RackLayout layoutConfig, string areaId, int mountId)
        {
            LayoutConfig = layoutConfig;
            AreaId = areaId;
            MountId = mountId;
        }

        public RackLayout LayoutConfig { get; private set; }
        public string AreaId { get; private set; }
        public int MountId { get; private set; }
    }

    /// <summary>
    /// The illumination or the exposure time of the live image was changed; OldValue is the value
    /// before.
    /// </summary>
    internal class AcquisitionConfigEventArgs : EventArgs
    {
        public AcquisitionConfigEventArgs(bool isIlluminationChanged, object oldValue)
        {
            IsIlluminationChanged = isIlluminationChanged;
            OldValue = oldValue;
        }

        public bool IsIlluminationChanged { get; private set; }
        public object OldValue { get; private set; }
    }
}
