using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Modulator.PowerState;

/// <summary>
/// Each test builds the start's level and types commands into it; the sound device's lines are
/// read back. The scene and SoundManager.instance are static, so these tests of one class run
/// one at a time.
/// </summary>
public class GameTests
{
    private readonly Level level = new Level();
    private readonly StringWriter sounds = new StringWriter();

    public GameTests()
    {
        Console.SetOut(sounds);
        Console.SetError(TextWriter.Null);
    }

    private Modulator A => level.modulators[0];

    private void Run(params string[] lines) => Array.ForEach(lines, level.Run);

    private int Plays(string clip) => sounds.ToString().Split("play " + clip + " ").Length - 1;

    private string Screen() => level.analyzer.GetComponent<SpriteRenderer>().sprite.name;

    private static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

    private static void AssertAt(float x, float y, Vector3 position)
    {
        Assert.Equal(x, position.x, 2);
        Assert.Equal(y, position.y, 2);
    }

    private static void AssertPipe(Modulator modulator, params float[] points)
    {
        for (int i = 0; i < 3; i++)
        {
            AssertAt(points[2 * i], points[2 * i + 1], modulator.GetComponent<LineRenderer>().GetPosition(i));
        }
    }

    private static void AssertLooks(Modulator modulator, Modulator.PowerState state, string colour)
    {
        Assert.Equal(state, modulator.currentState);
        Assert.Equal("modulator" + colour, modulator.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("pipeLine" + colour, modulator.GetComponent<LineRenderer>().material.name);
    }

    private void AssertPutDownAt(float x, float y)
    {
        AssertAt(x, y, A.transform.position);
        Assert.Equal(1, Plays("putDown"));
        Assert.Equal("Default", A.GetComponent<SpriteRenderer>().sortingLayerName);
    }

    [Fact]
    public void WalkingMovesBySpeedTimesTimeWithAFootstepEveryInterval()
    {
        Run("right 10");
        AssertAt(1, 0, level.player.transform.position);
        Assert.Equal(1, Plays("footsteps"));
        Run("up left 10");
        AssertAt(1 - 0.707f, 0.707f, level.player.transform.position);
        Assert.Equal(2, Plays("footsteps"));
        Run("wait 30");
        Assert.Equal(2, Plays("footsteps"));
    }

    [Fact]
    public void ZBesideAnItemPicksItUp()
    {
        Run("right 21", "z", "up 10");
        AssertAt(2.85f, 1, A.transform.position);
        Assert.Equal(1, Plays("hold"));
        Assert.Equal("Character", A.GetComponent<SpriteRenderer>().sortingLayerName);
    }

    [Fact]
    public void ZAgainPutsTheItemDownWhereItIs()
    {
        Run("right 21", "z", "up 10", "z", "up 10");
        AssertPutDownAt(2.85f, 1);
    }

    [Fact]
    public void ItemCarriedOverAnotherAndOffIsStillPutDown()
    {
        Run("right 21", "z", "left 70", "z", "right 10");
        AssertPutDownAt(-4.15f, 0);
    }

    [Fact]
    public void KeysDoNothingAwayFromItemsAndXNothingWhileHolding()
    {
        Run("z", "x");
        Assert.Equal(0, Plays("hold"));
        Assert.False(level.player.interacting);
        Run("right 21", "z", "x");
        Assert.Equal("Character", A.GetComponent<SpriteRenderer>().sortingLayerName);
        Assert.False(level.player.interacting);
    }

    [Fact]
    public void EmitterWaitsItsDelayThenPulsesFadingInAndOut()
    {
        AudioSource source = level.blueEmitter.GetComponent<AudioSource>();
        Run("up right 40");
        Assert.False(level.blueEmitter.GetIsEmitting());
        Run("wait 15");
        Assert.True(level.blueEmitter.GetIsEmitting());
        Assert.InRange(source.volume, 0.05f, 0.15f);
        Run("wait 50");
        Assert.True(level.blueEmitter.GetIsEmitting());
        Assert.Equal(0.5f, source.volume, 1);
        Run("wait 50");
        Assert.False(level.blueEmitter.GetIsEmitting());
        Assert.InRange(source.volume, 0.3f, 0.45f);
        Run("wait 50");
        Assert.False(level.blueEmitter.GetIsEmitting());
        Assert.Equal(0, source.volume);
        Run("wait 50");
        Assert.True(level.blueEmitter.GetIsEmitting());
    }

    [Fact]
    public void WalkingIntoAnEmitterMakesItAudibleAndOutSilencesIt()
    {
        AudioSource pink = level.pinkEmitter.GetComponent<AudioSource>();
        Run("up left 40", "wait 80");
        Assert.Equal(0.5f, pink.volume, 1);
        Assert.Equal(0, level.blueEmitter.GetComponent<AudioSource>().volume);
        Run("down 40", "wait 150");
        Assert.True(level.pinkEmitter.GetIsEmitting());
        Assert.Equal(0, pink.volume);
    }

    [Fact]
    public void ModulatorTakesTheColourOfTheEmitterItRestsInWhileItEmits()
    {
        Run("right 21", "z", "up 40", "z");
        AssertLooks(A, BLUE, "Blue");
        level.blueEmitter.soundType = SoundEmitter.SoundType.GREEN;
        Run("wait 1");
        AssertLooks(A, GREEN, "Green");
        level.blueEmitter.soundType = SoundEmitter.SoundType.PINK;
        Run("wait 1");
        AssertLooks(A, RED, "Red");
        Run("wait 100");
        AssertLooks(A, BLANK, "Blank");
        Run("wait 100", "z", "down 20");
        Assert.True(level.blueEmitter.GetIsEmitting());
        AssertLooks(A, BLANK, "Blank");
    }

    [Fact]
    public void XDragsThePipeUntilXAgainAndPickingUpPullsItBack()
    {
        Run("right 21", "x", "wait 39");
        Assert.Equal(3, Plays("stretchSound"));
        Run("down 20", "z");
        AssertPipe(A, 3, 0, 3, -2, 2.1f, -2);
        AssertAt(2.1f, -2, A.pipeEnd.transform.position);
        Assert.Equal(0, Plays("hold"));
        Run("x");
        int stretches = Plays("stretchSound");
        Run("wait 30", "up 20");
        Assert.Equal(stretches, Plays("stretchSound"));
        AssertAt(2.1f, -2, A.pipeEnd.transform.position);
        Run("z");
        AssertPipe(A, 3, 0, 3, 0, 3, 0);
        AssertAt(2.85f, 0, A.pipeEnd.transform.position);
    }

    [Fact]
    public void PipeEndOnAReceiverFeedsItsSlotUntilItLeaves()
    {
        Run("wait 1");
        A.ChangePowerState(GREEN);
        level.analyzer.setReceiverState(0, RED);
        Run("right 21", "x", "down 40", "left 11");
        Assert.Equal("analyzerGold", Screen());
        Run("left 10");
        Assert.Equal("analyzerRed", Screen());
    }

    [Fact]
    public void AnalyzerMixesTheTwoSlotsInEitherOrder()
    {
        Run("wait 1");
        var mixes = new[] { (BLANK, BLANK, "Blank"), (BLUE, BLANK, "Blue"), (GREEN, BLANK, "Green"), (RED, BLANK, "Red"), (BLUE, RED, "Purple"), (BLUE, GREEN, "Cyan"), (GREEN, RED, "Gold") };
        foreach ((Modulator.PowerState one, Modulator.PowerState other, string colour) in mixes)
        {
            level.analyzer.setReceiverState(0, one);
            level.analyzer.setReceiverState(1, other);
            Assert.Equal("analyzer" + colour, Screen());
            level.analyzer.setReceiverState(0, other);
            level.analyzer.setReceiverState(1, one);
            Assert.Equal("analyzer" + colour, Screen());
        }
    }

    [Fact]
    public void SoundManagerStaysOneAndGivesEachSoundItsOwnSource()
    {
        SoundManager second = new GameObject("Second sound manager").AddComponent<SoundManager>();
        Run("wait 1");
        Assert.True(second == null);
        SoundManager manager = SoundManager.instance;
        Assert.Same(level.soundManager, manager);
        manager.minPitch = 1.5f;
        manager.maxPitch = 1.6f;
        manager.PlaySound(Clip("short", 0.1f), true);
        manager.PlaySound(Clip("long", 0.5f), false);
        Assert.InRange(manager.GetComponent<AudioSource>().pitch, 1.5f, 1.6f);
        Run("wait 10");
        Assert.Equal("long", manager.GetComponent<AudioSource>().clip.name);
        Assert.Equal(1, manager.GetComponent<AudioSource>().pitch);
        Run("wait 20");
        Assert.Null(manager.GetComponent<AudioSource>());
    }

    [Fact]
    public void SoundBelowPitchOneKeepsItsSourceUntilItHasPlayed()
    {
        Run("wait 1");
        level.soundManager.PlaySound(Clip("slow", 0.2f), 0.5f, 1);
        Run("wait 15");
        Assert.NotNull(level.soundManager.GetComponent<AudioSource>());
        Run("wait 10");
        Assert.Null(level.soundManager.GetComponent<AudioSource>());
    }
}
