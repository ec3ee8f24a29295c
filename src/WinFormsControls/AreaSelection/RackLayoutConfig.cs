/*
 * Lays out the areas of a rack inside a single plate holder mount, taking grid counts, pitch,
 * offset and area shape from the rack's layout configuration.
 */
using CYVELIA.SVReader.PlateHolderClasses;
using CYVELIA.SVReader.RackClasses;

namespace WinFormsControls.AreaSelection
{
	public class RackLayoutConfig : BaseLayoutConfig
    {

        public RackLayoutConfig(Rack rack, PlateHolder plateHolder)
		{
			Rack = rack;
			NofAreasX = rack.Config.RackLayout.NofAreasX;				
			NofAreasY = rack.Config.RackLayout.NofAreasY;				

			_mountSizeXMm = plateHolder.MountSizeXMm;
			_mountSizeYMm = plateHolder.MountSizeYMm;

		    _areaDistXMm = rack.Config.RackLayout.AreaDistXMm;
			_areaDistYMm = rack.Config.RackLayout.AreaDistYMm;
				
			_areaOffsetXMm = rack.Config.RackLayout.OffsetXMm;
			_areaOffsetYMm = rack.Config.RackLayout.OffsetYMm;

			_areaType = rack.Config.RackLayout.AreaType;

			// Only rectangles use separate width and height; every other type takes the diameter
			// for both, giving a square bounding box for the drawn area.
			if(_areaType == RackLayout.AreaTypeEnum.Rectangle)
            {
				_areaSizeXMm = rack.Config.RackLayout.AreaSizeXMm;				
				_areaSizeYMm = rack.Config.RackLayout.AreaSizeYMm;
			}
			else
			{
				_areaSizeXMm = rack.Config.RackLayout.AreaDiameterMm;
				_areaSizeYMm = _areaSizeXMm;
			}
		}
 
		/// <summary>
		/// The rack this layout was made from.
		/// </summary>
		public Rack Rack { get; private set; }
	}
}
