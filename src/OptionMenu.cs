/*
 * Option menu driven by MenuManager's enter and leave task events over four states: closed, main
 * page, save and load.
 */
using UnityEngine;
using UnityEngine.Events;

public class OptionMenu : MenuManager<OptionMenu.OptionMenuState>
{
    public enum OptionMenuState {closed,mainPage,save,load}
}
