/*
 * Counts a path tile as painted once: after a sponge flags it, one is taken from its face's
 * pathCount entry.
 */
using UnityEngine;

public class Path : MonoBehaviour {
    public bool once, triggered;
    GameManager gManager;
    public int i;
	void Start () {	
        gManager = FindObjectOfType<GameManager>();	
	}
	
	void Update () {
        if(!once && triggered) {
            once = true;
            gManager.pathCount[i]--;
        }
	}
}
