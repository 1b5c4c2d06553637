/*
 * Manages the collected pictures, which are shown in a fixed array of folder slots. Obtained
 * picture names are kept in a savable list, and each picture goes into the slot tagged with its
 * folder key; a new key takes the next unused slot. Initialize rebuilds the folders from the
 * characters met and the saved names. AddPicture records a new name and can play an add animation,
 * which holds the game in loading mode until PictureIsBeingAdded turns false. Clicking a picture
 * makes a choice during dialogue and otherwise starts that picture's dialogue; hovering shows it
 * large.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System.Collections.Generic;
using UnityEngine.InputSystem;
using Cysharp.Threading.Tasks;
using Sirenix.OdinInspector;

public class PicturesManager : SaveSystem.SavableMonobehaviour
{
    public static PicturesManager Instance => GameManager.Instance.picturesManager;

    public PictureFolderManager[] folders;
    /// <summary>
    /// Folder keys in slot order: the key at index i is shown by folders[i], so the count is also
    /// the index of the next free slot.
    /// </summary>
    List<string> foldersNames;

    public PictureList pictureList;
    /// <summary>
    /// Names of the pictures obtained so far. AddPicture(string, bool) adds a name here only if it
    /// is new and found in pictureList.
    /// </summary>
    public SaveSystem.SavableStringList availablePictures;

    public Selectable[] selectOnEnable;

    public Image bigPicture;
    public AspectRatioFitter bigPictureAspectRatioFitter;
    public TMP_Text bigPictureLabel;

    public Image addPictureImage;
    public AspectRatioFitter addPictureAspectRatioFitter;
    public Animator addPictureAnimator;

    /// <summary>
    /// Closes every folder's header toggle, then selects the first selectable in the array whose
    /// GameObject is active and stops there; nothing is selected if none is active.
    /// </summary>
    public void OnOpenMenu()
    {
        foreach (var folder in folders)
        {
            folder.HeaderToggle.isOn = false;
        }

        foreach (var selectable in selectOnEnable)
        {
            if (selectable.gameObject.activeSelf)
            {
                selectable.Select();
                return;
            }
        }
    }

    protected override void Awake()
    {
        // Runs before Initialize, which reads the saved picture names.
        SaveSystem.SavableUtility.InitializeSavables(this, 0, 5);
        
        Initialize();

        // Starts with no add animation pending.
        PictureIsBeingAdded = false;
    }

    public void Initialize()
    {
        // Clearing first keeps pictures from being added twice to a slot. Characters met are added
        // before saved names, so their folder keys take the lowest slots. InitialAddPicture
        // neither records names nor plays animations, so saved names are not added again.
        ClearFolders();

        foreach (Character c in GameManager.Instance.charactersManager.CharactersMet())
        {
            AddPicture(c);
        }

        foreach (string pictureName in availablePictures.Values)
        {
            InitialAddPicture(pictureName);
        }
    }

    /// <summary>
    /// Rebuilds the folders from the given names only, leaving out characters met. Names not yet
    /// obtained are recorded and shown, without animation, by the AddPictures call at the end.
    /// </summary>
    public void CreateList(List<string> pictureNames)
    {
        ClearFolders();

        // Names already obtained are refused by AddPictures, so they are put back in the folders
        // here, as Initialize does.
        foreach (string pictureName in pictureNames)
        {
            if (availablePictures.Values.Contains(pictureName))
            {
                InitialAddPicture(pictureName);
            }
        }
        AddPictures(pictureNames);
    }

    /// <summary>
    /// The image and the label are shown or hidden separately: a null sprite hides only the image,
    /// and a null or empty name hides only the label.
    /// </summary>
    public void DisplayBigPicture(Sprite sprite, string name)
    {
        if (sprite != null)
        {
            bigPicture.sprite = sprite;
            bigPictureAspectRatioFitter.SetRatio(sprite);
            bigPicture.gameObject.SetActive(true);
        }
        else
        {
            bigPicture.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(name))
        {
            bigPictureLabel.gameObject.SetActive(true);
            bigPictureLabel.text = name;
        }
        else
        {
            bigPictureLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Looks in the picture list first and then in the character list. A name found in neither
    /// leaves the current display as it is.
    /// </summary>
    public void DisplayBigPicture(string pictureName)
	{
		BasePicture picture;
        
        if (pictureList.itemList.ContainsObjectWithName(pictureName, out picture))
        {
            DisplayBigPicture(picture.GetSprite, picture.Name);
        }

        else if (GameManager.Instance.charactersManager.characterList.itemList.ContainsObjectWithName(pictureName, out picture))
        {
            DisplayBigPicture(picture.GetSprite, picture.Name);
        }
    }

    public void ClearBigPicture()
    {
        bigPicture.gameObject.SetActive(false);
        bigPictureLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds each name without animation. Names already obtained, and names not found in
    /// pictureList, are skipped.
    /// </summary>
    public void AddPictures(List<string> pictureNames)
    {
        for (int i = 0; i < pictureNames.Count; i++)
        {
            AddPicture(pictureNames[i], false);
        }
    }

    public void AddPicture(string pictureName)
    {
        AddPicture(pictureName, true);
    }

    /// <summary>
    /// Returns true only when the name is new and found in pictureList; only then is it recorded
    /// and the animation played. Calling it twice with the same name returns true, then false.
    /// </summary>
    public bool AddPicture(string pictureName, bool animation)
    {
        if (!availablePictures.Values.Contains(pictureName))
        {
            BasePicture picture;
            bool added = InitialAddPicture(pictureName, out picture);
            if (added)
            {
                availablePictures.Add(pictureName);
                if (animation)
                {
                    AddPictureAnimation(picture.GetSprite);
                }
            }

            return added;
        }

        return false;
    }

    /// <summary>
    /// Puts the picture in its folder without recording its name in availablePictures.
    /// </summary>
    bool InitialAddPicture(string pictureName, out BasePicture picture)
    {
        if (pictureList.itemList.ContainsObjectWithName(pictureName, out picture))
        {
            AddPicture(picture);
            return true;
        }
        
        return false;
    }

    bool InitialAddPicture(string pictureName)
    {
        BasePicture pic;
        return InitialAddPicture(pictureName, out pic);
    }

    /// <summary>
    /// Finds the slot for the picture's folder key, or claims a new one. When every slot is taken
    /// by other keys, the folder is null and the picture is not shown. The click and hover
    /// callbacks look the picture up again by name when they fire.
    /// </summary>
    public void AddPicture(BasePicture picture)
	{
		PictureFolderManager folder;
		AddFolder(picture.FolderKey, out folder);

		if (folder != null)
		{
			Button.ButtonClickedEvent clickEvent = new Button.ButtonClickedEvent();
            clickEvent.AddListener(()=> ClickPicture(picture.name) );

            UnityEvent hoverEvent = new Button.ButtonClickedEvent();
            hoverEvent.AddListener(()=> DisplayBigPicture(picture.name) );

			folder.AddPicture(new PictureDisplayInfo(picture.Name, picture.GetSprite, clickEvent, hoverEvent));
		}
	}

    public bool PictureIsBeingAdded {get; set;}
    public string addPictureAnimationTrigger = "addPicture";
    /// <summary>
    /// Remembers the game mode, switches to loading if asked, then sets the image and fires the
    /// animator trigger. It waits until the flag is cleared and then restores the remembered mode.
    /// For example, starting from exploration, the mode becomes loading and returns to exploration.
    /// A gameModeAtStart passed in is restored instead of the current mode.
    /// </summary>
    public async void AddPictureAnimation(Sprite sprite, bool goToLoadingMode = true, GameManager.GameMode? gameModeAtStart = null)
    {
        if (gameModeAtStart == null)
        {
            gameModeAtStart = GameManager.Instance.Mode;
        }

        if (goToLoadingMode)
        {
            GameManager.Instance.Mode = GameManager.GameMode.loading;
        }
        
        addPictureImage.sprite = sprite;
        addPictureAspectRatioFitter.SetRatio(sprite);
        PictureIsBeingAdded = true;
        addPictureAnimator.SetTrigger(addPictureAnimationTrigger);
        
        // Checks once per frame, at the end of the player loop. The mode stays loading until some
        // other caller sets PictureIsBeingAdded to false.
        while (PictureIsBeingAdded == true)
        {
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        }
        
        // A call made in loading mode, as while an earlier picture's animation holds it, leaves
        // the mode to the one that set loading.
        if (goToLoadingMode && gameModeAtStart != GameManager.GameMode.loading)
        {
            GameManager.Instance.Mode = gameModeAtStart.Value;
        }
    }

    /// <summary>
    /// Does nothing when the key already has a slot or every slot is in use.
    /// </summary>
    public void AddFolder(string folderKey)
    {
        if (!HasFolderNamed(folderKey) && foldersNames.Count < folders.Length)
        {
            var folder = folders[foldersNames.Count];
			folder.LocalizedLabelKey = folderKey;
			folder.gameObject.SetActive(true);

			foldersNames.Add(folderKey);
        }
    }

    /// <summary>
    /// Gives back the slot already holding the key, or claims the next free one. When all slots are
    /// used by other keys, it gives null.
    /// </summary>
    public void AddFolder(string folderKey, out PictureFolderManager folderManager)
    {
        int index;
        if (HasFolderNamed(folderKey, out index))
        {
            folderManager = folders[index];
        }
        else if (foldersNames.Count < folders.Length)
        {
        	folderManager = folders[foldersNames.Count];
			folderManager.LocalizedLabelKey = folderKey;
			folderManager.gameObject.SetActive(true);

			foldersNames.Add(folderKey);
        }
        else
        {
        	folderManager = null;
        }
    }

    /// <summary>
    /// Empties the key list and hides every slot, so the next folder added takes slot 0.
    /// </summary>
    public void ClearFolders()
    {
        foldersNames = new List<string>();

        foreach (var folder in folders)
        {
            folder.LocalizedLabelKey = "";
			folder.ClearPictures();
        	folder.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the label and pictures of each later slot down by one, then clears and hides the slot
    /// at the new count. For example, with keys A, B, C in slots 0 to 2, deleting B puts C's
    /// contents in slot 1, and slot 2 is cleared and hidden.
    /// </summary>
    public void DeleteFolder(string name)
    {
        int index;

        if (HasFolderNamed(name, out index))
        {
            foldersNames.RemoveAt(index);

            for (int i = index; i < folders.Length - 1; i++)
            {
                // The label moves with the pictures.
                folders[i].LocalizedLabelKey = folders[i + 1].LocalizedLabelKey;
                folders[i].CreateList(folders[i+1].PicturesInfo());
            }

            var lastIndex = foldersNames.Count;
            folders[lastIndex].ClearPictures();
            folders[lastIndex].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Linear search with exact string comparison; index is -1 when the name is absent.
    /// </summary>
    public bool HasFolderNamed(string name, out int index)
    {
        for (int i = 0; i < foldersNames.Count; i++)
        {
            if (foldersNames[i] == name)
            {
                index = i;
                return true;
            }
        }
        index = -1;
        return false;
    }

    public bool HasFolderNamed(string name)
    {
        int index;
        return HasFolderNamed(name, out index);
    }

	/// <summary>
	/// In dialogue, if the branch offers only picture choices, closing must still resolve the
	/// choice: the quit choice is made when one exists, otherwise the choice is skipped. The phone
	/// is then hidden and the stored selection restored. Outside dialogue it goes back to the main
	/// page instead of hiding.
	/// </summary>
	public void CloseButton()
	{
		if (GameManager.Instance.Mode == GameManager.GameMode.dialogue)
		{
			if (!GameManager.Instance.dialogueManager.dialogueBranchInfo.HasNonPictureChoices)
			{
				if (GameManager.Instance.dialogueManager.hasQuit)
				{
					GameManager.Instance.dialogueManager.MakeQuitChoice();
				}
				else
				{
					GameManager.Instance.dialogueManager.SkipChoice();
				}
			}
			
			GameManager.Instance.poltrManager.Mode = PoltrManager.PoltrMode.hidden;

            GameManager.Instance.eventSystemHelper.SelectStoredSelection();
		}
		else
		{
			GameManager.Instance.poltrManager.Mode = PoltrManager.PoltrMode.mainPage;
		}
	}

    /// <summary>
    /// Acts only in the performed phase, so one press does not also react to its started and
    /// canceled callbacks.
    /// </summary>
    public void CloseButton(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            CloseButton();
        }
    }

	/// <summary>
	/// During dialogue the name is submitted as a choice. Otherwise the picture list and then the
	/// character list are checked, and a match starts that entry's dialogue.
	/// </summary>
	public void ClickPicture(string pictureName)
	{
		if (GameManager.Instance.Mode == GameManager.GameMode.dialogue)
		{
			GameManager.Instance.dialogueManager.MakePictureChoice(pictureName);
		}
		else
		{
			BasePicture picture;

			if (pictureList.itemList.ContainsObjectWithName(pictureName, out picture))
			{
				GameManager.Instance.dialogueManager.StartDialogue(picture.GetDialogueTree, picture.StartNode);
			}

			if (GameManager.Instance.charactersManager.characterList.itemList.ContainsObjectWithName(pictureName, out picture))
			{
				GameManager.Instance.dialogueManager.StartDialogue(picture.GetDialogueTree, picture.StartNode);
			}
		}
	}
}
