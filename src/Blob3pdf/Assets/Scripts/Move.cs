/*
 * Drives one sponge: reads a swipe or an arrow key as a single direction and slides the sponge
 * along that world axis until a ray meets an obstacle or the grid edge. Path tiles it passes are
 * painted through its trigger and report to GameManager.pathCount. When the entry for its own face
 * k reaches zero, it plays its reverse animation and disables itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class Move : MonoBehaviour{
    public LayerMask layerMask;
    Vector3 touchPos, touchPos1;
    Vector3 offset;
    Vector3 desiredPos;
    bool delay;
    bool left, right, forward, back;
    float resetTime = 0.3f;
    bool move, once, once1;
    float time;
    RaycastHit hit;
    GameManager gManager;
    Animator anim;
    int pathCount;
    /// <summary>
    /// Face index set by GameManager.PathGenerator; selects this sponge's entry in pathCount.
    /// </summary>
    public int k;
    void Start () {  
        gManager = FindObjectOfType<GameManager>();  
        // Every sponge takes palette[0], the color OnTriggerEnter copies onto tiles.
        GetComponent<MeshRenderer>().material.color = gManager.palette[0];
        transform.GetChild(0).GetComponent<ParticleSystem>().startColor = GetComponent<MeshRenderer>().material.color + Color.grey;
        anim = GetComponent<Animator>();
    }
	
	void Update () {
        MouseCheck();
        if(left){
            MoveBall(Vector3.left, new Vector3(1, 0, -0.5f), new Vector3(0, transform.position.y, transform.position.z));
        }
        if(right){
            MoveBall(Vector3.right, new Vector3(-1, 0, -0.5f), new Vector3(gManager.grid.x - 1, transform.position.y, transform.position.z));
        }
        if(forward){
           MoveBall(Vector3.up, new Vector3(0, -1, -0.5f), new Vector3(transform.position.x, gManager.grid.y - 1, transform.position.z));
        }
        if(back){
            MoveBall(Vector3.down, new Vector3(0, 1, -0.5f), new Vector3(transform.position.x, 0, transform.position.z));
        }

        if(Input.GetKeyDown("t")) transform.position = Vector3.zero;
        // once makes the finishing animation and the Disable call happen a single time.
        if(gManager.pathCount[k] <= 0 && !once) {
            once = true;
            anim.SetTrigger("reverse");
            Invoke("Disable", 0.1f);
        }
    }

    /// <summary>
    /// Measures a drag in viewport units from an anchor that moves to the current point every 0.2
    /// seconds, so only recent motion counts. A drag over 0.1 of the screen width or 0.05 of its
    /// height, or an arrow key, sets one direction. delay blocks other directions until ResetDir
    /// runs resetTime later. Checks run right, left, up, down, so an offset of (0.15, 0.08) moves
    /// right.
    /// </summary>
    void MouseCheck() {
        if(Input.GetMouseButtonDown(0)) {
            touchPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10.0f);
            touchPos = Camera.main.ScreenToViewportPoint(touchPos);
        }

        if(Input.GetMouseButton(0)) {
            touchPos1 = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10.0f);
            touchPos1 = Camera.main.ScreenToViewportPoint(touchPos1);
            offset = touchPos1 - touchPos;

            if (time < Time.timeSinceLevelLoad - 0.2f) {
                time = Time.timeSinceLevelLoad;
                touchPos = touchPos1;
            }
        }

        if ((offset.x > 0.1f || Input.GetKeyDown("right"))) {
            if(!delay) {
                delay = true;
                right = true;
                Invoke("ResetDir", resetTime);
            }
        }
        if (offset.x < -0.1f || Input.GetKeyDown("left")) {
            if(!delay) {
                delay = true;
                left = true;
                Invoke("ResetDir", resetTime);
            }
        }
        if (offset.y > 0.05f || Input.GetKeyDown("up")) {
            if(!delay) {
                delay = true;
                forward = true;
                Invoke("ResetDir", resetTime);
            }
        }
        if (offset.y < -0.05f || Input.GetKeyDown("down")){
            if(!delay) {
                delay = true;
                back = true;
                Invoke("ResetDir", resetTime);
            }
        }
    }
    /// <summary>
    /// Ends a swipe: clears the direction, unlocks input and re-arms the swipe sound.
    /// </summary>
    void ResetDir() {
        left = false;
        right = false;
        forward = false;
        back = false;
        delay = false;
        once1 = false;
    }

    private void OnTriggerEnter(Collider col) {
        if(col.tag == "path"){
            col.GetComponent<MeshRenderer>().material.color = GetComponent<MeshRenderer>().material.color;
            col.GetComponent<Path>().triggered = true;
        }
    }
     /// <summary>
     /// Casts from just behind the sponge along dir. On an obstacle, the target is the neighbouring
     /// cell on the sponge's side, in the sponge's plane: moving left into a block at (3, 2, 0)
     /// gives (4, 2, -0.5). With no hit, the target is the edge point pos. The sponge moves toward
     /// it at 30 units per second.
     /// </summary>
     void MoveBall(Vector3 dir, Vector3 add, Vector3 pos) {
        if (Physics.Raycast (transform.position + new Vector3(0, 0, 0.2f), dir, out hit, Mathf.Infinity, layerMask)) {
            if(hit.collider.CompareTag("obstacles")) {
                gManager.sound.Play();
                desiredPos = hit.collider.transform.position + add;
                // once1 plays the swipe sound once per swipe, and only while the sponge still has
                // to move.
                if(!once1 && transform.position != desiredPos) {
                    once1 = true;
                    gManager.sound.PlayOneShot(gManager.swipeSound);
                } 
            }
        }
        else desiredPos = pos;
        transform.position = Vector3.MoveTowards(transform.position, desiredPos, Time.deltaTime * 30);
    }

    void Disable(){
        gameObject.SetActive(false);
    }
}
