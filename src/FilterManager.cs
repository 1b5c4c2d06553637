/*
 * Owns the filter lens: which of three filters is chosen, whether the lens is shown, and switching
 * between them. Setting Filter turns the lens on, activates only the matching container, sets the
 * camera's culling mask and fires OnFilterChange. UseFilter reads GameManager's mode, or a local
 * flag when there is no GameManager. Writes go through SetUseFilter, which shows or hides the
 * camera and containers at once and applies the mode change later; a request counter lets only the
 * newest call finish. The Input System handlers wrap these setters and check availability. The
 * switch input cycles among available filters with a 0.1 s cooldown decayed in Update.
 */
using Cysharp.Threading.Tasks;
using SaveSystem;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class FilterManager : SavableMonobehaviour
{
    /// <summary>
    /// The order paranormal 0, past 1, lie 2 is what previousFilter and nextFilter cycle through.
    /// </summary>
    public enum FilterType { paranormal, past, lie };

    [Serializable]
    public struct FilterInfo
    {
        public GameObject container;
        /// <summary>
        /// Read as a bool by hasFilter and the direct-selection handlers; unavailable filters are
        /// skipped when cycling.
        /// </summary>
        public SavableBool isAvailable;
        /// <summary>
        /// Becomes filterCamera.cullingMask when this filter is chosen.
        /// </summary>
        public LayerMask layerMask;
        public LayerMask filterTriggerMask;
    }

    public Camera filterCamera;
    /// <summary>
    /// FilterPosition tests GameManager's ModeMask against these flags before following the mouse
    /// or reading stick movement.
    /// </summary>
    public GameManager.GameModeMask filterMovementGameModes;
    public static FilterManager Instance { get { return GameManager.Instance.filterManager; } }
    public bool UseFilter
    {
        get
        {
            if (GameManager.Instance == null)
            {
                return useFilter;
            }
            else
            {
                return GameManager.Instance.Mode == GameManager.GameMode.filter;
            }
        }
        set { SetUseFilter(value); }
    }

    public GameObject filtersContainer;
    public CursorManager cursorManager;
    public UnityEvent<FilterType> OnFilterChange;

    /// <summary>
    /// Only read or written when GameManager.Instance is null; otherwise the mode stands for it.
    /// </summary>
    private bool useFilter;
    public FilterInfo paranormalFilter;
    public FilterInfo pastFilter;
    public FilterInfo lieFilter;

    /// <summary>
    /// Defaults to paranormal, the first enum value, until Filter is set.
    /// </summary>
    private FilterType filter;
    /// <summary>
    /// Seconds left before the switch input may change filter again; Update counts it down to
    /// exactly 0.
    /// </summary>
    private float switchCooldown = 0;
    /// <summary>
    /// Incremented by every SetUseFilter and SetParanormalWithourHidingCursor call; a waiting
    /// SetUseFilter compares against it to know whether it is still the newest.
    /// </summary>
    private int useFilterRequest = 0;

    /// <summary>
    /// Camera and containers switch at once, but the mode change waits one end of frame, 0.1 s,
    /// then another end of frame. This keeps the click that caused the change from also being
    /// handled in the new mode. Leaving gives exploration only if the mode is still filter then.
    /// A later call during the wait supersedes this one.
    /// </summary>
    private async void SetUseFilter(bool value)
    {
        Debug.Log(string.Format("Set use filter to: {0}", value));
        int request = ++useFilterRequest;
        filterCamera.gameObject.SetActive(value);
        filtersContainer.gameObject.SetActive(value);

        if (GameManager.Instance == null)
        {
            useFilter = value;
        }
        else if (UseFilter != value)
        {
            // Only reached when the mode differs from value; when it already matches, the method
            // goes straight to the cursor.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            await UniTask.WaitForSeconds(.1f);
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            // A later call switched the lens meanwhile; it sets the mode and the cursor.
            if (request != useFilterRequest)
            {
                return;
            }

            if (value)
            {
                GameManager.Instance.Mode = GameManager.GameMode.filter;
            }
            else if (GameManager.Instance.Mode == GameManager.GameMode.filter)
            {
                GameManager.Instance.Mode = GameManager.GameMode.exploration;
            }
        }

        // Reached after the wait, so a superseded call returns before it and never touches the
        // cursor.
        cursorManager.OnChangeInputType(!value);
    }

    /// <summary>
    /// Like setting Filter to paranormal, but the mode is set at once instead of after the delay,
    /// and cursorManager is not called.
    /// </summary>
    public void SetParanormalWithourHidingCursor()
    {
        paranormalFilter.container.SetActive(true);
        pastFilter.container.SetActive(false);
        lieFilter.container.SetActive(false);
        filterCamera.cullingMask = paranormalFilter.layerMask;
        // Fired before filter is stored, so listeners get the new type as argument while the
        // Filter getter still returns the old one.
        OnFilterChange.Invoke(FilterType.paranormal);
        filter = FilterType.paranormal;

        // Supersedes a SetUseFilter still waiting.
        useFilterRequest++;
        filterCamera.gameObject.SetActive(true);
        filtersContainer.gameObject.SetActive(true);

        if (GameManager.Instance == null)
        {
            useFilter = true;
        }
        else
        {
            GameManager.Instance.Mode = GameManager.GameMode.filter;
        }
    }

    public bool hasFilter(FilterType filterType)
    {
        switch (filterType)
        {
            case FilterType.paranormal:
                return paranormalFilter.isAvailable;
            case FilterType.past:
                return pastFilter.isAvailable;
            case FilterType.lie:
                return lieFilter.isAvailable;
            default:
                return false;
        }
    }


    public FilterType Filter
    {
        get { return filter; }
        set
        {
            // Starts the delayed switch to filter mode; the containers and culling mask below
            // change in this same call.
            UseFilter = true;
            switch (value)
            {
                case FilterType.paranormal:
                    paranormalFilter.container.SetActive(true);
                    pastFilter.container.SetActive(false);
                    lieFilter.container.SetActive(false);
                    filterCamera.cullingMask = paranormalFilter.layerMask;
                    break;
                case FilterType.past:
                    paranormalFilter.container.SetActive(false);
                    pastFilter.container.SetActive(true);
                    lieFilter.container.SetActive(false);
                    filterCamera.cullingMask = pastFilter.layerMask;
                    break;
                case FilterType.lie:
                    paranormalFilter.container.SetActive(false);
                    pastFilter.container.SetActive(false);
                    lieFilter.container.SetActive(true);
                    filterCamera.cullingMask = lieFilter.layerMask;
                    break;
            }
            
            // Invoked even when value equals the current filter, so listeners such as FilterEvent
            // re-sync their colliders.
            OnFilterChange.Invoke(value);
            filter = value;
        }
    }

    /// <summary>
    /// Re-applies the stored filter, which also reopens the lens with the last filter chosen.
    /// </summary>
    public void LastFilter()
    {
        Filter = filter;
    }

    private FilterType previousFilter()
    {
        var length = System.Enum.GetNames(typeof(FilterType)).Length;
        for (int i = 0; i < length; i++)
        {
            // Adding length keeps the index non-negative. With length 3 and filter past (1), i = 0
            // gives 0 (paranormal), i = 1 gives 2 (lie), and i = 2 gives 1, the current filter
            // itself.
            var newIndex = ((int)filter - 1 - i + length) % length;
            FilterType newFilter = (FilterType)newIndex;
            if(hasFilter(newFilter))
            {
                return newFilter;
            }
        }
        // Reached only when no filter, the current one included, is available; the current filter
        // is kept.
        return filter;
    }

    public void PreviousFilter()
    {
        Filter = previousFilter();
    }

    private FilterType nextFilter()
    {
        var length = System.Enum.GetNames(typeof(FilterType)).Length;
        for (int i = 0; i < length; i++)
        {
            // With filter lie (2), the tries go 0 (paranormal), 1 (past), then 2 (lie) again.
            var newIndex = ((int)filter + 1 + i) % length;
            FilterType newFilter = (FilterType)newIndex;
            if (hasFilter(newFilter))
            {
                return newFilter;
            }
        }
        return filter;
    }

    public void NextFilter()
    {
        Filter = nextFilter();
    }

    void Start()
    {
        // The lens starts hidden whatever the mode; showing it needs a Filter or UseFilter write.
        filterCamera.gameObject.SetActive(false);
        filtersContainer.gameObject.SetActive(false);

        if (GameManager.Instance == null)
        {
            useFilter = false;
        }
    }

    public void SetNone()
    {
        UseFilter = false;
    }

    public void SetParanormal()
    {
        Filter = FilterType.paranormal;
    }

    public void SetPast()
    {
        Filter = FilterType.past;
    }

    public void SetLie()
    {
        Filter = FilterType.lie;
    }

    /// <summary>
    /// The InputAction overloads poll an action for a press this frame; the CallbackContext
    /// overloads react to a performed callback.
    /// </summary>
    public void SetNone(InputAction action)
    {
        if(action.WasPressedThisFrame())
        {
            SetNone();
        }
    }

    public void SetNone(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SetNone();
        }
    }

    public void SetParanormal(InputAction action)
    {
        // Direct selection of a filter that is not available is ignored.
        if (action.WasPressedThisFrame() && paranormalFilter.isAvailable)
        {
            SetParanormal();
        }
    }

    public void SetParanormal(InputAction.CallbackContext context)
    {
        if (context.performed && paranormalFilter.isAvailable)
        {
            SetParanormal();
        }
    }


    public void SetPast(InputAction action)
    {
        if (action.WasPressedThisFrame() && pastFilter.isAvailable)
        {
            SetPast();
        }
    }

    public void SetPast(InputAction.CallbackContext context)
    {
        if (context.performed && pastFilter.isAvailable)
        {
            SetPast();
        }
    }


    public void SetLie(InputAction action)
    {
        if (action.WasPressedThisFrame() && lieFilter.isAvailable)
        {
            SetLie();
        }
    }

    public void SetLie(InputAction.CallbackContext context)
    {
        if (context.performed && lieFilter.isAvailable)
        {
            SetLie();
        }
    }

    public void SwitchFilter(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            // The exact comparison with 0 works because Mathf.MoveTowards lands on 0 exactly.
            if (switchCooldown == 0)
            {
                if(context.ReadValue<float>() < 0)
                {
                    PreviousFilter();
                }
                else
                {
                    NextFilter();
                }
            }
            // Reset on every performed event, even an ignored one. Scroll events 0.05 s apart
            // therefore switch only once until a 0.1 s gap occurs.
            switchCooldown = .1f;
        }
    }

    public void SwitchFilter(InputAction action)
    {
        if (action.WasPressedThisFrame())
        {
            if (switchCooldown == 0)
            {
                if (action.ReadValue<float>() < 0)
                {
                    PreviousFilter();
                }
                else
                {
                    NextFilter();
                }
            }
            switchCooldown = .1f;
        }
    }

    private void Update()
    {
        if(switchCooldown != 0)
        {
            // Subtracts deltaTime without going below 0, e.g. 0.1 with a 0.016 s frame becomes
            // 0.084.
            switchCooldown = Mathf.MoveTowards(switchCooldown, 0, Time.deltaTime);
        }
    }
}
