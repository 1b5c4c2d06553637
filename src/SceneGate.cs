/*
 * A spawn point that also works as a passage to another scene. Each frame it checks whether the
 * player's position is inside its box collider and reacts only when that changes. Contact gates
 * move to targetScene and targetGate at once. Interaction gates register with the interaction
 * manager and fade their visual in, undoing both on exit. Before moving, UseGate may instead start
 * the first conditional dialogue whose condition holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(BoxCollider))]
public class SceneGate : Spawnpoint
{
    [BooleanSwitch("Contact","Interraction")]
    public bool needsInterraction;
    public Vector2 promptPosition=new Vector2(2,5);
    /// <summary>
    /// Treats promptPosition as a local point with z of 0 and maps it through the gate's transform,
    /// so it follows position, rotation and scale.
    /// </summary>
    public Vector2 WorldPromptPosition => transform.localToWorldMatrix.MultiplyPoint(promptPosition);
    public Color promptColor= new Color(0.279f,0.169f,0.435f,1f);
    public SpriteRenderer visual;
    /// <summary>
    /// Alpha change per second during fades: at 2, a full fade from 0 to 1 takes half a second.
    /// </summary>
    public float appartitionSmoothness=0.01f;
    public string targetScene;
    public string targetGate;

    public BoxCollider boxCollider;
    public Vector3 spawnProjector=new Vector3(-2,0,0);
    /// <summary>
    /// The offset is added in world space, so rotating the gate doesn't turn it.
    /// </summary>
    public override Vector3 SpawnProjector() => transform.position + spawnProjector;

    public bool useConditionnalOverrideDialogue;
    public List<ConditionnalDialogueStarter> conditionnalDialogueStarters;

    /// <summary>
    /// Starts true, so a player already inside when the gate loads, such as one just spawned there,
    /// doesn't trigger it until they leave and come back. If the player starts outside, the first
    /// Update runs OnPlayerExit.
    /// </summary>
    bool playerInCollider=true;

    private void Awake() {
        // As a trigger the collider never physically blocks the player; detection is done by
        // polling in Update, not by trigger callbacks.
        boxCollider.isTrigger=true;
        SetVisualOpacity(0);
    }
    private void Update() {
        CheckIfCharacterInCollider();
    }

    /// <summary>
    /// Collider.ClosestPoint returns the point itself when it lies inside the collider, so equality
    /// means inside or on the surface.
    /// </summary>
    private bool ColliderContains(Vector3 point) {
        if(point==boxCollider.ClosestPoint(point))
            return true;
        return false;
    }

    /// <summary>
    /// Only a change of state calls OnPlayerEnter or OnPlayerExit, so each fires once per crossing.
    /// </summary>
    private void CheckIfCharacterInCollider() {
        if(!playerInCollider) {
            if(ColliderContains(GameManager.Instance.characterControl.transform.position)) {
                OnPlayerEnter();
            }
        }
        else {
            if(!ColliderContains(GameManager.Instance.characterControl.transform.position)) {
                OnPlayerExit();
            }
        }
    }
    private void OnPlayerEnter() {
        playerInCollider=true;
        if(needsInterraction==false) {
            UseGate();
        }
        else {
            // OnPlayerExit clears this registration again.
            GameManager.Instance.interractionManager.Gate=this;
            StartCoroutine(SetVisualOpacitySmooth(true));
        }
        return;
    }
    private void OnPlayerExit() {
        playerInCollider=false;
        if(needsInterraction==true) {
            GameManager.Instance.interractionManager.Gate=null;
            StartCoroutine(SetVisualOpacitySmooth(false));
        }        
        return;
    }
    public void UseGate() {
        if(useConditionnalOverrideDialogue) {
            // Only the first starter with a true condtion runs, and starting it replaces the scene
            // move.
            for(int i=0; i < conditionnalDialogueStarters.Count; i++) {
                if(conditionnalDialogueStarters[i].condtion) {
                    conditionnalDialogueStarters[i].StartDialogue();
                    return;
                }
            }
        }
        GameManager.Instance.MoveToScene(targetScene,targetGate);
    }
    void SetVisualOpacity(float target) {
        if(visual!=null) {
            Color col=visual.color;
            col.a=target;
            visual.color=col;
        }
    }
    /// <summary>
    /// Each frame moves alpha toward 1 or 0 by appartitionSmoothness times the frame time. The loop
    /// stops once playerInCollider no longer matches visible, so a fade started on enter ends when
    /// the player leaves and the exit fade takes over.
    /// </summary>
    IEnumerator SetVisualOpacitySmooth(bool visible) {
        if(visual!=null) {
            Color col = visual.color;
            float target=0;
            if(visible)
                target = 1;
            // Exact float comparison ends the loop because MoveTowards lands exactly on the
            // target.
            while(col.a!=target && playerInCollider==visible) {
                col.a=Mathf.MoveTowards(col.a,target,appartitionSmoothness*Time.deltaTime);
                visual.color = col;
                yield return null;
            }
        }
    }

    private void OnDrawGizmos() {
        {   //prompt position
            // A z scale of 0 flattens these gizmos onto a plane at the gate's depth.
            Gizmos.matrix = Matrix4x4.TRS(new Vector3(0,0,transform.position.z),Quaternion.identity, new Vector3(1,1,0));
            Gizmos.color=new Color(1f,0,1f);
            Gizmos.DrawWireSphere(WorldPromptPosition,0.2f);
        }
        {   //gate box collider
            if(boxCollider!=null) {
                // Drawn in the gate's local space, since the collider's center and size are local
                // values.
                Gizmos.matrix = transform.localToWorldMatrix;
                Gizmos.color = Color.green;
                Gizmos.DrawWireCube(boxCollider.center,boxCollider.size);
            }
        }
        {   //spawn projection on ground
            // Same flattening at the projector's depth; the line back to the gate is then drawn in
            // world space with the identity matrix.
            Gizmos.matrix = Matrix4x4.TRS(new Vector3(0,0,transform.position.z+spawnProjector.z),Quaternion.identity, new Vector3(1,1,0));
            Vector3 pos = SpawnPosition();
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(pos,0.25f);
            Gizmos.matrix=Matrix4x4.identity;
            Gizmos.DrawLine(transform.position,pos);
        }
    }
}
