/*
 * Selects the startup locale once per run. While the menu is open it blocks the pause menu and
 * marks the toggle of the current locale.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class LanguageMenu : BaseMenu
{
    public PlayerPrefLocaleSelector playerPrefLocaleSelector;
    public Locale defaultLocale;
    static bool localeInitialized = false;

    public SerializedDictionary<UnityEngine.Localization.Locale,TogglePlus> localeButtons;

    private void Awake()
    {
        // The flag is static, so any later LanguageMenu skips this block and keeps the locale
        // already selected.
        if (!localeInitialized)
        {
            localeInitialized = true;
            Locale currentLocale = playerPrefLocaleSelector.GetStartupLocale(LocalizationSettings.AvailableLocales);
            // When the selector returns no locale, the inspector's defaultLocale is used.
            if (currentLocale == null) currentLocale = defaultLocale;
            LocalizationSettings.SelectedLocale = currentLocale;
        }
    }

    public override void Open(UnityEngine.Events.UnityAction onCloseAction)
    {
        PauseMenu.Instance.PauseBlocked = true;
        InitalizeButtons();
        base.Open(onCloseAction);
    }
    public override async void Close()
    {
        base.Close();
        // Pause stays blocked until the end of the frame in which the menu closes.
        await UniTask.WaitForEndOfFrame();
        PauseMenu.Instance.PauseBlocked = false;

    }

    public static LanguageMenu Instance
    {
        get { return GameManager.Instance.languageMenu; }
    }

    public void SetLanguage(Locale locale)
    {
        LocalizationSettings.SelectedLocale = locale;
    }
    public void InitalizeButtons()
    {
        TogglePlus TB = localeButtons[UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale];
        TB.isOn = true;
        SelectableUtility.SelectWhenActive(TB);
    }
}
