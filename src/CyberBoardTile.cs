/*
 * Component that holds an inspector-set array of spawn-location GameObjects.
 */
using UnityEngine;

public class CyberBoardTile : MonoBehaviour {

    public GameObject[] spawnLocations;  
}
