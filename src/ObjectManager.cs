/*
 * Keeps the visibility and position of named scene objects in the save data. On Awake each item
 * gets a save path built from the scene name and its key. It then either takes its saved state or,
 * when no value of the right type exists, writes its current state as the save. After that, the
 * public setters apply a change to the object and save it in one step, and the string overloads
 * parse command-style arguments separated by semicolons.
 */
using UnityEngine;
using System;
using Sirenix.Serialization;
using SaveSystem;

public class ObjectManager : MonoBehaviour 
{
    public SerializedDictionary<string, Item> items;

    /// <summary>
    /// Holds one object and its save path; Path must be set before any other member is used, since
    /// every save key derives from it.
    /// </summary>
    [Serializable] public class Item
    {
        public GameObject item;
        public string Path { get; set; }

        public string VisiblePath => Path + ".visible";
        public bool Visible
        {
            get
            {
                // Outside play mode no save is touched and false is returned.
                if (!Application.isPlaying)
                {
                    return false;
                }
                // A missing value is filled from the object's current activeSelf, so the first
                // read also creates the save entry.
                if (!GameManager.Instance.saveManager.HasBool(VisiblePath, out bool value))
                {
                    item.activeSelf.SaveAsSaveValue(VisiblePath);
                    return item.activeSelf;
                }
                return value;
            }
            set
            {
                if (!Application.isPlaying)
                {
                    return;
                }
                item.SetActive(value);
                value.SaveAsSaveValue(VisiblePath);
            }  
        }

        private void InitializeVisible()
        {
            // Unlike the getter, this treats a value of another type as missing and overwrites it
            // with the current state.
            if (!GameManager.Instance.saveManager.HasVariable(VisiblePath, out var savedValue) || savedValue.type!=VariableType.Bool)
            {
                item.activeSelf.SaveAsSaveValue(VisiblePath);
                return;
            }
            item.SetActive(savedValue.asBool);
        }

        public string PositionPath => Path + ".position";
        public Vector3 Position 
        { 
            get
            {
                if (!Application.isPlaying)
                {
                    return Vector3.zero;
                }
                // The stored vector comes back as a Vector4, and its w is dropped on return.
                if (!GameManager.Instance.saveManager.HasVector(PositionPath, out Vector4 value))
                {
                    item.transform.position.SaveAsSaveValue(PositionPath);
                    return item.transform.position;
                }
                return value;
            }
            set
            {
                if (!Application.isPlaying)
                {
                    return;
                }
                item.transform.position = value;
                value.SaveAsSaveValue(PositionPath);
            }
        }
        private void InitializePosition()
        {
            if (!GameManager.Instance.saveManager.HasVariable(PositionPath, out var savedValue) || savedValue.type!=VariableType.Vector)
            {
                item.transform.position.SaveAsSaveValue(PositionPath);
                return;
            }
            item.transform.position = savedValue.asVector;
        }

        /// <summary>
        /// Visibility is restored before position; each one writes a save entry when none of the
        /// right type is stored.
        /// </summary>
        public void Initialize()
        {
            InitializeVisible();
            InitializePosition();
        }
    }

    public static ObjectManager Instance { get; private set; }

    private void InitializePath(string key)
    {
        // e.g. scene "Harbor" and key "Crate" give "Objects.Harbor.Crate", so the saved keys
        // become "Objects.Harbor.Crate.visible" and ".position", and the same key in different
        // scenes stays separate.
        items[key].Path = "Objects." + gameObject.scene.name + "." + key;
    }
    private void InitializeAll()
    {
        foreach (var item in items)
        {
            // The path is assigned before Initialize because Initialize reads and writes under it.
            InitializePath(item.Key);
            item.Value.Initialize();
        }
    }

    private void Awake()
    {
        Instance = this;
        InitializeAll();
    }

    public void SetVisible(string itemName, bool visible)
    {
        items[itemName].Visible = visible;
    }
    public void SetVisible(string parameter)
    {
        // Arguments are split on semicolons; e.g. "Door; false" hides Door. Parts after the second
        // are ignored, and bool.TryParse accepts either letter case.
        var parameters = parameter.Split(';');

        if(parameters.Length < 2)
        {
            Debug.LogWarning("Set Visible require two arguments separated with a coma");
            return;
        }
        string itemName = parameters[0].Trim();
        string visibleString = parameters[1].Trim();
        if (!bool.TryParse(visibleString, out var visible))
        {
            Debug.LogWarning("Set Visible requires a boolean as a second argument and " + visibleString + " couldn't be parsed as a boolean");
            return;
        }

        SetVisible(itemName, visible);
    }

    public void Show(string itemName)
    {
        SetVisible(itemName, true);
    }
    public void Hide(string itemName)
    {
        SetVisible(itemName, false);
    }

    public void SetPosition(string itemName, Vector3 position)
    {
        items[itemName].Position = position;
    }
    /// <summary>
    /// Expects "name;x;y;z", e.g. "Crate;1.5;0;-2". Dots become commas before parsing with a
    /// comma-decimal culture's float format, and any failure leaves the object unchanged.
    /// </summary>
    public void SetPosition(string parameter)
    {
        var parameters = parameter.Split(';');

        if (parameters.Length < 4)
        {
            Debug.LogWarning("Set Visible require two arguments separated with a coma");
            return;
        }
        string itemName = parameters[0].Trim();
        string xString = parameters[1].Trim().Replace('.',',');
        string yString = parameters[2].Trim().Replace('.', ',');
        string zString = parameters[3].Trim().Replace('.', ',');
        if (!xString.TryParseCommaDecimal(out var x))
        {
            Debug.LogWarning("Set Visible requires a float as a second argument and " + xString + " couldn't be parsed as a float");
            return;
        }
        if (!yString.TryParseCommaDecimal(out var y))
        {
            Debug.LogWarning("Set Visible requires a float as a third argument and " + yString + " couldn't be parsed as a float");
            return;
        }
        if (!zString.TryParseCommaDecimal(out var z))
        {
            Debug.LogWarning("Set Visible requires a float as a fourth argument and " + zString + " couldn't be parsed as a float");
            return;
        }

        SetPosition(itemName, new Vector3(x, y, z));
    }
}
