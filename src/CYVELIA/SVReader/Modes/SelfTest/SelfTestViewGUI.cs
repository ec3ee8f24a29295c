/*
 * A wizard page shows the progress of a self-test: its ID, its process time and the most recent
 * image. Refresh, finished and aborted calls can come from another thread. Each one re-invokes
 * itself on the UI thread before it touches any control. A refresh first fills the two read-only
 * text boxes and then swaps in the new image. m_ImageToDisplay is shared by the constructor, the
 * refresh path and the finalizer, and each of them may dispose or replace it. Cancel ends the mode
 * through the base wizard's OnFinished.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.LORROLIO;
using CYVELIA.Imaging;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Properties;
using CYVELIA.SVReader.Utils.Mode;
using CYVELIA.SVReader.UserControls;

namespace CYVELIA.SVReader.Modes.SelfTest
{
  /// <summary>
  /// Wizard page that shows a running self-test's ID, creation time and latest image.
  /// </summary>
  public class SelfTestViewGUI : WizardBaseForm
  {
    /// <summary>
    /// The image object that m_ImageDisplay draws. This form owns it, and a refresh that brings a
    /// new image disposes and recreates it.
    /// </summary>
    CSVImage m_ImageToDisplay;
    SVImageBuffer m_aImages;

    private System.ComponentModel.IContainer components;
    private GroupBox m_grpBoxScanjobInfo;
    private TextBox m_txtCreationTime;
    private Label m_lblCreationTime;
    private Label m_lblSelfTestID;
    private TextBox m_txtSelfTestID;
    private GroupBox groupBox4;
    private Panel panel1;
    private ToolStrip toolStrip1;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton m_toolStripBtnZoomOut;
    private ToolStripButton m_toolStripBtnZoomIn;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripComboBox m_stripBoxImageToDisp;
    private SVImageDisplayControl m_ImageDisplay;
    
    /// <summary>
    /// Each delegate matches the signature of one public handler, so Invoke can run that same
    /// handler again on the UI thread.
    /// </summary>
    protected delegate void OnViewModeRefreshHandler(SelfTestResult selfTestResult, CSVImage image);
    protected delegate void ViewModeFinishedHandler(string selfTestID, SelfTestResult result);
    protected delegate void ViewModeAbortedHandler(string selfTestID);
    
    public SelfTestViewGUI() : base()
    {
      InitializeComponent();

      // create images to display
      m_ImageToDisplay = CSVImageFactory.Create();
      // Gives the display an image object before the first refresh arrives.
      m_ImageDisplay.Image = m_ImageToDisplay;

      // Called after InitializeComponent, because m_ImageDisplay does not exist until that method
      // has created it.
      Utils.Utils.SetupImageDisplay(m_ImageDisplay);
    }
    ~SelfTestViewGUI()
    {
      // When the form is collected, the held image objects are freed and the fields are cleared.
      if (m_ImageToDisplay != null) m_ImageToDisplay.Dispose();
      m_ImageToDisplay = null;
      if (m_aImages != null) m_aImages.Dispose();
      m_aImages = null;
    }
    /// <summary>
    /// Fills the text before the image, so the ID and the time are current when the redraw happens.
    /// </summary>
    public void OnViewModeRefresh(SelfTestResult selfTestResult, CSVImage image)
    {
      // Invoke is synchronous, so the background caller blocks until the UI thread has run the
      // refresh.
      if (InvokeRequired)
      {
        // We're not in the UI thread, so we need to call Invoke
        Invoke(new OnViewModeRefreshHandler(this.OnViewModeRefresh),
            new object[] { selfTestResult, image });
        // Without this return, the rest of the method would also run on the calling thread and
        // touch the controls from there.
        return;
      }
      // Must be on the UI thread if we've got this far
      Cursor.Current = Cursors.WaitCursor;
      //Fill scanjob Info:
      FillSelfTestInfo(selfTestResult);
      // update image display
      UpdateImageDisplay(image);
    }
    public void OnViewModeFinished(string selfTestID, SelfTestResult result)
    {
      if (InvokeRequired)
      {
        // We're not in the UI thread, so we need to call Invoke
        Invoke(new ViewModeFinishedHandler(this.OnViewModeFinished),
            new object[] { selfTestID, result });
        return;
      }
    }
    public void OnViewModeAborted(string selfTestID)
    {
      if (this.InvokeRequired)
      {
        // We're not in the UI thread, so we need to call Invoke
        Invoke(new ViewModeAbortedHandler(this.OnViewModeAborted),
            new object[] { selfTestID });
        return;
      }
    }

    void FillSelfTestInfo(SelfTestResult result)
    {
      // A null result throws here.
      m_txtSelfTestID.Text = result.JobID;
      // Short date and short time follow the current culture, so the text format varies by
      // machine.
      m_txtCreationTime.Text = result.ProcessTime.ToShortDateString() + " " + result.ProcessTime.ToShortTimeString();
    }
    void UpdateImageDisplay(CSVImage img)
    {
      // create image to display
      if (img != null)
      {
        // The previous image is disposed before being replaced. When img is null, the last image
        // stays on screen.
        if (m_ImageToDisplay != null) m_ImageToDisplay.Dispose();
        // A fresh object is needed, because the previous one was disposed just above.
        m_ImageToDisplay = CSVImageFactory.Create();
        m_ImageToDisplay.Create(img);
      }
      // Reassigned and redrawn on every refresh, even when no new image arrived, so the display
      // always shows the current m_ImageToDisplay.
      m_ImageDisplay.Image = m_ImageToDisplay;
      m_ImageDisplay.UpdateDisplay();
    }
    private void OnBtnCancel_Click(object sender, EventArgs e)
    {
      // Cancel reports FINISHED, not an abort, to end the self-test mode.
      OnFinished(new ModeFinishedEventArgs(null, eModeNextStep.FINISHED));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Hides Back and Next, so Cancel is the only way off the page. The info box is anchored
    /// top-right and keeps its size. The image group, its panel and the display are anchored on all
    /// four sides, so they stretch as the form is resized.
    /// </summary>
    private void InitializeComponent()
    {
      m_grpBoxScanjobInfo = new GroupBox();
      m_txtCreationTime = new TextBox();
      m_lblCreationTime = new Label();
      m_lblSelfTestID = new Label();
      m_txtSelfTestID = new TextBox();
      groupBox4 = new GroupBox();
      panel1 = new Panel();
      toolStrip1 = new ToolStrip();
      toolStripSeparator1 = new ToolStripSeparator();
      m_toolStripBtnZoomOut = new ToolStripButton();
      m_toolStripBtnZoomIn = new ToolStripButton();
      toolStripSeparator2 = new ToolStripSeparator();
      m_stripBoxImageToDisp = new ToolStripComboBox();
      m_ImageDisplay = new SVImageDisplayControl();
      m_grpBoxScanjobInfo.SuspendLayout();
      groupBox4.SuspendLayout();
      panel1.SuspendLayout();
      toolStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_btnBack
      // 
      m_btnBack.Enabled = false;
      m_btnBack.Visible = false;
      // 
      // m_btnCancel
      // 
      m_btnCancel.Click += new EventHandler(OnBtnCancel_Click);
      // 
      // m_btnNext
      // 
      m_btnNext.Visible = false;
      // 
      // m_grpBoxScanjobInfo
      // 
      m_grpBoxScanjobInfo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      m_grpBoxScanjobInfo.Controls.Add(m_txtCreationTime);
      m_grpBoxScanjobInfo.Controls.Add(m_lblCreationTime);
      m_grpBoxScanjobInfo.Controls.Add(m_lblSelfTestID);
      m_grpBoxScanjobInfo.Controls.Add(m_txtSelfTestID);
      m_grpBoxScanjobInfo.Location = new Point(553, 3);
      m_grpBoxScanjobInfo.Name = "m_grpBoxScanjobInfo";
      m_grpBoxScanjobInfo.Size = new Size(227, 90);
      m_grpBoxScanjobInfo.TabIndex = 13;
      m_grpBoxScanjobInfo.TabStop = false;
      m_grpBoxScanjobInfo.Text = "Scanjob Info";
      // 
      // m_txtCreationTime
      // 
      m_txtCreationTime.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
      m_txtCreationTime.Location = new Point(89, 53);
      m_txtCreationTime.Name = "m_txtCreationTime";
      m_txtCreationTime.ReadOnly = true;
      m_txtCreationTime.Size = new Size(125, 20);
      m_txtCreationTime.TabIndex = 11;
      // 
      // m_lblCreationTime
      // 
      m_lblCreationTime.AutoSize = true;
      m_lblCreationTime.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
      m_lblCreationTime.Location = new Point(13, 56);
      m_lblCreationTime.Name = "m_lblCreationTime";
      m_lblCreationTime.Size = new Size(75, 13);
      m_lblCreationTime.TabIndex = 10;
      m_lblCreationTime.Text = "Creation Time:";
      // 
      // m_lblSelfTestID
      // 
      m_lblSelfTestID.AutoSize = true;
      m_lblSelfTestID.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
      m_lblSelfTestID.Location = new Point(13, 23);
      m_lblSelfTestID.Name = "m_lblSelfTestID";
      m_lblSelfTestID.Size = new Size(59, 13);
      m_lblSelfTestID.TabIndex = 7;
      m_lblSelfTestID.Text = "Selftest ID:";
      // 
      // m_txtSelfTestID
      // 
      m_txtSelfTestID.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
      m_txtSelfTestID.Location = new Point(89, 20);
      m_txtSelfTestID.Name = "m_txtSelfTestID";
      m_txtSelfTestID.ReadOnly = true;
      m_txtSelfTestID.Size = new Size(125, 20);
      m_txtSelfTestID.TabIndex = 6;
      // 
      // groupBox4
      // 
      groupBox4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      groupBox4.Controls.Add(panel1);
      groupBox4.Location = new Point(9, 3);
      groupBox4.Name = "groupBox4";
      groupBox4.Size = new Size(538, 489);
      groupBox4.TabIndex = 14;
      groupBox4.TabStop = false;
      groupBox4.Text = "Image display";
      // 
      // panel1
      // 
      panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      panel1.BackColor = SystemColors.Control;
      panel1.Controls.Add(toolStrip1);
      panel1.Controls.Add(m_ImageDisplay);
      panel1.Location = new Point(3, 15);
      panel1.Name = "panel1";
      panel1.Size = new Size(529, 468);
      panel1.TabIndex = 7;
      // 
      // toolStrip1
      // 
      toolStrip1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      toolStrip1.AutoSize = false;
      toolStrip1.Dock = DockStyle.None;
      toolStrip1.ImageScalingSize = new Size(24, 24);
      toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripSeparator1, m_toolStripBtnZoomOut, m_toolStripBtnZoomIn, toolStripSeparator2, m_stripBoxImageToDisp });
      toolStrip1.Location = new Point(3, 3);
      toolStrip1.Name = "toolStrip1";
      toolStrip1.Size = new Size(523, 30);
      toolStrip1.TabIndex = 3;
      toolStrip1.Text = "toolStrip1";
      // 
      // toolStripSeparator1
      // 
      toolStripSeparator1.Name = "toolStripSeparator1";
      toolStripSeparator1.Size = new Size(6, 30);
      // 
      // m_toolStripBtnZoomOut
      // 
      m_toolStripBtnZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_toolStripBtnZoomOut.Image = Resources.zoom_out_24x24;
      m_toolStripBtnZoomOut.ImageScaling = ToolStripItemImageScaling.None;
      m_toolStripBtnZoomOut.ImageTransparentColor = Color.Magenta;
      m_toolStripBtnZoomOut.Name = "m_toolStripBtnZoomOut";
      m_toolStripBtnZoomOut.Size = new Size(28, 27);
      m_toolStripBtnZoomOut.Text = "Zoom Out";
      // 
      // m_toolStripBtnZoomIn
      // 
      m_toolStripBtnZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_toolStripBtnZoomIn.Image = Resources.zoom_in_24x24;
      m_toolStripBtnZoomIn.ImageScaling = ToolStripItemImageScaling.None;
      m_toolStripBtnZoomIn.ImageTransparentColor = Color.Magenta;
      m_toolStripBtnZoomIn.Name = "m_toolStripBtnZoomIn";
      m_toolStripBtnZoomIn.Size = new Size(28, 27);
      m_toolStripBtnZoomIn.Text = "Zoom In";
      // 
      // toolStripSeparator2
      // 
      toolStripSeparator2.Name = "toolStripSeparator2";
      toolStripSeparator2.Size = new Size(6, 30);
      // 
      // m_stripBoxImageToDisp
      // 
      m_stripBoxImageToDisp.DropDownStyle = ComboBoxStyle.DropDownList;
      m_stripBoxImageToDisp.Name = "m_stripBoxImageToDisp";
      m_stripBoxImageToDisp.Size = new Size(140, 30);
      // 
      // m_ImageDisplay
      // 
      m_ImageDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      m_ImageDisplay.FalseColorMode = SVImageDisplayControl.eFalseColorMode.NONE;
      m_ImageDisplay.Location = new Point(3, 33);
      m_ImageDisplay.MouseLBtnMode = SVImageDisplayControl.eMouseLBtnMode.NONE;
      m_ImageDisplay.MouseRBtnMode = SVImageDisplayControl.eMouseRBtnMode.NONE;
      m_ImageDisplay.MouseWheelMode = SVImageDisplayControl.eMouseWheelMode.ZOOM;
      m_ImageDisplay.Name = "m_ImageDisplay";
      m_ImageDisplay.OptimizationMode = SVImageDisplayControl.eOptimizationMode.NONE;
      m_ImageDisplay.ShowGOOs = true;
      m_ImageDisplay.ShowIGOOs = true;
      m_ImageDisplay.ShowInfoText = false;
      m_ImageDisplay.ShowOptimizationCombo = false;
      m_ImageDisplay.ShowUserLimitEdits = false;
      m_ImageDisplay.Size = new Size(523, 432);
      m_ImageDisplay.TabIndex = 2;
      m_ImageDisplay.ZoomFactor = 1d;
      // 
      // SelfTestViewGUI
      // 
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(groupBox4);
      this.Controls.Add(m_grpBoxScanjobInfo);
      this.Name = "SelfTestViewGUI";
      this.Controls.SetChildIndex(m_grpBoxScanjobInfo, 0);
      this.Controls.SetChildIndex(groupBox4, 0);
      m_grpBoxScanjobInfo.ResumeLayout(false);
      m_grpBoxScanjobInfo.PerformLayout();
      groupBox4.ResumeLayout(false);
      panel1.ResumeLayout(false);
      toolStrip1.ResumeLayout(false);
      toolStrip1.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
