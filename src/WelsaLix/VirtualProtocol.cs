/*
 * Simulates three axes in-process: moves change the stored positions at once, while the status
 * stays Moving until a timer tick ends the move. The timer ticks first after 500 ms and then every
 * 500 ms, so a move ends between 0 and 500 ms after it starts. The remembered special position
 * decides whether the move ends as ReadyTrayOpen, ReadyRefTarget or plain Ready.
 */
namespace WelsaLix
{
    using System.Collections.Generic;
    using System.Threading;

    internal class VirtualProtocol : IProtocol
    {
        #region Constructor

        public VirtualProtocol()
        {
            _curAxesPos = new int[3];
            _curStatus = eAxesStatus.Ready;
            _specialPosId = -1;

            _timer = new Timer(OnTimer, null, 500, 500);
        }

        #endregion

        #region IProtocol Members

        public bool IsAlive { get { return true; } }

        public eAxesStatus GetCurStatus()
        {
            eAxesStatus realStatus = _curStatus;
            // Plain Ready is reported as ReadyRefTarget or ReadyTrayOpen while the last special
            // target, 1 or 0, is still remembered.
            if (realStatus == eAxesStatus.Ready && _specialPosId == 1)
                realStatus = eAxesStatus.ReadyRefTarget;
            if (realStatus == eAxesStatus.Ready && _specialPosId == 0)
                realStatus = eAxesStatus.ReadyTrayOpen;
            return realStatus;
        }

        public void BeginMoveToPos(Dictionary<byte, int> axisAndPoses)
        {
            foreach (var posForAxis in axisAndPoses)
            {
                // The key indexes the array directly, so only axis keys 0 to 2 are valid, and a
                // larger key throws.
                _curAxesPos[posForAxis.Key] = posForAxis.Value;
            }

            _specialPosId = -1;
            _curStatus = eAxesStatus.Moving;
        }

        public void BeginMoveToSpecialPos(eSpecialPos specialPosId)
        {
            _specialPosId = (byte)specialPosId;
            _curStatus = eAxesStatus.Moving;
        }

        public Dictionary<byte, int> GetCurPos()
        {
            Dictionary<byte, int> result = new Dictionary<byte,int>();
            for (int i = 0; i < _curAxesPos.Length; i++)
            {
                result.Add((byte)i, _curAxesPos[i]);
            }
            return result;
        }

        public void AbortMovement()
        {
            _specialPosId = -1;
            _curStatus = eAxesStatus.Ready;
        }

        #endregion

        #region Timer

        public void OnTimer(object stateInfo)
        {
            if (_curStatus == eAxesStatus.Moving)
            {
                // Home is 0xff, which matches neither check and ends as plain Ready, as do
                // ordinary moves, which leave the special position at -1.
                if (_specialPosId == 0)
                {
                    _curStatus = eAxesStatus.ReadyTrayOpen;
                    return;
                }

                if (_specialPosId == 1)
                {
                    _curStatus = eAxesStatus.ReadyRefTarget;
                    return;
                }

                _curStatus = eAxesStatus.Ready;
            }
        }

        public void Dispose()
        {
        }
        #endregion

        private readonly int[] _curAxesPos;
        private eAxesStatus _curStatus;
        private int _specialPosId;
        private Timer _timer;
    }
}
