/*
 * Drives the puzzle game through its menus, rounds, bonuses and settings, then checks the result
 * in the game controller's fields, in PlayerPrefs and in the lines the game prints to the console.
 * The constructor clears PlayerPrefs and sends console output into a new StringWriter, so each
 * test starts as a first launch with an empty log. The helpers build on each other: Open prepares
 * a save and opens the game, Round clicks a button and waits, Solve drags parts 1 to 4 onto
 * targets of the same name, and SolveLevel plays five solved puzzles in a row. Parallel test runs
 * are turned off because the engine's scene and the console are static and shared between tests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Collects every line the game prints; InOrder and the Contains checks search this text.
    /// </summary>
    StringWriter output = new StringWriter();

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Console.SetOut(output);
    }

    static GameCtrl Game
    {
        get { return Play.gameScr; }
    }

    /// <summary>
    /// A savedLevel of 0 writes no PlrLevel key, so the game finds no save; the first test relies
    /// on this to check that the key gets created. The game type is set only after Play.Open has
    /// made the controller.
    /// </summary>
    static void Open(int savedLevel = 0, GameType gameType = GameType.Demo)
    {
        if (savedLevel > 0)
        {
            PlayerPrefs.SetInt("PlrLevel", savedLevel);
        }
        Play.Open();
        Game.gameType = gameType;
        Play.Wait(0.1f);
    }

    /// <summary>
    /// Returns the name of the puzzle shown after the click and the wait.
    /// </summary>
    static string Round(string button = "Start")
    {
        Play.Click(button);
        Play.Wait(12);
        return Game.puzleScr.name;
    }

    static string Solve(string button)
    {
        string puzle = Round(button);
        foreach (string part in new[] { "1", "2", "3", "4" })
        {
            Play.Drag(part, part);
        }
        Play.Wait(5);
        return puzle;
    }

    /// <summary>
    /// Plays a whole level: the first puzzle comes from Start, the other four from Continue, and
    /// the last Continue leaves the final solved screen.
    /// </summary>
    static void SolveLevel()
    {
        Solve("Start");
        for (int i = 0; i < 4; i++)
        {
            Solve("Continue");
        }
        Play.Click("Continue");
    }

    static GameObject Sector(string name)
    {
        return Array.Find(GameObject.FindGameObjectsWithTag("Sector"), sector => sector.name == name);
    }

    /// <summary>
    /// Sums the x and y differences, so two points count as near when that sum is below 0.01; z is
    /// ignored.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b)
    {
        return Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y) < 0.01f;
    }

    /// <summary>
    /// Each search starts where the previous match ended, so the lines must appear in the given
    /// order, with other text allowed between them. A line listed twice needs two separate
    /// occurrences in the output.
    /// </summary>
    void InOrder(params string[] lines)
    {
        int at = 0;
        foreach (string line in lines)
        {
            at = output.ToString().IndexOf(line, at);
            Assert.True(at >= 0, line + " is not printed in its place");
            at += line.Length;
        }
    }

    [Fact]
    public void FirstStartSavesLevelZeroShowsDemoMenuAndPlaysMusic()
    {
        Open();
        InOrder("sound: music", "Start: Start game Novice");
        Assert.True(PlayerPrefs.HasKey("PlrLevel"));
        Assert.True(Game.fullVersion.activeInHierarchy);
    }

    [Fact]
    public void LevelPanelsShowStatusOfSavedLevel()
    {
        Open(2);
        Assert.Equal(new[] { "Completed", "Completed", "Progress", "Blocked", "Blocked" }, Array.ConvertAll(Game.levelScr, level => level.statusText.text));
    }

    [Fact]
    public void RoundShowsLevelPuzzleDispersesPartsAndRunsTimer()
    {
        Open();
        string puzle = Round();
        Play.Wait(2);
        InOrder("head: Please note image", "head: !!! BANG !!!", "head: Start round!", "head: Timer 00:01");
        // The characters after the first five are the puzzle's number; level zero uses numbers 0
        // to 4, and level one uses 5 to 9, as checked later.
        Assert.InRange(int.Parse(puzle.Substring(5)), 0, 4);
        foreach (PartCtrl part in Game.puzleScr.partScr)
        {
            Assert.Contains(Game.puzleScr.points, point => Near(point.position, part.transform.position));
        }
    }

    [Fact]
    public void PartOnWrongSectorOffBoardAndOwnSector()
    {
        Open();
        Round();
        Play.Drag("1", "2");
        Play.Drag("1", "off");
        Play.Drag("1", "1");
        Play.Wait(1);
        // Penalties and rewards in order: a wrong sector costs 3, a drop off the board costs 1,
        // and the part's own sector gives 5.
        InOrder("sound: wrong sector", "message: -3", "sound: miss", "message: -1", "sound: hit", "message: +5");
        Assert.True(Near(Sector("1").transform.position, Game.puzleScr.partScr[0].transform.position));
    }

    [Fact]
    public void SolvedPuzzleShowsAndSavesScoresThenContinueGivesNextPuzzle()
    {
        Open();
        string first = Solve("Start");
        int score = PlayerPrefs.GetInt("TotalScore");
        Assert.Equal("Round time: " + PlayerPrefs.GetFloat("TotalTime").ToString("f2"), Game.roundTimeText.text);
        Assert.Equal("Round score: " + score, Game.roundScoreText.text);
        Assert.Equal("Total score: " + score, Game.totalScoreText.text);
        Assert.InRange(score, 60, 80);
        Assert.NotEqual(first, Round("Continue"));
    }

    [Fact]
    public void TimeUpSendsPartsHomeAndRestartGivesSamePuzzle()
    {
        Open();
        string puzle = Round();
        // Once the round time has run out, every part is back on the sector that bears its name.
        Play.Wait(63);
        foreach (PartCtrl part in Game.puzleScr.partScr)
        {
            Assert.True(Near(Sector(part.name).transform.position, part.transform.position));
        }
        Play.Wait(4);
        Assert.Contains("head: You have failed...", output.ToString());
        // Restart gives the same puzzle again, whereas Continue after a win gives a different one.
        Assert.Equal(puzle, Round("Restart"));
    }

    [Fact]
    public void LevelUpIsSavedAndMenuLoadsNextLevel()
    {
        Open();
        SolveLevel();
        Assert.StartsWith("Your status upgraded to: 1\n", Game.messageLevel.text);
        Assert.Equal(1, PlayerPrefs.GetInt("PlrLevel"));
        Play.Click("Menu");
        Assert.Equal("Start game Amateur", Game.startButton.text);
        Assert.Equal(new[] { "Completed", "Progress" }, new[] { Game.levelScr[0].statusText.text, Game.levelScr[1].statusText.text });
        Assert.InRange(int.Parse(Round().Substring(5)), 5, 9);
    }

    [Fact]
    public void DemoEndOffersFullVersion()
    {
        Open(1);
        SolveLevel();
        Assert.StartsWith("Your game demo version...", Game.messageFinal.text);
        Assert.Equal("FullVersion", Game.lbButton.name);
        // The alpha is read before and after a short wait, so a change shows that the full-version
        // button text is animating.
        float alpha = Game.fullVersBtnText.color.a;
        Play.Wait(0.3f);
        Assert.True(Game.fullVersBtnText.gameObject.activeInHierarchy);
        Assert.NotEqual(alpha, Game.fullVersBtnText.color.a);
        Assert.Empty(Game.lbScr.ToListHighToLow());
    }

    [Fact]
    public void FullGameEndAddsScoreToLeaderBoardHighestFirst()
    {
        Open(4, GameType.Full);
        Game.lbScr.AddScore("1", 5);
        Game.lbScr.AddScore("2", 100000);
        SolveLevel();
        int total = PlayerPrefs.GetInt("TotalScore");
        Assert.StartsWith("The game is finished!\nYour total game score: " + total + "\n", Game.messageFinal.text);
        Play.Click("LiderBoard");
        string row = " score .......... ";
        // Expected board: the player's own line, then the three players ordered from high to low,
        // with the new total placed between 100000 and 5.
        Assert.Equal("Your" + row + total + "\nPlr 1" + row + "100000\nPlr 2" + row + total + "\nPlr 3" + row + "5", Game.messageLb.text);
    }

    [Fact]
    public void IdlePlayerIsShownAFreePartAndItsSector()
    {
        Open();
        Round();
        Play.Drag("1", "1");
        Play.Wait(5.5f);
        // The hint marker helpers[1] sits on a part that is still free, and helpers[2] sits on
        // that part's sector. One second later, helpers[1] is back at helpers[0].
        GameObject part = Array.Find(GameObject.FindGameObjectsWithTag("Part"), free => Near(free.transform.position, Game.helpers[1].position));
        Assert.Equal(Sector(part.name).transform.position, Game.helpers[2].position);
        Assert.Contains("hint: drag " + part.name, output.ToString());
        Play.Wait(1);
        Assert.Equal(Game.helpers[0].position, Game.helpers[1].position);
    }

    [Fact]
    public void PauseStopsTimerUntilResumed()
    {
        Open();
        Round();
        Play.Click("Pause");
        string stopped = Game.headText.text;
        Play.Wait(3);
        Assert.True(Game.pauseMenu.activeSelf);
        Assert.Equal(stopped, Game.headText.text);
        Play.Click("Pause");
        Play.Wait(2);
        Assert.False(Game.pauseMenu.activeSelf);
        Assert.NotEqual(stopped, Game.headText.text);
    }

    [Fact]
    public void FreezeHalvesTimerSpeedAndIsRefusedWhileFrozenOrSpent()
    {
        Open();
        Round();
        float before = Game.timerScr.curRoundTime;
        Play.Click("Freeze");
        // The second click comes while the first freeze is still running, so it is refused and
        // only one bonus is spent.
        Play.Click("Freeze");
        Assert.Equal(1, Game.bonuses[0].bonusSum);
        Play.Wait(3.6f);
        Assert.InRange(Game.timerScr.curRoundTime - before, 0.015f, 0.025f);
        Play.Wait(1.5f);
        // This click, made after the first freeze has ended, spends the last bonus; the click at
        // 544 is then refused because none are left.
        Play.Click("Freeze");
        Play.Wait(5.5f);
        Play.Click("Freeze");
        Assert.Equal(0, Game.bonuses[0].bonusSum);
        Assert.True(Game.timerScr.freezeOrder);
    }

    [Fact]
    public void ProtectCancelsPenaltiesAndMultiplierRaisesHitsForTheirTime()
    {
        Open();
        Round();
        Play.Click("Protect");
        Play.Click("Multiplier");
        Play.Drag("1", "2");
        Play.Drag("1", "off");
        // While Protect is active, the off-board drop prints no -1 and the wrong sector prints no
        // -3. The hit pays +10 under the multiplier. After the five-second wait, both effects have
        // ended, so the next wrong sector costs -3 and the next hit pays +5.
        Play.Drag("1", "1");
        Play.Wait(5);
        Play.Drag("2", "3");
        Play.Drag("2", "2");
        InOrder("sound: wrong sector", "sound: miss", "message: +10", "message: -3", "message: +5");
        Assert.DoesNotContain("message: -1", output.ToString());
    }

    [Fact]
    public void MusicAndSoundSettingsAreKeptForNextStart()
    {
        Open();
        Play.Click("Music");
        Play.Click("Sound");
        Assert.Equal(new[] { "Off", "Off" }, new[] { PlayerPrefs.GetString("Music"), PlayerPrefs.GetString("Sound") });
        output.GetStringBuilder().Clear();
        Play.Open();
        Play.Wait(0.1f);
        // Both settings were saved as Off, so the reopened game plays no sound at all.
        Assert.DoesNotContain("sound:", output.ToString());
        Play.Click("Music");
        Round();
        // Music is back on but effects stay off, so the music is the only sound line printed
        // during the round.
        Assert.Equal(new[] { "sound: music" }, Array.FindAll(output.ToString().Split('\n'), line => line.StartsWith("sound:")));
        Assert.Equal("On", PlayerPrefs.GetString("Music"));
    }

    [Fact]
    public void FullVersionOpensItsAddress()
    {
        Open();
        Play.Click("FullVersion");
        Assert.Contains("open: " + Game.fullVersUrl, output.ToString());
    }
}
