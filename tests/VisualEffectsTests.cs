/*
 * Tests that screen effects track game state: each test starts a host with Run or
 * CombatTests.Fight, advances time with "wait" commands, then checks animator parameters, colours,
 * queue flags or sizes. Setup and checks meet through shared singletons such as PlayerAttributes,
 * EventChanger and TransitionScreen.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The effects that follow the player's attributes on the screens.</summary>
public class VisualEffectsTests : HostTest
{
    [Fact]
    public void TheHudFollowsThePlayersHealthInAFight()
    {
        GameHost host = CombatTests.Fight("Drop on the treetail.");
        // Health drops to 1 only after the fight has started, so the two-second wait is what gives
        // the HUD time to react before its Animator parameters and wound sprite are read.
        PlayerAttributes.Instance.SetAttribute("HEALTH", 1f);
        Assert.True(host.Command("wait 2"));
        GameObject hud = GameObject.Find("HUD");
        AnimatorControllerParameter[] parameters = hud.GetComponent<Animator>().parameters;
        Assert.Equal(1f, parameters.First(p => p.name == "Health").defaultFloat);
        Assert.True(parameters.First(p => p.name == "DeathsDoor").defaultBool);
        // The wound overlay's alpha must be 0.9, compared to three decimal places.
        Assert.Equal(0.9f, hud.transform.Find("Wounds").GetComponent<SpriteRenderer>().color.a, 3);
    }

    [Fact]
    public void AQueueHiddenAndShownInTheMiddleOfAStepFinishesItAndTakesTheNext()
    {
        GameHost host = Run();
        AnimationQueue queue = new GameObject("Queue").AddComponent<AnimationQueue>();
        queue.on_update = new AnimationFunctionUpdateEvent();
        // One empty event serves as both arrival hooks, so the queue has listeners to invoke
        // without reacting to them.
        queue.on_enter = queue.on_exit = new AnimationFunctionArrivalEvent();
        queue.Enter(1f);
        host.Command("wait 0.3");
        // Toggling the object 0.3 s into the 1 s enter step interrupts it; the following 1.5 s
        // wait must still leave the queue fully entered.
        queue.gameObject.SetActive(false);
        queue.gameObject.SetActive(true);
        host.Command("wait 1.5");
        Assert.True(queue.isEnteredVisually);

        queue.Exit(0.5f);
        host.Command("wait 1");
        Assert.False(queue.isEnteredVisually);
        // The 0.5 s exit finishes within the 1 s wait, so nothing should remain queued.
        Assert.False(queue.hasQueue);
    }

    [Theory]
    [InlineData(TransitionScreen.TransitionType.CrossFade)]
    [InlineData(TransitionScreen.TransitionType.BlurredCrossFade)]
    public void ACrossfadeGivenItsNewPictureLateEndsWithThePictureFullyShown(TransitionScreen.TransitionType type)
    {
        GameHost host = Run();
        EventChanger.Instance.prefab_to_load = new GameObject("Old").AddComponent<SpriteRenderer>().gameObject;
        EventChanger.Instance.image_to_load = null;
        TransitionScreen.Instance.Transition(type);
        host.Command("wait 1");
        // The new picture arrives only 1 s into the crossfade and is pulled in with
        // GrabNewObjectFromEventChanger; 2 s later the transition must be over and the picture
        // opaque.
        SpriteRenderer picture = new GameObject("New").AddComponent<SpriteRenderer>();
        EventChanger.Instance.prefab_to_load = picture.gameObject;
        TransitionScreen.Instance.GrabNewObjectFromEventChanger();
        host.Command("wait 2");
        Assert.Equal(TransitionScreen.TransitionState.NoTransition, TransitionScreen.Instance.GetTransitionState());
        Assert.Equal(1f, picture.material.color.a);
    }

    [Fact]
    public void ASizeLeftUnsetKeepsTheSizeItFindsOnStart()
    {
        GameHost host = Run();
        TextMeshPro text = new GameObject("Text").AddComponent<TextMeshPro>();
        text.margin = new Vector4(0f, 0f, -3f, -2f);
        // Both components are added after the margin and size are set, so their start-up must keep
        // those values.
        text.gameObject.AddComponent<AnimateSize>();
        SpriteRenderer sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
        sprite.size = new Vector2(3f, 2f);
        sprite.gameObject.AddComponent<AnimateSize>();
        host.Command("wait 0.1");
        Assert.Equal(new Vector4(0f, 0f, -3f, -2f), text.margin);
        Assert.Equal(new Vector2(3f, 2f), sprite.size);
    }
}
