/*
 * UI slot that shows one save file and saves to it or loads from it, depending on the menu's mode.
 * Assigning the Save property refreshes the slot: it toggles the empty and filled views and fills
 * in the screenshot, date, time and localized location. Preload fills the slot from disk and
 * SaveGame fills it from a fresh save, and both go through that setter. Clicks go through
 * SaveOrLoadGame, which asks for confirmation in a ValidationBox before calling SaveGameFromMenu
 * or LoadGame.
 */
using System.Threading.Tasks;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Serialization;
using UnityExtensions;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;

namespace SaveSystem
{
    public class SaveSlot : MonoBehaviour
    {
        public ButtonPlus buttonPlus;
        public bool isAutoSave;
        public SoundGroupReference ClickSound;
        public Animator animator;
        public string errorAnimatorTrigger = "Error";
        public SoundGroupReference CannotClickSound;
        private SaveInfo _save;
        public SaveInfo Save { 
            get => _save;
            // A null value shows only the empty container, and the filled view's widgets keep
            // their previous content while hidden. A non-null value also marks on the menu that
            // save files exist.
            set
            {
                _save = value;

                bool hasSave = value != null;


                emptyContainer.SetActive(!hasSave);
                filledContainer.SetActive(hasSave);
                
                if (hasSave)
                {
                    SaveLoadMenu.Instance.SaveFilesExist = true;
                    image.sprite = value.ScreenSprite();
                    // dateTime is read as a Windows file time and shown in the current culture's
                    // short date ("d") and short time ("t") formats.
                    var time = System.DateTime.FromFileTime(value.dateTime);
                    date.text = time.ToString("d");
                    this.time.text = time.ToString("t");
                    // The stored location, a scene name, serves as the entry key in the location
                    // string table.
                    location.StringReference = new LocalizedString(locationStringTable.TableReference,value.location);
                }
            } 
        }
        public GameObject emptyContainer;
        public GameObject filledContainer;
        public UnityEngine.UI.Image image;
        public TMPro.TMP_Text date;
        public TMPro.TMP_Text time;
        public LocalizedStringTable locationStringTable;
        public LocalizeStringEvent location;
        public string fileName;

        /// <summary>
        /// Refuses with the error trigger and sound when saving to an auto-save slot or loading an
        /// empty slot. Every other case plays the click sound and opens a confirmation.
        /// </summary>
        public void SaveOrLoadGame(Selectable toSelectOnNo)
        {
            switch (SaveLoadMenu.Instance.Mode)
            {
                case SaveLoadMenu.MenuMode.save:
                    if (isAutoSave) { animator.SetTrigger(errorAnimatorTrigger); CannotClickSound.Play();}
                    else
                    {
                        ClickSound.Play();
                        ValidationBox.Instance.Set(SaveLoadMenu.Instance.saveConfirmationMessage.GetLocalizedString(), true, SaveGameFromMenu, null,  null ,toSelectOnNo);
                    }
                    break;
                case SaveLoadMenu.MenuMode.load:
                    if (Save == null) { animator.SetTrigger(errorAnimatorTrigger); CannotClickSound.Play(); }
                    else
                    {
                        ClickSound.Play();
                        if (Save != null) {  ValidationBox.Instance.Set(SaveLoadMenu.Instance.loadConfirmationMessage.GetLocalizedString(), true, LoadGame ,null,  null ,toSelectOnNo);  }
                    }
                    break;
            }
        }
        
        public void SaveOrLoadGame() { SaveOrLoadGame(null); }

        /// <summary>
        /// Clears the UI selection while saving. With fromSaveMenu false, no progress box is shown
        /// and focus is not returned to this slot's button.
        /// </summary>
        public async Task SaveGame(bool fromSaveMenu = true)
        {
            if (fromSaveMenu) 
                SaveLoadMenu.Instance.OpenSaveInProgressBox(true);
            
            EventSystem.current.SetSelectedGameObject(null);
            
            Save = await SaveManager.Instance.SaveGame(fileName);
            SaveLoadMenu.Instance.SaveFilesExist = true;
            SaveLoadMenu.Instance.SetLastSaveSaveSlot(this);

            if (fromSaveMenu)
            {
                SaveLoadMenu.Instance.OpenSaveInProgressBox(false);
                buttonPlus.Select();
            }
        }

        private async void SaveGameFromMenu()
        {
            await SaveGame();
        }
        
        /// <summary>
        /// The load starts before the menu closes and is awaited only at the end, so the
        /// half-second wait, the closing and the unpausing all happen while it runs.
        /// </summary>
        public async void LoadGame()
        {
            Task loadSave = GameManager.Instance.Load(Save.GetSave());
            await UniTask.WaitForSeconds(0.5f);
            
            SaveLoadMenu.Instance.Close();
            // Close unblocks the pause only at the end of the frame: unblocked here so that UnPause closes the pause menu.
            PauseMenu.Instance.PauseBlocked = false;
            PauseMenu.Instance.UnPause();
            await loadSave;
        }

        /// <summary>
        /// A file that exists but fails SaveInfo.FromJson also leaves the slot shown as empty,
        /// because the null result is assigned all the same.
        /// </summary>
        public void Preload()
        {
            var save = SaveManager.GetSave(fileName);
            
            if (save == null) { Save = null; }
            else
            {
                Debug.Log("Save file found: " + fileName);
                var saveInfo = SaveInfo.FromJson(save);
                if (saveInfo == null) { Debug.Log("Save couldn't be extracted from " + fileName);}
                else { Debug.Log("Save was extracted from " + fileName);}
                Save = saveInfo;
            }
        }
    }
}
