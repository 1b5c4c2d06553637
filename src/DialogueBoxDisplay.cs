using System.Threading.Tasks;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Audio;
using Cysharp.Threading.Tasks;

public class DialogueBoxDisplay : MonoBehaviour
{
    [Header("Display")]
    public DialogueManager dialogueManager;
    public TMP_Text textMesh;
    public int textSpeed=50; //time of writting of each letter in milliseconds
    public AudioMixerGroup output;
    public SoundList soundList;
    public string defaultCharacterSoundGroup="Default";
    public bool onlyOneSoundAtOnce;
    /// <summary>
    /// Tracks the last default-group sound so onlyOneSoundAtOnce can wait for it to finish.
    /// </summary>
    private Task playSoundTask;
    [System.Serializable]
    public class SpecialCharacter
    {
        public char name;
        public bool differentSound;
        public string sound;
        public float speedMultiplier=1;
    }
    public SpecialCharacter[] specialCharacters;


    [Header("Display")]
    public TMP_FontAsset baseFont;
    public float baseFontSize;
    public TMP_StyleSheet baseStyleSheet;
    public GameObject NameTagContainer;
    public TextMeshProUGUI nameTagText;

    #region sound

    private void PlayTextSound(string soundName)
    {
        if (!Application.isPlaying)
            return;

        // Only the default group is throttled. Special-character sounds always play.
        if (onlyOneSoundAtOnce && soundName == defaultCharacterSoundGroup)
        {
            if(playSoundTask == null || playSoundTask.IsCompleted)
                playSoundTask = soundList.Play(soundName, output);
        }
        else
        {
             soundList.Play(soundName, output);

        }
    }

    #endregion
    
    
    /// <summary>Method enabling the text to show progressively on its own</summary>
    public async void ShowText(string text, UnityAction onFinish)
    {
        Debug.Log("Start ShowText");
        
        textMesh.text=text; // We set the text
        textMesh.maxVisibleCharacters = 0; // We make all the text invisible
        // We wait for one frame after the object is active to set the TextMesh text because its renderer may need to get ready
        for (float timer = 0; timer < 1; timer += Time.deltaTime)
        {
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            if (textMesh.isActiveAndEnabled)
                break;
        }
        
        // Read after the wait so characterCount reflects the laid-out text rather than markup.
        var maxCharacters = textMesh.textInfo.characterCount;


        Debug.Log("ShowText:\n"+ text+"\n"+ maxCharacters+" characters");


        // We reveal the text progressively (every x milliseconds)
        if (textSpeed > 0)
        {
            for (int i = 0; i < maxCharacters; i++)
            {
                // We show the next character
                if (i >= 0 && i <= 2)
                {
                    dialogueManager.userRequestedNextLine = false;
                }

                // A skip request ends the typing loop, and the fast reveal below shows the rest.
                if (dialogueManager.userRequestedNextLine)
                    break;

                string soundName;
                int timingBetweenChars = GetCharacterSpeed(textMesh.textInfo.characterInfo[i].character, out soundName);
                PlayTextSound(soundName);

                textMesh.maxVisibleCharacters = i + 1;
                // Timing is in milliseconds and independent of frames. For example, textSpeed 50
                // with a multiplier of 2 waits 100 ms.
                await Task.Delay(timingBetweenChars);
            }
        }
        // Also the only reveal path when textSpeed is 0 or less.
        while (textMesh.maxVisibleCharacters < maxCharacters)
        {
            // We show all remaining characters quickly (7 more at each step)
            textMesh.maxVisibleCharacters = Mathf.Min(textMesh.maxVisibleCharacters + 7, maxCharacters);
            await Task.Delay(1);
        }
        textMesh.maxVisibleCharacters=maxCharacters+1; // We set it to a value to avoid bugs (the text may display one more character after a while)
        onFinish?.Invoke();
    }

    private int GetCharacterSpeed(char character, out string soundName)
    {
        SpecialCharacter specialCharacter=Array.Find(specialCharacters, element => element.name == character);
        soundName = defaultCharacterSoundGroup;
        if (specialCharacter!=null)
        {
            if (specialCharacter.differentSound)
                soundName = specialCharacter.sound;
            // The multiplier scales the per-character delay, so values below 1 type faster.
            return Mathf.RoundToInt(textSpeed * specialCharacter.speedMultiplier);
        }
        return textSpeed;
    }

    /// <summary>Method enabling the text to show progressively on its own</summary>
    public void StartShowText(string text, UnityAction onFinish)
    {
        ShowText(text, onFinish); // We show the text in the Dialogue Box, when it is finished, we call the onFinish method
    }

    public void StartShowText(string text)
    {
        ShowText(text, null);
    }

    public void StartShowTextAndProceed(string text)
    {
        if (dialogueManager == null)
        {
            ShowText(text, null);
            Debug.LogError("Can't Proceed with null dialogueManager");
            return;
        }
        ShowText(text, dialogueManager.Proceed); // We show the text in the Dialogue Box, the Proceed method is called when it is finished
    }

    #region  Other methods
    public void test(string st, Boolean bl)
    {
    }
    #endregion

    #region nameTag
    public void SetNameTag(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            NameTagContainer.SetActive(false);
            return;
        }
        nameTagText.text = name;
        NameTagContainer.SetActive(true);
    }
    public void SetNameTag(DefineSpeaker defineSpeaker)
    {
        if (defineSpeaker.displayName)
        {
            // Only speakers whose displayName is set show a name. Otherwise the tag is hidden.
            SetNameTag(defineSpeaker.GetName());
            return;
        }
        SetNameTag("");
    }

    public void SetNameTag(Character character, string animation)
    {
        SetNameTag(character);
        
    }
    public void SetNameTag(Character character)
    {
        string charName = null;
        if (character != null)
            charName = character.name;

        SetNameTag(charName);
    }

    public void ShowNameTag(bool ShowNameTag)
    {
        NameTagContainer.SetActive(ShowNameTag);
    }
    #endregion



}
