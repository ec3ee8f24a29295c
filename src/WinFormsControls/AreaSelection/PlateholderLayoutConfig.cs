/*
 * Lays out a plate holder as the drawing extent, with one area per mount, and centres the block of
 * mounts inside the holder.
 */
using CYVELIA.SVReader.PlateHolderClasses;

namespace WinFormsControls.AreaSelection
{
	public class PlateholderLayoutConfig: BaseLayoutConfig
	{
		public PlateholderLayoutConfig(PlateHolder ph)
		{
			NofAreasX = (int)ph.NofMountsX;					
			NofAreasY = (int)ph.NofMountsY;				

			_areaDistXMm = ph.MountDistXMm;			
			_areaDistYMm = ph.MountDistYMm;
				
			double freeMountDistX = ph.MountDistXMm - ph.MountSizeXMm;
			if (freeMountDistX < 0) freeMountDistX = 0;

			double freeMountDistY = ph.MountDistYMm - ph.MountSizeYMm;
			if (freeMountDistY < 0) freeMountDistY = 0;
			
			_mountSizeXMm = ph.PlateholderSizeXMm;
			_mountSizeYMm = ph.PlateholderSizeYMm;

			// Half the space left after the mounts and the gaps between them: a 120 mm holder with
			// three 30 mm mounts at a 40 mm pitch has 10 mm gaps and uses 110 mm, so the offset is
			// 5 mm.
			_areaOffsetXMm = (ph.PlateholderSizeXMm - (ph.NofMountsX*ph.MountSizeXMm + freeMountDistX*(ph.NofMountsX - 1d)))/2;	
			_areaOffsetYMm = (ph.PlateholderSizeYMm - (ph.NofMountsY*ph.MountSizeYMm + freeMountDistY*(ph.NofMountsY - 1d)))/2;
			
			_areaSizeXMm = ph.MountSizeXMm;				
			_areaSizeYMm = ph.MountSizeYMm;				
		}
	}
}
