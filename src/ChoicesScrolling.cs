using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using GRES_Calculator;
using GRES_Utilities;
using System;

public class ChoicesScrolling : MonoBehaviour, IScrollHandler
{
    /// <summary>
    /// Speed expression for both auto-scrolling and wheel deceleration. $x is the remaining
    /// distance, so with dif = 2 it gives (0.125 + 2) * 10 = 21.25 scroll levels per second.
    /// Farther targets move faster, and the 1/8 term keeps the speed above zero near the target.
    /// </summary>
    public string smoothness = "((1/8) + $x) * 10";
    private GRES_Solver solver = new GRES_Solver();

    #region Variables
    public Position[] positions;
    public Panel[] panels;
    public Vector2Int focusedRange;
    public List<int> activePanels;
    /// <summary>
    /// Only the ScrollLevel setter moves panels, so assign through it rather than to this field.
    /// </summary>
    private float scrollLevel; // Descending position of the first panel (0 = first panel at his original position, 3 = multiple panels scrolled)
    private int targetScrollLevel; // This is the scroll level the script will try to match
    private int selected; // Index of the focused panel (focusedIndex - scrollLevel = panels inside focusedRange)
    private float scrolling;
    public float scrollingSpeed = 0.1f;
    #endregion

    #region Properties
    /// <summary>
    /// Number of panels visible at once. For example, focusedRange (1, 4) gives 3.
    /// </summary>
    public int FocusedPannelsCount => focusedRange.y - focusedRange.x;
    //clamps scrolling
    public int MaxScrollLevel => activePanels.Count - FocusedPannelsCount;
    #endregion


    #region Panels methods
    public void GetActivePanels() // Get all active panels
    {
        activePanels=new List<int>();
        for(int i = 0; i < panels.Length; i++)
        {
            if(panels[i].bubble.gameObject.activeSelf)
                activePanels.Add(i);
        }
    }
    //return panel of index in activePanels
    public Panel ActivePannel(int index)
    {
        // An out-of-range index returns the nearest end panel. activePanels must hold at least one
        // entry or the lookup fails.
        index=Mathf.Clamp(index,0,activePanels.Count-1);
        index=activePanels[index];
        return panels[index];
    }
    #endregion

    #region Scroll
    public float ScrollLevel
    {
        get => scrollLevel;
        set
        {
            // Clamp between valid scroll values
            scrollLevel = Mathf.Clamp(value, 0, MaxScrollLevel);
            // Maps each active panel to a fractional slot in positions. Panels before the focus
            // are squeezed into slots 0 to 1, each focused panel gets a whole slot, and panels
            // past the last inner slot are compressed again after it.
            float availableSpaceLimit = activePanels.Count - FocusedPannelsCount - scrollLevel;

            int firstIndexInFocus = activePanels.Count - FocusedPannelsCount;

            for (int i = 0; i < activePanels.Count; i++)
            {
                float currentIndex = i + availableSpaceLimit; // index of the current panel

                // Calculates the positions & panels
                if (currentIndex < firstIndexInFocus)
                    currentIndex /= firstIndexInFocus; // index on the same scale (relative)
                else
                    currentIndex -= firstIndexInFocus - 1;

                if (currentIndex > positions.Length - 2)
                {
                    currentIndex -= positions.Length - 2; // index on the same scale (relative)
                    currentIndex /= firstIndexInFocus; // index on the same scale (relative)
                    currentIndex += positions.Length - 2;
                }

                // currentIndex must stay below positions.Length - 1, or posB reads past the end of
                // positions.
                int posA = Mathf.FloorToInt(currentIndex); // index in positions
                int posB = posA + 1; // index in positions

                Position from = positions[posA];
                Position to = positions[posB];

                // The fractional part blends the two neighbouring slots, so a scroll of 0.5 places
                // a panel halfway between them.
                float lerp = currentIndex - posA;

                Panel panel = ActivePannel(i);
                panel.bubble.Lerp(from.bubble, to.bubble, lerp);
                panel.pointer.Lerp(from.pointer, to.pointer, lerp);

                // Only slots 1 to positions.Length - 2 are clickable. Panels squeezed into the
                // edges keep disabled buttons.
                if(currentIndex < 1 || currentIndex > positions.Length - 2) // Above focus
                    panel.Button.enabled=false; // Deactivate Button
                else // Inside focus
                    panel.Button.enabled=true; // Activate Button
            }
        }
    }
    //Move scrollLevel toward targetScrollLevel with smoothness
    private void ScrolLevelToTargetScrollLevel()
    {
        // Clamped every frame because MaxScrollLevel changes whenever the set of active panels
        // changes.
        targetScrollLevel = Mathf.Clamp(targetScrollLevel, 0, MaxScrollLevel);
        if (scrollLevel != targetScrollLevel)
        {
            float dif = Mathf.Abs(targetScrollLevel - scrollLevel);
            solver.SetVariable(dif); // Set i variables
            dif = solver.Evaluate(); // Evaluate result using i variables
            ScrollLevel = Mathf.MoveTowards(scrollLevel, targetScrollLevel, dif * Time.deltaTime);
        }
    }
    #endregion


    #region Selection
    public int Selected
    {
        get => selected;
        set
        {
            selected = Mathf.Clamp(value, 0, activePanels.Count - 1);
            // Reorder first so the newly selected bubble is drawn on top before any scrolling
            // starts.
            OrderPanelsInHierarchy(); // Change selected order in hierarchy
            // If need to move down
            if (selected < targetScrollLevel)
            {
                targetScrollLevel = selected;
            }
            //If need to move up
            if(selected - FocusedPannelsCount + 1 > targetScrollLevel)
            {
                targetScrollLevel=selected - FocusedPannelsCount + 1;
            }
        }
    }

    // Select panel from activepanels index
    public void GetActivePanelAndSelect(int index)
    {
        // The out value is the position within activePanels, not the index in panels.
        if(activePanels.Contains(index,out int res))
            Selected=res;
    }

    // Put the panel _selected_ at first, then put all others after in the order of the list.
    private void OrderPanelsInHierarchy()
    {
        // Despite the summary above, these loops leave the order 0..selected-1, then the later
        // panels from last to nearest, then selected as the last sibling. The selected bubble is
        // drawn above all others, and the neighbours nearest to it are drawn next.
        for (int i = selected + 1; i < activePanels.Count; i++)
            ActivePannel(i).bubble.SetAsFirstSibling();
        for (int i = selected - 1; i >= 0; i--)
            ActivePannel(i).bubble.SetAsFirstSibling();
    }
    #endregion


    #region Initialisation
    public void InitializeOnSelected()
    {
        GetActivePanels();
        // selected may still hold a value from a longer choice list, so clamp it to the current
        // one.
        selected = Mathf.Clamp(selected, 0, activePanels.Count-1); // Clamp selected panel in activepanels
        ActivePannel(selected).Button.Select(); // Select panel button
        // Snaps the panels straight to the target without smoothing.
        ScrollLevel = targetScrollLevel; // Position panels
    }
    //Get activepanel at index and select it
    public void InitializeOnSelected(int index)
    {
        selected = index;
        InitializeOnSelected();
    }
    #endregion

    #region MouseScrolling
    //when raycaster detect the mousewheel increment scrolling variable
    public void OnScroll(PointerEventData data) 
    {
        // Accumulates wheel momentum. Update spends it over the next frames.
        scrolling += -data.scrollDelta.y * scrollingSpeed; //Mouse wheel will affect scrolling
    }

    public void HandleMouseScrolling()
    {
        // _scrolling ends up as the momentum consumed this frame, which is the amount the view
        // moves.
        float _scrolling = scrolling;

        //deccelerating scrolling

        float acc = Mathf.Abs(scrolling);
        solver.SetVariable(acc); // Set i variables
        acc = solver.Evaluate(); // Evaluate result using with i
        scrolling = Mathf.MoveTowards(scrolling, 0, acc * Time.deltaTime);


        //setting scrollLevel
        _scrolling -= scrolling;
        ScrollLevel += _scrolling;
        // Rounds to the nearest whole level so auto-scroll settles there once the momentum reaches
        // zero.
        targetScrollLevel = (int)Mathf.Round(scrollLevel);
        
        //Select the choice at the top or at the bottom

        //top
        if (selected < targetScrollLevel)
        {
            // When the wheel pushes the selection out of view, the nearest visible choice becomes
            // selected.
            ActivePannel(targetScrollLevel).Button.Select();
        }

        //bottom
        if (selected > targetScrollLevel + FocusedPannelsCount - 1)
        {
            ActivePannel(targetScrollLevel + FocusedPannelsCount - 1).Button.Select();
        }
    }
    #endregion

    #region Unityfunctions
    // Start is called before the first frame update
    private void Start()
    {
        //Reset position
        ScrollLevel = 0;
        // Start runs after OnEnable, so the solver is only prepared here.
        targetScrollLevel = 0;
        Selected = 0;

        solver = new GRES_Solver();
        solver.SetExpression(smoothness);
        solver.Prepare();
    }

    //Called when enabled by dialogue manager
    private void OnEnable()
    {
        GetActivePanels();
        InitializeOnSelected();
    }


    // Update is called once per frame
    void Update()
    {
        //if scrolling, stop automatic scrolling
        if(scrolling==0) //if no scrolling
        {
            // Auto-scrolling runs only while there is no wheel momentum, so the wheel always wins.
            ScrolLevelToTargetScrollLevel();
            return; //stop function here
        }
        HandleMouseScrolling();
    }
    #endregion

    #region Data structure

    [Serializable]
    // Position of panels when inactive or at extremities of size
    public struct Position
    {
        public Transform bubble;
        public Transform pointer;
    }


    [Serializable]
    // Panel bubble and pointer for each position
    public struct Panel
    {
        public Transform bubble;
        public Transform pointer;
        public ButtonPlus Button;
    }
    #endregion
}
