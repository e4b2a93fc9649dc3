// The game's jobs, run through the scene of example/ and its typed commands.
using FormattableString = System.FormattableString;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance for each Fact, so the constructor reloads the game before every
/// test; because the game lives in statics, the assembly attribute runs tests one at a time.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        // Each test is a new start of the program, whose statics begin at zero.
        ScoreScript.score = 0;
        Game.Load(1);
    }

    static Transform Player => Game.manager.player.transform;
    static T[] All<T>() where T : class => Object.FindObjectsOfType<T>();
    /// <summary>
    /// Returns the first run of non-space characters after name=, or an empty string when nothing
    /// matches; for example, Field("state=Menu bullets=3", "bullets") gives "3".
    /// </summary>
    static string Field(string status, string name) => Regex.Match(status, name + "=(\\S*)").Groups[1].Value;

    /// <summary>Holds the move or aim stick toward a direction on the ground.</summary>
    static void Hold(string stick, Vector3 d) => Game.Run(FormattableString.Invariant($"{stick} {d.x:F3} {d.z:F3}"));

    /// <summary>Aims at a point on the ground for one shot, then lets go.</summary>
    static void ShootAt(Vector3 at)
    {
        // The aim vector is the raw offset to the target, so its length is the distance, not 1.
        Hold("aim", at - Player.position);
        Game.Run("wait 0.05");
        // Releasing the stick after 0.05 s keeps the shot to that short hold.
        Game.Run("aim 0 0");
    }

    [Fact]
    public void MenuAtStartThenStartPauseAndResume()
    {
        var status = Game.Status();
        Assert.Contains("state=Menu panel=UIMainMenu music=menu", status);
        // A second manager is added to show that it leaves the first in charge: the carrot count
        // does not change and access still points at Game.manager.
        new GameObject("GAMEMANAGER").AddComponent<GAMEMANAGER>();
        Assert.Equal(Field(status, "carrots"), Field(Game.Run("wait 2"), "carrots"));
        Assert.Same(Game.manager, GAMEMANAGER.access);
        Assert.Contains("state=Playing panel=UIPlaying music=game", Game.Run("start"));
        Assert.Contains("state=Paused", Game.Run("pause"));
        Assert.Contains("state=Playing", Game.Run("pause"));
    }

    [Fact]
    public void MovingCarriesThePlayerAlongTheStickOnTheGround()
    {
        Game.Run("start");
        Game.Run("move 1 0");
        Game.Run("wait 1");
        // About six units in one second of holding the stick, staying on the ground at y near 0
        // and facing +x.
        Assert.InRange(Player.position.x, 5.5f, 6.5f);
        Assert.InRange(Player.position.y, -0.05f, 0.05f);
        Assert.InRange(Player.position.z, -0.01f, 0.01f);
        Assert.True(Player.forward.x > 0.99f);
    }

    [Fact]
    public void ShotsFireAtTheFireRateAndLandedShotsGrowIntoChasingEnemies()
    {
        Game.Run("start");
        Game.Run("aim 0 1");
        // Three bullets in one second of aiming is the fire rate this test pins down; one second
        // after release, all have landed as three enemies.
        Assert.Equal("3", Field(Game.Run("wait 1"), "bullets"));
        Game.Run("aim 0 0");
        Game.Run("wait 1");
        var enemies = All<EnemyMovement>();
        Assert.Equal(3, enemies.Length);
        Assert.Empty(All<BulletScript>());
        float before = enemies[0].transform.position.z;
        Game.Run("wait 1.5");
        // The enemy moves more than one unit toward -z within 1.5 s.
        Assert.True(enemies[0].transform.position.z < before - 1);
    }

    [Fact]
    public void AShotEnemyIsRemovedAndAnEnemyThatReachesThePlayerKillsIt()
    {
        Game.Run("start");
        ShootAt(new Vector3(0, 0, 6));
        Game.Run("wait 1.3");
        var enemy = All<EnemyMovement>().Single();
        ShootAt(enemy.transform.position);
        Game.Run("wait 0.2");
        Assert.True(enemy == null);
        // Killing the enemy leaves a single explosion effect and moves the shaking camera off its
        // rest position.
        Assert.Single(All<FX>(), fx => fx.name == "FXEXPLOSION");
        Assert.NotEqual(Vector3.zero, Object.FindObjectOfType<ScreenShake>().transform.localPosition);

        Game.Run("wait 0.2");
        ShootAt(new Vector3(6, 0, 0));
        // The enemy grown from the shot at (6, 0, 0) reaches the player within five seconds and
        // ends the game; the enemy count then stays fixed.
        var status = Game.Run("wait 5");
        Assert.Contains("state=GameOver panel=UIGameOver music=gameover", status);
        Assert.Contains("alive=false", status);
        Assert.Equal(Field(status, "enemies"), Field(Game.Run("wait 1"), "enemies"));
    }

    [Fact]
    public void AShotCarrotIsStunnedAndPickedUpForAPoint()
    {
        Game.Run("start");
        var carrot = All<CarrotScript>().OrderBy(c => (c.transform.position - Player.position).sqrMagnitude).First();
        var agent = carrot.GetComponent<NavMeshAgent>();
        // Each step walks toward the carrot and shoots only within six units; the bound of 100
        // steps keeps the test finite if the carrot is never stunned.
        for (int i = 0; i < 100 && agent.enabled; i++)
        {
            var d = carrot.transform.position - Player.position;
            if (d.magnitude < 6)
                ShootAt(carrot.transform.position);
            Hold("move", d.normalized);
            Game.Run("wait 0.1");
        }
        Assert.False(agent.enabled);
        for (int i = 0; i < 50 && ScoreScript.score == 0; i++)
        {
            var d = carrot.transform.position - Player.position;
            Hold("move", d.normalized);
            Game.Run("wait 0.05");
        }
        Assert.Equal(1, ScoreScript.score);
        Assert.True(agent.enabled);
        // Picking up the carrot scores one point, re-enables its agent and makes its body
        // kinematic.
        Assert.True(carrot.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void TheRoundEndsInVictoryWithTheScoreCountingUp()
    {
        Game.Run("start");
        // The score is set directly so the count-up has something to show.
        ScoreScript.score = 2;
        // The round lasts 60 seconds: still Playing at 59.9 s, Victory at 60.0 s; the score text
        // then reads 1 at 0.5 s, reaches 2 by 1.5 s and holds there.
        Assert.Contains("state=Playing", Game.Run("wait 59.9"));
        Assert.Contains("state=Victory panel=UIScore", Game.Run("wait 0.1"));
        Assert.Equal("1", Field(Game.Run("wait 0.5"), "scoretext"));
        Assert.Equal("2", Field(Game.Run("wait 1"), "scoretext"));
        Assert.Equal("2", Field(Game.Run("wait 2"), "scoretext"));
    }

    [Fact]
    public void TheCameraFollowsThePlayer()
    {
        Game.Run("start");
        // (0.6, 0.8) has length 1, a full diagonal push; the rig must end at the player plus (0,
        // 12, -8).
        Game.Run("move 0.6 0.8");
        Game.Run("wait 1");
        var rig = Object.FindObjectOfType<CameraController>().transform;
        Assert.True((rig.position - Player.position - new Vector3(0, 12, -8)).magnitude < 0.01f);
    }

    [Fact]
    public void AnEffectRemovesItselfOncePlayed()
    {
        Game.Run("start");
        ShootAt(new Vector3(0, 0, 6));
        var fx = All<FX>().Single(f => f.name == "FXSHOOT");
        Game.Run("wait 0.4");
        // The FX passes through its implicit bool conversion: still present after 0.4 s and gone
        // after 0.6 s, which brackets its removal.
        Assert.True(fx);
        Game.Run("wait 0.2");
        Assert.False(fx);
    }

    [Fact]
    public void RestartGoesBackToTheMenuForANewRound()
    {
        Game.Run("start");
        Game.Run("wait 60");
        Assert.Contains("state=Menu panel=UIMainMenu music=menu", Game.Run("restart"));
        Game.Run("start");
        Assert.Contains("state=Playing", Game.Run("wait 1"));
    }

    [Fact]
    public void StartCountsOnlyInTheMenuAndPauseOnlyInPlay()
    {
        // Pause does nothing in the menu, start does nothing while paused, and an unknown command
        // prints the help text followed by the status.
        Assert.Contains("state=Menu", Game.Run("pause"));
        Game.Run("start");
        Game.Run("pause");
        Assert.Contains("state=Paused", Game.Run("start"));
        var help = Game.Run("jump");
        Assert.StartsWith("commands:", help);
        Assert.Contains("state=Paused", help);
    }

    [Fact]
    public void OnlyAStunnedCarrotIsPickedUp()
    {
        Game.Run("start");
        // A carrot set on the player without being shot first scores nothing.
        All<CarrotScript>()[0].transform.position = Player.position;
        Game.Run("wait 0.05");
        Assert.Equal(0, ScoreScript.score);
    }

    [Fact]
    public void AimUnderTheThresholdFiresNothing()
    {
        Game.Run("start");
        // A stick of length about 0.099 (0.07 on each axis) counts as released, so a full second
        // fires no bullets.
        Game.Run("aim 0.07 0.07");
        Assert.Equal("0", Field(Game.Run("wait 1"), "bullets"));
    }
}
