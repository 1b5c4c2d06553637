/*
 * Keeps named groups of TextMeshPro objects; SetText with a key writes either the given string or
 * the group's stored text into every mesh of that group.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;


/// <summary>
/// Can set all text meshes to a given string 
/// </summary>
public class TextMeshTextSetter : MonoBehaviour
{
  [System.Serializable]
  public struct TextSetter
  {
    public List<TextMeshPro> textMeshes;
    [TextArea] public string text;
    
    public void SetText(string text)
    {
      foreach (var item in textMeshes)
      {
        item.text = text;
      }
    }
    public void SetText()
    {
      SetText(text);
    }
  }
  
  public SerializedDictionary<string, TextSetter> textSetters;

  public void SetText(string key, string text)
  {
    // Unknown keys are ignored rather than throwing.
    if (textSetters.ContainsKey(key))
    {
      textSetters[key].SetText(text);
    }
  }
  public void SetText(string key)
  {
    if (textSetters.ContainsKey(key))
    {
      textSetters[key].SetText();
    }
  }
}
