/*
 * Passes each SVLib.SVAction given to DoWork to an SVLib.SVStateMachine built with the
 * constructor's state count, dispatching on the machine's current status. A thread abort is logged
 * at info level and rethrown. Any other exception is logged as a warning and recorded in the
 * action's ResponseError rather than propagated, so the queued thread keeps running.
 */
using System;
using System.Threading;
using CYVELIA.SVReader.Utils.Mode;
using CYVELIA.Lib;
using SVLibException = CYVELIA.SVLib.SVLibException;
using CYVELIA.Lib.Logging;

namespace CYVELIA.SVReader.Modes.TeachIn
{
    class StateMachineBase : SVLib.SVQueuedThread
    {
        #region Attributes
        
        protected readonly SVLib.SVStateMachine m_StateMachine;

        #endregion
        #region Events

        protected event EventHandler<ModeErrorEventArgs> ErrorHandler;

        #endregion

        public StateMachineBase(int noOfStates)
        {
            m_StateMachine = new SVLib.SVStateMachine(noOfStates);
        }
        #region methods

        #region override queued thread method

        protected override void DoWork(SVLib.SVAction action)
        {
            try
            {
                m_StateMachine.DoWork(m_StateMachine.CurStatus, action);
            }
            catch (ThreadAbortException ex)
            {
                SVLogger.Info(ex.ToString());
                throw;
            }
            catch (Exception ex)
            {
                SVLogger.Warning(ex.ToString());

                action.ResponseError = ex;

                // Only non-blocking actions with a subscribed ErrorHandler also get the error
                // raised as an event; blocking actions get it only through ResponseError.
                if (!action.IsBlocking() && ErrorHandler != null)
                {
                    ErrorHandler(this, new ModeErrorEventArgs(ex));
                }
            }
        }

        #endregion
        #endregion
    }
}
