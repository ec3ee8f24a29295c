/*
 * The homing task reports Warmup if the motors were powered off and MOVING otherwise. It then
 * starts the home move, waits for Ready and reports READY, raising each status's event.
 */
using CYVELIA.Hal.Interfaces;

namespace WelsaLix
{
    internal class MoveToHomeAxesTask : AxesTask
    {
        protected override void DoIt(AxesTaskContext context)
        {
            context.Status.Set(context.Status.Current == AxesControl.eMotorControlStatus.POWER_OFF ? AxesControl.eMotorControlStatus.Warmup : AxesControl.eMotorControlStatus.MOVING, true);
            context.Protocol.BeginMoveToSpecialPos(eSpecialPos.Home);
            WaitUntilStatus(eAxesStatus.Ready, context);
            context.Status.Set(AxesControl.eMotorControlStatus.READY, true);
        }
    }
}
