using CYVELIA.Hal.Interfaces;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    /// <summary>
    /// Result of the reference position step: the illumination and the scan area (and mount) last
    /// used.
    /// </summary>
    internal class SVRackReferencePosResult : IModeResult
    {
        public SVRackReferencePosResult(IlluminationId illumination, string areaId, int mountId)
        {
            Illumination = illumination;
            AreaId = areaId;
            MountId = mountId;
        }

        public IlluminationId Illumination { get; private set; }
        public string AreaId { get; private set; }
        public int MountId { get; private set; }
    }
}
