/*
 * Describes one rectangular scan area on a plate-holder mount with its flip setting, autofocus
 * choice, focus offset and shape type. It maps a position given relative to the mount into a stage
 * position in millimetres. The mapping is chosen from the combination of the area's flip direction
 * and the mount's rotate mode; only no flip and horizontal flip without rotation are handled, and
 * every other listed combination throws SVException. GetObjectData writes the area's identity,
 * geometry, focus settings and flip config for serialization.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using CYVELIA.SVCARCommon;
using CYVELIA.SVLib;
using CYVELIA.SVReader.PlateHolderClasses;

namespace CYVELIA.SVReader.RackClasses
{
    [Serializable]
    public class RackScanArea : ISerializable
    {
        private readonly string m_areaId;
        private readonly RectangleF m_scanArea;
        private readonly AlgoFlipConfig m_flipConfig;
        private readonly RackLayout.AreaTypeEnum m_areaType;

        private readonly bool m_bUseAF;
        private readonly double m_focusOffsetMm;
        private readonly PlateHolderMount m_mount;

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("AreaId", AreaId);
            info.AddValue("MountId", MountId);
            info.AddValue("AreaMm", AreaMm);
            info.AddValue("SizeMm", SizeMm);
            info.AddValue("UseAutofocus", UseAutofocus);
            info.AddValue("FocusOffsetMm", FocusOffsetMm);
            info.AddValue("FlipConfig", FlipConfig);


        }

        public RackScanArea(string areaId, PlateHolderMount mount, RectangleF scanArea, AlgoFlipConfig flipConfig, double focusOffsetMm = 0.0, bool bUseAF = false, RackLayout.AreaTypeEnum eType = RackLayout.AreaTypeEnum.Circle)
        {
            m_areaId = areaId;
            m_mount = mount;
            m_scanArea = scanArea;
            m_flipConfig = flipConfig;
            m_bUseAF = bUseAF;
            m_focusOffsetMm = focusOffsetMm;
            m_areaType = eType;
        }

        public PointF GetRealMountPos(PointF pos, SizeF fieldOfViewMm)
        {
            // Table of all sixteen flip and rotate combinations; only two point to working
            // methods. It is rebuilt on every call.
            Dictionary<SVFlipRotateTypes.eFlipRotateType, Func<PointF, SizeF, PointF>> mapFlipRotateModeToGetPosFunc =
                new Dictionary<SVFlipRotateTypes.eFlipRotateType, Func<PointF, SizeF, PointF>>()
                {
                    { SVFlipRotateTypes.eFlipRotateType.FlipNoneRotateNone, GetRealMountPosDefault },
                    { SVFlipRotateTypes.eFlipRotateType.FlipNoneRotate90, GetRealMountPosNotSupported },
                    { SVFlipRotateTypes.eFlipRotateType.FlipNoneRotate180, GetRealMountPosNotSupported },
                    { SVFlipRotateTypes.eFlipRotateType.FlipNoneRotate270, GetRealMountPosNotSupported },

                    { SVFlipRotateTypes.eFlipRotateType.FlipVerticalRotateNone, GetRealMountPosNotSupported },
                    { SVFlipRotateTypes.eFlipRotateType.FlipVerticalRotate90, GetRealMountPosNotSupported },
                    { SVFlipRotateTypes.eFlipRotateType.FlipVerticalRotate180, GetRealMountPosNotSupported },
                    { SVFlipRotateTypes.eFlipRotateType.FlipVerticalRotate270, GetRealMountPosNotSupported },

                    { SVFlipRotateTypes.eFlipRotateType.FlipHorizotalRotateNone, GetRealMountPosFlipHorizotalRotateNone },
                    { SVFlipRotateTypes.eFlipRotateType.FlipHorizotalRotate90, GetRealMountPosNotSupported },
                    { SVFlipRotateTypes.eFlipRotateType.FlipHorizotalRotate180, GetRealMountPosNotSupported },
                    { SVFlipRotateTypes.eFlipRotateType.FlipHorizotalRotate270, GetRealMountPosNotSupported},

                    { SVFlipRotateTypes.eFlipRotateType.FlipBothRotateNone, GetRealMountPosNotSupported },
                    { SVFlipRotateTypes.eFlipRotateType.FlipBothRotate90, GetRealMountPosNotSupported },
                    { SVFlipRotateTypes.eFlipRotateType.FlipBothRotate180, GetRealMountPosNotSupported },
                    { SVFlipRotateTypes.eFlipRotateType.FlipBothRotate270, GetRealMountPosNotSupported },

                };

            // Pairs the area's own flip direction with the mount's rotate mode; the shared map
            // turns that pair into a single combined type used as the table key.
            var mod = Tuple.Create(FlipConfig.Direction, m_mount.RotateConfig.RotateMode);
          
            return mapFlipRotateModeToGetPosFunc[SVFlipRotateTypes.FlipRotateModeToTypeMap[mod]](pos, fieldOfViewMm);
        }

        private PointF GetRealMountPosNotSupported(PointF pos, SizeF fieldOfViewMm)
        {
            throw new SVException("Not suppoted scan area orientation");
        }

        /// <summary>
        /// Adds the position to the mount's top-left corner: a region with Left 10 and Top 5 and a
        /// position (3,2) give (13,7).
        /// </summary>
        private PointF GetRealMountPosDefault(PointF pos, SizeF fieldOfViewMm)
        {
            var region = m_mount.Region;
            return new PointF(region.Left + pos.X, region.Top + pos.Y);
        }
        
        /// <summary>
        /// Mirrors X inside the mount by measuring from its right edge: with Right 40 and Top 5,
        /// the position (3,2) gives (37,7).
        /// </summary>
        private PointF GetRealMountPosFlipHorizotalRotateNone(PointF pos, SizeF fieldOfViewMm)
        {
            var region = m_mount.Region;
            return new PointF(region.Right - pos.X, region.Top + pos.Y);
        }

        public string AreaId => m_areaId;
        public int MountId => m_mount.ID;
        public RectangleF AreaMm => m_scanArea;

        /// <summary>
        /// Midpoint of the area's edges: an area at X 2 with width 6 has a centre X of 5.
        /// </summary>
        public PointF CenterPosMm => new PointF((m_scanArea.Left + m_scanArea.Right) / 2, (m_scanArea.Top + m_scanArea.Bottom) / 2);
        public SizeF SizeMm => m_scanArea.Size;
        public bool UseAutofocus => m_bUseAF;

        public double FocusOffsetMm => m_focusOffsetMm;
        public RackLayout.AreaTypeEnum Type => m_areaType;
        public AlgoFlipConfig FlipConfig => m_flipConfig;
        /// <summary>
        /// Comes from the mount, so all areas on one mount share its rotate setting.
        /// </summary>
        public AlgoRotateConfig RotateConfig => m_mount.RotateConfig;

    }
}
