/*
 * A WinForms control that draws a grid of areas from a BaseLayoutConfig, with column headers on
 * top and row headers on the left, and lets the user select areas by mouse or by code.
 * UpdateLayoutConfig must be called first: SetAreasToScan, SetAreaScanStatus and GetSelectedAreas
 * read the config directly, while painting shows a message until one is set. Load and Resize rerun
 * the layout's Update against the client rectangle and then repaint. Areas are indexed row by row,
 * so the area in column c and row r sits at AreaList[c + r * NofAreasX].
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;

namespace WinFormsControls.AreaSelection
{
	public partial class UcAreaSelection : UserControl
	{
		/// <summary>
		/// SetAreasToScan sets every area to INACTIV and then moves the listed ones to READY;
		/// SetAreaScanStatus can assign any of these values.
		/// </summary>
		public enum eAreaScanStatus { INACTIV, READY, SCAN_OK, SCAN_NOK };

		public event EventHandler<AreaClickEventArgs> OnAreaClicked;
		public event EventHandler<AreaClickEventArgs> OnAreaDoubleClicked;

		/// <summary>
		/// Stays null until UpdateLayoutConfig runs.
		/// </summary>
		private BaseLayoutConfig _layoutConfig;
		/// <summary>
		/// Holds the state last applied by the select-all button, so each press of the button flips
		/// between selecting and clearing.
		/// </summary>
		private bool _allAreasSelected;
		private Color _rackBackColor = Color.Black;
		private Color _headerBackColor = Color.White;
		private Color _headerTextColor = Color.Black;
		/// <summary>
		/// Replaced in OnPaint whenever the header cell size changes, and shared with the
		/// select-all button.
		/// </summary>
		private Font _headerFont = new Font("Arial", 10f);
		private readonly Button _btnSelectAll;

		public UcAreaSelection()
		{
			InitializeComponent();

			// AllowInteraction keeps its default of false, so mouse clicks are ignored until a
			// caller enables it.
			SingleSelection = true;
			IsHeaderVisibleX = true;
			IsHeaderVisibleY = true;
            
            // Sits in the top-left corner where the two header strips meet, sized to their
            // thickness.
            _btnSelectAll = new Button()
                {
                    Text = "*"
                };

			_btnSelectAll.MouseClick += OnBtnSelectDeslectMouseClick;
			_btnSelectAll.Location = new Point(0, 0);
			_btnSelectAll.Width = BaseLayoutConfig.HeaderWidthLeft;
			_btnSelectAll.Height = BaseLayoutConfig.HeaderHeightTop;
            
			_btnSelectAll.Font = _headerFont;
			Controls.Add(_btnSelectAll);
		}

		[Category("User control properties")]
		[Description("RackBackColor")]
		public Color RackBackColor
		{
			get {return _rackBackColor;}
			// Each color setter invalidates the control so the new color is painted at once.
			set
			{
				_rackBackColor = value;
				Invalidate();
			}
		}

		[Category("User control properties")]
		[Description("HeaderBackColor")]
		public Color HeaderBackColor
		{
			get {return _headerBackColor;}
			set
			{
				_headerBackColor = value;
				Invalidate();
			}
		}
        
		[Category("User control properties")]
		[Description("HeaderTextColor")]
		public Color HeaderTextColor
		{
			get {return _headerTextColor;}
			set
			{
				_headerTextColor = value;
				Invalidate();
			}
		}
        
		[Category("User control properties")]
		[Description("AllowInteraction")]
		public bool AllowInteraction { get; set; }

		[Category("User control properties")]
		[Description("SingleSelection")]
		public bool SingleSelection { get; set; }

		[Category("User control properties")]
		[Description("IsHeaderVisibleX")]
		public bool IsHeaderVisibleX { get; set; }

		[Category("User control properties")]
		[Description("IsHeaderVisibleY")]
		public bool IsHeaderVisibleY { get; set; }

		public void UpdateLayoutConfig(BaseLayoutConfig config)
		{
			_layoutConfig = config;
			// Lays the config out for the current client area; RefreshLayout passes false for the
			// second argument.
			_layoutConfig.Update(ClientRectangle, true);
			Invalidate();
		}

		/// <summary>
		/// Set the list of areas to be scanned
		/// </summary>
		/// <param name="areasToScan">The list of areas to be scanned (areas names or areas ids)</param>
		public void SetAreasToScan(string[] areasToScan)
		{
			// Resetting first means any area not named in the list ends up INACTIV.
			_layoutConfig.AreaList.ForEach(x => x.ScanStatus = eAreaScanStatus.INACTIV);
			
			// Only the first matching area is marked for each name, because the break stops the
			// inner loop.
			foreach (string areaName in areasToScan)
			{
					foreach (Area area in _layoutConfig.AreaList)
					{
						if (CompareAreaIds(areaName, area.Id))
						{
							area.ScanStatus = eAreaScanStatus.READY;
							break;
						}
					}
			}
		}

		/// <summary>
		/// Set the scan status for the specified area
		/// </summary>
		/// <param name="areaId">Area identifier</param>
		/// <param name="newStatus">Scan status</param>
		public void SetAreaScanStatus(string areaId, eAreaScanStatus newStatus)
		{
			// Unlike SetAreasToScan, this updates every matching area and repaints afterwards.
			foreach (Area area in _layoutConfig.AreaList)
			{
					if (CompareAreaIds(area.Id, areaId))
					{
						area.ScanStatus = newStatus;
					}
			}
			Invalidate();
		}

		/// <summary>
		/// Two ids are equal when the first uppercase-letter run and the digits after it match, the
		/// digits compared as numbers: "A01" gives ("A", 1) and "A1" gives ("A", 1), so they are
		/// equal. An id without such a match, for example "a1", never compares equal. A digit run
		/// too large for int makes int.Parse throw.
		/// </summary>
		private bool CompareAreaIds(string areaId, string areaIdComp)
		{
			bool b = false;
			Regex re = new Regex(@"([A-Z]+)(\d+)");
			Match m1 = re.Match(areaId);
			Match m2 = re.Match(areaIdComp);

			if (m1.Success && m2.Success)
			{
				b = (m1.Groups[1].Value == m2.Groups[1].Value);
				b &= (int.Parse(m1.Groups[2].Value) == int.Parse(m2.Groups[2].Value));
			}
			return b;
		}

		public void SelectArea(string id)
		{
		    // Without a layout this call is silently ignored.
		    if (_layoutConfig == null) return;
		    
            // In single-selection mode every other area is cleared; in multi-selection mode the
            // other selections are kept.
            foreach (Area area in _layoutConfig.AreaList)
            {
                if (CompareAreaIds(area.Id, id))
                {
                   area.Selected = true;
                }
                else if (SingleSelection)
                {
                    area.Selected = false;
                }
            }
            
			Invalidate();
		}
        
		public string[] GetSelectedAreas()
		{
			// Returns the stored ids in AreaList order, not the ids the caller passed in.
			return _layoutConfig.AreaList.Where(area => area.Selected).Select(area => area.Id).ToArray();
		}

		private void SelectAllAreas(bool select)
		{
			// Acts only in multi-selection mode with both header lists filled; otherwise the call
			// only repaints.
			if ((!SingleSelection) && _layoutConfig != null && (_layoutConfig.HeaderItemsTopList.Count > 0 && _layoutConfig.HeaderItemsLeftList.Count > 0))
			{
				if (!SingleSelection)
				{
					_allAreasSelected = select;

					// Walks one row per left header. With 2 rows and NofAreasX 3, row 1 covers
					// indices 3 to 5, so AreaList must hold at least rows times NofAreasX entries.
					for (int i = 0; i < _layoutConfig.HeaderItemsLeftList.Count; i++)
					{
                        _layoutConfig.HeaderItemsLeftList[i].Selected = select;
                        for (int ii = 0; ii < _layoutConfig.NofAreasX; ii++)
						{
							_layoutConfig.AreaList[ii + i * _layoutConfig.NofAreasX].Selected = select;
						}
					}
                    _layoutConfig.HeaderItemsTopList.ForEach(x => x.Selected = select);
				}
			}
			Invalidate();
		}

		// ////////////////////////////////////////////////////////////////////
		// Events
		// ////////////////////////////////////////////////////////////////////
		#region Events

		private void OnLoad(object sender, EventArgs e)
		{
			RefreshLayout();
		}

		private void OnResize(object sender, EventArgs e)
		{
			RefreshLayout();
		}

		private void RefreshLayout()
		{
			// Load and Resize can fire before any layout is assigned, so they do nothing until
			// then.
			if (_layoutConfig != null)
			{
				_layoutConfig.Update(ClientRectangle, false);
				Invalidate();
			}
		}

		private void OnPaint(object sender, PaintEventArgs e)
		{
			if (_layoutConfig == null)
			{
				StringFormat stringFormat = StringFormat.GenericDefault;
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;

				e.Graphics.DrawString("No rack layout loaded", new Font("Arial", 30), Brushes.Red, ClientRectangle, stringFormat);
			}
			else
			{
				int maxXSize = 0;

                foreach (Area area in _layoutConfig.AreaList)
                {
                    maxXSize = System.Math.Max(area.Center.X + area.Size.Width / 2, maxXSize);
                }
			    
				// draw rack background
				e.Graphics.FillRectangle(new SolidBrush(_rackBackColor), new Rectangle(ClientRectangle.Left, ClientRectangle.Top, _layoutConfig.PlateSizePixel.Width + BaseLayoutConfig.HeaderWidthLeft, _layoutConfig.PlateSizePixel.Height + BaseLayoutConfig.HeaderHeightTop));

				// draw row header background
				e.Graphics.FillRectangle(new SolidBrush(_headerBackColor), new Rectangle(ClientRectangle.Left, ClientRectangle.Top, BaseLayoutConfig.HeaderWidthLeft, _layoutConfig.PlateSizePixel.Height + BaseLayoutConfig.HeaderHeightTop));

				// draw column header background
				e.Graphics.FillRectangle(new SolidBrush(_headerBackColor), new Rectangle(ClientRectangle.Left, ClientRectangle.Top, _layoutConfig.PlateSizePixel.Width + BaseLayoutConfig.HeaderWidthLeft, BaseLayoutConfig.HeaderHeightTop));

				// draw right border background
				e.Graphics.FillRectangle(new SolidBrush(_headerBackColor), new Rectangle(ClientRectangle.Left + _layoutConfig.PlateSizePixel.Width + 20, ClientRectangle.Top, 20, _layoutConfig.PlateSizePixel.Height + 20));

				// draw bottom border background
				e.Graphics.FillRectangle(new SolidBrush(_headerBackColor), new Rectangle(ClientRectangle.Left, ClientRectangle.Top + _layoutConfig.PlateSizePixel.Height + 20, _layoutConfig.PlateSizePixel.Width + 20, 20));

				if (_layoutConfig.HeaderItemsTopList.Count > 0 && _layoutConfig.HeaderItemsLeftList.Count > 0 )
				{
					// Font size is half of the smallest of 20, the first row header's height and
					// the first column header's width, using integer division. With a row height
					// of 30 and a column width of 16 this gives 16 / 2 = 8, and it is raised to 1
					// if it would be 0.
					int fontSize = System.Math.Min(20, System.Math.Min(_layoutConfig.HeaderItemsLeftList[0].DrawRect.Height, _layoutConfig.HeaderItemsTopList[0].DrawRect.Width))/2;
					if (fontSize < 1)
						fontSize = 1;
					// Creates a new font only when the size changes, so a repaint at the same size
					// keeps the current font and button font.
					if (_headerFont.Size != fontSize)
					{
						_headerFont = new Font("Arial", fontSize);
						_btnSelectAll.Font = _headerFont;
					}

					if (IsHeaderVisibleX)
					{
						foreach (HeaderItem headerItem in _layoutConfig.HeaderItemsTopList)
						{
							DrawHeaderItem(e, headerItem);
						}
					}

					if (IsHeaderVisibleY)
					{
						foreach (HeaderItem headerItem in _layoutConfig.HeaderItemsLeftList)
						{
							DrawHeaderItem(e, headerItem);
						}
					}
				}

                // Areas are drawn after the headers and backgrounds, so they appear on top of
                // them.
                _layoutConfig.AreaList.ForEach(x => x.Draw(e.Graphics));
			}
			// A semi-transparent grey layer covers the whole control when it is disabled, whether
			// or not a layout is loaded.
			if (!Enabled)
			{
				using (SolidBrush b = new SolidBrush(Color.FromArgb(200, 128, 128, 128)))
				{
					e.Graphics.FillRectangle(b, ClientRectangle);
				}
			}
		}

		private void DrawHeaderItem(PaintEventArgs e, HeaderItem item)
		{
			StringFormat stringFormat = StringFormat.GenericDefault;
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;

			// Selected headers are drawn in yellow bold text; all others use the header text color
			// and font.
			SolidBrush brush = item.Selected ? new SolidBrush(Color.Yellow) : new SolidBrush(_headerTextColor);
			Font font = item.Selected ? new Font("Arial", _headerFont.Size, FontStyle.Bold) : _headerFont;
			e.Graphics.DrawString(item.Name, font, brush, item.DrawRect, stringFormat);
		}

		private void OnBtnSelectDeslectMouseClick(object sender, MouseEventArgs e)
		{
			SelectAllAreas(!_allAreasSelected);
		}

		private void OnMouseClick(object sender, MouseEventArgs e)
		{
			if (!AllowInteraction || _layoutConfig == null)
			{
				return;
			}
			// Header clicks change whole columns or rows, and only in multi-selection mode.
			if (_layoutConfig.HeaderItemsLeftList != null && _layoutConfig.HeaderItemsTopList != null && _layoutConfig.HeaderItemsTopList.Count > 0 && _layoutConfig.HeaderItemsLeftList.Count > 0)
			{
				if (!SingleSelection)
				{
					if (IsHeaderVisibleX)
					{
						for (int i = 0; i < _layoutConfig.HeaderItemsTopList.Count; i++)
						{
							HeaderItem headerItem = _layoutConfig.HeaderItemsTopList[i];
							if (headerItem.HitTest(e.Location))
							{
								headerItem.Selected = !headerItem.Selected;

								for (int ii = 0; ii < _layoutConfig.NofAreasY; ii++)
								{
									// Sets column i to the header's new state in every row. With
									// NofAreasX 4, column 1 covers indices 1, 5, 9 and so on.
									_layoutConfig.AreaList[i + ii * _layoutConfig.NofAreasX].Selected = headerItem.Selected;
								}
							}
						}
					}

					if (IsHeaderVisibleY)
					{   
						for (int i = 0; i < _layoutConfig.HeaderItemsLeftList.Count; i++)
						{
							HeaderItem headerItem = _layoutConfig.HeaderItemsLeftList[i];
							if (headerItem.HitTest(e.Location))
							{
								headerItem.Selected = !headerItem.Selected;

								for (int ii = 0; ii < _layoutConfig.NofAreasX; ii++)
								{
									_layoutConfig.AreaList[ii + i * _layoutConfig.NofAreasX].Selected = headerItem.Selected;
								}
							}
						}
					}
				}
			}
			// In single-selection mode all areas are cleared first, so a click on an area always
			// leaves it as the only selected area.
			if (SingleSelection)
			{
				_layoutConfig.AreaList.ForEach(x => x.Selected = ((SingleSelection) ? false : x.Selected));
			}
			// In multi-selection mode every area under the cursor is toggled and no event is
			// raised. In single-selection mode the loop stops at the first area that becomes
			// selected, but only when a handler is attached.
			foreach (Area area in _layoutConfig.AreaList)
			{
				if (area.HitTest(e.Location))
				{
					area.Selected = !area.Selected;

					if (SingleSelection && area.Selected && OnAreaClicked != null)
					{
						OnAreaClicked(this, new AreaClickEventArgs(area.Id));
						break;
					}
				}
			}
			Invalidate();
		}

		private void OnMouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (!AllowInteraction || _layoutConfig == null)
			{
				return;
			}
			// Raises the event only for an area under the cursor that is already selected, and
			// stops at the first such area; the single click before the double-click is what
			// normally selects it.
			foreach (Area area in _layoutConfig.AreaList)
			{
				if (!area.HitTest(e.Location) || !area.Selected || (OnAreaDoubleClicked == null))
				{
                    // skip
				}
                else
                {
                    OnAreaDoubleClicked(this, new AreaClickEventArgs(area.Id));
                    break;
                }
			}
		}

		#endregion
	}
}
