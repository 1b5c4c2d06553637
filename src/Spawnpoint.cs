/*
 * Named place where the player can appear. Enabled instances join a shared static list.
 * SpawnPosition casts a ray straight down from SpawnProjector onto the ground layers, and Set
 * stores this object's name as the save's gate.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawnpoint : MonoBehaviour,INamed
{
    public string Name { get=>name; set=>name=value; }
    public static List<Spawnpoint> activeSpawnPoints = new List<Spawnpoint>();
    public enum FaceDirection {unchanged,left,right}
    public FaceDirection faceDirection;

    /// <summary>
    /// Mask value 1 selects only layer 0, Unity's Default layer.
    /// </summary>
    public LayerMask whatIsGround=1;

    void OnEnable() {
        activeSpawnPoints.Add(this);
    }

    void OnDisable() {
        activeSpawnPoints.Remove(this);
    }

    public virtual Vector3 SpawnProjector() {
        return transform.position;
    }
    public virtual Vector3 SpawnPosition() {
        RaycastHit hit;
        Vector3 start = SpawnProjector();
        // With no ground hit below, the unprojected start point is returned.
        if(Physics.Raycast(start,Vector3.down,out hit,Mathf.Infinity,whatIsGround)) {
            return hit.point;            
        }
        else {
            return start;
        }
    }

    public void Set() {
        GameManager.Instance.saveManager.save.gate=name;
    }
}
