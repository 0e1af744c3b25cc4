// The start program's scenes and prefabs, built in code in place of Unity's scene and prefab files:
// blank placeholders with the names, components and inspector values that the scripts look up.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public const string Boot = "BootScene";
    /// <summary>The ring's pieces: radial depth, width and thickness, in the models' Z-up frame.</summary>
    static readonly Vector3 Ring = new Vector3(2, 1.66f, 0.4f), Hook = new Vector3(0.8f, 0.8f, 0.3f), Star = new Vector3(0.6f, 0.6f, 0.6f);
    /// <summary>
    /// Handed to both controllers as m_colors through Inspect.
    /// </summary>
    static readonly Color[] Colors = { Color.white, Color.black, new Color(1, 0.5f, 0), new Color(0, 0.4f, 1), new Color(0, 0.8f, 0.3f), new Color(0.6f, 0, 0.8f) };
    /// <summary>
    /// Each material is one instance shared by every piece that uses it and also handed to the
    /// controllers, so a colour set on it shows on all those pieces at once.
    /// </summary>
    static Material s_sector, s_cylinder, s_danger;
    static GameObject[] s_levelPool, s_safe;
    static GameObject s_cylinderPrefab, s_moveSign, s_flutter;

    public static void Register()
    {
        // The materials are made before any prefab because the prefab builders below read these
        // fields.
        s_sector = new Material { name = "sector" };
        s_cylinder = new Material { name = "cylinder" };
        // This red is the colour that Program's state command reports as "red".
        s_danger = new Material { name = "danger", color = Color.red };
        // Pool order follows the ids of ItemData (1 to 5) and the rows of EndlessData; the level's final segment is last.
        s_levelPool = new[]
        {
            Segment("plain", new int[0], 0, false, false), Segment("danger", new[] { 3, 5 }, 0, false, false),
            Segment("snag", new int[0], 1, false, false), Segment("doubleSnag", new int[0], 2, false, false),
            Segment("star", new int[0], 0, true, false), Segment("final", new int[0], 0, false, true),
        };
        // A ring with no danger slots, given to the controllers as m_safePrefabs.
        s_safe = new[] { Segment("safe", new int[0], 0, false, false) };
        s_cylinderPrefab = Engine.Prefab(() =>
        {
            var root = new GameObject("cylinder");
            for (int i = 1; i <= 2; i++)
            {
                GameObject pipe = Child("cylinder0" + i, root.transform, typeof(MeshRenderer));
                // i = 1 puts the first pipe at local y 7 and i = 2 puts the second at 21, with the
                // cylinder's move sign between them at 14.
                pipe.transform.localPosition = new Vector3(0, 14 * i - 7, 0);
                pipe.GetComponent<MeshRenderer>().sharedMaterial = s_cylinder;
            }
            MoveSignObject(root.transform);
            return root;
        });
        // The same sign with no parent, for the m_moveSign field.
        s_moveSign = Engine.Prefab(() => MoveSignObject(null));
        s_flutter = Engine.Prefab(() => UI("flutter", null, typeof(Text)));
        // The scale is set on the flutter prefab's object after its builder returns.
        s_flutter.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        // Boot holds only the GameData and UnityCallJava objects.
        Engine.RegisterScene(Boot, () =>
        {
            new GameObject("GameData", typeof(GameData));
            new GameObject("UnityCallJava", typeof(UnityCallJava));
        });
        Engine.RegisterScene("StartScene", StartScene);
        // Both play scenes come from one builder, chosen by the endless flag.
        Engine.RegisterScene("MainScene", () => PlayScene(false));
        Engine.RegisterScene("EndlessScene", () => PlayScene(true));
    }

    static void StartScene()
    {
        Transform canvas = UI("Canvas", null).transform;
        UI("StartBtnLevel", canvas, typeof(Button));
        UI("StartBtnEndless", canvas, typeof(Button));
        UI("Score", canvas, typeof(Text));
        UI("SettingBtn", canvas, typeof(Button));
        // Zero x scale leaves the settings panel collapsed when the scene starts.
        UI("SetBg", canvas, typeof(Image)).transform.localScale = new Vector3(0, 1, 1);
        new GameObject("StartLayer", typeof(StartLayer));
    }

    /// <summary>MainScene (level mode) or EndlessScene.</summary>
    static void PlayScene(bool endless)
    {
        var camera = new GameObject("GameCamera", typeof(CameraMove));
        // The egg starts at (0, 28, -2), 2 units from the tower axis.
        var egg = new GameObject("Egg", typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer));
        egg.transform.position = new Vector3(0, 28, -2);
        // With X and Z frozen, the ball only moves up and down.
        egg.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        egg.GetComponent<SphereCollider>().radius = 0.3f;
        // Unlike the ring materials, each play scene gets a fresh egg material of its own.
        egg.GetComponent<MeshRenderer>().sharedMaterial = new Material { name = "egg" };
        GameObject tail = Child("tail", egg.transform, typeof(TrailRenderer));
        // The tail exists before EggMove is added, and is written into its private m_tail by
        // reflection.
        Set(egg.AddComponent<EggMove>(), "m_tail", tail);
        // The camera offset from the egg gives (0.1, 28.7, -10.3).
        camera.transform.position = egg.transform.position + new Vector3(0.1f, 0.7f, -8.3f);
        new GameObject("GameCylinder");
        GameObject controller = new GameObject(endless ? "EndlessGameCtrl" : "GameControll");
        var audio = new GameObject("AudioManger");
        // Two AudioSources on one object, wired to the manager's private main and assist fields
        // below.
        AudioSource main = audio.AddComponent<AudioSource>(), assist = audio.AddComponent<AudioSource>();
        AudioManger manager = audio.AddComponent<AudioManger>();
        manager.m_audioClips = new[] { new AudioClip("pass", 0.3f), new AudioClip("finsh", 1f), new AudioClip("bounce", 0.2f), new AudioClip("clear", 0.5f) };
        Set(manager, "m_audioSource", main);
        Set(manager, "m_audioSourceAssist", assist);

        Transform canvas = UI("Canvas", null).transform;
        UI("ScoreText", canvas, typeof(Text));
        UI("Fullter", canvas);
        GameObject guide = UI("NoviceGuide", canvas);
        // The guide starts inactive. Its script and its finger child, child 0, are added after
        // that.
        guide.SetActive(false);
        guide.AddComponent<NoviceGuide>();
        UI("finger", guide.transform, typeof(Image));
        // The layer's name depends on the mode, and its panel's CanvasGroup decides what Program's
        // click and state commands treat as hidden.
        Transform revive = UI(endless ? "EndlessReviveLayer" : "ReviveLayer", canvas).transform;
        Transform revivePanel = UI("RevivePanel", revive, typeof(CanvasGroup)).transform;
        foreach (string name in new[] { "freeReviveBtn", "passBtn", "closeBtn" }) UI(name, revivePanel, typeof(Button));
        UI("timer", revivePanel, typeof(Text));
        UI("timeBG", revivePanel, typeof(Image));
        UI("heart", revivePanel, typeof(Image));
        Transform settle = UI(endless ? "EndlessSettleLayer" : "SettleLayer", canvas).transform;
        Transform settlePanel = UI("SettlePanel", settle, typeof(CanvasGroup)).transform;
        UI("againBtn", settlePanel, typeof(Button));
        UI("homeBtn", settlePanel, typeof(Button));

        if (endless)
        {
            EndlessGameCtrl ctrl = controller.AddComponent<EndlessGameCtrl>();
            Inspect(ctrl, guide);
            // Only the first five prefabs go to the endless pool, so the final segment, the one
            // with the "victory" trigger, never appears in endless mode.
            ctrl.m_prefabsPool = s_levelPool.Take(5).ToArray();
            ctrl.m_rate = 100;
            EndlessReviveLayer reviveLayer = revive.gameObject.AddComponent<EndlessReviveLayer>();
            // These text fields are public, so they are assigned directly rather than through Set.
            reviveLayer.m_higText = UI("higText", revivePanel, typeof(Text)).GetComponent<Text>();
            reviveLayer.m_curText = UI("curText", revivePanel, typeof(Text)).GetComponent<Text>();
            EndlessSettleLayer settleLayer = settle.gameObject.AddComponent<EndlessSettleLayer>();
            settleLayer.m_higText = UI("higText", settlePanel, typeof(Text)).GetComponent<Text>();
            settleLayer.m_curText = UI("curText", settlePanel, typeof(Text)).GetComponent<Text>();
            // Endless mode returns here, so it gets no level labels, slider or victory layer.
            return;
        }
        GameControll game = controller.AddComponent<GameControll>();
        Inspect(game, guide);
        // Twenty empty slots.
        game.m_prefabs = new GameObject[20];
        // The full pool, final segment included.
        game.m_prefabsPool = s_levelPool;
        game.m_curLevel = UI("curLevel", canvas, typeof(Text)).GetComponent<Text>();
        game.m_nextLevel = UI("nextLevel", canvas, typeof(Text)).GetComponent<Text>();
        game.m_slider = UI("slider", canvas, typeof(Slider)).GetComponent<Slider>();
        game.m_degreeText = UI("degreeText", canvas, typeof(Text)).GetComponent<Text>();
        revive.gameObject.AddComponent<ReviveLayer>().m_text = UI("leftText", revivePanel, typeof(Text)).GetComponent<Text>();
        SettleLayer results = settle.gameObject.AddComponent<SettleLayer>();
        results.m_curLevelTxt = UI("curLevelTxt", settlePanel, typeof(Text)).GetComponent<Text>();
        results.m_degreeTxt = UI("degreeTxt", settlePanel, typeof(Text)).GetComponent<Text>();
        Transform victory = UI("VictoryLayer", canvas).transform;
        // VictoryLayer.Start looks up "VictoryPanel" and "nextBtn" by name, so these names must
        // stay as they are.
        UI("nextBtn", UI("VictoryPanel", victory, typeof(CanvasGroup)).transform, typeof(Button));
        victory.gameObject.AddComponent<VictoryLayer>();
    }

    /// <summary>The inspector fields that both controllers have.</summary>
    static void Inspect(MonoBehaviour controller, GameObject guide)
    {
        // Each name must match a field of the controller exactly. A missing one makes Set throw,
        // and so does a value of the wrong type.
        var values = new (string, object)[]
        {
            ("m_safePrefabs", s_safe), ("m_CylinderPrefab", s_cylinderPrefab), ("m_moveSign", s_moveSign), ("m_flutter", s_flutter),
            ("m_noviceGuide", guide), ("m_colors", Colors), ("m_sectorMaterial", s_sector), ("m_cylinderMaterial", s_cylinder),
        };
        foreach (var (field, value) in values) Set(controller, field, value);
    }

    /// <summary>
    /// A ring of eight slots around the pipe with its gap in slot 0, and a CliderListener trigger just
    /// under the gap; danger slots, swinging snag groups of danger pieces, or a spinning star piece.
    /// </summary>
    static GameObject Segment(string name, int[] danger, int snags, bool star, bool victory)
    {
        return Engine.Prefab(() =>
        {
            var root = new GameObject(name);
            // Slot 0, at angle 0, is left empty as the gap. Slots 1 to 7 sit every 45 degrees.
            for (int slot = 1; slot < 8; slot++)
            {
                // The "danger" pool entry passes {3, 5}, which makes the pieces at 135 and 225
                // degrees danger.
                bool isDanger = danger.Contains(slot);
                Piece(isDanger ? "danger" : "sector", root.transform, 45 * slot, 0, isDanger ? s_danger : s_sector, Ring);
            }
            GameObject trigger = Child("trigger", root.transform, typeof(BoxCollider), typeof(CliderListener));
            // Local (2, 0, ...) is the gap's direction at slot 0. The trigger sits 0.55 below the
            // ring in the models' Z-up frame and is as wide and deep as a piece but thinner.
            trigger.transform.localPosition = new Vector3(2, 0, -0.55f);
            trigger.GetComponent<BoxCollider>().size = new Vector3(2, 1.66f, 0.2f);
            trigger.GetComponent<BoxCollider>().isTrigger = true;
            // Only the final segment's trigger carries the "victory" tag.
            if (victory) trigger.tag = "victory";
            var hooks = new GameObject[snags];
            for (int i = 0; i < snags; i++)
            {
                hooks[i] = Child("snag", root.transform);
                // Hooks sit at 180 and 270 degrees, raised 0.35 above the ring.
                Piece("danger", hooks[i].transform, 180 + 90 * i, 0.35f, s_danger, Hook);
            }
            // One snag gets a SnapMove and two get a SnagMoveDouble. With no snags, neither is
            // added.
            if (snags == 1) Set(root.AddComponent<SnapMove>(), "m_snag", hooks[0]);
            if (snags == 2)
            {
                SnagMoveDouble swing = root.AddComponent<SnagMoveDouble>();
                Set(swing, "m_snag1", hooks[0]);
                Set(swing, "m_snag2", hooks[1]);
            }
            if (star)
            {
                GameObject piece = Piece("danger", root.transform, 225, 0.5f, s_danger, Star);
                // This replaces the Z turn that Piece gave the star, so the star faces a fixed way
                // whatever its angle.
                piece.transform.localRotation = Quaternion.Euler(90, 0, 0);
                piece.AddComponent<StarMove>();
            }
            return root;
        });
    }

    static GameObject Piece(string name, Transform parent, float angle, float height, Material material, Vector3 size)
    {
        GameObject piece = Child(name, parent, typeof(MeshRenderer), typeof(MeshCollider));
        float radians = angle * MathF.PI / 180;
        // Places the piece on a circle of radius 2 in the local XY plane. Angle 90 gives about (0,
        // 2, height), and turning by the same angle about Z points its local x outward.
        piece.transform.localPosition = new Vector3(2 * MathF.Cos(radians), 2 * MathF.Sin(radians), height);
        piece.transform.localRotation = Quaternion.Euler(0, 0, angle);
        piece.GetComponent<MeshRenderer>().sharedMaterial = material;
        // Program's Under reads this size as a box centred on the piece.
        piece.GetComponent<MeshCollider>().size = size;
        return piece;
    }

    /// <summary>A MoveSign trigger across the pipe, 14 above its cylinder's base.</summary>
    static GameObject MoveSignObject(Transform parent)
    {
        GameObject sign = Child("moveSign", parent, typeof(BoxCollider), typeof(MoveSign));
        sign.transform.localPosition = new Vector3(0, 14, 0);
        // Turning -90 about X lays the thin local z side of the 8 by 8 by 0.2 box along Y, giving
        // a flat trigger across the pipe.
        sign.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        sign.GetComponent<BoxCollider>().size = new Vector3(8, 8, 0.2f);
        sign.GetComponent<BoxCollider>().isTrigger = true;
        return sign;
    }

    static GameObject Child(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // A null parent leaves the object at the scene root.
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    static GameObject UI(string name, Transform parent, params Type[] components)
    {
        // RectTransform is always listed first, ahead of the requested components.
        return Child(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());
    }

    /// <summary>Sets a private [SerializeField] field, as Unity's loader does.</summary>
    static void Set(object target, string field, object value)
    {
        // GetField returns null for a name that is not declared on the target's own type (private
        // fields of base classes are not found), and SetValue on that null throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
