using System.Collections.Generic;
using UnityEngine;

public class GameSystem : SingletonBehaviour<GameSystem>
{
    [SerializeField] private List<GameState> m_states = new();
    private GameState m_currentState;

    private void Start()
    {
        m_currentState = m_states[0];
        m_currentState.Enter();
    }

    private void Update()
    {
        m_currentState.Update();
        System.Type transition = m_currentState.GetTransition();
        if (transition == null)
            return;
        m_currentState.Exit();
        m_currentState = m_states.Find(x => x.GetType() == transition);
        m_currentState.Enter();
    }

    private void LateUpdate()
    {
        m_currentState.LateUpdate();
    }
}
