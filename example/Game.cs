// The host's part, as the engine would do it: builds the scene in code (it stands in for the
// engine's scene file), feeds the typed commands to Rewired and to the menu's buttons, and steps
// frames at 60 a second.
using System;
using System.Globalization;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// One frame of game time, 1/60 s; every Step the host makes advances the clock by this much,
    /// times the time scale.
    /// </summary>
    public const float Frame = 1 / 60f;
    /// <summary>
    /// Layer numbers that also serve as bit positions in the masks below, so 1 &lt;&lt; Ground is
    /// 256, 1 &lt;&lt; Player 512, 1 &lt;&lt; Enemy 1024 and 1 &lt;&lt; Carrot 2048.
    /// </summary>
    const int Ground = 8, Player = 9, Enemy = 10, Carrot = 11;
    const string Help = "commands: start | restart | pause | move X Z | aim X Z | wait SECONDS";
    /// <summary>
    /// Numbers are parsed and printed with the invariant culture, so "0.5" reads the same and the
    /// status line always uses a dot, whatever the machine's culture.
    /// </summary>
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    /// <summary>
    /// Set by Load; Run and Status read it, so Load has to run before either of them.
    /// </summary>
    public static GAMEMANAGER manager;
    static Rewired.Player input;
    static Text scoreText;

    /// <summary>A new scene, run for one frame so that it is awake and started.</summary>
    public static void Load(int seed)
    {
        // Every object of an earlier Load is killed and the clock goes back to zero, so a second
        // Load starts from an empty scene.
        Engine.Reset();
        // Seeded before the carrot positions are drawn below, so the same seed always gives the
        // same carrot layout.
        UnityEngine.Random.InitState(seed);
        // A fresh set of players, so axes set during an earlier scene do not carry over into this
        // one.
        ReInput.players = new PlayerHelper();
        input = ReInput.players.GetPlayer(0);

        var ground = Node("GROUND");
        ground.isStatic = true;
        ground.layer = Ground;
        // The box spans y from -1 to 0 and x and z from -50 to 50, so its top face at y = 0 is the
        // floor; being static and not a trigger, it is the surface the stub navigation walks on.
        Box<Collider>(ground, new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));

        var prefabs = Node("PREFABS");
        // Inactive, so its children (bullet, enemy and effects) get no Awake, Start or Update and
        // are not found by FindObjectsOfType; they only serve as templates, and a copy made of one
        // has no parent and is active.
        prefabs.SetActive(false);
        var bullet = Node("BULLET", prefabs.transform);
        var bulletScript = bullet.AddComponent<BulletScript>();
        bulletScript.speed = 30;
        // 256 + 1024 + 2048 = 3328: bullets collide with the ground, enemies and carrots, but not
        // with the player's layer.
        bulletScript.collidingWith = 1 << Ground | 1 << Enemy | 1 << Carrot;

        var enemy = Node("ENEMY", prefabs.transform);
        enemy.layer = Enemy;
        enemy.AddComponent<NavMeshAgent>();
        Box<Collider>(enemy, Vector3.up, new Vector3(1, 2, 1));
        Node("PIVOTMIDDLE", Node("GRAPHICS", enemy.transform).transform);
        var enemyMovement = enemy.AddComponent<EnemyMovement>();
        enemyMovement.eyes = Node("EYES", enemy.transform, new Vector3(0, 1.5f, 0.4f)).transform;
        enemyMovement.slashAttack = new[] { Particles(Node("SLASH", enemy.transform), 0.5f, false) };
        enemyMovement.laserAttack = new[] { Particles(Node("LASER", enemy.transform, Vector3.up), 1.5f, false) };
        // Only the player's layer, 512, is hit by enemy attacks.
        enemyMovement.attackCollision = 1 << Player;

        var player = Node("PLAYER");
        player.layer = Player;
        player.AddComponent<Rigidbody>().isKinematic = true;
        Box<CharacterController>(player, Vector3.up, new Vector3(1, 2, 1));
        var pivot = Node("PIVOT", Node("GRAPHICS", player.transform).transform);
        pivot.AddComponent<PlayerRotate>();
        Node("LEAN", pivot.transform).AddComponent<MeshRenderer>();
        Particles(Node("DUST", player.transform), 1, true);
        var gunPivot = Node("GUNPIVOT", player.transform, Vector3.up);
        gunPivot.AddComponent<PlayerShoot>().bulletPrefab = bullet;
        Node("GUN", gunPivot.transform, new Vector3(0, 0, 0.8f));
        var body = Node("BODY", player.transform);
        body.layer = Player;
        Box<CapsuleCollider>(body, Vector3.up, new Vector3(1, 2, 1)).isTrigger = true;
        player.AddComponent<PlayerScript>();
        var playerMove = player.AddComponent<PlayerMove>();
        playerMove.maxSpeed = 6;
        playerMove.collidingWith = 1 << Ground;
        player.AddComponent<PlayerInputs>();

        var managerObject = Node("GAMEMANAGER");
        manager = managerObject.AddComponent<GAMEMANAGER>();
        manager.enemyPrefab = enemy;
        manager.fxExplosion = Effect("FXEXPLOSION", prefabs);
        manager.fxLanding = Effect("FXLANDING", prefabs);
        manager.fxPlayerDeath = Effect("FXPLAYERDEATH", prefabs);
        manager.fxCarrotStun = Effect("FXCARROTSTUN", prefabs);
        manager.fxCarrotPickup = Effect("FXCARROTPICKUP", prefabs);
        manager.fxShoot = Effect("FXSHOOT", prefabs);
        manager.music = managerObject.AddComponent<AudioSource>();
        manager.music.loop = true;
        // Only the clip names matter here: Status prints the name of the clip that is playing.
        manager.menuMusic = new AudioClip { name = "menu", length = 60 };
        manager.gameMusic = new AudioClip { name = "game", length = 60 };
        manager.gameoverMusic = new AudioClip { name = "gameover", length = 60 };
        manager.UIMainMenu = Node("UIMainMenu");
        manager.UIPlaying = Node("UIPlaying");
        manager.UIGameOver = Node("UIGameOver");
        manager.UIScore = Node("UIScore");
        scoreText = Node("SCORE", manager.UIScore.transform).AddComponent<Text>();
        scoreText.gameObject.AddComponent<ScoreScript>();
        // The round timer sits on the manager's object and reads the manager's state each frame.
        managerObject.AddComponent<RoundClock>();

        var rig = Node("CAMERA");
        rig.AddComponent<CameraController>().offset = new Vector3(0, 12, -8);
        var camera = Node("Camera", Node("PIVOT", rig.transform).transform);
        camera.AddComponent<Camera>();
        camera.AddComponent<ScreenShake>();

        // Three carrots, each at a random x and z in [-20, 20] and at y = 0, so they always stand
        // on the ground's top face.
        for (int i = 0; i < 3; i++)
        {
            var carrot = Node("CARROT", null, new Vector3(UnityEngine.Random.Range(-20f, 20f), 0, UnityEngine.Random.Range(-20f, 20f)));
            carrot.layer = Carrot;
            carrot.AddComponent<NavMeshAgent>();
            carrot.AddComponent<Rigidbody>().isKinematic = true;
            Box<Collider>(carrot, new Vector3(0, 0.5f, 0), Vector3.one).isTrigger = true;
            Node("GRAPHICS", carrot.transform);
            carrot.AddComponent<CarrotScript>();
        }
        Engine.Step(Frame);
    }

    /// <summary>
    /// The parent is set before the local position, so localPosition is relative to the parent, or
    /// to the world when parent is null.
    /// </summary>
    static GameObject Node(string name, Transform parent = null, Vector3 localPosition = default)
    {
        var node = new GameObject(name);
        node.transform.parent = parent;
        node.transform.localPosition = localPosition;
        return node;
    }

    static T Box<T>(GameObject node, Vector3 center, Vector3 size) where T : Collider, new()
    {
        var box = node.AddComponent<T>();
        box.center = center;
        box.size = size;
        return box;
    }

    static ParticleSystem Particles(GameObject node, float duration, bool playOnAwake)
    {
        var particles = node.AddComponent<ParticleSystem>();
        particles.duration = duration;
        particles.playOnAwake = playOnAwake;
        return particles;
    }

    static GameObject Effect(string name, GameObject prefabs)
    {
        var effect = Node(name, prefabs.transform);
        Particles(effect, 0.5f, true);
        effect.AddComponent<FX>();
        return effect;
    }

    /// <summary>Runs one typed command; the help text comes first when the command is not known.</summary>
    public static string Run(string line)
    {
        // Empty entries are dropped, so doubled spaces do no harm; an empty line gives no words,
        // FirstOrDefault gives null, and it falls to the help text.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x = 0, z = 0;
        // Parsed once for move and aim; if the count is not three or a number fails to parse, pair
        // is false and those commands fall to the help text.
        bool pair = words.Length == 3 && Number(words[1], out x) && Number(words[2], out z);
        switch (words.FirstOrDefault())
        {
            // No frame passes, so the status shows only what StartGame itself changed.
            case "start" when words.Length == 1:
                manager.StartGame();
                break;
            case "restart" when words.Length == 1:
                manager.Restart();
                // One frame follows, in which anything Restart instantiated gets its Start before
                // the status is read.
                Engine.Step(Frame);
                break;
            case "pause" when words.Length == 1:
                // Press marks the button for the next frame number, so GetButtonDown is true only
                // during the Step right after it; that Step runs here so the pause is read at
                // once.
                input.Press("Pause");
                Engine.Step(Frame);
                break;
            // Axes keep their values until set again, and no frame passes here: the move acts
            // during later waits, and "move 0 0" stops it.
            case "move" when pair:
                input.SetAxis("MoveHorizontal", x);
                input.SetAxis("MoveVertical", z);
                break;
            case "aim" when pair:
                input.SetAxis("ShootDirHorizontal", x);
                input.SetAxis("ShootDirVertical", z);
                break;
            // The frame count is the time rounded to whole frames: "wait 1.5" runs 90 frames,
            // "wait 0.001" runs none, and a negative time runs none.
            case "wait" when words.Length == 2 && Number(words[1], out x):
                for (int i = 0; i < Math.Round(x / Frame); i++)
                    Engine.Step(Frame);
                break;
            default:
                // Reached for unknown words and for known ones with the wrong count of numbers; no
                // input is changed and no frame passes.
                return Help + Environment.NewLine + Status();
        }
        return Status();
    }

    /// <summary>
    /// NumberStyles.Float allows a sign, a decimal point and an exponent such as 1e2, but no
    /// thousands separators.
    /// </summary>
    static bool Number(string word, out float value) => float.TryParse(word, NumberStyles.Float, Invariant, out value);

    public static string Status()
    {
        var position = manager.player.transform.position;
        // The first active panel in this order; when none is active, panel is null and its name
        // prints as empty.
        var panel = new[] { manager.UIMainMenu, manager.UIPlaying, manager.UIGameOver, manager.UIScore }.FirstOrDefault(p => p.activeSelf);
        // alive is written by hand as lowercase "true" or "false", since bool formats as "True" or
        // "False".
        return string.Format(Invariant, "t={0:F2} state={1} panel={2} music={3} player=({4:F2},{5:F2},{6:F2}) alive={7} score={8} scoretext={9} carrots={10} enemies={11} bullets={12}",
            Time.time, manager.state, panel?.name, manager.music.clip.name, position.x, position.y, position.z,
            manager.player.alive ? "true" : "false", ScoreScript.score, scoreText.text, Spots<CarrotScript>(), Spots<EnemyMovement>(),
            UnityEngine.Object.FindObjectsOfType<BulletScript>().Length);
    }

    /// <summary>
    /// Positions on the ground plane, one decimal each and run together, such as
    /// "(3.2,-1.0)(0.5,7.4)"; only active objects are counted, and none gives an empty string.
    /// </summary>
    static string Spots<T>() where T : Component => string.Concat(UnityEngine.Object.FindObjectsOfType<T>()
        .Select(c => string.Format(Invariant, "({0:F1},{1:F1})", c.transform.position.x, c.transform.position.z)));

    /// <summary>The scene's round timer: after 60 s of game time in Playing, the round is over; the menu sets it back.</summary>
    class RoundClock : MonoBehaviour
    {
        double played;

        void Update()
        {
            // Only the menu resets the count; other states that are not Playing pause it and keep
            // what was played.
            if (GAMEMANAGER.access.state == GAMEMANAGER.GameState.Menu)
                played = 0;
            if (GAMEMANAGER.access.state != GAMEMANAGER.GameState.Playing)
                return;
            // Time.deltaTime is scaled game time, so at time scale 1 about 3600 frames of Playing
            // reach 60 s.
            played += Time.deltaTime;
            // While the state stays Playing past 60 s, TimesUp is called again every frame.
            if (played >= 60)
                GAMEMANAGER.access.TimesUp();
        }
    }
}
