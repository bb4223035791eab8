using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

// One test for each thing the game does, played through the park as the host builds it.
public class GameplayTests
{
    static readonly Vector3 Grinder = new Vector3(6, 0, -14);

    [Fact]
    public void TheHomeScreenAlternatesItsBackgroundsAndSpaceStartsTheGame()
    {
        Play.Load();
        Assert.True(Park.Home.activeSelf && Park.BlueBackground.activeSelf);
        Engine.Run(0.5f);
        Assert.False(Park.BlueBackground.activeSelf);
        Engine.Run(0.5f);
        Assert.True(Park.BlueBackground.activeSelf);

        Play.Tap(Play.Space);
        Assert.False(Park.Home.activeSelf);
        Assert.True(Park.Hud.activeSelf && Hubert.Instance.IsTalking);
    }

    [Fact]
    public void HubertTypesFiftyCharactersASecondHidesOnAClickOrAfterFiveSecondsAndEachFinishMovesTheCamera()
    {
        Play.Load();
        Play.Tap(Play.Space);
        var typed = Hubert.Instance.HubertText.text.Length;
        Engine.Run(1);
        Assert.Equal(typed + 50, Hubert.Instance.HubertText.text.Length);
        Play.Tap(Play.Left);
        Assert.EndsWith("enjoy their day!", Hubert.Instance.HubertText.text);
        Play.Tap(Play.Left);
        Assert.False(Hubert.Instance.IsTalking);

        Play.Until(() => Hubert.Instance.IsTalking);
        Engine.Run(2);
        Assert.Equal(3, Camera.main.orthographicSize, 0.1f);
        Play.Tap(Play.Left);
        Play.Tap(Play.Left);
        Assert.StartsWith("We c", Hubert.Instance.HubertText.text);
        Engine.Run(2);
        Assert.True(Vector3.Distance(Grinder, Park.CameraRoot.position) < 0.1f);
        Engine.Run(5);
        Assert.False(Hubert.Instance.IsTalking);
        Engine.Run(2);
        Assert.Equal(34.7f, Camera.main.orthographicSize, 0.1f);
    }

    [Fact]
    public void VisitorsSpawnEveryTwoSecondsAtTheFirstNodeAndWalkOn()
    {
        Play.StartGame();
        Assert.Empty(Play.All<PathAgent>());
        Engine.Run(2.1f);
        var first = Play.All<PathAgent>().Single();
        Assert.True(Vector3.Distance(new Vector3(-10, 0, -6), first.transform.position) <= 2.1f);
        Engine.Run(2);
        Assert.Equal(2, Play.All<PathAgent>().Length);
        Assert.True(first.transform.position.x > -9.5f);
    }

    [Fact]
    public void ARiderScoresHidesWhileTheRideWobblesAndDiesIntoABleedingCorpse()
    {
        Play.StartGame();
        PathAgent rider = null;
        Play.Until(() => (rider = Play.All<PathAgent>().FirstOrDefault()) != null);
        Play.Until(() => Park.Score.text == "Score: 30");
        Assert.False(rider.gameObject.activeSelf);
        Engine.Run(0.1f);
        Assert.NotEqual(1, Play.All<AtractionManager>().Single().transform.parent.localScale.x);

        Play.Until(() => Hubert.Instance.IsTalking);
        Assert.True(rider == null);
        Assert.True(Vector3.Distance(new Vector3(0, 1, -14), Play.All<Corpse>().Single().transform.position) < 1);
        Assert.Equal(3, Play.All<BloodDecal>().Length);
        Assert.Equal("DeadBubble", Play.All<ThoughtBubble>().Single().name);
        Assert.True(Hubert.Instance.HubertAnimator.GetBool("IsFreakingOut"));
    }

    [Fact]
    public void DraggingPullsACorpseWithALineAndATrailAndTheGrinderDestroysIt()
    {
        var corpse = Play.CorpseToDrag();
        var line = Play.All<LineRenderer>().Single();
        var blood = Play.All<BloodDecal>().Length;

        Play.Point(corpse.transform.position);
        Play.Left.isPressed = true;
        Engine.Frame();
        Assert.True(line.enabled);
        Play.Point(corpse.transform.position + new Vector3(0, 0, 6));
        Engine.Frame();
        Assert.False(line.enabled);
        Play.Left.isPressed = false;
        Engine.Frame();

        Play.Drag(corpse, () => Grinder);
        Assert.True(line.enabled);
        Assert.True(Play.All<BloodDecal>().Length > blood);
        Play.Left.isPressed = false;
        Engine.Frame();
        Assert.True(corpse == null);
    }

    [Fact]
    public void HoldingTheRightButtonScrubsTheBloodUnderTheCursor()
    {
        var corpse = Play.CorpseToDrag();
        var particles = Play.All<ParticleSystem>().Single();
        Assert.NotEmpty(Play.All<BloodDecal>());
        Play.Point(corpse.transform.position);
        Play.Right.isPressed = true;
        Engine.Run(0.5f);
        Assert.True(particles.emission.enabled);
        Assert.Empty(Play.All<BloodDecal>());
        Play.Right.isPressed = false;
        Engine.Frame();
        Assert.False(particles.emission.enabled);
    }

    [Fact]
    public void AVisitorFollowingFreshBloodShowsASadBubbleThatFollowsItAndCostsAPoint()
    {
        var corpse = Play.CorpseToDrag();
        Play.StopRide();
        var score = int.Parse(Park.Score.text.Split(' ')[1]);
        var visitor = Play.All<PathAgent>().First();
        for (var i = 0; i < 7; i++)
        {
            Play.BleedBeside(corpse, visitor);
            Engine.Run(1);
        }
        var sad = Play.All<ThoughtBubble>().Where(b => b.name == "SadBubble").ToArray();
        var bubble = sad.Single(b => b.TargetObject == visitor.transform);
        Assert.Equal(Camera.main.WorldToScreenPoint(visitor.transform.position).x, bubble.transform.position.x, 0.01f);
        Assert.Equal($"Score: {score - sad.Length}", Park.Score.text);
        Engine.Run(5);
        Assert.True(bubble == null);
    }

    [Fact]
    public void AVisitorMeetingACorpseEndsTheGameAndSpaceReloadsThePark()
    {
        var corpse = Play.CorpseToDrag();
        var visitor = Play.All<PathAgent>().First();
        Play.Drag(corpse, () => visitor.transform.position);
        Play.Until(() => Park.GameOver.activeSelf, 2);
        Assert.Equal(Park.Score.text, Park.EndScore.text);
        Engine.Run(2);
        Assert.Equal(3, Camera.main.orthographicSize, 0.1f);

        Play.Tap(Play.Space);
        Assert.True(Park.Home.activeSelf);
        Assert.Empty(Play.All<Corpse>());
    }

    [Fact]
    public void TheDrawnCursorFollowsTheMouseCleansTiltsAndEscapeShowsTheSystemCursor()
    {
        Play.Load();
        var image = Park.Pointer.GetComponentInChildren<Image>();
        Mouse.current.position.value = new Vector2(500, 300);
        Play.Right.isPressed = true;
        Engine.Frame();
        Assert.Equal(500, Park.Pointer.GetComponent<RectTransform>().anchoredPosition.x);
        Assert.Equal("clean", image.sprite.name);
        Assert.False(Cursor.visible);

        Play.Right.isPressed = false;
        Play.Left.isPressed = true;
        Engine.Frame();
        Assert.Equal("pointer", image.sprite.name);
        Assert.NotEqual(0, Park.Pointer.transform.rotation.z);
        Play.Tap(Keyboard.current.escapeKey);
        Assert.True(Cursor.visible);
    }
}
