/*
 * Defines the byte-valued axis status and special-position codes, and the protocol the axis tasks
 * drive: start a move, then poll status and positions. The dictionaries map an axis index to a
 * position.
 */
using System;
using System.Collections.Generic;

namespace WelsaLix
{
    public enum eAxesStatus : byte
    {
        Ready = 1,
        Moving = 2,
        ReadyTrayOpen = 3,
        ReadyRefTarget = 4,
        Error = 0xff
    }

    public enum eSpecialPos : byte
    {
        TrayOpen = 0,
        RefTarget = 1,
        Home = 0xff
    }

    internal interface IProtocol : IDisposable
    {
        bool IsAlive { get; }

        eAxesStatus GetCurStatus();

        void BeginMoveToPos(Dictionary<byte, int> axisAndPoses);

        void BeginMoveToSpecialPos(eSpecialPos specialPosId);

        Dictionary<byte, int> GetCurPos();

        void AbortMovement();
    }
}
