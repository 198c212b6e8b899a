/*
 * Abstract base for the UI states of the evoware 2 state machine, holding each state's name,
 * allowed state names, type, system and owning state machine. A subclass supplies TryToReach,
 * which callers reach through TryToReachState.
 */
using System;
using System.Collections.Generic;

using Garlario.TELDARA.Shared.Parameters;
using Garlario.TELDARA.EvoSystemAdapter.Systems;

namespace Garlario.TELDARA.EvoSystemAdapter.E2State
{
    /// <summary>
    /// Base class for the UI states of the evoware 2 state machine.
    /// </summary>
    public abstract class E2UiStateBase
    {
        #region (protected definitions)

        protected string  _stateName = string.Empty;
        /// <summary>
        /// The AllowedStateNames getter returns this same list, so callers can add or remove names
        /// directly.
        /// </summary>
        protected List<string> _allowedStateNames = new List<string>();
        /// <summary>
        /// Starts as Unknown and has no public setter, so only subclasses can change it.
        /// </summary>
        protected E2UiStateType _type = E2UiStateType.Unknown;
        protected E2System _e2system = null;
        protected E2StateMachine _stateMachine = null;

        #endregion (protected definitions)

        #region (Properties)

        public string StateName
        {
            get { return _stateName; }
            set { _stateName = value; }
        }
        
        public E2UiStateType Type
        {
            get { return _type; }
        }

        public List<string> AllowedStateNames
        {
            get { return _allowedStateNames; }
        }

        public E2System E2System
        {
            get { return _e2system; }
            set { _e2system = value; }
        }

        #endregion (Properties)

        #region (constructor)

        /// <summary>
        /// Being private, this constructor cannot be used by subclasses, so every state must go
        /// through the protected constructor and its null check.
        /// </summary>
        E2UiStateBase()
        {
        }

        protected E2UiStateBase( E2StateMachine stateMachine )
        {
            if ( stateMachine == null )
            {
                throw new ArgumentNullException( "Parameter 'stateMachine' must not be null." );
            }

            _stateMachine = stateMachine;
        }
        #endregion (constructor)

        #region (internal)

        /// <summary>
        /// Forwards to the subclass's TryToReach and returns its result unchanged.
        /// </summary>
        internal bool TryToReachState(E2UiStateBase currentState,RunnableBase runnable)
        {
            bool Result = TryToReach(currentState,runnable);

            return Result;
        }

        /// <summary>
        /// _e2system starts null, so the E2System property must be assigned before this is called.
        /// </summary>
        internal bool IsInStandardMode()
        {
            return _e2system.IsEvowareInStandardMode();
        }

        #endregion (internal)

        #region (protected)

        protected abstract bool TryToReach(E2UiStateBase currentState, RunnableBase runnable);

        #endregion (protected)
    }
}
