/*
 * Holds one current screen state and switches it, calling OnExit on the old state before OnInit on
 * the new one.
 */
using UnityEngine;

public class StateHolder
{
    private IScreenState m_curState;
    public IScreenState CurrentState
    {
        get
        {
            return m_curState;
        }
        private set
        {
            m_curState = value;
        }
    }

    /// <summary>
    /// Null is allowed on either side, so passing null just exits the current state and leaves none
    /// active.
    /// </summary>
    public void ChangeState(IScreenState newState)
    {
        if (CurrentState != null)
        {
            CurrentState.OnExit();
        }

        CurrentState = newState;

        if (CurrentState != null)
        {
            CurrentState.OnInit();
        }
    }
}
