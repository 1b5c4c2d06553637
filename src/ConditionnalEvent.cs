/*
 * Pairs a condition with an event that receives the event itself, so listeners can call Proceed to
 * signal they have finished.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ConditionnalEvent
{
    public Condition condition;
    public bool waitForProceedInstruction;
    public UnityEvent<ConditionnalEvent> playEvent;

    [HideInInspector] public bool proceed;

    public void Proceed()
    {
        proceed = true;
    }

    public void Invoke()
    {
        proceed = false;
        playEvent.Invoke(this);
    }
}
