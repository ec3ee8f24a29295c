using System;

namespace CYVELIA.AR.Remote.Base.Remoting
{
    /// <summary>
    /// A client-side target for server callbacks. Being a MarshalByRefObject, a delegate to its
    /// Invoke crosses the wire as a reference, so the server calls back into the client. An
    /// exception of the wrapped action goes to onError instead of back to the server.
    /// </summary>
    public sealed class CallbackSink<T> : MarshalByRefObject
    {
        private readonly Func<Action<T>> _target;
        private readonly Action<Exception> _onError;

        public CallbackSink(Func<Action<T>> target, Action<Exception> onError)
        {
            _target = target;
            _onError = onError;
        }

        public void Invoke(T arg)
        {
            try
            {
                var action = _target();
                if (action != null)
                    action(arg);
            }
            catch (Exception ex)
            {
                if (_onError != null)
                    _onError(ex);
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// Two-argument form of CallbackSink (camera frames: status and image id).
    /// </summary>
    public sealed class CallbackSink<T1, T2> : MarshalByRefObject
    {
        private readonly Func<Action<T1, T2>> _target;
        private readonly Action<Exception> _onError;

        public CallbackSink(Func<Action<T1, T2>> target, Action<Exception> onError)
        {
            _target = target;
            _onError = onError;
        }

        public void Invoke(T1 arg1, T2 arg2)
        {
            try
            {
                var action = _target();
                if (action != null)
                    action(arg1, arg2);
            }
            catch (Exception ex)
            {
                if (_onError != null)
                    _onError(ex);
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
