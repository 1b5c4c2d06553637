/*
 * Runs one menu that is used both to save and to load, with the title set by Mode. On Awake it
 * preloads every slot, marks whether any slot holds a save, which refreshes the load buttons, and
 * reads the last used slot index from PlayerPrefs. While the menu is open the pause menu is
 * blocked. Last-save lookups fall back to the autosave slot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Localization.Components;
using SaveSystem;
using UnityEngine.Localization;
using Sirenix.OdinInspector;
using Cysharp.Threading.Tasks;

public class SaveLoadMenu : BaseMenu
{
    public static SaveLoadMenu Instance => GameManager.Instance.saveLoadMenu;

    public Animator SaveInProgressBox;


    public LocalizeStringEvent title;
    public GameObject autosaveContainer;
    public SaveSlot autosaveSlot;
    public SaveSlot[] saveSlots;
    /// <summary>
    /// -1 means no slot is remembered. The value is kept in PlayerPrefs under lastSaveIndexKey.
    /// </summary>
    int lastSaveIndex = -1;
    const string lastSaveIndexKey = "lastSaveIndex";
    public enum MenuMode
    {
        save, load
    }

    [LocaleTab]
    public LocalizedString saveTitle;
    [LocaleTab]
    public LocalizedString loadTitle;

    MenuMode _mode;

    [LocaleTab]
    public LocalizedString saveConfirmationMessage;
    [LocaleTab]
    public LocalizedString loadConfirmationMessage;

    bool _saveFilesExist;

    private void Awake()
    {
        // Preloading comes first because InitializeHasSaves reads each slot's Save.
        PreloadAllSaveSlots();

        InitializeHasSaves();

        InitializeLastSave();
    }

    public void OpenMenu(MenuMode menuMode, UnityAction onCloseAction)
    {
        Mode = menuMode;
        Open(onCloseAction);
    }
    public void OpenMenu(MenuMode menuMode, Selectable toSelectOnClose)
    {
        Mode = menuMode;
        Open(toSelectOnClose);
    }

    public override void Open(UnityAction onCloseAction)
    {
        PauseMenu.Instance.PauseBlocked = true;

        base.Open(onCloseAction);
    }

    /// <summary>
    /// Pause stays blocked until the end of the frame in which the menu closed.
    /// </summary>
    public override async void Close()
    {
        base.Close();
        await UniTask.WaitForEndOfFrame();
        PauseMenu.Instance.PauseBlocked = false;
    }

    public void OpenSaveMenu(UnityAction onCloseAction)
    {
        OpenMenu(MenuMode.save, onCloseAction);
    }
    /// <summary>
    /// The cast picks the UnityAction overload, since a bare null would match both it and the
    /// Selectable overload.
    /// </summary>
    public void OpenSaveMenu()
    {
        OpenSaveMenu((UnityAction)null);
    }

    public void OpenSaveMenu(Selectable toSelectOnClose)
    {
        OpenMenu(MenuMode.save, toSelectOnClose);
    }

    public void OpenLoadMenu(UnityAction onCloseAction)
    {
        OpenMenu(MenuMode.load, onCloseAction);
    }
    public void OpenLoadMenu()
    {
        OpenLoadMenu((UnityAction)null);
    }


    public void OpenLoadMenu(Selectable toSelectOnClose)
    {
        OpenMenu(MenuMode.load, toSelectOnClose);
    }

    public void OpenSaveInProgressBox(bool value)
    {
        SaveInProgressBox.SetBool(openParameter, value);
    }
    
    void InitializeLastSave()
    {
        lastSaveIndex = PlayerPrefs.GetInt(lastSaveIndexKey, -1);
    }
    /// <summary>
    /// Returns the remembered slot if it holds a save, then the autosave slot if it holds one, else
    /// null. For example, with index -1, GetSaveSlot gives null, so the autosave slot is tried.
    /// </summary>
    public SaveSlot GetLastSaveSaveSlot()
    {
        SaveSlot lastSaveSlot = GetSaveSlot(lastSaveIndex);

        if (lastSaveSlot != null && lastSaveSlot.Save != null)
        {
            return lastSaveSlot;
        }
        
        else if (autosaveSlot.Save != null)
        {
            return autosaveSlot;
        }

        return null;
    }

    public void SetLastSaveSaveSlot(SaveSlot value)
    {
        int index;

        // PlayerPrefs is written only when the slot is in saveSlots and its index differs from the
        // stored one.
        if (saveSlots.Contains(value, out index) && lastSaveIndex != index)
        {
            lastSaveIndex = index;

            PlayerPrefs.SetInt(lastSaveIndexKey, lastSaveIndex);
        }
    }

    public SaveInfo GetLastSave()
    {
        SaveSlot lastSave = GetLastSaveSaveSlot();
        if (lastSave != null)
        {
            return lastSave.Save;
        }
        else
        {
            return null;
        }
    }

    SaveSlot GetSaveSlot(int index)
    {
        // Any index out of range, including -1, gives null.
        if (index < 0 || index >= saveSlots.Length)
        {
            return null;
        }
        else
        {
            return saveSlots[index];
        }
    }

    public MenuMode Mode
    {
        get => _mode;
        set
        {
            // The title is swapped only when the mode actually changes.
            if (_mode != value)
            {
                _mode = value;
                switch (_mode)
                {
                    case MenuMode.save:
                        title.StringReference = saveTitle;
                        break;
                    case MenuMode.load:
                        title.StringReference = loadTitle;
                        break;
                }
            }
        }
    }

    public bool SaveFilesExist
    {
        get => _saveFilesExist;
        // Every set refreshes all registered load buttons, even when the value is the same.
        set
        {
            _saveFilesExist = value;
            LoadButtonActivation.SetAllButtonActivation();
        }
    }

    void InitializeHasSaves()
    {
        // Stops at the first slot holding a save. It only ever sets true, so the flag stays at its
        // default when no slot has a save.
        for (int i = 0; i < saveSlots.Length; i++)
        {
            if (saveSlots[i].Save != null)
            {
                SaveFilesExist = true;
                break;
            }
        }
    }

    void PreloadAllSaveSlots()
    {
        foreach (var slot in saveSlots)
        {
            slot.Preload();
        }
    }
}
