// Plays the level scene as the example builds it, through the example's own commands.
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine keeps static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a new instance, so the constructor runs per test: it routes Console output into
/// log, where the Debug.Log lines of the ad calls and AudioSource land, and resets the saved keys
/// and platform that earlier tests may have changed.
/// </summary>
public class LevelTests
{
    readonly StringWriter log = new StringWriter();

    public LevelTests()
    {
        System.Console.SetOut(log);
        PlayerPrefs.SetInt("Level", 1);
        PlayerPrefs.SetInt("RemoveAds", 0);
        Application.platform = RuntimePlatform.LinuxPlayer;
    }

    /// <summary>
    /// Runs commands the way Main does but without printing Show, then returns the active
    /// LevelManager, which after a load is the newly built one.
    /// </summary>
    static LevelManager Do(params string[] commands)
    {
        foreach (string command in commands) Program.Command(command);
        return Object.FindObjectOfType<LevelManager>();
    }

    /// <summary>
    /// Looked up on each access, so they follow the scene most recently loaded.
    /// </summary>
    static BikeCamera Camera => Object.FindObjectOfType<BikeCamera>();
    static SpotList Spots => Object.FindObjectOfType<SpotList>();

    [Fact]
    public void StartSetsUpABikeLevel()
    {
        // Set first so the test shows that starting a level clears an earlier failure.
        GameManager.Instance.GameStatus = "Loose";
        LevelManager level = Do("level 1");
        GameObject bike = level.Vehicles[0];
        Assert.Equal(3, level.totalHurdle);
        Assert.Null(GameManager.Instance.GameStatus);
        Assert.True(level.Game_Elements.Timer.activeSelf);
        Assert.True(bike.activeSelf);
        Assert.Equal(level.Levels[0].SpawnPoint.position, bike.transform.position);
        Assert.Same(bike, Object.FindObjectOfType<bl_MiniMap>().m_Target);
        Assert.Same(bike.transform, Camera.target);
        Assert.Same(Spots.pelvis[0].transform, Camera.BikerMan);
        Assert.Equal("Drive the bike to the parking spot", level.ObjectiveInfoText.text);
        Assert.True(level.Levels[0].LevelObject.activeSelf);
        Assert.Equal(3, level.Objectives);
        Assert.Equal(90, level.LevelTime);
        Assert.True(level.Game_Elements.Instruction_Panel.activeSelf);
        Assert.Equal(level.Levels[0].Instruction, level.Game_Elements.InstructionText.text);
        Assert.Equal(0, Time.timeScale);
        Assert.True(AudioListener.pause);
        Assert.Contains("banner hidden", log.ToString());
        Assert.Contains("screen Current Level1", log.ToString());
    }

    [Theory]
    [InlineData(5, 1)]
    [InlineData(8, 2)]
    public void BikeLevelsSpawnTheirOwnBike(int number, int index)
    {
        LevelManager level = Do("level " + number);
        Assert.True(level.Vehicles[index].activeSelf);
        Assert.Equal(level.Levels[number - 1].SpawnPoint.position, level.Vehicles[index].transform.position);
        Assert.Same(level.Vehicles[index], Object.FindObjectOfType<bl_MiniMap>().m_Target);
        Assert.Same(Spots.pelvis[index].transform, Camera.BikerMan);
        Assert.Equal("Drive the bike to the parking spot", level.ObjectiveInfoText.text);
    }

    [Theory]
    [InlineData(3, "Operate the crane bringing the desired bike on the ground", true)]
    [InlineData(6, "Operate the crane bringing the highlighted bike on the ground", false)]
    [InlineData(9, "Operate the crane bringing the desired bike on the ground", true)]
    [InlineData(10, "Operate the crane bringing the highlighted bike on the ground", false)]
    public void CraneLevelsShowTheirFirstSpotAndTheCraneControls(int number, string info, bool timed)
    {
        LevelManager level = Do("level " + number);
        Assert.NotNull(GameObject.Find("Level" + number + "Spot1"));
        Assert.Null(GameObject.Find("Main Camera Bike"));
        Assert.Null(GameObject.FindGameObjectWithTag("bike"));
        Assert.True(level.TruckAnimControls[0].activeSelf);
        Assert.False(level.BikeControls[0].activeSelf);
        Assert.Equal(info, level.ObjectiveInfoText.text);
        Assert.Equal(timed, level.Game_Elements.Timer.activeSelf);
    }

    [Fact]
    public void HideInstructionResumesAndAStepShowsTheNextInstruction()
    {
        LevelManager level = Do("level 1", "HideInstruction");
        Assert.Equal(1, Time.timeScale);
        Assert.False(AudioListener.pause);
        Assert.False(level.Game_Elements.Instruction_Panel.activeSelf);
        Do("objective");
        Assert.Equal("<size=46>Now operate the crane bringing the highlighted spot on the ground</size>", level.instructionsText.text);
        Assert.Equal("Now operate the crane bringing the highlighted spot on the ground", level.ObjectiveInfoText.text);
        Assert.True(level.Game_Elements.Instruction_Panel.activeSelf);
        Assert.Equal(0, Time.timeScale);
    }

    [Theory]
    [InlineData(1, 2, "Park the bike in the crane")]
    [InlineData(3, 1, "Now take the bike to parking spot")]
    [InlineData(6, 1, "Now take the bike to parking spot")]
    [InlineData(6, 2, "Operate the crane bringing the highlighted bike on the ground")]
    [InlineData(6, 3, "Now take the bike to parking spot")]
    [InlineData(8, 1, "Now operate the crane bringing the highlighted spot on the ground")]
    [InlineData(8, 2, "Park the bike in the crane")]
    [InlineData(8, 3, "Now operate the crane adjusting bike to highlighted spot")]
    public void TheInstructionFollowsTheObjectivesLeft(int number, int steps, string text)
    {
        // steps objective commands run from the level's starting count, so the row (8, 3) checks
        // level 8's text with 4 - 3 = 1 objective left. Before any step instructionsText is still
        // null, since Label leaves text unset.
        LevelManager level = Do("level " + number);
        Assert.Null(level.instructionsText.text);
        for (int i = 0; i < steps; i++) Do("objective");
        Assert.Equal("<size=46>" + text + "</size>", level.instructionsText.text);
        Assert.Equal(text, level.ObjectiveInfoText.text);
    }

    [Fact]
    public void CountdownTicksInScaledTimeAndFailsTheLevelAtZero()
    {
        // wait 5 runs 40 frames at timeScale 0, so the countdown doesn't move. After
        // HideInstruction one 0.125 s frame is expected to take a second off (89, fill 89/90,
        // 01:29); wait 74 brings it to 15, where the countdown sound starts, and wait 15 to 0,
        // which fails the level, with the failed panel only after wait 2.
        LevelManager level = Do("level 1", "wait 5");
        Assert.Equal(90, level.LevelTime);
        Do("HideInstruction", "wait 0.1");
        Assert.Equal(89f / 90, level.TimeFill2.fillAmount);
        Assert.Equal("01:29", level.Game_Elements.Timer_txt.text);
        Assert.False(level.SFX_Elements.CoundDownSFX.activeSelf);
        Do("wait 74");
        Assert.Equal(15, level.LevelTime);
        Assert.True(level.SFX_Elements.CoundDownSFX.activeSelf);
        Do("wait 15");
        Assert.Equal(0, level.LevelTime);
        Assert.Equal("Loose", GameManager.Instance.GameStatus);
        Assert.False(level.SFX_Elements.CoundDownSFX.activeSelf);
        Do("wait 2");
        Assert.True(level.Game_Elements.LevelFailed.activeSelf);
    }

    [Fact]
    public void HurdlesAndCarsCostTheChancesUntilTheBikeStopsAndTheLevelFails()
    {
        // Each envHurdle or TrafficCar hit is expected to cost a chance and health (1, 0.7, 0.3,
        // 0), an Untagged one nothing. The velocity set before the last hit lets the test see the
        // bike stopped: zero velocity, asleep, kinematic. fillAmount is compared exactly as
        // floats.
        LevelManager level = Do("level 1", "HideInstruction", "hit envHurdle");
        Hurdlegetter hurdles = level.Vehicles[0].GetComponent<Hurdlegetter>();
        Assert.Equal(2, level.totalHurdle);
        Assert.Equal(0.7f, hurdles.HealthFill.fillAmount);
        Assert.True(hurdles.hurdleDialog.activeSelf);
        Assert.Equal("Avoid Hurdles. 2 chances left", hurdles.hurdletext.text);
        Do("wait 2");
        Assert.False(hurdles.hurdleDialog.activeSelf);
        Do("hit Untagged");
        Assert.Equal(2, level.totalHurdle);
        Do("hit TrafficCar");
        Assert.Equal(0.3f, hurdles.HealthFill.fillAmount);
        Assert.Equal("Avoid Hurdles. 1 chance left", hurdles.hurdletext.text);
        Rigidbody body = level.Vehicles[0].GetComponent<Rigidbody>();
        body.velocity = new Vector3 { x = 4 };
        Do("hit envHurdle");
        Assert.Equal(0, hurdles.HealthFill.fillAmount);
        Assert.Equal("Loose", GameManager.Instance.GameStatus);
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.True(body.IsSleeping());
        Assert.True(body.isKinematic);
        Assert.Contains("plays LevelFailedSFX", log.ToString());
        Do("wait 2");
        Assert.True(level.Game_Elements.LevelFailed.activeSelf);
        Assert.Contains("interstitial 3", log.ToString());
    }

    [Fact]
    public void LosingTheLastChanceWithNoObjectivesLeftCompletesTheLevel()
    {
        // Objectives is set to 0 directly, so when the third hit uses the last chance the level is
        // expected to complete rather than fail, with the bike left non-kinematic.
        LevelManager level = Do("level 1", "HideInstruction");
        level.Objectives = 0;
        Do("hit envHurdle", "hit envHurdle", "hit envHurdle", "wait 2");
        Assert.Null(GameManager.Instance.GameStatus);
        Assert.False(level.Vehicles[0].GetComponent<Rigidbody>().isKinematic);
        Assert.True(level.Game_Elements.LevelComplete.activeSelf);
    }

    [Fact]
    public void MeetingTheLastObjectiveCompletesTheLevelAndUnlocksTheNext()
    {
        // Level 1's three objectives are met one by one, with HideInstruction after each panel and
        // a second of play before the last. time is read right after completion, so an unchanged
        // LevelTime after wait 3 shows the countdown stopped; the complete panel only appears
        // during that wait.
        LevelManager level = Do("level 1", "HideInstruction", "objective", "HideInstruction", "objective", "HideInstruction", "wait 1", "objective");
        float time = level.LevelTime;
        Assert.False(level.SFX_Elements.Background_SFX.activeSelf);
        Assert.False(level.Vehicles[0].GetComponent<AudioSource>().enabled);
        Assert.True(level.SFX_Elements.FXAudioSource.enabled);
        Assert.Contains("plays LevelCompleteSFX", log.ToString());
        Assert.False(level.Game_Elements.LevelComplete.activeSelf);
        Do("wait 3");
        Assert.Equal(time, level.LevelTime);
        Assert.True(level.Game_Elements.LevelComplete.activeSelf);
        Assert.Equal(2, Preferences.Instance.Level);
        Assert.Contains("interstitial 4", log.ToString());
        Assert.Equal(0, Time.timeScale);
    }

    [Theory]
    [InlineData(2, 4)]
    [InlineData(10, 10)]
    public void CompletionUnlocksNothingBelowTheHighestLevelOrOnTheLast(int number, int unlocked)
    {
        // Set after the constructor's reset. Objectives is forced to 1 so one objective command
        // finishes the level: from level 2 with 4 unlocked nothing changes, and level 10 shows
        // FinalComplete instead of LevelComplete.
        Preferences.Instance.Level = unlocked;
        LevelManager level = Do("level " + number, "HideInstruction");
        level.Objectives = 1;
        Do("objective", "wait 2");
        Assert.Equal(unlocked, Preferences.Instance.Level);
        Assert.Equal(number == 10, level.Game_Elements.FinalComplete.activeSelf);
        Assert.Equal(number != 10, level.Game_Elements.LevelComplete.activeSelf);
    }

    [Fact]
    public void PauseAsksForAnAdAndFreezesAndResumeUndoesIt()
    {
        Do("level 1", "HideInstruction", "PauseGame");
        Assert.Contains("interstitial 2", log.ToString());
        Assert.Equal(0, Time.timeScale);
        Assert.True(AudioListener.pause);
        Do("ResumeGame");
        Assert.Equal(1, Time.timeScale);
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void NoInterstitialOnceAdsAreRemoved()
    {
        // Set after the constructor reset it, so no interstitial is expected from loading through
        // the pause.
        PlayerPrefs.SetInt("RemoveAds", 1);
        Do("level 1", "PauseGame");
        Assert.DoesNotContain("interstitial", log.ToString());
    }

    [Fact]
    public void RetryReloadsTheLevelAndStartsItOver()
    {
        LevelManager level = Do("level 1", "HideInstruction", "wait 2", "hit envHurdle");
        // level keeps the old LevelManager, whose loading screen is expected on; after the reload
        // FindObjectOfType gives a new one from the rebuilt scene, with chances and time back at 3
        // and 90.
        Do("RetryLevel");
        LevelManager again = Object.FindObjectOfType<LevelManager>();
        Assert.True(level.Game_Elements.LoadingScreen.activeSelf);
        Assert.NotSame(level, again);
        Assert.Equal(1, GameManager.Instance.CurrentLevel);
        Assert.Equal(3, again.totalHurdle);
        Assert.Equal(90, again.LevelTime);
    }

    [Fact]
    public void NextLevelLoadsTheNextLevelButNotPastTheLast()
    {
        LevelManager level = Do("level 1");
        Do("NextLevel");
        Assert.True(level.Game_Elements.LoadingScreen.activeSelf);
        Assert.Equal(2, GameManager.Instance.CurrentLevel);
        // Compared against the old scene's Levels[1], which the builder fills with the same text.
        // From level 10 NextLevel is expected to load nothing, so the same LevelManager stays
        // found and no loading screen shows.
        Assert.Equal(level.Levels[1].Instruction, Object.FindObjectOfType<LevelManager>().Game_Elements.InstructionText.text);
        level = Do("level 10");
        Do("NextLevel");
        Assert.Equal(10, GameManager.Instance.CurrentLevel);
        Assert.Same(level, Object.FindObjectOfType<LevelManager>());
        Assert.False(level.Game_Elements.LoadingScreen.activeSelf);
    }

    [Fact]
    public void MainMenuLoadsSceneOne()
    {
        LevelManager level = Do("level 1");
        // Index 1 has no registered builder, so the scene loads empty and only loadedLevel shows
        // the switch.
        Do("MainMenu");
        Assert.True(level.Game_Elements.LoadingScreen.activeSelf);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, true)]
    [InlineData(RuntimePlatform.LinuxPlayer, false)]
    public void BackOpensTheExitDialogOnAndroidOnly(RuntimePlatform platform, bool opens)
    {
        // Set after the constructor reset it; back holds Escape for one frame, and only on Android
        // is the exit dialog expected.
        Application.platform = platform;
        LevelManager level = Do("level 1", "back");
        Assert.Equal(opens, level.Game_Elements.GameExit.activeSelf);
    }
}
