/*
 * Turns millimetre dimensions of a mount and a grid of areas into pixel positions for a client
 * rectangle, keeping a strip at the left and top for row and column headers. Subclasses fill the
 * millimetre fields and grid counts in their constructors. Update then scales these with
 * GetPixPerMm and either rebuilds AreaList and both header lists or moves their existing items in
 * place. Areas are stored row by row, so area (row, col) sits at index col + row * NofAreasX.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using CYVELIA.SVReader.PlateHolderClasses;
using CYVELIA.SVReader.RackClasses;

namespace WinFormsControls.AreaSelection
{
	public abstract class BaseLayoutConfig
	{
		protected RackLayout.AreaTypeEnum _areaType = RackLayout.AreaTypeEnum.Rectangle;
		protected Size _plateSizePixel;

		protected double _mountSizeXMm;
		protected double _mountSizeYMm;
		protected double _areaDistXMm;
		protected double _areaDistYMm;
		protected double _areaOffsetXMm;
		protected double _areaOffsetYMm;
		protected double _areaSizeXMm;
		protected double _areaSizeYMm;

		protected List<Area> _areaList = new List<Area>();
		protected List<HeaderItem> _headerItemsLeftList = new List<HeaderItem>();
		protected List<HeaderItem> _headerItemsTopList = new List<HeaderItem>();

		public const int HeaderWidthLeft = 20;
		public const int HeaderHeightTop = 20;


		public int NofAreasX { get; protected set; }
		public int NofAreasY { get; protected set; }
		public List<Area> AreaList { get { return _areaList; } }
		public List<HeaderItem> HeaderItemsLeftList { get { return _headerItemsLeftList; } }
		public List<HeaderItem> HeaderItemsTopList { get { return _headerItemsTopList; } }

		public Size PlateSizePixel { get { return _plateSizePixel; } }


		/// <summary>
		/// Fits the whole mount into the client rectangle minus the header strips, taking the
		/// smaller of the horizontal and vertical scale so it overflows in neither direction: a
		/// 420x320 client with a 100x60 mm mount gives 400/100 = 4 and 300/60 = 5, so 4 px per mm.
		/// </summary>
		protected double GetPixPerMm(Rectangle clientRect)
		{
			//calculated area size
			double mountAspRatio = (_mountSizeXMm/_mountSizeYMm);
			SizeF innerSizeX = new SizeF(clientRect.Width - HeaderWidthLeft, (float) (clientRect.Width/mountAspRatio - HeaderHeightTop));
			SizeF innerSizeY = new SizeF((float) (clientRect.Height*mountAspRatio - HeaderWidthLeft), clientRect.Height - HeaderHeightTop);

			//pix per mm x 
			double xPixPerMm = innerSizeX.Width/_mountSizeXMm;
			double yPixPerMm = innerSizeY.Height/_mountSizeYMm;

			//min pix per mm
			double pixPerMm = Math.Min(xPixPerMm, yPixPerMm); //pix per mm
			return pixPerMm;
		}

		public void Update(Rectangle clientRect, bool layoutChanged)
		{
			double pixPerMm = GetPixPerMm(clientRect);

			SizeF distanceInMm = new SizeF((float) _areaDistXMm, (float) _areaDistYMm);
			Size offsetInPixel = new Size((int) (_areaOffsetXMm*pixPerMm), (int) (_areaOffsetYMm*pixPerMm));
			_plateSizePixel = new Size((int) (_mountSizeXMm*pixPerMm), (int) (_mountSizeYMm*pixPerMm));
			SizeF areaSizeInPixels = new SizeF((float) (_areaSizeXMm*pixPerMm), (float) (_areaSizeYMm*pixPerMm));
			
			//distance in pixels
			SizeF distanceInPixel = new SizeF((float) (distanceInMm.Width*pixPerMm), (float) (distanceInMm.Height*pixPerMm));

			// Center of area A1 is half an area plus header plus offset: 8 mm areas at 4 px/mm
			// with a 5 mm offset give 16 + 20 + 20 = 56, and with a 9 mm pitch column 1 lands at
			// 56 + 36 = 92.
			PointF firstAreaCenter = new PointF(
				(float)(0.5 * areaSizeInPixels.Width) + (float)HeaderWidthLeft + offsetInPixel.Width,
				(float)(0.5 * areaSizeInPixels.Height) + (float)HeaderHeightTop + offsetInPixel.Height);

            // A changed layout replaces all three lists; otherwise they must already hold the
            // items from an earlier call with the same counts, because the else branches index
            // into them.
            if (layoutChanged)
            {
            	_areaList = new List<Area>(NofAreasX * NofAreasY);
            	_headerItemsTopList = new List<HeaderItem>(NofAreasX);
            	_headerItemsLeftList = new List<HeaderItem>(NofAreasY);
            }

        	for(int row = 0; row < NofAreasY; row++)
				for(int col = 0; col < NofAreasX; col++)
				{
					Point center = new Point((int) (firstAreaCenter.X + col*distanceInPixel.Width),
					                         (int) (firstAreaCenter.Y + row*distanceInPixel.Height));

					string id = GetAreaId(row, col);

                    if (layoutChanged)
                    {
                        Size areaSize = new Size((int) (areaSizeInPixels.Width), (int) (areaSizeInPixels.Height));
					 // If _areaType is neither Circle nor Rectangle, null is added to the list.
					 Area area = null;
                         if (_areaType == RackLayout.AreaTypeEnum.Circle)
                         {
		                     area = new Well(id, center, areaSize);
	       				}
	   					else if (_areaType == RackLayout.AreaTypeEnum.Rectangle)
                         {
		                     area = new Plate(id, center, areaSize);

                         }
					
						AreaList.Add(area);	
					}
					else
					{
						AreaList[col + row*NofAreasX].Center = center;
						AreaList[col + row * NofAreasX].Size = new Size((int)areaSizeInPixels.Width,(int)areaSizeInPixels.Height);
					}
					
					
					// One left header per row, created while visiting that row's first column and
					// centred vertically on the row's areas.
					if(col == 0)
					{
                        var drawRect = new Rectangle(clientRect.Left, (int)(center.Y - 0.5 * HeaderHeightTop),HeaderWidthLeft, HeaderHeightTop);
						
						if(layoutChanged)
						{
							HeaderItemsLeftList.Add(new HeaderItem(GetRowName(row), drawRect));
						}
						else
						{
							HeaderItemsLeftList[row].DrawRect = drawRect;
						}
					}
					
					// One top header per column, filled during the first row and centred
					// horizontally on that column.
					if(row == 0)
					{
						var drawRect = new Rectangle(
                            (int)(center.X - 0.5 * HeaderWidthLeft), clientRect.Top, HeaderWidthLeft, HeaderHeightTop);
						if(layoutChanged)
						{
							HeaderItemsTopList.Add(new HeaderItem(GetColumnName(col), drawRect));
						}
						else
						{
							HeaderItemsTopList[col].DrawRect = drawRect;
						}
					}
				}
		}

		private string GetColumnName(int col)
		{
			return (col + 1).ToString();
		}

		/// <summary>
		/// Letters start at code 65 ('A'), so row 0 is "A" and row 2 is "C"; columns count from 1,
		/// so GetAreaId(1, 2) gives "B3".
		/// </summary>
		private string GetRowName(int row)
		{
			int unitCharValUpper = 65;
			char unitChar = (char) (unitCharValUpper + row);
			return unitChar.ToString();
		}

		private string GetAreaId(int row, int col)
		{
			return GetRowName(row) + GetColumnName(col);
		}
	}
}
