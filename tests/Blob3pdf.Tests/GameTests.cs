/*
 * End-to-end tests of the game: each builds the scene with Player.Build, drives it through
 * Engine.Frame or Player.Run commands, and checks tile positions, colours, counters and captured
 * console text. Load stores a level in the preferences file before rebuilding, and Front narrows
 * the scene to the face with the smallest z, which most assertions read. Room retries loads until
 * the sponge has room to move, and PaintFace passes the sponge over every front tile. All tests
 * share static state in Engine, Input, Console output and the preferences file, which is why
 * parallel runs are disabled.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
    static readonly string[] keys = { "left", "right", "up", "down" };
    static readonly Vector3[] ways = { Vector3.left, Vector3.right, Vector3.up, Vector3.down };

    /// <summary>
    /// The single frame sends Start to every active behaviour, so the scene is already set up when
    /// the manager is returned.
    /// </summary>
    static GameManager Load (int level) {
        PlayerPrefs.SetInt("level", level);
        Engine.Load(Player.Build);
        Engine.Frame();
        return UnityEngine.Object.FindObjectOfType<GameManager>();
    }

    /// <summary>
    /// Console stays redirected after this returns, so later direct writes go to this writer until
    /// the next redirect.
    /// </summary>
    static string Run (string command) {
        var output = new StringWriter();
        Console.SetOut(output);
        Player.Run(command);
        return output.ToString();
    }

    /// <summary>
    /// Keeps tiles within 0.25 of the smallest z among active path and obstacle objects. For
    /// example, with tiles at z = 0 and z = 6, only those at z = 0 remain. Min throws if none are
    /// active.
    /// </summary>
    static GameObject[] Front (string tag) {
        var all = Engine.objects.Where(g => g.activeInHierarchy && (g.tag == "path" || g.tag == "obstacles")).ToArray();
        float near = all.Min(g => g.transform.position.z);
        return all.Where(g => g.tag == tag && g.transform.position.z < near + 0.25f).ToArray();
    }

    /// <summary>
    /// Math.Round sends halves to the even integer, so x = 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    static (int, int) Cell (Vector3 p) { return (Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y)); }
    static bool Wall (Vector3 p) { return Front("obstacles").Any(g => Cell(g.transform.position) == Cell(p)); }
    static Transform Sponge () { return UnityEngine.Object.FindObjectOfType<Move>().transform; }

    /// <summary>
    /// Random is unseeded, so each reload can lay level 1 out differently. Up to 50 loads are
    /// tried, each idled for 30 frames, until one of ways[first] to ways[first + count - 1] has no
    /// wall in the next cell. That index is returned.
    /// </summary>
    static int Room (int first, int count) {
        for (int tries = 0; tries < 50; tries++) {
            Load(1);
            Run("");
            for (int i = first; i < first + count; i++) if (!Wall(Sponge().position + ways[i])) return i;
        }
        throw new Exception("no level with room to move");
    }

    /// <summary>
    /// Each tile gets one frame with the sponge 0.5 nearer in z. The half sizes of the sponge (0.5,
    /// 0.5, 1) and the path (1, 1, 0.1) add to (0.75, 0.75, 0.55), and a z gap of 0.5 is under
    /// 0.55, so the trigger enter fires.
    /// </summary>
    static string PaintFace () {
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (GameObject tile in Front("path")) {
            Sponge().position = tile.transform.position + new Vector3(0, 0, -0.5f);
            Engine.Frame();
        }
        return output + Run("");
    }

    [Fact]
    public void LevelOneStartsWithOneFaceOfTilesWalledByObstacles () {
        File.Delete("PlayerPrefs.txt");
        Engine.Load(Player.Build);
        Engine.Frame();
        var manager = UnityEngine.Object.FindObjectOfType<GameManager>();
        var tiles = Front("path");
        var cells = tiles.Concat(Front("obstacles")).Select(g => Cell(g.transform.position)).ToList();
        Assert.Equal("LEVEL 1", manager.levelText.text);
        // Level 1's face is 12 by 4. Having 48 distinct cells inside that box and 48 cells in
        // total means every cell holds exactly one tile or obstacle.
        Assert.Equal(48, cells.Distinct().Count(c => c.Item1 >= 0 && c.Item1 < 12 && c.Item2 >= 0 && c.Item2 < 4));
        Assert.Equal(48, cells.Count);
        // Every tile lies at x 1 to 10 and y 1 to 2, so the border ring is all obstacles.
        Assert.All(tiles, t => Assert.True(Cell(t.transform.position) is ( > 0 and < 11, > 0 and < 3)));
        Assert.Equal(tiles.Length, manager.pathCount[0]);
        Assert.Equal(tiles.Length, Engine.objects.Count(g => g.tag == "path"));
        // These are the front face's obstacles plus 72 more. With 20 tiles that gives 28 + 24 + 48
        // = 100.
        Assert.Equal(48 - tiles.Length + 6 * 4 + 12 * 4, Engine.objects.Count(g => g.tag == "obstacles"));
        Assert.False(Engine.objects.Single(g => g.GetComponent<Move>() != null).activeSelf);
        // Exactly 2 of the car's 8 children are active.
        Assert.Equal(2, Enumerable.Range(0, 8).Count(i => manager.car.transform.GetChild(i).gameObject.activeSelf));
        Assert.Contains(manager.carMat.color, manager.palette);
    }

    [Fact]
    public void KeySlidesTheSpongeToTheCellBeforeTheNextObstacle () {
        int way = Room(0, 4);
        Vector3 end = Sponge().position;
        while (!Wall(end + ways[way])) end += ways[way];
        Assert.Contains("sound: swipe", Run(keys[way]));
        Assert.Equal(end, Sponge().position);
    }

    [Fact]
    public void PassedTilesTakeTheSpongeColourAndCountOnce () {
        int way = Room(0, 4);
        var manager = UnityEngine.Object.FindObjectOfType<GameManager>();
        Run(keys[way]);
        var end = Cell(Sponge().position);
        // XOR with 1 flips left and right (0 and 1) and up and down (2 and 3), so the sponge
        // slides back the opposite way.
        Run(keys[way ^ 1]);
        var start = Cell(Sponge().position);
        var painted = Front("path").Where(t => t.GetComponent<Path>().triggered).ToArray();
        Assert.All(painted, t => Assert.Equal(Sponge().GetComponent<MeshRenderer>().material.color, t.GetComponent<MeshRenderer>().material.color));
        // The painted cells are the span between the two stops, each counted once though crossed
        // twice. From (2,1) to (7,1) that is 5 + 0 + 1 = 6.
        Assert.Equal(Math.Abs(end.Item1 - start.Item1) + Math.Abs(end.Item2 - start.Item2) + 1, painted.Length);
        Assert.Equal(Front("path").Length - painted.Length, manager.pathCount[0]);
    }

    [Fact]
    public void PaintedFaceTurnsTheBoxAndBringsTheNextSponge () {
        // Level 16 has two faces, per the tier theory below.
        var manager = Load(16);
        Run("");
        PaintFace();
        var sponges = Engine.objects.Select(g => g.GetComponent<Move>()).Where(m => m != null).ToArray();
        Assert.True(manager.car.transform.rotation == Quaternion.Euler(0, 90, 0));
        Assert.False(sponges.Single(m => m.k == 0).gameObject.activeSelf);
        Assert.Equal(1, Sponge().GetComponent<Move>().k);
        // 24 is 6 by 4, which matches level 16's gridTemp depth of 12 / 2 and height of 4.
        Assert.Equal(24, Front("path").Length + Front("obstacles").Length);
        Assert.Contains(Front("path"), t => Cell(t.transform.position) == Cell(Sponge().position) && t.GetComponent<Path>().i == 1);
        // Same 0.5 offset toward smaller z that PaintFace uses.
        Assert.InRange(Sponge().position.z - Front("path")[0].transform.position.z, -0.6f, -0.4f);
    }

    [Fact]
    public void LastFaceWinsAndSavesTheNextLevel () {
        var manager = Load(1);
        Run("");
        Assert.Contains("sound: win", PaintFace());
        // After a win, children 0 and 3 are shown and 1 and 2 are hidden.
        Assert.Equal(new[] { true, false, false, true }, Enumerable.Range(0, 4).Select(i => manager.Canvas.transform.GetChild(i).gameObject.activeSelf));
        Assert.Equal(2, PlayerPrefs.GetInt("level"));
    }

    [Fact]
    public void ClickAfterWinShowsAnAdAndLoadsTheNextLevel () {
        var manager = Load(1);
        Run("");
        PaintFace();
        Assert.Contains("ad shown", Run("click"));
        // NotSame holds because a load rebuilds every object, manager included.
        Assert.NotSame(manager, UnityEngine.Object.FindObjectOfType<GameManager>());
        Assert.Equal("LEVEL 2", UnityEngine.Object.FindObjectOfType<GameManager>().levelText.text);
    }

    [Fact]
    public void RightClickRestartsTheSameLevel () {
        var manager = Load(3);
        // rclick presses mouse button 1 on the first of its 30 frames.
        Run("rclick");
        Assert.NotSame(manager, UnityEngine.Object.FindObjectOfType<GameManager>());
        Assert.Equal("LEVEL 3", UnityEngine.Object.FindObjectOfType<GameManager>().levelText.text);
    }

    [Fact]
    public void DeveloperKeys () {
        var manager = Load(1);
        Run("");
        // Checks, in order, that a resets the manager's position, b logs a break, r turns the car
        // 90 degrees and t puts the sponge at the origin.
        manager.transform.position = new Vector3(3, 3, 3);
        Run("a");
        Assert.Equal(Vector3.zero, manager.transform.position);
        Assert.Contains("Debug.Break", Run("b"));
        Run("r");
        Assert.True(manager.car.transform.rotation == Quaternion.Euler(0, 90, 0));
        Run("t");
        Assert.Equal(Vector3.zero, Sponge().position);
    }

    [Fact]
    public void ThreeFaceLevelWinsOnlyAfterTheThirdFace () {
        var manager = Load(61);
        Run("");
        // Two painted faces give no win and leave the car turned 180 degrees.
        Assert.DoesNotContain("win", PaintFace() + PaintFace());
        Assert.True(manager.car.transform.rotation == Quaternion.Euler(0, 180, 0));
        Assert.Contains("sound: win", PaintFace());
    }

    [Theory]
    [InlineData(15, 1, 12, 4)]
    [InlineData(16, 2, 12, 4)]
    [InlineData(60, 2, 12, 4)]
    [InlineData(61, 3, 18, 6)]
    [InlineData(150, 3, 18, 6)]
    [InlineData(151, 3, 24, 8)]
    public void LevelTierSetsFacesAndSize (int level, int faces, int width, int height) {
        var manager = Load(level);
        // gridTemp is (width, height, width / 2). For level 61 that is (18, 6, 9).
        Assert.Equal(new Vector3(width, height, width / 2), manager.gridTemp);
        Assert.Equal(faces, Engine.objects.Count(g => g.GetComponent<Move>() != null));
        // Each face's tiles share one Path.i value, so the number of distinct values equals the
        // number of faces.
        Assert.Equal(faces, Engine.objects.Where(g => g.tag == "path").Select(g => g.GetComponent<Path>().i).Distinct().Count());
    }

    [Theory]
    [InlineData(0, 0.12f, true)]
    [InlineData(0, 0.08f, false)]
    [InlineData(2, 0.08f, true)]
    [InlineData(2, 0.04f, false)]
    public void SwipeMovesOnlyPastItsAxisThreshold (int axis, float size, bool moves) {
        // Axis 0 tries left and right, and axis 2 tries up and down.
        int way = Room(axis, 2);
        Vector3 start = Sponge().position, centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        // Set by hand because Frame clears down after each frame: the first frame presses at the
        // centre, and the second sees the drag.
        Input.down[0] = Input.held[0] = true;
        Input.mousePosition = centre;
        Engine.Frame();
        // Horizontal drags of 0.12 and 0.08 of 1080 are 129.6 and 86.4 px. Vertical drags of 0.08
        // and 0.04 of 1920 are 153.6 and 76.8 px. Only the larger of each pair moves the sponge.
        Input.mousePosition = centre + new Vector3(ways[way].x * size * Screen.width, ways[way].y * size * Screen.height, 0);
        Engine.Frame();
        Input.held[0] = false;
        Run("");
        Assert.Equal(moves, Sponge().position != start);
    }
}
