/*
 * Holds the current motor control status under a lock and, when asked to, raises the handler
 * registered for the new status.
 */
using CYVELIA.Hal.Interfaces;
using System;
using System.Collections.Generic;

namespace WelsaLix
{
    internal class Status
    {
        #region Constructor

        public Status(Dictionary<AxesControl.eMotorControlStatus, EventHandler> eventHandlers)
        {
            // The dictionary is kept by reference, not copied, so later changes the caller makes
            // to it take effect here.
            _eventHandlers = eventHandlers;
        }

        #endregion

        #region Properties

        public AxesControl.eMotorControlStatus Current
        {
            get { lock (_sync) { var curStatus = _curStatus; return curStatus; } }
            set { lock (_sync) { _curStatus = value; } }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The handler runs inside the lock, so other threads cannot change the status until it
        /// returns. A status with no entry in the dictionary raises nothing. The Current setter
        /// never raises an event.
        /// </summary>
        public void Set(AxesControl.eMotorControlStatus newStatus, bool callEvent)
        {
            lock (_sync)
            {
                _curStatus = newStatus;

                if (callEvent)
                {
                    EventHandler eventHandler = null;
                    if (_eventHandlers.TryGetValue(_curStatus, out eventHandler))
                        eventHandler(this, null);
                }
            }
        }

        #endregion

        #region Fields

        private AxesControl.eMotorControlStatus _curStatus;

        private readonly Dictionary<AxesControl.eMotorControlStatus, EventHandler> _eventHandlers;
        private readonly object _sync = new object();
        #endregion
    }
}
