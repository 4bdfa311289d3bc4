/*
 * Builds a puzzle level on up to three faces of a box, then runs play from one face to the next.
 * Start sizes the level from the saved level number. For each face it rotates the box, carves a
 * random path in a fresh grid, and turns the grid into path tiles, obstacle blocks and one hidden
 * sponge, all parented to the box. Faces beyond the level's side count get only obstacles. Update
 * reveals one sponge per face and waits until pathCount shows that face fully painted. It then
 * turns the box to the next face, and at the end records the win and advances the saved level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// car is the box that parents every generated object; its rotation at generation time decides
    /// which face lies in the world XY plane.
    /// </summary>
    public GameObject car, spongeIns, path, obstacles, Canvas, ground;
    public bool left, right, forward, back, win;
    /// <summary>
    /// gridTemp holds the level size from LevelSelection; grid is the face being built, with x and
    /// y as its width and height in cells and z as the depth behind it.
    /// </summary>
    public Vector3 gridTemp, grid;
    Vector3 prevPos, pos;
    Quaternion desiredRot;
    /// <summary>
    /// Cell codes: 0 free, 1 carved path, 2 reserved for an obstacle, 3 path tile spawned, 4
    /// obstacle spawned.
    /// </summary>
    int[,] gridArray;
    public Color[] palette;
    bool once1, once2, once3, once4, mov;
    public bool once = true;
    bool winOnce;
    /// <summary>
    /// draw is the remaining number of ResetDir calls for the face being carved; k counts the
    /// sponges made so far and indexes sponge and pathCount; step is the face in play.
    /// </summary>
    int draw, k, step;
    /// <summary>
    /// sides is the number of playable faces; Update spends one each time it enters steps 0 to 2.
    /// </summary>
    int level, sides = 3;
    /// <summary>
    /// Unpainted path tiles per face, raised by ObstacleGenerator and lowered by Path.
    /// </summary>
    public int [] pathCount = new int[4];
    GameObject[] sponge = new GameObject[4];    
    /// <summary>
    /// Choices ResetDir draws from: 0 left, 1 right, 2 forward, 3 back.
    /// </summary>
    public int[] dir = {0, 1, 2, 3};
    public Text levelText; 
    public AudioClip winSound, swipeSound;
    public AudioSource sound;
    public Material carMat;
    void Start () {
        // Shuffling first gives both the box color in LevelSelection and the sponge color
        // (palette[0]) a random pick.
        ShufflePalette();
        LevelSelection();
        sound = GetComponent<AudioSource>();

        //Pass 1
        grid = new Vector3(gridTemp.x, gridTemp.y, gridTemp.z);
        draw = (int)(grid.x * grid.y);
        // Cells sit at integer coordinates 0..x-1, so the center for x = 12 is 5.5; scaling the
        // box to grid makes one cell one unit.
        car.transform.position = new Vector3(grid.x / 2 - 0.5f, grid.y / 2 - 0.5f, grid.z / 2);
        car.transform.localScale = new Vector3(grid.x, grid.y, grid.z);
        ground.transform.parent = car.transform;
        // Every face is generated in the same world plane at z = 0, and its objects are parented
        // to the box, so the later rotations carry them onto their own faces.
        GridAssign();
        PathGenerator();

        //Pass 2
        if(sides > 1) {
            // The side face uses the box depth as its width: for gridTemp (12, 4, 6) it is 6 by 4.
            grid = new Vector3(gridTemp.z, gridTemp.y, gridTemp.x);
            // The side face gets twice as many carving steps per cell as the others.
            draw = (int)(grid.x * grid.y) * 2;
            car.transform.position = new Vector3(grid.x / 2 - 0.5f, grid.y / 2 - 0.5f, grid.z / 2);
            car.transform.rotation = Quaternion.Euler(0, 90, 0);
            GridAssign();
            PathGenerator();
        }
        else {
            // Without a playable side face, the face is still placed and filled only with
            // obstacles.
            grid = new Vector3(gridTemp.z, gridTemp.y, gridTemp.x);
            car.transform.position = new Vector3(grid.x / 2 - 0.5f, grid.y / 2 - 0.5f, grid.z / 2);
            car.transform.rotation = Quaternion.Euler(0, 90, 0);
            NoPaint();
        }

        //Pass 3
        if(sides > 2) {
            // The back face has the front face's size and is built with the box turned 180
            // degrees.
            grid = new Vector3(gridTemp.x, gridTemp.y, gridTemp.z);
            draw = (int)(grid.x * grid.y);
            car.transform.position = new Vector3(grid.x / 2 - 0.5f, grid.y / 2 - 0.5f, grid.z / 2);
            car.transform.rotation = Quaternion.Euler(0, 180, 0);
            GridAssign();
            PathGenerator();
        }
        else {
            grid = new Vector3(gridTemp.x, gridTemp.y, gridTemp.z);
            car.transform.position = new Vector3(grid.x / 2 - 0.5f, grid.y / 2 - 0.5f, grid.z / 2);
            car.transform.rotation = Quaternion.Euler(0, 180, 0);
            NoPaint();
        }
    
        // Returning to zero rotation brings the first face to the front, where step 0 begins.
        car.transform.rotation = Quaternion.Euler(0, 0, 0);
    }

    void Update () {
        if(Input.GetKeyDown("a")) transform.position = Vector3.zero;   
        if(mov) {
            // Turns the box toward the next face a fraction each frame; mov clears once the
            // rotation reports equal to the target.
            car.transform.rotation = Quaternion.Slerp(car.transform.rotation, desiredRot, Time.deltaTime * 8);
            if(car.transform.rotation == desiredRot) {
                car.transform.rotation = desiredRot;
                mov = false;
            }
        }
        // Entering a step reveals its sponge once and spends one side. With sides = 3 the count
        // reads 2, 1 and 0 on steps 0, 1 and 2, so the win comes after step 2's tiles are done;
        // with sides = 1 it comes after step 0.
        if(step == 0) {
            if(!once1) {
                StartCoroutine("Delay", 0);
                once1 = true;
                sides--;
            }
            // With no unpainted tiles left on this face, turn 90 degrees to the next face if sides
            // remain, otherwise win.
            if(pathCount[0] <=0 && sides > 0) {
                desiredRot = Quaternion.Euler (0, 90, 0);
                step = 1;
                mov = true;
            }
            else if(pathCount[0] <=0 && sides <= 0) win = true;
        }
        if(step == 1) {
            if(!once2) {
                StartCoroutine("Delay", 1);
                once2 = true;
                sides--;
            }
            if(pathCount[1] <=0 && sides > 0) {
                desiredRot = Quaternion.Euler (0, 180, 0);
                step = 2;
                mov = true;
            }
            else if(pathCount[1] <=0 && sides <= 0) win = true;
        }
        if(step == 2) {
            if(!once3) {
                print(sponge[2]);
                StartCoroutine("Delay", 2);
                once3 = true;
                sides--;
            }
            if(pathCount[2] <=0 && sides > 0) {
                desiredRot = Quaternion.Euler (0, 270, 0);
                step = 3;
                mov = true;
            }
            else if(pathCount[2] <=0 && sides <= 0) win = true;
        }
        // Step 3 spends no side and wins as soon as its own tiles are painted.
        if(step == 3) {
            if(!once4) {
                once4 = true;
                print(sponge[3]);
                StartCoroutine("Delay", 3);
            }
            if(pathCount[3] <=0 ) win = true;
        }
        // winOnce limits the UI switch, sound and level increment to a single frame.
        if(win && !winOnce) {
            winOnce = true;
            Canvas.transform.GetChild(1).gameObject.SetActive(false);
            Canvas.transform.GetChild(2).gameObject.SetActive(false);
            Canvas.transform.GetChild(3).gameObject.SetActive(true);
            sound.PlayOneShot(winSound);
            // The saved level is what LevelSelection reads on the next load, so this moves the
            // next scene to the next level's size.
            PlayerPrefs.SetInt("level", PlayerPrefs.GetInt("level") + 1);
        }    
        // After a win, a left click shows an ad and reloads the scene, which builds the next
        // level.
        if(Input.GetMouseButtonDown(0) && win){
            AdManager.instance.ShowAd("");
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
        // A right click restarts the scene at any time without changing the saved level.
        if(Input.GetMouseButtonDown(1)) {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
        if(Input.GetKeyDown("b")) Debug.Break();
        if(Input.GetKeyDown("r")) car.transform.rotation = Quaternion.Euler(0, car.transform.rotation.y + 90, 0);
    }

    /// <summary>
    /// Swaps each entry with a random index (the int Random.Range excludes its upper bound),
    /// reordering palette in place; an empty palette is left as is.
    /// </summary>
    void ShufflePalette() {
       for(int i = 0; i < palette.Length; i++) {
            Color temp;
            int random = Random.Range(0, palette.Length);
            temp = palette[i];
            palette[i] = palette[random];
            palette[random] = temp;
       }
    }

    /// <summary>
    /// Allocates a fresh grid sized from grid, rounding the float dimensions; the loop writes the
    /// zeros a new int array already holds.
    /// </summary>
    void GridAssign() {
        int i;
        gridArray = new int[Mathf.RoundToInt(grid.x), Mathf.RoundToInt(grid.y)];
        for(i = 0; i < grid.x; i++) {
            for(int j = 0; j < grid.y; j++) {
                gridArray[i, j] = 0;
            }
        }
    }

    /// <summary>
    /// Starts a face: picks a start cell, spawns that face's sponge there and begins carving.
    /// </summary>
    void PathGenerator() {
        int i;
        int j;
        
        // The upper bound is excluded, so i falls in 1..x-2; for x = 12 that is 1..10, which
        // leaves the outer ring for obstacles.
        i = Random.Range(1, Mathf.RoundToInt(grid.x - 1));
        j = Random.Range(1, Mathf.RoundToInt(grid.y - 1));

        pos = new Vector3(i, j, 0);
        gridArray[i, j] = 1;
        // The sponge sits half a unit in front of the face so it slides over the tiles.
        sponge[k] = Instantiate (spongeIns, pos + new Vector3(0, 0, -0.5f), Quaternion.identity);
        // Move uses k to read its own face's entry in pathCount.
        sponge[k].GetComponent<Move>().k = k;
        sponge[k].transform.parent = car.transform;
        // The sponge stays hidden and parented to the box until Delay reveals it in its step.
        sponge[k].SetActive(false);
        // After this, k - 1 is the index ObstacleGenerator credits this face's tiles to.
        k++;

        prevPos = pos;
        dir = new int[] {0, 1, 2, 3};
        // ResetDir picks the first direction. Through its recursion with DirectionShuffle, it
        // carves the whole face and spawns its objects before returning here.
        ResetDir();
    }
    
    /// <summary>
    /// Turns the finished grid into objects. Each carved cell becomes a path tile counted for the
    /// latest sponge, and each free or reserved cell becomes an obstacle.
    /// </summary>
    void ObstacleGenerator() {
        int i, j;
        for(i = 0; i < grid.x; i++) {
            for(j = 0; j < grid.y; j++) {
                // A free cell becomes 2 first, so the check below spawns its obstacle in the same
                // pass; codes 3 and 4 keep a cell from being handled twice.
                if(gridArray[i, j] == 0) {
                    gridArray[i, j] = 2;
                }
                if(gridArray[i, j] == 1) {
                    gridArray[i, j] = 3;
                    GameObject currPath = Instantiate (path, new Vector3(i, j, 0), Quaternion.identity);
                    currPath.transform.parent = car.transform;
                    pathCount[k - 1]++;
                    // Path uses this index to lower the same counter when the tile is painted.
                    currPath.GetComponent<Path>().i = k - 1;
                }
                if(gridArray[i, j] == 2) {
                    gridArray[i, j] = 4;
                    GameObject currObs = Instantiate (obstacles, new Vector3(i, j, 0), Quaternion.identity);
                    currObs.transform.parent = car.transform;
                }
            }
        }
    }

    /// <summary>
    /// Fills a whole face with obstacles and no path, for faces beyond the level's side count.
    /// </summary>
    void NoPaint() {
         gridArray = new int[Mathf.RoundToInt(grid.x), Mathf.RoundToInt(grid.y)];
        for(int i = 0; i < grid.x; i++) {
            for(int j = 0; j < grid.y; j++) {
                gridArray[i, j] = 2;
                GameObject currObs = Instantiate (obstacles, new Vector3(i, j, 0), Quaternion.identity);
                currObs.transform.parent = car.transform;
            }
        }
    }
    /// <summary>
    /// Carves one leg of the path from prevPos in the direction ResetDir chose. It then reserves
    /// the cell past the leg for an obstacle, so the sliding sponge stops there, and asks ResetDir
    /// for a new direction. Every move is guarded, so prevPos stays within 1..size-2 on both axes.
    /// ResetDir calls back into this method, so each call nests the rest of the carving, and later
    /// blocks here read whatever flags the innermost call left.
    /// </summary>
    void DirectionShuffle() {
        int i = Mathf.RoundToInt(prevPos.x);
        int j = Mathf.RoundToInt(prevPos.y);
        if(left) {
            if(i > 1 && gridArray[i - 1, j] == 0) {
                // The bound is recomputed with a new random value on every pass, from the face's
                // start cell pos; for pos.x = 4 it allows at most 4 steps.
                for (int p = 0; p < pos.x - Random.Range(0, pos.x); p++) {
                    if(i > 1 && gridArray[i-1, j] == 0) {
                        // A free cell ahead is marked as path and the walk advances onto it.
                        gridArray[--i, j] = 1;
                        prevPos = new Vector3(i, j, prevPos.z);
                    }
                    else if(i > 1 && gridArray[i-1, j] == 1) {
                        // An already carved cell is walked over unchanged.
                        prevPos = new Vector3(--i, j, prevPos.z);
                    }
                    else if(i > 1 && gridArray[i-1, j] == 2) {
                        // A reserved cell ahead triggers a turn to any direction except left.
                        dir = new int [] {1, 2, 3};
                        ResetDir();
                    }
                }
                if(i > 1 && gridArray[i-1, j] == 1) {
                    // new int[1] holds a single 0, so left is drawn again to keep going along the
                    // existing path.
                    dir = new int[1];
                    ResetDir();
                }
            }
            // After the leg, a free cell ahead is reserved and the path turns, a carved cell is
            // stepped onto and left is kept, and a reserved cell forces a turn.
            if(i > 1) {
                if(gridArray[i-1, j] == 0) {
                    gridArray[i-1, j] = 2;
                    dir = new int [] {1, 2, 3};
                    ResetDir();
                }
                if(gridArray[i-1, j] == 1) {
                    prevPos = new Vector3(--i, j, prevPos.z);
                    dir = new int [] {0};
                    ResetDir();
                }
                if(gridArray[i-1, j] == 2) {
                    dir = new int [] {1, 2, 3};
                    ResetDir();
                }
            }
            // The cell past the leg is reserved in every case; i is at least 1 here, so i - 1
            // stays in range.
            gridArray[i-1, j] = 2;
            dir = new int [] {1, 2, 3};
            ResetDir();
        }

        // Same pattern toward +x, excluding right on turns. Random.Range(pos.x, grid.x) - pos.x
        // allows up to grid.x - pos.x steps, for example 8 for pos.x = 4 on a 12-wide face.
        if(right) {
            if(i < grid.x - 2 && gridArray[i + 1, j] == 0) {
                for (int p = 0; p < Random.Range(pos.x, grid.x) - pos.x; p++) {
                    if(i < grid.x - 2 && gridArray[i+1, j] == 0) {
                        gridArray[++i, j] = 1;
                        prevPos = new Vector3(i, j, prevPos.z);
                    }
                    else if(i < grid.x - 2 && gridArray[i+1, j] == 1) {
                        prevPos = new Vector3(++i, j, prevPos.z);
                    }
                    else if(i < grid.x - 2 && gridArray[i+1, j] == 2) {
                        dir = new int [] {0, 2, 3};
                        ResetDir();
                    }
                }
                if(i < grid.x - 2 && gridArray[i+1, j] == 1) {
                    dir = new int [] {1};
                    ResetDir();
                }
            }
            if(i < grid.x - 2) {
                if(gridArray[i+1, j] == 0) {
                    gridArray[i+1, j] = 2;
                    dir = new int [] {0, 2, 3};
                    ResetDir();
                }
                if(gridArray[i+1, j] == 1) {
                    prevPos = new Vector3(++i, j, prevPos.z);
                    dir = new int [] {1};
                    ResetDir();
                }
                if(gridArray[i+1, j] == 2) {
                    dir = new int [] {0, 2, 3};
                    ResetDir();
                }
            }
            // i is at most grid.x - 2 here, so i + 1 stays inside the grid.
            gridArray[i+1, j] = 2;
            dir = new int [] {0, 2, 3};
            ResetDir();
        }
        // Same pattern along +y, excluding forward on turns.
        if(forward) {
            if(j < grid.y - 2 && gridArray[i, j + 1] == 0) {
                for (int p = 0; p < Random.Range(pos.y, grid.y) - pos.y; p++) {
                    if(j < grid.y - 2 && gridArray[i, j + 1] == 0) {
                        gridArray[i, ++j] = 1;
                        prevPos = new Vector3(i, j, prevPos.z);
                    }
                    else if(j < grid.y - 2 && gridArray[i, j + 1] == 1) {
                        prevPos = new Vector3(i, ++j, prevPos.z);
                    }
                    else if(j < grid.y - 2 && gridArray[i, j + 1] == 2) {
                        dir = new int [] {0, 1, 3};
                        ResetDir();
                    }
                }
                // If a reserved cell is ahead after the leg, forward is drawn again.
                if(j < grid.y - 2 && gridArray[i, j + 1] == 2) {
                    dir = new int [] {2};
                    ResetDir();
                }
            }
            if(j < grid.y - 2) {
                if(gridArray[i, j + 1] == 0) {
                    gridArray[i, j + 1] = 2;
                    dir = new int [] {0, 1, 3};
                    ResetDir();
                }
                if(gridArray[i, j + 1] == 1) {
                    prevPos = new Vector3(i, ++j, prevPos.z);
                    dir = new int [] {2};
                    ResetDir();
                }
                if(gridArray[i, j + 1] == 2) {
                    dir = new int [] {0, 1, 3};
                    ResetDir();
                }
            }
            gridArray[i, j+1] = 2;
            dir = new int [] {0, 1, 3};
            ResetDir();
        }

        // Same pattern along -y, excluding back on turns.
        if(back) {
            if(j > 1 && gridArray[i, j - 1] == 0) {
                for (int p = 0; p < pos.y - Random.Range(0, pos.y); p++) {
                    if(j > 1 && gridArray[i, j-1] == 0) {
                        gridArray[i, --j] = 1;
                        prevPos = new Vector3(i, j, prevPos.z);
                    }
                    else if(j > 1 && gridArray[i, j-1] == 1) {
                        prevPos = new Vector3(i, --j, prevPos.z);
                    }
                    else if(j > 1 && gridArray[i, j-1] == 2) {
                        dir = new int [] {0, 1, 2};
                        ResetDir();
                    }
                }
                if(j > 1 && gridArray[i, j-1] == 2) {
                    dir = new int[] {3};
                    ResetDir();
                }
            }
            if(j > 1) {
                if(gridArray[i, j-1] == 0) {
                    gridArray[i, j-1] = 2;
                    dir = new int [] {0, 1, 2};
                    ResetDir();
                }
                if(gridArray[i, j-1] == 1) {
                    prevPos = new Vector3(i, --j, prevPos.z);
                    dir = new int [] {3};
                    ResetDir();
                }
                if(gridArray[i, j-1] == 2) {
                    dir = new int [] {0, 1, 2};
                    ResetDir();
                }
            }
            // j is at least 1 here, so j - 1 stays in range.
            gridArray[i, j-1] = 2;
            dir = new int [] {0, 1, 2};
            ResetDir();
        }
    }
    /// <summary>
    /// Sets one direction flag from a random entry of dir; every dir assigned in this class has at
    /// least one entry. It spends one unit of draw, then carves on, or spawns the face's objects
    /// once when draw reaches exactly 0. Calls that drive draw below 0 only re-roll the flags. A 12
    /// by 4 face starts with draw = 48, so ObstacleGenerator runs on the 48th call.
    /// </summary>
    void ResetDir() {
        left = false;
        right = false;
        forward = false;
        back = false;

        switch(dir[Random.Range(0, dir.Length)]) {
            case 0:
                left = true;
                break;
            case 1:
                right = true;
                break;
            case 2:
                forward = true;
                break;
            case 3:
                back = true;
                break;
        }

        draw--;
        if (draw > 0){
             DirectionShuffle();
        }
        if(draw == 0){
            ObstacleGenerator();
        }
    }

    /// <summary>
    /// After half a second, shows the face's sponge and detaches it from the box so it moves in
    /// world space, matching Move's world-axis raycasts and grid bounds.
    /// </summary>
    IEnumerator Delay(int i) {
        yield return new WaitForSeconds(0.5f);
        sponge[i].SetActive(true);
        sponge[i].transform.parent = null;
    }

    /// <summary>
    /// Picks the box color and one decoration child (index 1 to 7), then sizes the level from the
    /// saved number. Levels up to 15 get one side with z = 4, up to 60 two sides, then three sides
    /// with z = 6, and above 150 z = 8. gridTemp is (3z, z, 1.5z), so z = 4 gives a 12 by 4 front
    /// face with depth 6.
    /// </summary>
    void LevelSelection() {
        carMat.color = palette[Random.Range(0, palette.Length)];
        car.transform.GetChild(Random.Range(1, 8)).gameObject.SetActive(true);
        // A first run starts at level 1.
        if(!PlayerPrefs.HasKey("level")) PlayerPrefs.SetInt ("level", 1);
        level = PlayerPrefs.GetInt("level");
        levelText.text = "LEVEL " + level;
        if(level <= 15) {
            sides = 1;
            int z = 4;
            int p = Random.Range(z, z+3);
            gridTemp = new Vector3(z*3, z, z * 1.5f);
        }
        if(level > 15 && level <= 60) {
            sides = 2;
            int z = 4;
            int p = Random.Range(z, z+3);
            gridTemp = new Vector3(z*3, z, z * 1.5f);
        }
        if(level > 60 && level <= 90) {
            sides = 3;
            int z = 6;
            int p = Random.Range(z, z+3);
            gridTemp = new Vector3(z*3, z, z * 1.5f);
        }
        if(level > 90 && level <= 150) {
            sides = 3;
            int z = 6;
            int p = Random.Range(z, z+3);
            gridTemp = new Vector3(z*3, z, z * 1.5f);
        }
        if(level > 150) {
            sides = 3;
            int z = 8;
            int p = Random.Range(z, z+3);
            gridTemp = new Vector3(z*3, z, z * 1.5f);
        }
    }
}
