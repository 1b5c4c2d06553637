/*
 * Boots the GameManager in the test engine and checks that it stays the single instance: a second
 * manager is gone after one frame, and the mode moves from loading to exploration. A
 * GameModeChangeEvent listener with a dialogue-or-menu mask then fires once on entering dialogue
 * and stays silent on later frames and on exploration.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Xunit;
using static GameManager;

public class J01_BootTests : GameTest
{
    static GameManager NewGameManager()
    {
        var gm = New<GameManager>();
        // Only the child's own flag is set, so the EventSystem goes live when the manager is
        // activated.
        gm.eventSystem = New<EventSystem>(parent: gm);
        gm.eventSystem.gameObject.SetActive(true);
        return gm;
    }

    [Fact]
    public void J01_Boot()
    {
        var gm = NewGameManager();
        Activate(gm);
        Assert.Same(gm, GameManager.Instance);
        Assert.Equal(GameMode.loading, gm.Mode);

        var second = NewGameManager();
        Activate(second);
        Step();
        // Unity's bool conversion is false for a destroyed object, so the duplicate was destroyed
        // within one step.
        Assert.False(second);
        Assert.Same(gm, GameManager.Instance);

        // No preload save and no scene setter or transition screen: the scene starts in exploration.
        Step();
        Assert.Equal(GameMode.exploration, gm.Mode);

        var listener = New<GameModeChangeEvent>();
        GameMode? seen = null;
        var onDialogue = new UnityEvent<GameMode>();
        onDialogue.AddListener(m => seen = m);
        listener.changeEvents = new[] {
            new GameModeChangeEvent.ChangeEvent { gameModeMask = GameModeMask.dialogue | GameModeMask.menu, changeEvent = onDialogue },
        };
        Activate(listener);

        gm.SetGameMode("dialogue");
        Assert.Equal(GameMode.dialogue, gm.Mode);
        Assert.Equal(GameMode.dialogue, seen);
        seen = null;
        Step(); // the per-frame poll does not raise the same change again
        Assert.Null(seen);

        gm.SetGameMode("exploration");
        Assert.Null(seen);
        AssertNoExceptions();
    }
}
