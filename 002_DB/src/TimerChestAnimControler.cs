/*
 * Holds the timer chest's animation state as one of four flag values. Every transition except Init
 * is ignored outside city mode, and Coming moves straight on to arrived.
 */
using UnityEngine;


public class TimerChestAnimControler
{
    public const int TIME_CHEST_ANIM_TIME = 10;

    public Animator animator;
    public State state { get; private set; }

    public enum State
    {
        left = 1,
        coming = 2,
        arrived = 4,
        leaving = 8
    }
    /// <summary>
    /// Combines arrived (4) and leaving (8) into 12, a mask of the states in which the chest is
    /// shown.
    /// </summary>
    public State STATE_DISPLAYING = State.arrived | State.leaving;

    public void Init(State newState)
    {
        state = newState;
    }

    public void Left()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode) return;

        state = State.left;
    }

    public void Coming()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode) return;

        // Coming is held only until the Arrived call below overwrites it.
        state = State.coming;
        //show arrived state
        Arrived();
    }

    public void Leaving()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode) return;

        state = State.leaving;
    }


    public void Arrived()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode) return;

        state = State.arrived;
    }

}
