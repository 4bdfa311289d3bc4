// Stand-in for the Unity player: builds the scene that the editor would hold and runs frames from typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Player {
    static GameManager manager;

    static void Main () {
        Engine.Load(Build);
        Run("");
        // Frames advance only when a command line is read, thirty per command, whereas Unity's
        // player runs frames continuously in real time.
        for (string line; (line = Console.ReadLine()) != null; ) Run(line.Trim());
    }

    public static void Build () {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject canvas = new GameObject("Canvas");
        for (int i = 0; i < 4; i++) Child(new GameObject("Canvas " + i), canvas, i < 3);
        canvas.transform.GetChild(0).gameObject.AddComponent<Text>();
        GameObject car = new GameObject("car");
        Material carMat = car.AddComponent<MeshRenderer>().material;
        for (int i = 0; i < 8; i++) Child(new GameObject("car " + i), car, i == 0);

        GameObject sponge = Shape("Sponge", "Untagged", new Vector3(0.5f, 0.5f, 1));
        sponge.AddComponent<Animator>();
        sponge.AddComponent<Move>().layerMask = 256;
        sponge.AddComponent<Sponge>();
        Child(new GameObject("Particles"), sponge, true).AddComponent<ParticleSystem>();
        GameObject path = Shape("Path", "path", new Vector3(1, 1, 0.1f));
        path.GetComponent<Collider>().isTrigger = true;
        path.AddComponent<Path>();

        manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.gameObject.AddComponent<AudioSource>();
        manager.car = car;
        manager.spongeIns = Engine.Asset(sponge);
        manager.path = Engine.Asset(path);
        manager.obstacles = Engine.Asset(Shape("Obstacle", "obstacles", new Vector3(1, 1, 1)));
        manager.obstacles.layer = 8;
        manager.Canvas = canvas;
        manager.ground = new GameObject("ground");
        manager.palette = new[] { new Color(1, 0.3f, 0.3f), new Color(0.3f, 1, 0.3f), new Color(0.3f, 0.3f, 1), new Color(1, 1, 0.3f) };
        manager.levelText = canvas.transform.GetChild(0).GetComponent<Text>();
        manager.swipeSound = new AudioClip { name = "swipe" };
        manager.winSound = new AudioClip { name = "win" };
        manager.carMat = carMat;
        new GameObject("AdManager").AddComponent<AdManager>();
    }

    static GameObject Child (GameObject child, GameObject parent, bool active) {
        child.transform.parent = parent.transform;
        child.SetActive(active);
        return child;
    }

    static GameObject Shape (string name, string tag, Vector3 size) {
        GameObject g = new GameObject(name) { tag = tag };
        g.AddComponent<MeshRenderer>();
        g.AddComponent<Collider>().size = size;
        return g;
    }

    public static void Run (string command) {
        string way = command.Split(' ').Last();
        bool swipe = command.StartsWith("swipe "), click = command == "click" || command == "rclick";
        int button = command == "rclick" ? 1 : 0;
        Vector3 drag = !swipe ? Vector3.zero : way == "left" ? Vector3.left * Screen.width : way == "right" ? Vector3.right * Screen.width : way == "up" ? Vector3.up * Screen.height : Vector3.down * Screen.height;
        for (int frame = 0; frame < 30; frame++) {
            Input.down[button] = frame == 0 && (swipe || click);
            Input.held[button] = swipe ? frame < 4 : Input.down[button];
            Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0) + drag * (Math.Min(frame, 3) / 15f);
            if (frame == 0 && !swipe && !click && command != "") Input.keys.Add(command);
            Engine.Frame();
        }
        Console.WriteLine(Show());
    }

    public static string Show () {
        var cells = new List<(Vector3 position, char c)>();
        foreach (GameObject g in Engine.objects) if (g.activeInHierarchy && (g.tag == "obstacles" || g.tag == "path")) cells.Add((g.transform.position, g.tag == "obstacles" ? '#' : g.GetComponent<Path>().triggered ? '*' : '.'));
        float near = cells.Min(c => c.position.z);
        cells.RemoveAll(c => c.position.z > near + 0.25f);
        Move sponge = UnityEngine.Object.FindObjectOfType<Move>();
        if (sponge != null) cells.Add((sponge.transform.position, 'O'));
        var face = new Dictionary<(int x, int y), char>();
        foreach (var c in cells) face[(Mathf.RoundToInt(c.position.x), Mathf.RoundToInt(c.position.y))] = c.c;
        int x0 = face.Keys.Min(k => k.x), x1 = face.Keys.Max(k => k.x), y0 = face.Keys.Min(k => k.y), y1 = face.Keys.Max(k => k.y);
        var rows = Enumerable.Range(y0, y1 - y0 + 1).Reverse().Select(y => new string(Enumerable.Range(x0, x1 - x0 + 1).Select(x => face.GetValueOrDefault((x, y), ' ')).ToArray()));
        string shown = string.Join(" ", Enumerable.Range(0, 4).Where(i => manager.Canvas.transform.GetChild(i).gameObject.activeSelf));
        return manager.levelText.text + "   canvas children shown: " + shown + "\n" + string.Join("\n", rows) + "\n";
    }
}
