using System;
using UnityEngine;

/// <summary>
/// A state asset run by GameSystem. Assets outlive a run, so each state resets its own fields in
/// Enter.
/// </summary>
public abstract class GameState : ScriptableObject
{
    public virtual void Enter()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void LateUpdate()
    {
    }

    public virtual void Exit()
    {
    }

    /// <summary>
    /// The type of the state to move on to, or null to stay.
    /// </summary>
    public abstract Type GetTransition();
}
