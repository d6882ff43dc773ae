using System;
using UnityEngine;

[CreateAssetMenu(menuName = "GameStates/Preparation", fileName = "GameStatePreparation")]
public class GameStatePreparation : GameState
{
    private bool m_startRun;

    public override void Enter()
    {
        m_startRun = false;
        UISystem uiSystem = SingletonBehaviour<UISystem>.Instance;
        uiSystem.SetActiveCanvas("Game", true);
        SingletonBehaviour<CameraSelector>.Instance?.SetActiveCamera("Preparation");
        SingletonBehaviour<SoundSystem>.Instance?.PlayPreparationMusic();
        RunTimer runTimer = uiSystem.GetRunTimer();
        runTimer.SetTimerStarted(true);
        runTimer.SetFortpost(SingletonBehaviour<CountersSystem>.Instance.GetCurrentFortpostIndex());
        uiSystem.GetMetersStatusText().SetText("Preparing:");
        uiSystem.GetRunInputText().gameObject.SetActive(true);
        ShopSystem shopSystem = SingletonBehaviour<ShopSystem>.Instance;
        shopSystem.SetIsOpened(true);
        shopSystem.SetCanSellUnits(true);
        shopSystem.SetUnitTabSelected(0);
        uiSystem.GetStartRunButton().onClick.AddListener(OnStartRunButtonClicked);
    }

    private void OnStartRunButtonClicked()
    {
        m_startRun = true;
    }

    public override void Update()
    {
        // Space goes through the UI's button click, the same path as a mouse click.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            UISystem uiSystem = SingletonBehaviour<UISystem>.Instance;
            uiSystem.ClickButton(uiSystem.GetStartRunButton());
        }
    }

    public override Type GetTransition()
    {
        return m_startRun ? typeof(GameStateRun) : null;
    }

    public override void Exit()
    {
        ShopSystem shopSystem = SingletonBehaviour<ShopSystem>.Instance;
        shopSystem.SetIsOpened(false);
        shopSystem.SetCanSellUnits(false);
        SingletonBehaviour<UISystem>.Instance.GetStartRunButton().onClick.RemoveListener(OnStartRunButtonClicked);
    }
}
