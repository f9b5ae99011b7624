/*
 * Builds a two-player fighting scene in code, then drives it from text: each line read from
 * standard input becomes a key press, a pointer drag or tap on one player's input device, or a
 * wait, followed by fixed 1/60-second engine frames and a printout of both players and the match.
 * The constructor has to run first, since it resets the engine, creates every object, fills the
 * players and devices arrays that Run indexes, and steps one frame so each component's Start has
 * run before anything is printed. Print finds objects by child position and by tag, so it depends
 * on the order and tags that MakePlayer and the constructor use.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Does the engine's and the scene's part: builds the objects in code, joins two players, runs
/// frames of game time on the engine stand-in and feeds each player's input from commands.
/// </summary>
public class Game
{
    /// <summary>
    /// Every frame advances game time by this amount, so "wait 60" moves the clock one second.
    /// </summary>
    public const float FrameTime = 1f / 60f;
    /// <summary>
    /// The ground's layer; MakePlayer turns it into the mask 1 &lt;&lt; 8 = 256 for the ground
    /// test.
    /// </summary>
    public const int GroundLayer = 8;

    /// <summary>
    /// Index 0 is p1 and index 1 is p2 in both arrays, matching the index Run gets from a command's
    /// first word.
    /// </summary>
    public GameObject[] players = new GameObject[2];
    public InputDevice[] devices = new InputDevice[2];
    public GameObject globalManager;
    public GameObject controlSystem;
    /// <summary>
    /// Template for the Boule objects, kept out of the scene and handed to each player's
    /// PlayerMovement.
    /// </summary>
    private GameObject prefab;

    public static void Main(string[] args)
    {
        // Passing --zones anywhere on the command line selects the nine-zone ControlManager
        // instead of each player's PlayerControl; input ends at end of stream, when ReadLine gives
        // null.
        Game game = new Game(Array.IndexOf(args, "--zones") >= 0);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            game.Run(line);
        }
    }

    public Game(bool zones)
    {
        // Reset comes first so that a second Game in the same process starts with an empty scene,
        // no pending calls or contacts, no devices and time 0.
        Engine.Reset();
        // Screen size must be set before the zone grid below, which divides it into thirds: 300 by
        // 200 pixels per zone.
        Screen.width = 900;
        Screen.height = 600;
        // Tagged MainCamera so that Camera.main, which Print reads, finds it.
        Make("Main Camera", null, new Vector3(0f, 2f, -10f), "MainCamera").AddComponent<Camera>();
        GameObject ground = Make("Ground", null, new Vector3(0f, -0.5f, 0f));
        ground.layer = GroundLayer;
        // A 1-unit-tall box centred at y = -0.5, so its top face lies at y = 0 and it reaches 50
        // units either side of the origin.
        ground.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 10f);
        GameObject network = Make("NetworkManager", null, Vector3.zero);
        network.AddComponent<NetworkManager>();
        network.AddComponent<NetworkManagerHUD>();

        // The template is tagged Hadouken, the tag Print counts; KeepOutOfScene removes it and its
        // children from the running scene, so it never updates, never touches anything and is not
        // counted, while copies made from it are.
        prefab = Make("Boule", null, Vector3.zero, "Hadouken");
        prefab.AddComponent<Rigidbody>();
        SphereCollider bouleCollider = prefab.AddComponent<SphereCollider>();
        // A trigger, so its contacts with the players arrive as OnTriggerEnter rather than
        // OnCollisionEnter.
        bouleCollider.isTrigger = true;
        bouleCollider.size = new Vector3(0.5f, 0.5f, 0.5f);
        prefab.AddComponent<Boule>();
        Engine.KeepOutOfScene(prefab);

        for (int i = 0; i < 2; i++)
        {
            // Players start at x = -5 (p1) and x = 5 (p2), one unit above the ground's top face.
            players[i] = MakePlayer("Player" + (i + 1), i == 0 ? -5f : 5f, zones);
            devices[i] = NetworkManager.singleton.AddPlayer(players[i]);
        }

        globalManager = Make("GlobalManager", null, Vector3.zero);
        // The manager's fields are filled here, before the first Step, so they are all set when
        // its Start runs during that Step.
        GlobalManager manager = globalManager.AddComponent<GlobalManager>();
        manager.SwapColor = new Color(1f, 0.5f, 0.5f);
        manager.startPositionLeft = Make("StartLeft", null, new Vector3(-1.5f, 1f, 0f));
        manager.startPositionRight = Make("StartRight", null, new Vector3(1.5f, 1f, 0f));
        manager.cameraPosition01 = new Vector3(1f, 2f, -10f);
        manager.cameraPosition02 = new Vector3(-1f, 2f, -10f);
        manager.healthBar01 = Make("HealthBar01", null, Vector3.zero);
        manager.healthBar02 = Make("HealthBar02", null, Vector3.zero);
        manager.Star01 = Make("Star01", null, Vector3.zero);
        manager.Star02 = Make("Star02", null, Vector3.zero);
        // Both stars start hidden; Print reports them as on or off through activeSelf.
        manager.Star01.SetActive(false);
        manager.Star02.SetActive(false);
        manager.networkManager = network;

        ControlManager controls = Make("ControlManager", null, Vector3.zero).AddComponent<ControlManager>();
        // Exactly one control system is switched on: this flag takes zones and each
        // PlayerControl's flag takes its negation.
        controls.usingThisControlSystem = zones;
        controls.controlSystem = controlSystem = Make("ControlSystem", controls.gameObject, Vector3.zero);
        // Zones are laid out row by row from the bottom left, like a numeric keypad: for id 5,
        // column (5-1)%3 = 1 gives x = 300 and row (5-1)/3 = 1 by integer division gives y = 200,
        // the middle 300-by-200 cell; id 1 is bottom left and id 9 top right.
        for (int id = 1; id <= 9; id++)
        {
            GameObject zone = Make("Zone" + id, controlSystem, Vector3.zero);
            Image image = zone.AddComponent<Image>();
            image.color = new Color(1f, 1f, 1f, 0.3f);
            image.rect = new Rect((id - 1) % 3 * Screen.width / 3f, (id - 1) / 3 * Screen.height / 3f, Screen.width / 3f, Screen.height / 3f);
            ControlZones zoneControl = zone.AddComponent<ControlZones>();
            zoneControl.controlMaster = controls;
            zoneControl.ID = id;
        }

        // One frame here runs every component's Start, so the first printout already shows the
        // state after setup.
        Engine.Step(FrameTime);
        Print();
    }

    /// <summary>
    /// Creates a named object under parent, or as a root when parent is null, in which case
    /// localPosition is also its world position; the tag defaults to Untagged.
    /// </summary>
    private static GameObject Make(string name, GameObject parent, Vector3 localPosition, string tag = "Untagged")
    {
        GameObject made = new GameObject(name) { tag = tag };
        made.transform.parent = parent?.transform;
        made.transform.localPosition = localPosition;
        return made;
    }

    /// <summary>
    /// Adds a child hit box named after its tag, with a collider of type T of the given size, and
    /// leaves it inactive so it has no contacts until something activates it; T needs new() because
    /// AddComponent does.
    /// </summary>
    private static GameObject MakeHitBox<T>(GameObject player, string tag, Vector3 center, Vector3 size) where T : Collider, new()
    {
        GameObject hitBox = Make(tag + "HitBox", player, center, tag);
        hitBox.AddComponent<T>().size = size;
        hitBox.SetActive(false);
        return hitBox;
    }

    // As the player prefab holds it; facing 1 turns the player 180 degrees about y, so the front is local -x.
    private GameObject MakePlayer(string name, float x, bool zones)
    {
        // Child order matters: Print reads GetChild(1) as the model, so Model must stay the second
        // child, after the Shoryuken hit box; adding a child ahead of it changes what Print reads.
        GameObject player = Make(name, null, new Vector3(x, 1f, 0f), "Player");
        player.AddComponent<Rigidbody>();
        player.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        MakeHitBox<CapsuleCollider>(player, "Shoryuken", new Vector3(-0.7f, 0.5f, 0f), new Vector3(1f, 1.5f, 1f));
        GameObject model = Make("Model", player, Vector3.zero);
        model.AddComponent<Animator>().Play("Idle");
        model.AddComponent<SpriteRenderer>();
        MakeHitBox<SphereCollider>(player, "DashAttack", new Vector3(-0.7f, 0f, 0f), new Vector3(1f, 1f, 1f));
        GameObject hadouPosition = Make("HadouPosition", player, new Vector3(-0.4f, 0.3f, 0f));
        MakeHitBox<CapsuleCollider>(player, "BasicAttack", new Vector3(-0.9f, 0f, 0f), new Vector3(1f, 0.5f, 0.5f));

        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        // Bit 8 only, so the mask matches the ground's layer: 1 << 8 = 256.
        movement.layerGround = 1 << GroundLayer;
        movement.dashFriction = 5f;
        movement.dashToIdleTreshold = 0.5f;
        movement.gravity = 30f;
        movement.dashPower = 10f;
        movement.jumpPower = 12f;
        movement.shoryukenPowerGrounded = 14f;
        movement.shoryukenPowerAirborn = 10f;
        movement.shoryukenDuration = 0.5f;
        movement.shoryukenKnockback = 8f;
        movement.shoryukenDamage = 15;
        movement.dashAttackPower = 15f;
        movement.dashAttackDuration = 0.3f;
        movement.dashAttackKnockback = 8f;
        movement.dashAttackDamage = 12;
        movement.hadoukenSpeed = 12f;
        movement.hadoukenDuration = 0.5f;
        movement.hadoukenDamage = 10;
        movement.hadoukenKnockback = 6f;
        movement.hadouPosition = hadouPosition;
        movement.hadouPrefab = prefab;
        movement.hadouPopDelay = 0.2f;
        movement.basicAtkDamage = 5;
        movement.basicAtkHitBoxDuration = 0.15f;
        movement.basicAtkGlobalDuration = 0.4f;
        movement.basicAtkKnockback = 4f;
        movement.basicAtkHitBoxDelay = 0.1f;
        movement.screenShakeDuration = 0.3f;
        movement.screenShakeMagnitude = 0.2f;
        movement.hitTime = 0.5f;

        PlayerControl control = player.AddComponent<PlayerControl>();
        // The opposite of the ControlManager's flag set in the constructor.
        control.usingThisControlSystem = !zones;
        control.underLine = control.leftLine = 33.33f;
        control.upperLine = control.rightLine = 66.67f;
        control.moveLeft = new[] { "54" };
        control.moveRight = new[] { "56" };
        control.jumpNeutral = new[] { "58" };
        control.jumpLeft = new[] { "57" };
        control.jumpRight = new[] { "59" };
        control.shoryuken = new[] { "56323", "54121" };
        control.hadouken = new[] { "5236", "52369", "5214", "52147" };
        control.dashAttack = new[] { "565", "545" };
        control.requiredTapNumber = 3;
        control.timeBetweenEachTaps = 0.3f;

        player.AddComponent<PlayerHealth>().totalHealth = 100;
        player.AddComponent<AnimatorManager>();
        return player;
    }

    // One command a line: "p1 key F3", "p1 drag 450,300 750,300 ...", "p1 tap 450,300", "wait 30".
    public void Run(string line)
    {
        // Splitting drops empty entries, so extra spaces are allowed; a blank line or one starting
        // with # is ignored and prints nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        // Gives -1 for any first word but p1 or p2, such as wait.
        int player = Array.IndexOf(new[] { "p1", "p2" }, words[0]);
        // One slot per word after the first two, never negative: a one-word line gives
        // words.Length - 2 = -1, so zero slots.
        Vector3[] points = new Vector3[Math.Max(words.Length - 2, 0)];
        // wait N steps N frames and then prints; wait 0 prints without advancing; a negative or
        // non-numeric count falls through to cannot read.
        if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out int frames) && frames >= 0)
        {
            Frames(frames);
        }
        else if (player >= 0 && words.Length == 3 && words[1] == "key" && Enum.TryParse(words[2], out KeyCode key))
        {
            // The key counts for the next frame only, since each engine step clears the keys
            // pressed during it.
            devices[player].KeyDown(key);
            Frames(1);
        }
        else if (player >= 0 && (words[1] == "drag" && points.Length > 0 || words[1] == "tap" && points.Length == 1) && ReadPoints(words, points))
        {
            // Each point costs a frame: press at the first, move to each of the rest, then release
            // in a frame of its own, so a drag through three points takes four frames and a tap
            // takes two. In the condition && binds tighter than ||, so drag needs at least one
            // point and tap exactly one.
            devices[player].Press(points[0]);
            Frames(1);
            for (int i = 1; i < points.Length; i++)
            {
                devices[player].Move(points[i]);
                Frames(1);
            }
            devices[player].Release();
            Frames(1);
        }
        else
        {
            // An unreadable line advances no frames and prints no state.
            Console.WriteLine("cannot read: " + line);
            return;
        }
        Print();
    }

    /// <summary>
    /// Parses each word from the third on as x,y into the matching point, with the invariant
    /// culture so a dot is always the decimal mark; z stays 0. It returns false at the first word
    /// that is not exactly two numbers, such as 450,300,1 or 450, and Run then rejects the whole
    /// line.
    /// </summary>
    private static bool ReadPoints(string[] words, Vector3[] points)
    {
        for (int i = 0; i < points.Length; i++)
        {
            string[] xy = words[i + 2].Split(',');
            // out points[i].x writes straight into the array element's field.
            if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out points[i].x)
                || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out points[i].y))
            {
                return false;
            }
        }
        return true;
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step(FrameTime);
        }
    }

    public void Print()
    {
        // Prints one line per player, then one for the match, with the invariant culture so
        // numbers always use a dot; colours show at most two decimals, so 0.5 prints as 0.5 and 1
        // as 1.
        GlobalManager manager = globalManager.GetComponent<GlobalManager>();
        for (int i = 0; i < 2; i++)
        {
            PlayerMovement movement = players[i].GetComponent<PlayerMovement>();
            Vector3 position = players[i].transform.position;
            // The second child, which is the Model built in MakePlayer.
            Transform model = players[i].transform.GetChild(1);
            Color color = model.GetComponent<SpriteRenderer>().color;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "p{0} x={1:F2} y={2:F2} ground={3} air={4} anim={5} health={6} facing={7} color={8:0.##},{9:0.##},{10:0.##}",
                i + 1, position.x, position.y, movement.groundState, movement.airState,
                model.GetComponent<Animator>().state,
                players[i].GetComponent<PlayerHealth>().currentHealth, movement.facing, color.r, color.g, color.b));
        }
        Vector3 camera = Camera.main.transform.position;
        // Bars show each health bar's x scale; boules counts the active objects tagged Hadouken in
        // the scene, which leaves out the template.
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "match bars={0:F2},{1:F2} stars={2},{3} camera={4:F2},{5:F2},{6:F2} boules={7}",
            manager.healthBar01.transform.localScale.x, manager.healthBar02.transform.localScale.x,
            manager.Star01.activeSelf ? "on" : "off", manager.Star02.activeSelf ? "on" : "off",
            camera.x, camera.y, camera.z, GameObject.FindGameObjectsWithTag("Hadouken").Length));
    }
}
