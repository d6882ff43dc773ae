using System;
using UnityEngine;

[CreateAssetMenu(menuName = "GameStates/Menu", fileName = "GameStateMenu")]
public class GameStateMenu : GameState
{
    private bool m_startRaid;

    public override void Enter()
    {
        m_startRaid = false;
        UISystem uiSystem = SingletonBehaviour<UISystem>.Instance;
        uiSystem.SetActiveCanvas("Menu", false);
        SingletonBehaviour<CameraSelector>.Instance?.SetActiveCamera("Menu");
        uiSystem.GetMenuParticles().SetActive(true);
        SingletonBehaviour<SoundSystem>.Instance?.PlayPreparationMusic();
        uiSystem.GetStartRaidButton().onClick.AddListener(OnStartRaidButtonClicked);
    }

    private void OnStartRaidButtonClicked()
    {
        m_startRaid = true;
    }

    public override Type GetTransition()
    {
        return m_startRaid ? typeof(GameStatePreparation) : null;
    }

    public override void Exit()
    {
        UISystem uiSystem = SingletonBehaviour<UISystem>.Instance;
        uiSystem.GetStartRaidButton().onClick.RemoveListener(OnStartRaidButtonClicked);
        uiSystem.GetMenuParticles().SetActive(false);
    }
}
