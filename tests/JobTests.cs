/*
 * Drives the game end to end through a Player that takes typed commands (wait, press, click, set)
 * and renders the screen as text, then checks substrings of that text along with singleton state
 * and private fields read by reflection. Title and Preparation build a fresh Player on the same
 * temp preferences file and step it to the menu or to raid preparation, so calling Title again
 * restarts the game while keeping saved settings. Tests run one at a time because they read shared
 * static state such as the singleton instances and CountersSystem.Deaths.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of the game, typed into the player as a user would, then the rules they rest on.</summary>
public class JobTests
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own preferences file, shared only
    /// by the restarts inside that test.
    /// </summary>
    private readonly string m_prefs = Path.GetTempFileName();
    private Player m_player;

    /// <summary>
    /// Each command's output is concatenated in order, followed by one final Show, so the returned
    /// screen reflects the state after the last command.
    /// </summary>
    private string Run(params string[] commands) => string.Concat(commands.Select(m_player.Execute)) + m_player.Show();

    private string Title()
    {
        m_player = new Player(m_prefs);
        // Space skips the disclaimer that otherwise holds for thirty seconds; the following wait
        // brings the title menu up.
        return Run("wait 1", "press Space", "wait 4");
    }

    private string Preparation()
    {
        Title();
        return Run("click StartRaid", "wait 0.5");
    }

    /// <summary>
    /// GetField on the runtime type finds only private fields declared by that exact class, not
    /// ones inherited from a base class; a missing name makes GetValue throw a
    /// NullReferenceException.
    /// </summary>
    private static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// Null entries from GetUnits are dropped, so lengths count only existing units.
    /// </summary>
    private static Unit[] Units() =>
        SingletonBehaviour<UnitSystem>.Instance.GetUnits().Cast<Unit>().Where(u => u != null).ToArray();

    private static CountersSystem Counters => SingletonBehaviour<CountersSystem>.Instance;

    [Fact]
    public void Start_HoldsTheDisclaimerThirtySecondsThenAnimatesTheLogoIntoTheTitle()
    {
        m_player = new Player(m_prefs);
        // At 29 seconds the first scene is still up with no canvas; by 32 the logo is rotating and
        // by 35 the menu scene is loaded.
        Assert.Contains("scene 0 | canvas - | time scale 1 | cursor hidden", Run("wait 29"));
        Assert.Contains("Disclaimer: A work of fiction.", m_player.Show());
        Run("wait 3");
        Assert.NotEqual(0f, GameObject.Find("LogoPart1").transform.eulerAngles.z);
        Assert.Contains("scene 1 | canvas Menu", Run("wait 3"));
    }

    [Fact]
    public void TitleMenu_OpensAndClosesItsPanelsAndQuits()
    {
        Assert.Contains("[StartRaid]", Title());
        Assert.Contains("Music: Music 100", Run("click Settings"));
        Assert.DoesNotContain("Music:", Run("click Settings"));
        Assert.Contains("CreditsText:", Run("click Credits"));
        Assert.DoesNotContain("CreditsText:", Run("click Credits"));
        Run("click Quit");
        Assert.True(m_player.HasQuit);
    }

    [Fact]
    public void SoundOptions_StepByTenWrapAfterHundredAndAreKeptAcrossStarts()
    {
        Title();
        // One click from the default 100 wraps to 0, which the mixer receives as -80 dB.
        Assert.Contains("Music: Music 0", Run("click Settings", "click Music"));
        var mixer = Field<AudioMixer>(SingletonBehaviour<SoundSystem>.Instance, "m_masterMixer");
        Assert.True(mixer.GetFloat("volumeMusic", out float decibels) && decibels == -80f);
        Assert.Contains("Music: Music 20", Run("click Music", "click Music"));
        // Title starts a new Player on the same preferences file, so 20 surviving the restart
        // shows it was saved; the mixer is fetched again after the restart.
        Assert.Contains("Music: Music 20", Title() + Run("click Settings"));
        mixer = Field<AudioMixer>(SingletonBehaviour<SoundSystem>.Instance, "m_masterMixer");
        // 20 gives 20 × log10(0.2) ≈ -13.98 dB, while the untouched effects volume of 100 gives 20
        // × log10(1) = 0 dB.
        Assert.True(mixer.GetFloat("volumeMusic", out decibels) && System.Math.Abs(decibels + 13.98f) < 0.01f);
        Assert.True(mixer.GetFloat("volumeSFX", out decibels) && decibels == 0f);
    }

    [Fact]
    public void RaidStart_ShowsTheFirstOutpostWithTheTimerRunningAndTheShopOpen()
    {
        string screen = Preparation();
        Assert.Contains("canvas Game", screen);
        Assert.Contains("Outpost: Outpost 1", screen);
        Assert.Contains("Status: Preparing:", screen);
        Assert.Contains("[BuyHuman]", screen);
        Assert.Contains("Timer: 00:02", Run("wait 2"));
        // Hours are not dropped: 3725 s reads 62 minutes.
        Assert.Matches(@"Timer: 62:0\d", Run("set Cheats.m_timeScale 100", "set Cheats.m_isTimeScaleEnabled true", "wait 37.25"));
    }

    [Fact]
    public void Shop_BuysByClickAndKeysPaysHypeAndUnitsAndRefusesWhatItCannotAfford()
    {
        Preparation();
        Assert.Contains("Humans: 1\n", Run("click BuyHuman"));
        Assert.Equal(45, Counters.GetHype());
        Run("press Alpha2");
        Assert.Equal(25, Counters.GetHype());
        int humans = Units().Length;
        // E moves to the Runners tab, then wraps round the two unlocked tabs; Q goes back.
        Assert.Contains("[Runners] (off)", Run("press E"));
        Assert.Contains("[Defenders] (off)", Run("press E"));
        Assert.Contains("[Tanks] (off)", Run("press Q"));
        // A spends two humans and 10 hype (25 to 15) on one runner, which adds half a point of
        // speed bonus.
        string screen = Run("press A");
        Assert.Contains("Runners: 1\n", screen);
        Assert.Contains("SpeedBonus: +0.5", screen);
        Assert.Contains($"Humans: {humans - 2}\n", screen);
        Assert.Equal(15, Counters.GetHype());
        // D's button shows disabled and hype stays at 15, so the purchase is refused.
        Assert.Contains("[BuyRunners] (off)", Run("press D"));
        Assert.Equal(15, Counters.GetHype());
    }

    [Fact]
    public void Shop_StopsAtTheGridsCap()
    {
        Preparation();
        Run("click BuyHuman");
        // One bought human plus 322 added makes 323; Alpha1 buys the 324th, after which the button
        // is disabled.
        SingletonBehaviour<UnitSystem>.Instance.AddUnit(Units()[0].GetDescriptor(), 322);
        Assert.Contains("[BuyHuman] (off)", Run("press Alpha1"));
        Assert.Equal(324, Counters.GetAllUnitsCount());
    }

    [Fact]
    public void Run_CrossesTheOutpostUnderFireAndUnlocksTheNextTab()
    {
        Preparation();
        string screen = Run("press Alpha3", "press Space", "wait 0.5");
        Assert.Contains("Status: Running:", screen);
        Assert.Contains("music Run1", screen);
        screen = Run("wait 8");
        Assert.Contains("Outpost: Outpost 2", screen);
        Assert.Contains("Meters: 100", screen);
        Assert.True(CountersSystem.Deaths > 0);
        Assert.Contains($"Humans: {Units().Length}\n", screen);
        Assert.Contains("[Tanks]\n", screen);
        Assert.Contains("HealthBonus: +5", Run("press E", "press E", "press A"));
        // At the second outpost a hit does twice the damage.
        Unit human = Units().First(u => u.GetDescriptor().m_allianceType == EUnitAllianceType.Human && u.IsFullHealth());
        human.TakeDamage(10, Quaternion.identity);
        Assert.Equal(20, Field<int>(human, "m_receivedDamage"));
    }

    [Fact]
    public void Run_WithNoUnitsLeftGoesBackToPreparation()
    {
        Preparation();
        Run("click BuyHuman", "press Space", "wait 0.5");
        // Killing the single bought unit leaves none, so half a second later the raid is back in
        // preparation at the first outpost with one death counted.
        Units()[0].TakeDamage(1000, Quaternion.identity);
        string screen = Run("wait 0.5");
        Assert.Contains("Status: Preparing:", screen);
        Assert.Contains("Outpost: Outpost 1", screen);
        Assert.Equal(1, CountersSystem.Deaths);
    }

    [Fact]
    public void Damage_IsCutByArmourAndTakenByAReadyDefenderInRange()
    {
        Preparation();
        Run("press Alpha2", "press A");
        Unit human = Units().First(u => u.GetDescriptor().m_allianceType == EUnitAllianceType.Human);
        Unit defender = Units().First(u => u.GetDescriptor().m_allianceType == EUnitAllianceType.Defender);
        // The defender takes the hit in the human's place and halves it, 10 to 5, so the human
        // stays at full health.
        human.TakeDamage(10, Quaternion.identity);
        Assert.True(human.IsFullHealth());
        Assert.Equal(5, Field<int>(defender, "m_receivedDamage"));
        // The defender no longer takes the second hit, so the human records all 10.
        human.TakeDamage(10, Quaternion.identity);
        Assert.Equal(10, Field<int>(human, "m_receivedDamage"));
    }

    [Fact]
    public void Abilities_HealAndSprintCoolDownAndStaySingleAcrossRuns()
    {
        Preparation();
        Run("press Alpha3", "set Cheats.m_isGodModeEnabled true", "press Space", "wait 0.5");
        Unit unit = Units()[0];
        var healFX = Field<ParticleSystem>(unit, "m_healParticles");
        unit.TakeDamage(10, Quaternion.identity);
        // Q heals at once and its button stays disabled while the heal cools down.
        Assert.Contains("[HealAbility] (off)", Run("press Q"));
        Assert.True(unit.IsFullHealth());
        Assert.Equal(1, healFX.playCount);
        Assert.Contains("SpeedBonus: +3", Run("press W"));
        Assert.True(unit.GetComponent<Animator>().GetBool("isInSpecialRun"));
        Run("wait 1");
        // One second into the cooldown the fill is partway, between 0.1 and 0.9.
        float fill = Field<Image>(SingletonBehaviour<UISystem>.Instance, "m_healAbilityCooldownImage").fillAmount;
        Assert.InRange(fill, 0.1f, 0.9f);
        // By 3.5 s the heal is ready again, the sprint bonus is gone and the button's ready
        // animation has played once.
        string screen = Run("wait 2.5");
        Assert.Contains("[HealAbility]\n", screen);
        Assert.Contains("SpeedBonus: +0", screen);
        Assert.Equal(1, GameObject.Find("HealAbility").GetComponent<Animation>().playCount);
        // Used again late in the run, the heal is still cooling down when the run ends.
        Run("press Q", "wait 3", "press Space", "wait 0.5");
        unit.TakeDamage(12, Quaternion.identity);
        Run("press Q");
        // A count of 2, not 3, shows the press at the new run's start was refused.
        Assert.Equal(2, healFX.playCount);
    }

    [Fact]
    public void Pause_OnlyInGameStopsTimeResumesAndGoesBackToTitle()
    {
        Title();
        // Escape on the title menu leaves time running.
        Assert.Contains("time scale 1", Run("press Escape", "wait 0.5"));
        Preparation();
        string screen = Run("press Escape", "wait 0.5");
        Assert.Contains("time scale 0", screen);
        Assert.Contains("[Resume]", screen);
        // The timer text read while paused is still shown two seconds later, so the clock stopped.
        string timer = GameObject.Find("Timer").GetComponent<TMPro.TextMeshProUGUI>().text;
        Assert.Contains("Timer: " + timer, Run("wait 2"));
        Assert.Contains("time scale 1", Run("click Resume", "wait 0.5"));
        Assert.Contains("canvas Menu | time scale 1", Run("press Escape", "wait 0.5", "click BackToTitle", "wait 1.5"));
    }

    [Fact]
    public void Ending_ShowsTheRunsStatisticsAfterTheTimelineThenGoesBackToLoading()
    {
        Preparation();
        Run("press Alpha3", "set Cheats.m_isGodModeEnabled true");
        // This unit's death is the one the ending later reports; the four Space-and-wait rounds
        // then cross the remaining outposts to the end of the raid.
        Units()[0].TakeDamage(1000, Quaternion.identity);
        for (int i = 0; i < 4; i++)
            Run("press Space", "wait 8");
        Assert.Contains("Outpost: LEGION 51 REACHED THE AREA!", m_player.Show());
        Assert.Contains("music Preparation at 0", m_player.Show());
        // Three seconds later the ending scene is loaded with the cinematic music at full volume
        // and no Back button yet.
        string screen = Run("wait 3");
        Assert.Contains("scene 2", screen);
        Assert.Contains("music Cinematic at 1", screen);
        Assert.DoesNotContain("[Back]", screen);
        // After the timeline the statistics appear and the cursor is shown; the whole raid took
        // under a minute, so minutes read 0.
        screen = Run("wait 11");
        Assert.Contains($"Time: 0 minutes {(int)CountersSystem.GameSeconds} seconds", screen);
        Assert.Contains("Deaths: 1 deaths", screen);
        Assert.Contains("HypeCreated: 700 of billions followers all over the galaxy", screen);
        Assert.Contains("cursor visible", screen);
        Assert.Contains("music Result at 0.7", Run("wait 58"));
        Assert.Contains("scene 0", Run("click Back", "wait 0.5"));
        // Hours are not dropped: 3725 s reads 62 minutes. The cinematic music stops a fade-out
        // that is still running.
        SingletonBehaviour<SoundSystem>.Instance.SetEnding();
        CountersSystem.GameSeconds = 3725;
        SceneManager.LoadScene(2);
        screen = Run("wait 11");
        // 3725 s is 62 × 60 + 5.
        Assert.Contains("Time: 62 minutes 5 seconds", screen);
        Assert.Contains("music Cinematic at 1", screen);
    }

    [Fact]
    public void Cheats_ScaleTimeAndKeepUnitsFromHarm()
    {
        Preparation();
        Assert.Contains("time scale 2", Run("set Cheats.m_timeScale 2", "set Cheats.m_isTimeScaleEnabled true", "wait 0.1"));
        // With scaling off again and god mode on, a full eight-second run costs no deaths and no
        // health.
        Run("set Cheats.m_isTimeScaleEnabled false", "set Cheats.m_isGodModeEnabled true", "press Alpha3", "press Space", "wait 8");
        Assert.Equal(0, CountersSystem.Deaths);
        Assert.All(Units(), u => Assert.True(u.IsFullHealth()));
    }
}
