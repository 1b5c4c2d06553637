/*
 * Boots the game from its title scene, waits until the menu focuses New Game, clicks it and
 * follows the mode from loading to exploration in the new-game scene, then pauses and cancels
 * back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static GameManager;

public class StartTests : GameTest
{
    /// <summary>The start's way: title scene and GameManager, New Game, then pause and unpause.</summary>
    [Fact]
    public void Start_NewGameAndPause()
    {
        var gm = GameSetup.Boot();
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameMode.menu && EventSystem.current.currentSelectedGameObject == GameSetup.Find("NewGame")?.gameObject));

        Assert.True(GameSetup.Click("NewGame"));
        // One frame after the click the mode already reads loading; RunUntil then waits for the
        // scene to finish.
        Step();
        Assert.Equal(GameMode.loading, gm.Mode);
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameMode.exploration));
        Assert.Equal(GameSetup.NewGameScene, SceneManager.GetActiveScene().name);
        Assert.True(gm.characterControl.isActiveAndEnabled);
        // On the ground under the gate, a skin width above it.
        Assert.InRange(gm.characterControl.transform.position.y, 0f, 0.2f);

        GameSetup.Press("Pause");
        // Pausing sets the menu mode at once, but the Resume focus only arrives on later frames.
        Assert.Equal(GameMode.menu, gm.Mode);
        Assert.True(EngineHost.RunUntil(() => EventSystem.current.currentSelectedGameObject == GameSetup.Find("Resume")?.gameObject, 10));
        GameSetup.Press("Cancel");
        // Twelve frames let the pause menu close before Resume is expected gone.
        Step(12);
        Assert.Null(GameSetup.Find("Resume"));
        Assert.Equal(GameMode.exploration, gm.Mode);
        AssertNoExceptions();
    }
}
