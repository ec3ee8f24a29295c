using System;
using System.Collections.Generic;
using CYVELIA.Lib.Logging;

namespace CYVELIA.SVLib
{
    public delegate bool SVActionHandler(SVAction action);

    /// <summary>
    /// Dispatches actions to handlers registered per state and action type, or for all states.
    /// A handler registered for a type also handles the types derived from it; the most derived
    /// registration wins, and one for the current state before one for all states.
    /// </summary>
    public class SVStateMachine
    {
        private readonly Dictionary<Type, SVActionHandler>[] m_stateHandlers;
        private readonly Dictionary<Type, SVActionHandler> m_allStateHandlers = new Dictionary<Type, SVActionHandler>();

        public SVStateMachine(int nofStates)
        {
            m_stateHandlers = new Dictionary<Type, SVActionHandler>[nofStates];
            for (int i = 0; i < nofStates; i++)
            {
                m_stateHandlers[i] = new Dictionary<Type, SVActionHandler>();
            }
        }

        public int CurStatus { get; set; }

        public void AddHandler(int state, Type actionType, SVActionHandler handler)
        {
            m_stateHandlers[state][actionType] = handler;
        }

        public void AddHandler(Type actionType, SVActionHandler handler)
        {
            m_allStateHandlers[actionType] = handler;
        }

        /// <summary>
        /// Runs the handler for the action in the given state; an action with none is logged
        /// and dropped. Returns the handler's result, false when none ran.
        /// </summary>
        public bool DoWork(int state, SVAction action)
        {
            for (Type type = action.GetType(); type != null; type = type.BaseType)
            {
                SVActionHandler handler;
                if ((state >= 0 && state < m_stateHandlers.Length && m_stateHandlers[state].TryGetValue(type, out handler))
                    || m_allStateHandlers.TryGetValue(type, out handler))
                {
                    return handler(action);
                }
            }
            SVLogger.Warning(string.Format("SVStateMachine: no handler for {0} in state {1}", action.GetType().Name, state));
            return false;
        }
    }
}
