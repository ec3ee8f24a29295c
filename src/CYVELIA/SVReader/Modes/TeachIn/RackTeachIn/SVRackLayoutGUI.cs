/*
 * Shows a rack layout configuration in a property grid next to a read-only area-selection preview,
 * and rebuilds the preview each time a property changes. Navigation clicks save through the
 * owner's SaveButtonClicked callback and then raise Finished with the chosen step.
 * OnTeachInStepStarted must run before any property edit, because FillParams reads the stored
 * config and plate holder.
 */
using System;
using System.Windows.Forms;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.PlateHolderClasses;
using CYVELIA.SVReader.Utils.Mode;
using WinFormsControls;
using WinFormsControls.AreaSelection;

namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    internal partial class SVRackLayoutGUI : UserControl, ITeachInModeGUI, IRunGui
    {
        #region Props

        public event EventHandler<ButtonEnabledEventArgs> BackButtonEnabledChanged;

        public event EventHandler<ButtonEnabledEventArgs> NextButtonEnabledChanged;

        public event EventHandler<ButtonEnabledEventArgs> AcceptButtonEnabledChanged;

        public event EventHandler<ButtonEnabledEventArgs> CancelButtonEnabledChanged;

        #endregion

        #region Events

        public event EventHandler<TeachInModeEventArgs> TeachInModeButtonChanged;

        public event EventHandler<ModeFinishedEventArgs> Finished;

        #endregion

        #region Fields

        /// <summary>
        /// Set by the owner. It is called with false on every save and every preview refresh, and
        /// with true only after a successful save in Proceed. Save catches and reports any
        /// exception it throws.
        /// </summary>
        public Action<bool> SaveButtonClicked;
        private RackLayoutConfig _rackLayoutConfig;
        private PlateHolder _plateHolder;

        #endregion

        #region Ctor

        public SVRackLayoutGUI()
        {
            InitializeComponent();
            _rackUserControl.AllowInteraction = false;
            // The preview starts with area "A1" selected.
            _rackUserControl.SelectArea("A1");
        }
        #endregion

        #region ITeachInModeGUI
        public void DeInit()
        {
        }

        public void OnTeachInStepStarted(RackLayoutConfig rackLayoutConfig, PlateHolder plateHolder)
        {
            // Both fields are stored before FillParams runs, because it reads them to build the
            // preview.
            _plateHolder = plateHolder;
            _rackLayoutConfig = rackLayoutConfig;
            _propGridRackLayout.SelectedObject = _rackLayoutConfig;
            SVPropertyGridHelper.MoveSplitterToLongestDisplayName(_propGridRackLayout, 100);
            _propGridRackLayout.ExpandAllGridItems();
            FillParams();
        }

        #endregion

        #region Event Handling

        private void OnPropGridArrayLayout_PropertyValueChanged(Object sender, PropertyValueChangedEventArgs args)
        {
            FillParams();
        }

        /// <summary>
        /// Builds a new preview config from the current Rack and the plate holder. Any exception,
        /// such as one raised for an invalid rack, is shown in a "Rack not valid" box and is not
        /// rethrown.
        /// </summary>
        private void FillParams()
        {
            try
            {
                SaveButtonClicked?.Invoke(false);
                var arrayLayoutConfig = new WinFormsControls.AreaSelection.RackLayoutConfig(_rackLayoutConfig.Rack, _plateHolder);
                _rackUserControl.UpdateLayoutConfig(arrayLayoutConfig);
            }
            catch (Exception exception)
            {
                MessageBox.Show(this,exception.Message,"Rack not valid",MessageBoxButtons.OK,MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Button event handling
        public void OnButtonBackClicked(Object sender, EventArgs e)
        {
            Proceed(eModeNextStep.BACK);
        }

        public void OnButtonNextClicked(Object sender, EventArgs e)
        {
            Proceed(eModeNextStep.NEXT);
        }

        public void OnButtonAcceptClicked(Object sender, EventArgs e)
        {
            Proceed(eModeNextStep.FINISHED);
        }

        /// <summary>
        /// The first save passes false. Only when it succeeds and Finished has subscribers does a
        /// second save pass true, and only then is Finished raised. Without subscribers, nothing
        /// follows the first save.
        /// </summary>
        private void Proceed(eModeNextStep step)
        {
            Cursor.Current = Cursors.WaitCursor;
            var successful=Save(false);
            if(successful && Finished!=null)
            {
                Save(true);
                Finished(this, new ModeFinishedEventArgs(null, step));
            }
        }

        public void OnChangeTeachInModeClicked(Object sender, EventArgs e)
        {
            // Saves without removing the backup and ignores the result, so a failed save does not
            // stop the mode change.
            Cursor.Current = Cursors.WaitCursor;
            Save(false);
        }

        
        public void OnButtonCancelClicked(object sender, EventArgs e)
        {
        }

        #endregion

        private void OnToolStripBtnSave_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Save(false);
        }

        /// <summary>
        /// Returns true when no callback is set or when the callback returns normally. If the
        /// callback throws, its message is shown and the method returns false.
        /// </summary>
        private bool Save(bool removeBackup)
        {
            if (SaveButtonClicked != null)
            {
                try
                {
                    SaveButtonClicked(removeBackup);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                    return false;
                }
            }
            return true;
        }
    }
}
