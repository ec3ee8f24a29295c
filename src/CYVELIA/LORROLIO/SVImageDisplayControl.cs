using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.Lib.Imaging;

namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// Image display for a CSVImage with its GOOs and with user IGOOs that can be dragged, in place
	/// of the SVImageDispX ActiveX control (which cannot run on Mono). It is built on the managed
	/// viewer SVImageView: zoom (wheel, zoom rectangle, ZoomFactor), pan, info line, optimisation
	/// of the grey range and false colours.
	/// </summary>
	public class SVImageDisplayControl : UserControl, ISVUserIGOODisplay
	{
		#region Enums
		public enum eMouseLBtnMode
		{
			NONE = 0,           // clicks are reported only
			INTERACTION = 1,    // drags the interactive points of the IGOOs
			PAN = 2,
			ZOOM_RECT = 3
		}

		public enum eMouseRBtnMode
		{
			NONE = 0,
			PAN = 1,
			CONTEXT_MENU = 2
		}

		public enum eMouseWheelMode
		{
			NONE = 0,
			ZOOM = 1
		}

		/// <summary>
		/// Which grey values become black and white: NONE the range of the bit depth, LINEAR the
		/// image's min/max, AREA_OF_INTEREST the min/max of the visible part, MANUAL the user limits.
		/// </summary>
		public enum eOptimizationMode
		{
			NONE = 0,
			LINEAR = 1,
			AREA_OF_INTEREST = 2,
			MANUAL = 3
		}

		/// <summary>
		/// SATURATION shows saturated pixels red; STRETCHED_IMAGE shows the grey values in false
		/// colours (blue - green - red).
		/// </summary>
		public enum eFalseColorMode
		{
			NONE = 0,
			SATURATION = 1,
			STRETCHED_IMAGE = 2
		}

		/// <summary>
		/// SVMouseEventArgs.MouseBtn values.
		/// </summary>
		public enum eMouseBtn
		{
			NONE = 0,
			LEFT = 1,
			RIGHT = 2,
			MIDDLE = 3
		}
		#endregion

		#region SVMouseEventArgs
		public class SVMouseEventArgs : EventArgs
		{
			private readonly int m_mouseBtn;
			private readonly Point m_mousePtImgCoords;

			public SVMouseEventArgs(int mouseBtn, Point mousePtImgCoords)
			{
				m_mouseBtn = mouseBtn;
				m_mousePtImgCoords = mousePtImgCoords;
			}

			/// <summary>
			/// The button pressed (eMouseBtn: 1 left, 2 right, 3 middle).
			/// </summary>
			public int MouseBtn
			{
				get { return m_mouseBtn; }
			}

			public Point MousePtImgCoords
			{
				get { return m_mousePtImgCoords; }
			}
		}
		#endregion

		private readonly SVImageView m_view;
		private readonly CSVImageViewSrc m_src = new CSVImageViewSrc();
		private readonly Dictionary<int, SVUserIGOOItem> m_userIGOOs = new Dictionary<int, SVUserIGOOItem>();
		private eMouseLBtnMode m_mouseLBtnMode = eMouseLBtnMode.NONE;
		private eMouseRBtnMode m_mouseRBtnMode = eMouseRBtnMode.NONE;
		private eMouseWheelMode m_mouseWheelMode = eMouseWheelMode.ZOOM;
		private SVImageView.MouseInteractionArgs m_lastMouseArgs;
		// optimisation combo and user limit edits above the image
		private readonly FlowLayoutPanel m_toolPanel;
		private readonly ComboBox m_cboOptimization;
		private readonly Control[] m_aUserLimitCtrls;
		private readonly NumericUpDown m_numMin;
		private readonly NumericUpDown m_numMax;
		private readonly ContextMenuStrip m_contextMenu;
		// kept apart: Control.Visible reads false while the control is not shown
		private bool m_showOptimizationCombo;
		private bool m_showUserLimitEdits;

		public event EventHandler<SVMouseEventArgs> MouseInteraction;
		public event EventHandler<CSVEventIGOOInteraction> IGOOInteraction;

		public SVImageDisplayControl()
		{
			m_view = new SVImageView();
			m_view.Dock = DockStyle.Fill;
			m_view.ShowStatusLine = false;
			m_view.SetImageSource(m_src);
			m_view.OnMouseInteraction += OnViewMouseInteraction;
			m_view.MouseDown += OnViewMouseDown;
			m_view.MouseUp += OnViewMouseUp;
			m_view.OnIGOOInteraction += OnViewIGOOInteraction;

			m_cboOptimization = new ComboBox();
			m_cboOptimization.DropDownStyle = ComboBoxStyle.DropDownList;
			m_cboOptimization.Items.AddRange(new object[] { eOptimizationMode.NONE, eOptimizationMode.LINEAR, eOptimizationMode.AREA_OF_INTEREST, eOptimizationMode.MANUAL });
			m_cboOptimization.SelectedItem = m_src.OptimizationMode;
			m_cboOptimization.SelectedIndexChanged += (s, e) => OptimizationMode = (eOptimizationMode)m_cboOptimization.SelectedItem;
			m_numMin = new NumericUpDown();
			m_numMax = new NumericUpDown();
			foreach (NumericUpDown num in new[] { m_numMin, m_numMax })
			{
				num.Maximum = 65535;
				num.Width = 70;
				num.ValueChanged += OnUserLimitChanged;
			}
			m_numMax.Value = (decimal)m_src.UserLimitMax;
			m_aUserLimitCtrls = new Control[] { new Label { Text = "Min", AutoSize = true }, m_numMin, new Label { Text = "Max", AutoSize = true }, m_numMax };
			m_toolPanel = new FlowLayoutPanel();
			m_toolPanel.Dock = DockStyle.Top;
			m_toolPanel.AutoSize = true;
			m_toolPanel.Controls.Add(m_cboOptimization);
			m_toolPanel.Controls.AddRange(m_aUserLimitCtrls);
			m_toolPanel.Visible = false;
			m_cboOptimization.Visible = false;
			foreach (Control ctrl in m_aUserLimitCtrls)
				ctrl.Visible = false;

			m_contextMenu = new ContextMenuStrip();
			m_contextMenu.Items.Add("Zoom in", null, (s, e) => m_view.ZoomIn(CenterOfView()));
			m_contextMenu.Items.Add("Zoom out", null, (s, e) => m_view.ZoomOut(CenterOfView()));
			m_contextMenu.Items.Add("Fit to window", null, (s, e) => m_view.ZoomFit());

			Controls.Add(m_view);
			Controls.Add(m_toolPanel);
			Size = new Size(320, 240);
			ApplyMouseModes();
		}

		#region Properties
		/// <summary>
		/// The image shown (null: none). The display keeps the reference and reads the image on
		/// each paint; after the caller has changed the pixels or GOOs, UpdateDisplay shows them.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CSVImage Image
		{
			get { return m_src.Image; }
			set
			{
				m_src.Image = value;
				m_src.Update();
			}
		}

		public double ZoomFactor
		{
			get { return m_view.CurZoomFactor; }
			set { m_view.ZoomCenter((float)value); }
		}

		public eOptimizationMode OptimizationMode
		{
			get { return m_src.OptimizationMode; }
			set
			{
				m_src.OptimizationMode = value;
				if (!Equals(m_cboOptimization.SelectedItem, value))
					m_cboOptimization.SelectedItem = value;
				m_src.Update();
			}
		}

		public eFalseColorMode FalseColorMode
		{
			get { return m_src.FalseColorMode; }
			set
			{
				m_src.FalseColorMode = value;
				m_src.Update();
			}
		}

		public eMouseLBtnMode MouseLBtnMode
		{
			get { return m_mouseLBtnMode; }
			set
			{
				m_mouseLBtnMode = value;
				ApplyMouseModes();
			}
		}

		public eMouseRBtnMode MouseRBtnMode
		{
			get { return m_mouseRBtnMode; }
			set
			{
				m_mouseRBtnMode = value;
				ApplyMouseModes();
			}
		}

		public eMouseWheelMode MouseWheelMode
		{
			get { return m_mouseWheelMode; }
			set
			{
				m_mouseWheelMode = value;
				ApplyMouseModes();
			}
		}

		public bool ShowGOOs
		{
			get { return m_view.ShowGOOs; }
			set { m_view.ShowGOOs = value; }
		}

		public bool ShowIGOOs
		{
			get { return m_view.ShowIGOOs; }
			set { m_view.ShowIGOOs = value; }
		}

		/// <summary>
		/// The line below the image with size, zoom, cursor position and pixel value.
		/// </summary>
		public bool ShowInfoText
		{
			get { return m_view.ShowStatusLine; }
			set { m_view.ShowStatusLine = value; }
		}

		public bool ShowOptimizationCombo
		{
			get { return m_showOptimizationCombo; }
			set
			{
				m_showOptimizationCombo = value;
				m_cboOptimization.Visible = value;
				UpdateToolPanel();
			}
		}

		/// <summary>
		/// The edits of the grey limits of the MANUAL optimisation.
		/// </summary>
		public bool ShowUserLimitEdits
		{
			get { return m_showUserLimitEdits; }
			set
			{
				m_showUserLimitEdits = value;
				foreach (Control ctrl in m_aUserLimitCtrls)
					ctrl.Visible = value;
				UpdateToolPanel();
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Shows the image again (its pixels or GOOs have changed) with the user IGOOs.
		/// </summary>
		public void UpdateDisplay()
		{
			m_src.Update();
		}

		/// <summary>
		/// Shows a user IGOO; its vertices can be dragged in the INTERACTION mode. Returns its ID.
		/// </summary>
		public int AddUserIGOO(SVUserIGOO userIGOO)
		{
			SVUserIGOOItem item = new SVUserIGOOItem(userIGOO);
			userIGOO.SetID(item.GOOID);
			userIGOO.SetDisplayX(this);
			m_userIGOOs[item.GOOID] = item;
			m_view.AddIGOO(item, true);
			return item.GOOID;
		}

		public void RemoveIGOO(int ID)
		{
			SVUserIGOOItem item;
			if (m_userIGOOs.TryGetValue(ID, out item))
			{
				item.UserIGOO.SetDisplayX(null);
				m_userIGOOs.Remove(ID);
			}
			m_view.RemoveIGOO(ID, true);
		}

		/// <summary>
		/// Size and colours of the interactive points of all IGOOs; with resizeOnZoom they grow
		/// with the zoom.
		/// </summary>
		public void SetGlobalIGOOFeatures(int drawRadius, int minHitTestRadius, Color fillColor, Color borderColor, bool resizeOnZoom)
		{
			SVIGOO.m_globalFeatures = new SVIGOO.GlobalInteractiveFeatures(drawRadius, minHitTestRadius, fillColor, borderColor, resizeOnZoom);
			m_view.Invalidate();
		}

		/// <summary>
		/// A user IGOO sends its vertices after a move (ISVUserIGOODisplay).
		/// </summary>
		public void UserIGOOUpdateVertex(int lID, int lVertexIdx, int x, int y)
		{
			SVUserIGOOItem item;
			if (m_userIGOOs.TryGetValue(lID, out item))
			{
				item.UpdateVertex(lVertexIdx, x, y);
				m_view.Invalidate();
			}
		}
		#endregion

		#region Private
		private void ApplyMouseModes()
		{
			m_view.IGOODragButtons = m_mouseLBtnMode == eMouseLBtnMode.INTERACTION ? MouseButtons.Left : MouseButtons.None;
			m_view.PanButtons = (m_mouseLBtnMode == eMouseLBtnMode.PAN ? MouseButtons.Left : MouseButtons.None)
				| (m_mouseRBtnMode == eMouseRBtnMode.PAN ? MouseButtons.Right : MouseButtons.None);
			m_view.ZoomRectButtons = m_mouseLBtnMode == eMouseLBtnMode.ZOOM_RECT ? MouseButtons.Left : MouseButtons.None;
			m_view.ZoomActive = m_mouseWheelMode == eMouseWheelMode.ZOOM;
		}

		private void UpdateToolPanel()
		{
			m_toolPanel.Visible = m_showOptimizationCombo || m_showUserLimitEdits;
		}

		private void OnUserLimitChanged(object sender, EventArgs e)
		{
			m_src.UserLimitMin = (double)m_numMin.Value;
			m_src.UserLimitMax = (double)m_numMax.Value;
			m_src.Update();
		}

		private Point CenterOfView()
		{
			SVImageHeader hdr = m_src.AccessSource();
			return hdr == null ? Point.Empty : new Point(hdr.Width / 2, hdr.Height / 2);
		}

		/// <summary>
		/// The view reports the image position of each mouse down (and move) inside the image; the
		/// MouseDown that follows with the same arguments is a click.
		/// </summary>
		private void OnViewMouseInteraction(object sender, SVImageView.MouseInteractionArgs args)
		{
			m_lastMouseArgs = args;
		}

		private void OnViewMouseDown(object sender, MouseEventArgs e)
		{
			if (m_lastMouseArgs == null || !ReferenceEquals(m_lastMouseArgs.MouseEventArgs, e) || MouseInteraction == null)
			{
				return;
			}
			eMouseBtn btn = e.Button == MouseButtons.Left ? eMouseBtn.LEFT
				: e.Button == MouseButtons.Right ? eMouseBtn.RIGHT
				: e.Button == MouseButtons.Middle ? eMouseBtn.MIDDLE : eMouseBtn.NONE;
			MouseInteraction(this, new SVMouseEventArgs((int)btn, m_lastMouseArgs.ImgCoord));
		}

		private void OnViewMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && m_mouseRBtnMode == eMouseRBtnMode.CONTEXT_MENU)
			{
				m_contextMenu.Show(m_view, e.Location);
			}
		}

		private void OnViewIGOOInteraction(object sender, SVImageView.IGOOInteractionArgs args)
		{
			CSVEventIGOOInteraction.eAction action;
			switch (args.Action)
			{
				case SVImageView.IGOOInteractionArgs.eAction.START_DRAG: action = CSVEventIGOOInteraction.eAction.GRAB_START; break;
				case SVImageView.IGOOInteractionArgs.eAction.DRAGGING: action = CSVEventIGOOInteraction.eAction.MOVING; break;
				case SVImageView.IGOOInteractionArgs.eAction.END_DRAG: action = CSVEventIGOOInteraction.eAction.GRAB_END; break;
				default: return;
			}
			if (IGOOInteraction != null)
			{
				IGOOInteraction(this, new CSVEventIGOOInteraction(action, args.IGOO.GOOID));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (SVUserIGOOItem item in m_userIGOOs.Values)
					item.UserIGOO.SetDisplayX(null);
				m_userIGOOs.Clear();
				m_contextMenu.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
