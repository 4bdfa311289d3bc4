/*
 * Only moves this object to the origin when the T key is pressed.
 */
using UnityEngine;

public class Sponge : MonoBehaviour {
	void Start () {
		
	}
	
	void Update () {
		
        if(Input.GetKeyDown("t")) transform.position = Vector3.zero;  
	}
}
