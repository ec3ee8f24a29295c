using System;
using System.Diagnostics;
using System.Threading;
using static CYVELIA.Hal.Interfaces.AxesControl;
using CYVELIA.Lib.Logging;
using CYVELIA.SVLib;

namespace WelsaLix
{
    /// <summary>
    /// Task for performing communication with the axes
    /// </summary>
    internal abstract class AxesTask
    {
        protected const int PollTimeMs = 20;

        public class TaskAbortException : SVException
        {
            public TaskAbortException() : base()
            {
            }
        }

        public class AxesTimeoutException : SVException
        {
            public AxesTimeoutException()
            {
            }
        }

        public class AxesErrorException : SVException
        {
            public AxesErrorException()
            {
            }
        }

        protected abstract void DoIt(AxesTaskContext context);

        /// <summary>
        /// Runs the task with the given context. Do not call it directly, only by DoRun()
        /// </summary>
        /// <param name="context"></param>
        public void Run(AxesTaskContext context)
        {
            try
            {
                // The abort exception is swallowed so that cancelling is not treated as an error;
                // every other exception marks the status, is reported and is then rethrown.
                DoIt(context);
            }
            catch (TaskAbortException)
            {
                SVLogger.Debug("AxesTask: TaskAbortException occured");
            }
            catch (Exception ex)
            {
                context.Status.Set(eMotorControlStatus.AXES_ERROR, false);
                context.OnError(ex);
                throw;
            }
        }
        
        /// <summary>
        /// Waits until the given axis status is reached or timeout occurs.
        /// Also checks for process abort request (context.EvAbortTask) during the wait loop
        /// </summary>
        /// <param name="finalStatus">Status to wait for</param>
        /// <param name="context"></param>
        protected void WaitUntilStatus(eAxesStatus finalStatus, AxesTaskContext context)
        {
            // The timeout is measured from the start of this wait, so each call gets the full
            // AxesTimeoutMs.
            var sw = new Stopwatch();
            sw.Start();

            do
            {
                // Poll for abort request
                if (context.EvAbortTask.WaitOne(0))
                {
                    throw new TaskAbortException();
                }

                // Sleeping before the first read gives the device time to leave the ready state
                // after the move command; without it an immediate read could still report the old
                // Ready and end the wait early.
                Thread.Sleep(PollTimeMs);

                // Check for end of operation
                var status = context.Protocol.GetCurStatus();
                if (status == finalStatus)
                {
                    return;
                }
                if (status == eAxesStatus.Error)
                {
                    throw new AxesErrorException();
                }
            } while (sw.ElapsedMilliseconds <= context.AxesTimeoutMs);

            throw new AxesTimeoutException();
        }
    }

    /// <summary>
    /// Task for performing communication for moving the axes to given positions
    /// </summary>
    internal class MoveToPosAxesTask : AxesTask
    {
        private readonly System.Collections.Generic.Dictionary<byte, int> _axisAndPoses;

        public MoveToPosAxesTask(System.Collections.Generic.Dictionary<byte, int> axisAndPoses)
        {
            _axisAndPoses = axisAndPoses;
        }
        
        protected override void DoIt(AxesTaskContext context)
        {
            // This reports StageMovingToRefTarget, the same value used for the reference search,
            // while a plain position move is in progress.
            context.Status.Set(eMotorControlStatus.MOVING, true);

            // Starts the move without waiting; completion is detected only by polling for Ready.
            context.Protocol.BeginMoveToPos(_axisAndPoses);
            WaitUntilStatus(eAxesStatus.Ready, context);

            context.Status.Set(eMotorControlStatus.READY, true);
        }
    }

    /// <summary>
    /// Task for performing communication for finding reference target
    /// </summary>
    internal class MoveToRefTargetAxesTask : AxesTask
    {
        protected override void DoIt(AxesTaskContext context)
        {
            context.Status.Set(eMotorControlStatus.MOVING, true);

            context.Protocol.BeginMoveToSpecialPos(eSpecialPos.RefTarget);
            WaitUntilStatus(eAxesStatus.ReadyRefTarget, context);

            context.Status.Set(eMotorControlStatus.REF_TARGET_POS, true);
        }
    }
 
    /// <summary>
    /// Task for performing communication for opening the tray
    /// </summary>
    internal class OpenTrayAxesTask : AxesTask
    {
        protected override void DoIt(AxesTaskContext context)
        {
            context.Status.Set(eMotorControlStatus.TRAY_OPENING, true);

            context.Protocol.BeginMoveToSpecialPos(eSpecialPos.TrayOpen);
            WaitUntilStatus(eAxesStatus.ReadyTrayOpen, context);

            context.Status.Set(eMotorControlStatus.TRAY_OPEN, true);
        }
    }    
}
