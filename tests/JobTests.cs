// One test a job of ../shared/JOBS.md, through the scene the start builds, then the rules they rest on.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// xUnit makes a new instance for each test, so each test captures the console afresh and plays
    /// on a freshly built scene; the static state in PlayerLoop, Input and Console is why the
    /// assembly turns off parallel runs.
    /// </summary>
    public JobTests()
    {
        Console.SetOut(log);
        Game.Build();
    }

    static Results Results => GameObject.Find("ScoreText").GetComponent<Results>();
    static Text Score => GameObject.Find("ScoreText").GetComponent<Text>();
    static GameObject[] Dice => GameObject.FindGameObjectsWithTag("Dice");
    /// <summary>
    /// Counts whole lines that match exactly, so a "sound: delete all" line is not counted as
    /// "sound: delete".
    /// </summary>
    int Count(string line) => log.ToString().Split(Environment.NewLine).Count(l => l == line);

    // The top face is the face marker highest in the world.
    static int Top(GameObject die)
    {
        Transform top = null;
        foreach (Transform marker in die.transform) if (top == null || marker.position.y > top.position.y) top = marker;
        return int.Parse(top.name);
    }

    [Fact]
    public void AddDie()
    {
        // Sent directly, with no frame after it, so the clone is checked just as it appears.
        Game.diceButton.SendMessage("OnMouseDown");
        var die = Assert.Single(Dice);
        Assert.Equal("Dice(Clone)", die.name);
        Assert.Equal(new Vector3(1, 1.5f, -3.5f), die.transform.position);
        Assert.Equal(0, die.GetComponent<ThrowDice>().arrayPosition);
        Assert.Single(Results.diceOnBoard);
        Assert.Equal(1, Count("sound: click"));
        // Five seconds is 250 frames, after which the die is expected to rest on the table at
        // half-height 0.5.
        Game.Do("wait 5");
        Assert.Equal(0.5f, die.transform.position.y);
        Assert.True(die.GetComponent<Rigidbody>().velocity.magnitude < 0.2f);
        Assert.True(die.transform.position.z > -3.5f);
    }

    [Fact]
    public void ReadTotal()
    {
        Game.Do("add");
        Game.Do("add");
        // A 0 in a slot marks a die not yet read; TotalSkipsDeletedDiceAndWaitsForMovingOnes shows
        // that such a 0 holds the total at 0.
        Assert.Equal(new[] { 0, 0 }, Results.diceOnBoard);
        Game.Do("wait 6");
        Assert.Equal(Dice.Sum(Top).ToString(), Score.text);
        Assert.Equal(Dice.Select(Top), Results.diceOnBoard);
        Assert.InRange(Score.color.a, 0.49f, 0.52f);
    }

    [Fact]
    public void FreezeAndUnfreeze()
    {
        Game.Do("add");
        Game.Do("wait 4");
        var die = Game.Die(0);
        // A tap is a 0.1 s press; like any release before 1 s, it freezes the die.
        Game.Do("tap 0");
        var glow = GameObject.Find("Glow(Clone)");
        Assert.Equal(RigidbodyConstraints.FreezeAll, die.GetComponent<Rigidbody>().constraints);
        Assert.Equal(0.01f, glow.transform.position.y);
        Assert.Equal(0.2f, die.GetComponent<Renderer>().material.GetFloat("_EmissionLM"));
        Assert.Equal(1, Count("sound: freeze"));
        var position = die.transform.position;
        Game.Do("roll");
        Game.Do("shake");
        Game.Do("wait 3");
        // Under FreezeAll the stub's Step zeroes both velocities, so neither the roll nor the
        // shake moves the die.
        Assert.Equal(position, die.transform.position);
        Game.Do("tap 0");
        // One frame: a destroyed object leaves the scene only at the end of a Frame, so the glow
        // can still be found until then.
        Game.Do("wait 0.02");
        Assert.Null(GameObject.Find("Glow(Clone)"));
        Assert.Equal(RigidbodyConstraints.None, die.GetComponent<Rigidbody>().constraints);
        Assert.Equal(0f, die.GetComponent<Renderer>().material.GetFloat("_EmissionLM"));
        Assert.Equal(1, Count("sound: unfreeze"));
    }

    [Fact]
    public void DeleteOneDie()
    {
        Game.Do("add");
        Game.Do("add");
        Game.Do("wait 6");
        Game.Do("tap 0");
        // The tap has frozen die 0 first, so the hold must also take away its glow.
        Game.Do("hold 0");
        Assert.Equal(110, Results.diceOnBoard[0]);
        Assert.Equal(1, Count("sound: delete"));
        Assert.Null(GameObject.Find("Glow(Clone)"));
        var left = Assert.Single(Dice);
        Assert.Equal(Top(left).ToString(), Score.text);
    }

    [Fact]
    public void DeleteAllDice()
    {
        Game.Do("add");
        Game.Do("add");
        Game.Do("wait 0.2");
        Game.Do("wipe");
        Assert.Empty(Dice);
        Assert.Equal(new[] { 110, 110 }, Results.diceOnBoard);
        Assert.Equal(1, Count("sound: delete all"));
        // Wiping all dice is expected to play only the delete-all sound, with none for each die.
        Assert.Equal(0, Count("sound: delete"));
    }

    [Fact]
    public void RollAgain()
    {
        Game.Do("add");
        Game.Do("add");
        Game.Do("wait 5");
        var die = Game.Die(0);
        Game.Do("roll");
        Game.Do("wait 0.02");
        Assert.Equal(0, Results.diceOnBoard[0]);
        // A die deleted during the shake is pushed no more.
        Game.Do("hold 1");
        Game.Do("wait 10");
        Assert.Equal(Top(die).ToString(), Score.text);
        Assert.Equal(Top(die), Results.diceOnBoard[0]);
    }

    [Fact]
    public void ShakeToRoll()
    {
        Game.Do("add");
        Game.Do("add");
        Game.Do("wait 5");
        Game.Do("shake");
        // A split gives n + 1 pieces for n occurrences, so this expects the message twice.
        Assert.Equal(2, log.ToString().Split("Shake event detected").Length - 1);
        Assert.All(Dice, die => Assert.True(die.GetComponent<Rigidbody>().velocity.magnitude > 0.2f));
    }

    [Fact]
    public void QuitEndsTheStart()
    {
        // Main reads these lines; after "esc" the game is expected to quit, so the last "add"
        // stays unread and one die is left.
        Console.SetIn(new StringReader("add\nesc\nadd\n"));
        Game.Main();
        Assert.True(Application.quitting);
        Assert.Single(Dice);
    }

    [Fact]
    public void SceneStart()
    {
        Assert.Equal(-1, Screen.sleepTimeout);
        Assert.Equal(-4.5f, GameObject.Find("Left Wall").transform.position.x);
        Assert.Equal(4.5f, GameObject.Find("Right Wall").transform.position.x);
        Assert.NotEqual(Vector3.zero, Game.diceButton.GetComponent<Rigidbody>().angularVelocity);
        // At 1.9 s, or 95 frames, the logo is expected to be still visible, and faded after 0.2 s
        // more.
        Game.Do("wait 1.9");
        Assert.True(Game.logo.GetComponent<Renderer>().material.color.a > 0.01f);
        Game.Do("wait 0.2");
        Assert.True(Game.logo.GetComponent<Renderer>().material.color.a < 0.01f);
    }

    [Fact]
    public void CollisionSound()
    {
        Game.Do("add");
        Game.Do("wait 1");
        // One landing gives one collision sound, because the stub sends OnCollisionEnter only on
        // the frame a body first lands.
        Assert.Equal(1, log.ToString().Split(Environment.NewLine).Count(l => l.StartsWith("sound: collision")));
    }

    [Fact]
    public void TotalSkipsDeletedDiceAndWaitsForMovingOnes()
    {
        // Sets the slots by hand: 110 is skipped, giving 3 + 5 = 8; a 0 for a moving die makes the
        // total 0.
        Results.diceOnBoard = new[] { 3, 110, 5 };
        PlayerLoop.Frame();
        Assert.Equal("8", Score.text);
        Results.diceOnBoard = new[] { 3, 0, 5 };
        PlayerLoop.Frame();
        Assert.Equal(0, Results.totalresult);
    }

    [Fact]
    public void ReleaseBeforeOneSecondFreezesInsteadOfDeleting()
    {
        Game.Do("add");
        var die = Game.Die(0);
        // The press is sent by hand so that the release comes after 0.9 s, or 45 frames, just
        // under 1 s.
        die.SendMessage("OnMouseDown");
        Game.Do("wait 0.9");
        die.SendMessage("OnMouseUp");
        Game.Do("wait 1");
        Assert.Single(Dice);
        Assert.Equal(RigidbodyConstraints.FreezeAll, die.GetComponent<Rigidbody>().constraints);
    }

    [Fact]
    public void SteadyTiltIsNoShake()
    {
        // A steady tilt, unchanged through every frame, is expected to log no shake.
        Input.acceleration = new Vector3(0, 3, -1);
        Game.Do("add");
        Game.Do("wait 1");
        Assert.DoesNotContain("Shake event", log.ToString());
    }
}
