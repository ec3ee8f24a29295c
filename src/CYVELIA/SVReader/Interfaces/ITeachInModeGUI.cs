using System;
using System.Windows.Forms;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Interfaces
{
    /// <summary>
    /// Interface for GUIs which are used in teachin mode. Each step of teachin processes has to implement these methods and must implement the interface methods which are defined here.
    /// </summary>
    public interface ITeachInModeGUI : IRunGui
    {
        /// <summary>
        /// Handles clicks on the back button.
        /// </summary>
        /// <param name="sender">The sender must be the back button</param>
        /// <param name="e"></param>
        void OnButtonBackClicked(object sender, EventArgs e);
        /// <summary>
        /// Handles clicks on the next button.
        /// </summary>
        /// <param name="sender">The sender must be the next button</param>
        /// <param name="e"></param>
        void OnButtonNextClicked(object sender, EventArgs e);
        /// <summary>
        /// Handles clicks on the accept/confirm button
        /// </summary>
        /// <param name="sender">The sender must be the accept/confirm button</param>
        /// <param name="e"></param>
        void OnButtonAcceptClicked(object sender, EventArgs e);
        /// <summary>
        /// Handles clicks on the cancel button
        /// <param name="sender">The sender must be the cancel button</param>
        /// <param name="e"></param>
        /// </summary>
        void OnButtonCancelClicked(object sender, EventArgs e);
        /// <summary>
        /// Handles clicks on the "ChangeTeachInMode" button
        /// </summary>
        /// <param name="sender">The sender must be the "ChangeTeachInMode" Button</param>
        /// <param name="e"></param>
        void OnChangeTeachInModeClicked(object sender, EventArgs e);

        /// <summary>
        /// Indicates that the state of the "back" button has changed.
        /// </summary>
        event EventHandler<ButtonEnabledEventArgs> BackButtonEnabledChanged;
        /// <summary>
        /// Indicates that the state of the "next" button has changed.
        /// </summary>
        event EventHandler<ButtonEnabledEventArgs> NextButtonEnabledChanged;
        /// <summary>
        /// Indicates that the state of the "accept/confirm" button has changed.
        /// </summary>
        event EventHandler<ButtonEnabledEventArgs> AcceptButtonEnabledChanged;
        /// <summary>
        /// Indicates that the state of the "cancel" button has changed.
        /// </summary>
        event EventHandler<ButtonEnabledEventArgs> CancelButtonEnabledChanged;
        /// <summary>
        /// Indicates that the state of the "TeachInModeChange" button has changed.
        /// </summary>
        event EventHandler<TeachInModeEventArgs> TeachInModeButtonChanged;

        /// <summary>
        /// Indicates when run mode has finished
        /// </summary>
        event EventHandler<ModeFinishedEventArgs> Finished;
    }
}
