/*
 * MonoBehaviour that owns the live Save and writes it to disk. Variable reads and writes are
 * forwarded one-to-one to the Save in the save field, so replacing that field or its Variables
 * dictionary redirects every later call. Saving does three things. It takes a screenshot from a
 * dedicated camera, bundles it with the current time, the active scene name and the save into a
 * SaveInfo, and writes that as JSON to a .save file under the persistent data path. GetSave reads
 * such a file back as raw text.
 */
using System;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Object = System.Object;

namespace SaveSystem
{
    public class SaveManager : MonoBehaviour
    {
        public Camera screenShotCamera;
        public const string SaveExtension = ".save";
        /// <summary>
        /// Returns the manager registered on GameManager, not necessarily this component, and reads
        /// GameManager.Instance on every access.
        /// </summary>
        public static SaveManager Instance => GameManager.Instance.saveManager;

        public Save save = new Save();
        
        /// <summary>
        /// Reading or assigning this acts directly on save.variables; an assignment replaces the
        /// dictionary inside the current Save only.
        /// </summary>
        [HideInInspector] public SerializedDictionary<string, SaveValue> Variables
        {
            get => save.variables;
            set => save.variables = value;
        }


        #region Methods

        public void SetVariable(string name, string type, string value)
        {
            save.SetVariable(name, type, value);
        }
        
        public void SetVariable(string name)
        {
            save.SetVariable(name);
        }

        public void SetVariable(string name, float value)
        {
            save.SetVariable(name, value);
        }
        
        public void SetVariable(string name, int value)
        {
            save.SetVariable(name, value);
        }
        
        public void SetVariable(string name, string value)
        {
            save.SetVariable(name, value);
        }
        
        public void SetVariable(string name, bool value)
        {
            save.SetVariable(name, value);
        }
        
        public void SetVariable(string name, Vector2 value)
        {
            save.SetVariable(name, value);
        }
        
        public void SetVariable(string name, Vector3 value)
        {
            save.SetVariable(name, value);
        }
        
        public void SetVariable(string name, Vector4 value)
        {
            save.SetVariable(name, value);
        }

        public bool HasVariable(string name)
        {
            return save.HasVariable(name);
        }

        public bool HasVariable(string name, out SaveValue saveValue)
        {
            return save.HasVariable(name, out saveValue);
        }

        public bool HasNumber(string name, out float floatValue)
        {
            return save.HasNumber(name, out floatValue);
        }
        
        public bool HasString(string name, out string stringValue)
        {
            return save.HasString(name, out stringValue);
        }
        
        public bool HasBool(string name, out bool boolValue)
        {
            return save.HasBool(name, out boolValue);
        }
        
        public bool HasVector(string name, out Vector4 vectorValue)
        {
            return save.HasVector(name, out vectorValue);
        }

        public bool HasDomain(string domain)
        {
            return save.HasDomain(domain);
        }
        
        public bool HasDomain(string domain, out List<string> valuesName)
        {
            return save.HasDomain(domain, out valuesName);
        }
        
        public void AddSaveVariable(string saveLocation)
        {
            save.Add(saveLocation);
        }

        public void AddSaveVariable(string saveLocation, SaveValue saveValue)
        {
            save.Add(saveLocation, saveValue);
        }

        public void RemoveSaveVariable(string saveLocation)
        {
            save.Remove(saveLocation);
        }
        

        #endregion

        #region Loading and Saving

        private string saveLocation = "";
        private SaveValue saveValue = new SaveValue();

        /// <summary>
        /// Inserts or replaces the entry at the private saveLocation with the private saveValue
        /// declared above.
        /// </summary>
        private void SetVariable()
        {
            AddSaveVariable(saveLocation, saveValue);
        }

        public static string SaveDirectory()
        {
            return System.IO.Path.Combine(Application.persistentDataPath, "Save");
        }
        
        /// <summary>
        /// For example, "slot1" resolves to the file "slot1.save" in the Save folder under
        /// Application.persistentDataPath.
        /// </summary>
        public static string GetSaveFilePath(string saveFileName)
        {
            return System.IO.Path.Combine(SaveDirectory(), saveFileName + SaveExtension);
        }

        /// <summary>
        /// The screenshot task starts before the scene name is read, and the file is written only
        /// after the screenshot completes. CreateDirectory does nothing when the folder already
        /// exists, and WriteAllTextAsync replaces any earlier file of the same name.
        /// </summary>
        public async Task<SaveInfo> SaveGame(string fileName)
        {
            var takingScreenshot = TakeScreenshot();
            string location = GetLocation(SceneManager.GetActiveScene());
            var screenshot = await takingScreenshot;
            
            SaveInfo saveInfo = new SaveInfo(screenshot,System.DateTime.Now,location, save);
            string json = JsonUtility.ToJson(saveInfo);

            System.IO.Directory.CreateDirectory(SaveDirectory());
            await System.IO.File.WriteAllTextAsync(GetSaveFilePath(fileName),      json);
            return saveInfo;
        }
        
        /// <summary>
        /// The camera is enabled only for the capture. Two PostLateUpdate yields give it frames to
        /// render into its activeTexture before that texture is read back into a Texture2D, and
        /// then the camera is switched off again.
        /// </summary>
        public async Task<Texture2D> TakeScreenshot()
        {
            screenShotCamera.gameObject.SetActive(true);
            
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);

            Texture2D screenshot = screenShotCamera.activeTexture.ToTexture2dCPU();

            screenShotCamera.gameObject.SetActive(false);
            
            return screenshot;
        }
        
        /// <summary>
        /// Returns null when no file exists for that name, otherwise the whole file as JSON text,
        /// unparsed.
        /// </summary>
        public static string GetSave(string fileName)
        {
            string path =  GetSaveFilePath(fileName);
            if (!System.IO.File.Exists(path))
            {
                return null;
            }

            return System.IO.File.ReadAllText(path);
        }

        /// <summary>
        /// The location saved with a slot is just the scene's name.
        /// </summary>
        private string GetLocation(Scene scene)
        {
            return scene.name;
        }

        #endregion


    }
}
