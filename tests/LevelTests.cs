/*
 * Drives the example level through Level.Build and Level.Run and checks the exact lines printed.
 * These lines give the player's position, sprite, flip, alpha and possessed object, plus the stub
 * engine's lines for animator triggers, sounds, particles, activation, destruction and scene
 * loads. Every test calls Start first, because Build resets all engine and input state. Commands
 * are joined with ", " and fed in one at a time, so multi-step puzzles such as the filter, the axe
 * and the dam read as short scripts built from shared constants.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Command chains reused by later tests. Rock extends RockFromPile by taking the rock to the
    /// filter. Axe ends with E still held and BoutDeHache still touched, so the next command
    /// carries on from there.
    /// </summary>
    const string RockFromPile = "touch TasPierre, press e, release e, leave TasPierre";
    const string Fence = "touch Grillage1, press e, release e, leave Grillage1, touch FilterPlaceHolder, press e, release e, leave FilterPlaceHolder";
    const string Rock = RockFromPile + ", touch FilterPlaceHolder, press e, release e, leave FilterPlaceHolder";
    const string Axe = "touch Tuyau, press e, release e, leave Tuyau, touch BoutDeHache, press e, release e";

    /// <summary>
    /// Each call points standard output at a fresh writer and leaves it there, so a result holds
    /// only what its own action printed.
    /// </summary>
    static string Capture(Action act)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        act();
        return output.ToString();
    }

    static string Start() => Capture(Level.Build);

    static string Run(string script) => Capture(() =>
    {
        // Each command's result line comes after whatever the engine printed while running it.
        foreach (var command in script.Split(", "))
            Console.WriteLine(Level.Run(command));
    });

    [Fact]
    public void StartHidesFenceRocksAndDam()
    {
        Assert.Equal("FenceInWater: active False\nRocksInWater: active False\nDamInRiver: active False\n", Start());
    }

    [Fact]
    public void WalkMovesAtSpeedAndFacesTheWay()
    {
        Start();
        // Speed 5 over fifty 0.02 s frames gives x 5.00. With W also held, the stub input
        // normalizes the vector to about 0.707 each way, which adds 3.54 to both coordinates.
        Assert.Contains("Player at (5.00, 0.00), sprite side, flipX False", Run("press d, wait 1, release d"));
        Assert.Contains("Player at (8.54, 3.54)", Run("press d, press w, wait 1, release d, release w"));
        // Each key set is held for one frame, checked, then released, so the next case starts with
        // no key held.
        foreach (var (keys, facing) in new[] { ("d w", "up-diagonal, flipX False"), ("w", "up, flipX False"), ("a w", "up-diagonal, flipX True"),
            ("a", "side, flipX True"), ("a s", "down-diagonal, flipX True"), ("s", "down, flipX False"), ("d s", "down-diagonal, flipX False") })
        {
            var press = string.Join(", ", keys.Split(' ').Select(k => "press " + k));
            Assert.Contains("sprite " + facing, Run(press + ", wait 0.02"));
            Run(press.Replace("press", "release"));
        }
        Assert.Contains("sprite down, flipX False", Run("wait 0.02"));
    }

    [Fact]
    public void TouchPossessAndRelease()
    {
        Start();
        Assert.EndsWith("possessing none\n", Run("touch River, press e, release e, touch Bush, press e, release e, leave Bush"));
        // Possessing shows as alpha 0 and as the possessed object's name, while the player's
        // position stays where it was.
        Assert.Contains("Player: trigger TakePossession\nPlayer: sound enter\nPlayer at (0.00, 0.00), sprite down, flipX False, alpha 0, possessing Castor", Run("touch Castor, press e, release e"));
        Run("leave Castor, press d, wait 1, release d");
        Assert.Equal(5, GameObject.Find("Castor").transform.position.x, 3);
        Assert.Contains("Player: trigger ExitPossession\nPlayer: sound exit\nPlayer at (6.00, 1.00)", Run("press q, release q"));
        // Rocher is the solid collider, so this takes the collision path instead of the trigger
        // one.
        Assert.Contains("Player at (1.00, -4.00)", Run("touch Rocher, press e, release e, press q, release q, leave Rocher"));
        // Leaving before pressing E leaves nothing to possess.
        Assert.EndsWith("possessing none\n", Run("touch Castor, leave Castor, press e"));
    }

    [Fact]
    public void RockPileSpawnsAPossessedRock()
    {
        Start();
        Assert.Contains("Player: trigger TakePossession\nPlayer: sound enter\nCailloux smoke: particles\nPlayer at (0.00, 0.00), sprite down, flipX False, alpha 0, possessing Cailloux", Run("touch TasPierre, press e"));
        Assert.Same(GameObject.Find("Player").transform, GameObject.Find("Cailloux").transform.parent);
    }

    [Fact]
    public void AxePartsMakeTheAxeEitherWayRound()
    {
        foreach (var (carried, touched) in new[] { ("BoutDeHache", "Tuyau"), ("Tuyau", "BoutDeHache") })
        {
            Start();
            Assert.Contains($"Player smoke: particles\n{touched}: destroyed\n{carried}: destroyed\nPlayer at (0.00, 0.00), sprite down, flipX False, alpha 0, possessing HacheFinal",
                Run($"touch {carried}, press e, release e, leave {carried}, touch {touched}, press e"));
        }
    }

    [Fact]
    public void AxeCutsDownTheTree()
    {
        Start();
        Run(Axe);
        Assert.Contains("CutDownTree smoke: particles\nTronc_Partie2: destroyed\nHacheFinal: destroyed\nPlayer: trigger ExitPossession\nPlayer: sound exit\nPlayer at (0.00, 0.00), sprite down, flipX False, alpha 255, possessing none",
            Run("touch Tronc_Partie2, press e"));
    }

    [Fact]
    public void FilterTakesTheFenceBeforeTheRock()
    {
        Start();
        Run("touch FilterPlaceHolder");
        // With nothing possessed, the filter prints nothing besides the status line.
        Assert.Equal("Player at (0.00, 0.00), sprite down, flipX False, alpha 1, possessing none\n", Run("press e"));
        Run("release e, leave FilterPlaceHolder, " + RockFromPile + ", touch FilterPlaceHolder");
        Assert.Equal("Player: trigger Impossible\nPlayer at (0.00, 0.00), sprite down, flipX False, alpha 0, possessing Cailloux\n", Run("press e"));
        Run("release e, press q, release q, leave FilterPlaceHolder");
        Assert.Contains("Filtre smoke: particles\nFenceInWater: active True\nGrillage1: destroyed\nPlayer: trigger ExitPossession", Run(Fence));
        Assert.Contains("Filtre smoke: particles\nRocksInWater: active True\nCailloux: destroyed\nPlayer: trigger ExitPossession\nPlayer: sound exit\nRiver: trigger DecontaminateFilter", Run(Rock));
    }

    [Fact]
    public void BeaverAtTheBushBuildsTheDamAfterTheFilter()
    {
        Start();
        Run("touch Castor, press e, release e, leave Castor, touch Bush");
        Assert.Equal("Player: trigger Impossible\nPlayer at (0.00, 0.00), sprite down, flipX False, alpha 0, possessing Castor\n", Run("press e"));
        Run($"release e, press q, release q, leave Bush, {Fence}, {Rock}, touch Castor, press e, release e, leave Castor, touch Bush");
        // 2.98 s is 149 frames, one short of the 150 frames in three seconds, so no dam line may
        // appear yet. The test expects it on the next 0.02 s frame.
        var output = Run("press e, wait 2.98");
        Assert.Contains("Bush smoke: particles\nBush: active False\nPlayer: trigger ExitPossession\nPlayer: sound exit\nPlayer at (2.00, 2.00), sprite down, flipX False, alpha 255, possessing none", output);
        Assert.DoesNotContain("Dam", output);
        Assert.Contains("Dam smoke: particles\nDamInRiver: active True\n", Run("wait 0.02"));
    }

    [Fact]
    public void WheelAtTheValveEndsTheLevel()
    {
        Start();
        var wheel = GameObject.Find("Volant").transform;
        Assert.Contains("Contamination: trigger OK\nRiver: destroyed\nscene Jordan_Cinematics loaded\n", Run("touch Volant, press e, release e, leave Volant, touch Valve, press e"));
        // The wheel ends at the valve placeholder's (30, 3), as set in Build.
        Assert.Equal((30f, 3f), (wheel.position.x, wheel.position.y));
    }

    [Fact]
    public void EachEmitterPlaysForItsOwnEventThroughTheWholeChain()
    {
        Start();
        var output = Run($"{RockFromPile}, press q, release q, {Fence}, {Rock}, {Axe}, touch Tronc_Partie2, press e, release e, touch Castor, press e, release e, leave Castor, touch Bush, press e, release e, leave Bush, wait 3");
        // The expected emitter order across the whole chain is each rock pickup and each filter
        // use in turn, then the axe, the tree, the bush and the dam.
        Assert.Equal(new[] { "Cailloux", "Filtre", "Cailloux", "Filtre", "Player", "CutDownTree", "Bush", "Dam" },
            output.Split('\n').Where(line => line.EndsWith(" smoke: particles")).Select(line => line.Split(' ')[0]));
        Assert.Contains("scene Jordan_Cinematics loaded", Run("touch Volant, press e, release e, leave Volant, touch Valve, press e"));
    }
}
