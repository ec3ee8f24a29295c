/*
 * Runs one teach-in step where the user edits the assay's acquisition channels in a property grid,
 * adds or removes channels and picks the microarray position. The owner calls Init first; it wraps
 * the channel list and fills one result object that lives as long as the control, so every later
 * edit changes that same object. Adding a channel and choosing the position go through the
 * NewChannel and PositionClicked delegates, which the owner sets. Back, Next and Accept report
 * through the Finished event, and Next and Accept do so only while at least one channel exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.Channels.Model;
using CYVELIA.SVReader.Utils.Mode;
using WinFormsControls;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.Channels
{
    /// <summary>
    /// Teach-in step CHANNELS: the acquisition channels of the assay (illumination, intensity,
    /// exposure time; added and removed here) and the microarray position (rack, mount, scan
    /// area) that the reference image is taken at. Next and Accept end the step with an
    /// AssayInstrumentModeResult; the owner stores it.
    /// </summary>
    internal class ChannelsGUI : UserControl, ITeachInModeGUI, IRunGui
    {
        /// <summary>
        /// Of these events, this class raises only Finished; the button events exist to satisfy the
        /// step interfaces.
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> BackButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> NextButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> AcceptButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> CancelButtonEnabledChanged;
        public event EventHandler<TeachInModeEventArgs> TeachInModeButtonChanged;
        public event EventHandler<ModeFinishedEventArgs> Finished;

        /// <summary>
        /// Creates the channel that "Add channel" appends.
        /// </summary>
        public Func<IChannelConfig> NewChannel;

        /// <summary>
        /// Lets the user choose the microarray position (the owner shows the plate dialog and
        /// writes mount and area into the result); true if it was changed.
        /// </summary>
        public Func<AssayInstrumentModeResult, bool> PositionClicked;

        /// <summary>
        /// Set by Init and null before it; OnVisibleChanged checks for that, but the button
        /// handlers need Init to have run.
        /// </summary>
        private AcquisitionSettings _settings;
        /// <summary>
        /// One instance for the control's lifetime: Next and Accept hand out this same object and
        /// PositionClicked writes into it, so the owner also sees any change made after Finish.
        /// </summary>
        private readonly AssayInstrumentModeResult _result = new AssayInstrumentModeResult();

        private PropertyGrid _propGridChannels;
        private Button _btnAddChannel;
        private Button _btnRemoveChannel;
        private Button _btnPosition;
        private Label _lblTitle;

        public ChannelsGUI()
        {
            InitializeComponent();
        }

        public void Init(List<IChannelConfig> channels, string rackName, int plateHolderMount, string scanAreaId)
        {
            _settings = new AcquisitionSettings(channels);
            // The result holds the very collection the grid edits, so grid edits and add/remove
            // need no copying back before Finish.
            _result.ChannelCollection = _settings.Channels;
            _result.RackName = rackName;
            _result.PlateHolderMount = plateHolderMount;
            _result.ScanAreaId = scanAreaId;
            UpdateView();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The splitter is re-laid each time the step is shown, and only after Init, because
            // before Init the grid has nothing selected.
            if (Visible && _settings != null)
            {
                SVPropertyGridHelper.MoveSplitterToLongestDisplayName(_propGridChannels, 30);
            }
        }

        public void DeInit()
        {
        }

        public void OnButtonBackClicked(object sender, EventArgs e)
        {
            // Back sends a null result, but the edits made on this visit still remain in _result.
            Finish(null, eModeNextStep.BACK);
        }

        public void OnButtonNextClicked(object sender, EventArgs e)
        {
            // Next and Accept differ only in the next-step value, and both refuse to finish with
            // zero channels.
            if (CheckChannels())
            {
                Finish(_result, eModeNextStep.NEXT);
            }
        }

        public void OnButtonAcceptClicked(object sender, EventArgs e)
        {
            if (CheckChannels())
            {
                Finish(_result, eModeNextStep.FINISHED);
            }
        }

        public void OnButtonCancelClicked(object sender, EventArgs e)
        {
        }

        public void OnChangeTeachInModeClicked(object sender, EventArgs e)
        {
        }

        private bool CheckChannels()
        {
            // Remove never goes below one channel, so zero channels can only come from Init with
            // an empty list.
            if (_settings.Channels.Count > 0)
            {
                return true;
            }
            MessageBox.Show(this, "Please add a channel.", "Channels", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return false;
        }

        private void Finish(IModeResult result, eModeNextStep nextStep)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            var handler = Finished;
            if (handler != null) handler(this, new ModeFinishedEventArgs(result, nextStep));
        }

        private void UpdateView()
        {
            // Assigning SelectedObject again, even the same object, makes the grid rebuild its
            // rows, so an added or removed channel gains or loses its "Channel n" row.
            _propGridChannels.SelectedObject = _settings;
            _propGridChannels.ExpandAllGridItems();
            // This matches the guard in OnBtnRemoveChannel_Click: with one channel left, the
            // button is disabled.
            _btnRemoveChannel.Enabled = _settings.Channels.Count > 1;
            // For example, rack "R1", mount 2 and area "A3" give "Rack: R1", a line break, then
            // "Mount Rack: 2, Scan Position: A3".
            _btnPosition.Text = string.Format("Rack: {0}{1}Mount Rack: {2}, Scan Position: {3}",
                _result.RackName, Environment.NewLine, _result.PlateHolderMount, _result.ScanAreaId);
        }

        private void OnBtnAddChannel_Click(object sender, EventArgs e)
        {
            // With no NewChannel factory set, the button does nothing.
            if (NewChannel != null)
            {
                _settings.Channels.Add(NewChannel());
                UpdateView();
            }
        }

        private void OnBtnRemoveChannel_Click(object sender, EventArgs e)
        {
            // The last channel goes; one channel always stays (the reference pattern is taken on
            // the first).
            if (_settings.Channels.Count > 1)
            {
                _settings.Channels.RemoveAt(_settings.Channels.Count - 1);
                UpdateView();
            }
        }

        private void OnBtnPosition_Click(object sender, EventArgs e)
        {
            // The owner changes _result in place, and the view is refreshed only when it returns
            // true; on false the button text stays as it was.
            if (PositionClicked != null && PositionClicked(_result))
            {
                UpdateView();
            }
        }

        private void InitializeComponent()
        {
            _lblTitle = new Label();
            _propGridChannels = new PropertyGrid();
            _btnAddChannel = new Button();
            _btnRemoveChannel = new Button();
            _btnPosition = new Button();
            SuspendLayout();
            // 
            // _lblTitle
            // 
            _lblTitle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            _lblTitle.Location = new Point(8, 8);
            _lblTitle.Size = new Size(400, 20);
            _lblTitle.Name = "_lblTitle";
            _lblTitle.Text = "Acquisition channels";
            // 
            // _propGridChannels
            // 
            _propGridChannels.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _propGridChannels.Location = new Point(8, 32);
            _propGridChannels.Name = "_propGridChannels";
            _propGridChannels.Size = new Size(520, 440);
            _propGridChannels.ToolbarVisible = false;
            _propGridChannels.PropertySort = PropertySort.NoSort;
            // 
            // _btnAddChannel
            // 
            _btnAddChannel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _btnAddChannel.Location = new Point(540, 32);
            _btnAddChannel.Name = "_btnAddChannel";
            _btnAddChannel.Size = new Size(200, 32);
            _btnAddChannel.Text = "Add channel";
            _btnAddChannel.Click += OnBtnAddChannel_Click;
            // 
            // _btnRemoveChannel
            // 
            _btnRemoveChannel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _btnRemoveChannel.Location = new Point(540, 72);
            _btnRemoveChannel.Name = "_btnRemoveChannel";
            _btnRemoveChannel.Size = new Size(200, 32);
            _btnRemoveChannel.Text = "Remove last channel";
            _btnRemoveChannel.Click += OnBtnRemoveChannel_Click;
            // 
            // _btnPosition
            // 
            _btnPosition.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _btnPosition.Location = new Point(540, 130);
            _btnPosition.Name = "_btnPosition";
            _btnPosition.Size = new Size(200, 48);
            _btnPosition.TextAlign = ContentAlignment.MiddleLeft;
            _btnPosition.Click += OnBtnPosition_Click;
            // 
            // ChannelsGUI
            // 
            Controls.Add(_lblTitle);
            Controls.Add(_propGridChannels);
            Controls.Add(_btnAddChannel);
            Controls.Add(_btnRemoveChannel);
            Controls.Add(_btnPosition);
            Name = "ChannelsGUI";
            Size = new Size(760, 480);
            ResumeLayout(false);
        }
    }
}
