/*
 * Relays GameManager's mode changes to UnityEvents set in the inspector: while enabled it
 * subscribes Perform, which passes the current mode to each entry.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using static GameManager;

public class GameModeChangeEvent : MonoBehaviour
{
    
    public void Perform () {
        GameMode currentGameMode = GameManager.Instance.Mode;
        foreach (ChangeEvent changeEvent in changeEvents) {
            changeEvent.Perform(currentGameMode);
        }
    }
    
    private void OnEnable() { 
        GameManager.Instance.GameModeChangeEvent += Perform;
    }
    private void OnDisable() {
        GameManager.Instance.GameModeChangeEvent -= Perform;
    }
    
    [Serializable]
    public struct ChangeEvent
    {
        public GameManager.GameModeMask gameModeMask;
        public UnityEvent<GameMode> changeEvent;
        public void Perform (GameManager.GameMode gameMode) {
            // Fires only when the mode's bit is in the mask, e.g. mask exploration|menu (5) and
            // mode menu (4).
            if (gameModeMask.HasFlag((GameModeMask)gameMode)) {
                changeEvent.Invoke(gameMode);
            }
        }
    }

    public ChangeEvent[] changeEvents;
    
}
