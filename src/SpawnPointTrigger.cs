/*
 * Records spawnpoint as the save's gate when the player enters this trigger; with no spawnpoint
 * assigned it does nothing.
 */
using UnityEngine;

public class SpawnPointTrigger : PlayerTrigger_3D
{
    public Spawnpoint spawnpoint;
    public override void OnPlayerEnter() {
        if(spawnpoint) {
            spawnpoint.Set();
        }
    }
}
