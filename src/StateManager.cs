using UnityEngine;
using cydarel.Utilities;

namespace Crossing
{
    /// <summary>
    /// Controls state heavily intertwined with the GameObject
    /// hierarchy and which scene is active.
    /// </summary>
    public class StateManager : MonoBehaviour
    {
        public static StateManager Instance;
        public State State;

        public SafeEvent<State, State> OnChange = new SafeEvent<State, State>();
        public SafeEvent<State> OnEnter = new SafeEvent<State>();
        public SafeEvent<State> OnExit = new SafeEvent<State>();

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Changes the state, raising all events.
        /// </summary>
        /// <param name="state">The state to change to.</param>
        public void Change(State state)
        {
            // Listeners run before State is updated, so during every event State still holds the
            // previous value.
            OnChange.Invoke(State, state);
            OnExit.Invoke(State);
            OnEnter.Invoke(state);
            // Calling this with the current state still raises all three events.
            State = state;
        }
    }
}
