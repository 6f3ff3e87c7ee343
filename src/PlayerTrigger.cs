/*
 * When the player's trigger enters an object tagged Obstacle, it deactivates that obstacle,
 * reports a hit to Player, and spawns a blue or red effect destroyed after three seconds.
 */
using UnityEngine;

public class PlayerTrigger : MonoBehaviour
{
    public Player player;
    public GameObject fxPrefabRed;
    public GameObject fxPrefabBlue;

    private void OnTriggerEnter(Collider other) {
        if(other.tag == "Obstacle"){
            // The collider must be a child of the object carrying Obstacle.
            other.transform.parent.GetComponent<Obstacle>().Deactivate();
            player.OnGetHit();
            if(other.name == "T")
                Destroy(Instantiate(fxPrefabBlue, other.transform.position, other.transform.rotation), 3);
            else
                Destroy(Instantiate(fxPrefabRed, other.transform.position, other.transform.rotation), 3);
        }
    }
}
