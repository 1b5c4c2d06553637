/*
 * Sets up the title screen. After a short delay it enables Continue only when the last save slot
 * holds a save, then focuses Continue or New Game to match. The buttons load that slot, load a
 * fixed new-game state, open the load or language menus, or ask for confirmation before quitting.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;

public class OpenningScreenManager : MonoBehaviour
{
    public ButtonPlus continueButton;
    public ButtonPlus newGameButton;

    SaveSystem.SaveSlot lastSaveSlot;

    public SaveSystem.SaveState newGameSaveState;

    [LocaleTab]
    public LocalizedString quitValidationMessage;

    private async void OnEnable() {
        // Waits 0.1 s of scaled time, on the Update timing, before reading the save slots.
        await UniTask.WaitForSeconds(0.1f,false,Cysharp.Threading.Tasks.PlayerLoopTiming.Update);
        
        lastSaveSlot = SaveLoadMenu.Instance.GetLastSaveSaveSlot();
        bool canContinue = lastSaveSlot!=null && lastSaveSlot.Save!=null;
        
        continueButton.interactable = canContinue;
        if(canContinue) {
            continueButton.Select();
        }
        else {
            newGameButton.Select();
        }
        Debug.Log(SaveLoadMenu.Instance.autosaveSlot.Save);
    }

    /// <summary>
    /// Uses the slot found in OnEnable; until that has run, lastSaveSlot is null.
    /// </summary>
    public void Continue() {
        lastSaveSlot.LoadGame();
    }

    public void NewGame() {
        GameManager.Instance.Load(newGameSaveState);
    }

    public void OpenLoadMenu(Selectable toSelectOnClose) {
        SaveLoadMenu.Instance.OpenLoadMenu(toSelectOnClose);
    }
    public void OpenLanguageMenu(Selectable toSelectOnClose) {
        LanguageMenu.Instance.Open(toSelectOnClose);
    }
    public void QuitGame(Button toSelectOnNo) {
        string message = quitValidationMessage.GetLocalizedString();
        Debug.Log("Quit message is \""+message+"\"");
        // Shows the localized message in the shared validation box, passing Application.Quit and
        // the button to select on no.
        GameManager.Instance.validationBox.Set(message,false,Application.Quit,null,null,toSelectOnNo);
    }
}
