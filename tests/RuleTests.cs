using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the gameplay rests on.
public class RuleTests
{
    [Fact]
    public void ThePathGraphCallsNumberFindConnectAndDeleteNodes()
    {
        var paths = new GameObject("Paths").AddComponent<PathManager>();
        paths.transform.position = new Vector3(100, 0, 0);
        foreach (var x in new[] { 0f, 10f, 20f })
            paths.pathNodes.Add(new PathNode(new Vector3(x, 0, 0), paths.GetNextNodeUniqueId()));
        var (a, b, c) = (paths.pathNodes[0], paths.pathNodes[1], paths.pathNodes[2]);
        Assert.Equal(new[] { 0, 1, 2 }, paths.pathNodes.Select(n => n.id));
        Assert.Same(b, paths.GetNodeById(1));
        Assert.Null(paths.GetNodeById(3));
        Assert.Same(b, paths.GetNearestNode(new Vector3(108, 0, 1)));

        paths.ConnectNodes(a, b, false);
        paths.ConnectNodes(b, c, true);
        paths.ConnectNodes(a, b, true);
        Assert.Equal(new[] { 1 }, a.NextNodeIds);
        Assert.Equal(new[] { 2, 0 }, b.NextNodeIds);
        Assert.Equal(new[] { 1 }, c.NextNodeIds);

        paths.DeleteNode(b);
        Assert.Equal(new[] { 2 }, a.NextNodeIds);
        Assert.Equal(new[] { 0 }, c.NextNodeIds);
        Assert.Equal(3, paths.GetNextNodeUniqueId());
    }

    [Fact]
    public void DeathIsAllowedOnlyPastTheThresholdAndForcedAfterTenSecondsWithoutOne()
    {
        Play.FirstCorpse();
        var game = GameManager.Instance;
        Assert.False(game.AllowDeath || game.ForceDeath);
        Engine.Run(4.9f);
        Assert.False(game.AllowDeath);
        Engine.Run(0.2f);
        Assert.True(game.AllowDeath);
        Engine.Run(4.7f);
        Assert.False(game.ForceDeath);
        Engine.Run(0.3f);
        Assert.True(game.ForceDeath);
    }

    [Fact]
    public void AtMostOneCorpseComesOutEveryFiveSeconds()
    {
        Play.CorpseToDrag();
        var game = GameManager.Instance;
        game.AllowDeathThreshold = -1;
        var deaths = new List<float>();
        for (var (frame, corpses) = (0, 1); frame < 40 * 60; frame++)
        {
            game.ForceDeath = true;
            Engine.Frame();
            if (Play.All<Corpse>().Length > corpses) deaths.Add(Time.time);
            corpses = Play.All<Corpse>().Length;
        }
        Assert.True(deaths.Count >= 3);
        Assert.All(deaths.Zip(deaths.Skip(1)), pair => Assert.True(pair.Second - pair.First >= 5));
    }

    [Fact]
    public void ARiderWhoMayNotDieComesBackAtTheExitAndWalksOnWithoutAHappyBubble()
    {
        Play.StartGame();
        GameManager.Instance.AllowDeathThreshold = 1000;
        PathAgent rider = null;
        Play.Until(() => (rider = Play.All<PathAgent>().FirstOrDefault()) != null);
        Play.Until(() => !rider.gameObject.activeSelf);
        Play.Until(() => rider.gameObject.activeSelf);
        Assert.True(Vector3.Distance(new Vector3(4, 0, -6), rider.transform.position) < 0.1f);
        Engine.Run(2);
        Assert.True(rider.transform.position.x > 4.5f && rider.transform.position.z > -5.5f); // on to (10, 6)
        Assert.Empty(Play.All<ThoughtBubble>());
        Assert.Empty(Play.All<Corpse>());
    }

    [Fact]
    public void ACorpseIsNoThreatDuringItsGracePeriodOfPlayAndOneAfterIt()
    {
        var corpse = Play.FirstCorpse();
        Engine.Run(5);
        Assert.False(corpse.IsValidThreat);
        var visitor = Play.All<PathAgent>().First();
        for (var i = 0; i < 4; i++) Play.Tap(Play.Left);
        Play.StopRide();
        bool GameOver()
        {
            corpse.transform.position = visitor.transform.position;
            return Park.GameOver.activeSelf;
        }
        Play.Until(() => corpse.IsValidThreat);
        Assert.False(GameOver());
        Play.Until(GameOver, 1.1f);
    }

    [Fact]
    public void ADropAreaRefusesOtherTypesAndOneThatKeepsItsContentsHoldsTheCorpse()
    {
        var corpse = Play.CorpseToDrag();
        var draggable = corpse.GetComponent<DraggableObject>();
        var area = Play.All<DraggableObjectDropArea>().Single();
        area.AcceptedObjectType = DraggableObject.DraggableObjectType.Container;
        corpse.transform.position = area.transform.position;
        draggable.OnDropped();
        Engine.Frame();
        Assert.True(draggable.Draggable && corpse.transform.parent == null);

        area.AcceptedObjectType = DraggableObject.DraggableObjectType.Corpse;
        area.ShouldDestroyContents = false;
        draggable.OnDropped();
        Engine.Frame();
        Assert.False(corpse == null || draggable.Draggable);
        Assert.Same(area.transform, corpse.transform.parent);
        Assert.True(draggable.rb.isKinematic);
    }

    [Fact]
    public void AVisitorTurnsBackOnlyAtADeadEnd()
    {
        Play.StartGame();
        Play.StopRide();
        PathAgent visitor = null;
        Play.Until(() => (visitor = Play.All<PathAgent>().FirstOrDefault()) != null);
        var paths = Play.All<PathManager>().Single();
        var nodes = paths.pathNodes;
        visitor.Initialize(paths, nodes[3], nodes[4]); // toward the dead end at (-20, 6)
        Play.Until(() => visitor.transform.position.x <= -20);
        Engine.Run(2);
        Assert.True(visitor.transform.position.x > -19);
        for (var i = 0; i < 10; i++)
        {
            visitor.Initialize(paths, nodes[0], nodes[1]);
            visitor.NavigateFromNode(nodes[1]); // the choice at (10, -6), coming from (-10, -6)
            Engine.Run(0.5f);
            Assert.True(visitor.transform.position.x > -9.8f); // on to (10, 6), not back
        }
    }

    [Fact]
    public void AVisitorStopsFollowingBloodThatHasNotGrownForThreeSeconds()
    {
        var corpse = Play.CorpseToDrag();
        Play.StopRide();
        var visitor = Play.All<PathAgent>().First();
        Play.BleedBeside(corpse, visitor);
        Engine.Frame();
        var blood = Play.All<BloodDecal>().OrderBy(b => b.SpawnTime).Last();
        var log = new StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(log);
        for (var i = 0; i < 12; i++)
        {
            blood.transform.position = visitor.transform.position + new Vector3(0, 0.1f, -3); // out of reach, never newer
            Engine.Run(0.5f);
        }
        System.Console.SetOut(console);
        Assert.Contains("time since blood increase", log.ToString());
        Assert.True(Vector3.Distance(visitor.transform.position, blood.transform.position) > 3);
    }

    [Fact]
    public void AScoreBelowZeroEndsTheGame()
    {
        Play.StartGame();
        GameManager.Instance.UpdateScore(-1, Vector3.zero);
        Assert.True(Park.GameOver.activeSelf);
        Assert.Equal("Score: -1", Park.EndScore.text);
    }
}
