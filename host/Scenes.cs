// The host's part of Unity: the scene and prefab builders. Unity would load these from the editor's
// scene and prefab files; here each builder makes just the objects, components, child paths, field
// references and button bindings (UIButton.onClick -> script method) that the scripts reach.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using BitBenderGames;
using UnityStandardAssets.ImageEffects;
using Kirnu;

/// <summary>
/// Holds the builders that Register hands out by name. Scene builders clear and refill Roots, which
/// Device.AllObjects walks to find objects for taps, labels and path lookups. Prefab builders
/// return a fresh root made with new GameObject and never add it to Roots.
/// </summary>
public static class Scenes
{
    /// <summary>Root objects made by the last scene builder (the host's view of the scene).</summary>
    public static readonly List<GameObject> Roots = new List<GameObject>();

    /// <summary>
    /// Sizes the base, amp and screw arrays in BuildDrill and sets how many DrillObject/i debug
    /// buttons BuildDebugPanel makes. Both uses read this one constant, so they stay at the same
    /// count, 8.
    /// </summary>
    const int DrillPartCount = 8;      // rows per drill part type in the tables
    /// <summary>
    /// Sets the length of lastFloor.groundModel and the loop bound over the three-name models array
    /// in BuildWorld. Raising it without adding names to that array would index past its end.
    /// </summary>
    const int FloorEventModelCount = 3; // FloorEventType members (Normal, Rock, Lava)

    /// <summary>
    /// Device.Start calls this before Application.LoadLevel("Intro"), so the builders must be
    /// registered before any scene or prefab is asked for. Each registration stores a builder
    /// delegate under a name; nothing is built here.
    /// </summary>
    public static void Register()
    {
        // Scene names are the strings Application.LoadLevel is given; "Intro" must match the name
        // Device.Start loads.
        Application.RegisterScene("Intro", BuildIntro);
        Application.RegisterScene("InGame", BuildInGame);

        // Prefab keys must match, character for character, the paths the scripts load;
        // MoreGameContainerPrefab, for one, loads "Prefabs/UI/MoreGameItemContainer", registered
        // below.
        Resources.RegisterPrefab("Prefabs/UI/DialogController", DialogPrefab);
        Resources.RegisterPrefab("Prefabs/Objects/Ground", GroundPrefab);
        Resources.RegisterPrefab("Prefabs/Objects/PopupBalloom", PopupBalloomPrefab);
        Resources.RegisterPrefab("Prefabs/UI/StoneListItem", StoneListItemPrefab);
        Resources.RegisterPrefab("Prefabs/UI/DrillUpgradeListItem", DrillUpgradeListItemPrefab);
        Resources.RegisterPrefab("Prefabs/UI/LockLimitLine", LockLimitLinePrefab);
        Resources.RegisterPrefab("Prefabs/UI/UnitUpgradeListItem", UnitUpgradeListItemPrefab);
        Resources.RegisterPrefab("Prefabs/UI/MissionListItem", MissionListItemPrefab);
        Resources.RegisterPrefab("Prefabs/UI/DailyMissionItem", DailyMissionItemPrefab);
        Resources.RegisterPrefab("Prefabs/UI/InfoStoneCount", InfoStoneCountPrefab);
        Resources.RegisterPrefab("Prefabs/UI/MoreGameContainer", MoreGameContainerPrefab);
        Resources.RegisterPrefab("Prefabs/UI/MoreGameItemContainer", MoreGameItemContainerPrefab);
        Resources.RegisterPrefab("Prefabs/UI/SellStoneListItem", SellStoneListItemPrefab);
        Resources.RegisterPrefab("Prefabs/UI/PremiumShopListItem", PremiumShopListItemPrefab);
        // Registers ten digit prefabs; d = 3, for example, gives
        // "Prefabs/UI/Number/SM_UI_Number_03".
        for (int d = 0; d <= 9; d++)
        {
            // Declared inside the loop body so each lambda captures its own name. Capturing the
            // shared loop variable d would leave every lambda reading its value after the loop
            // ended.
            string name = "SM_UI_Number_0" + d;
            Resources.RegisterPrefab("Prefabs/UI/Number/" + name, () => NumberPrefab(name));
        }
        // Workers of the unit table (Prefabs/Unit/Worker_{i}); more names than rows do no harm.
        for (int i = 0; i < 20; i++)
        {
            // Same per-iteration capture as above. Paths run from ResourcePath.UnitPrefabsPath +
            // "Worker_0" to "Worker_19", and each worker takes the name of its own path.
            string name = "Worker_" + i;
            Resources.RegisterPrefab(ResourcePath.UnitPrefabsPath + name, () => WorkerPrefab(name));
        }
    }

    // ---------------------------------------------------------------- helpers

    static GameObject Root(string name, string layer = null)
    {
        // Root makes a top-level object. A layer name is turned into a layer number with
        // LayerMask.NameToLayer; a null layer leaves the object on the default layer.
        GameObject go = new GameObject(name);
        if (layer != null) go.layer = LayerMask.NameToLayer(layer);
        // Roots keeps creation order, and AllObjects walks roots in that order. On a tie in score,
        // FindByPath keeps the first match it met, because it replaces the best only on a strictly
        // higher score.
        Roots.Add(go);
        return go;
    }

    /// <summary>Returns the object at <paramref name="path"/> under parent, creating the missing steps
    /// (each new object takes its parent's layer).</summary>
    public static GameObject Child(GameObject parent, string path)
    {
        // Walks the path one step at a time from parent and reuses any child that already exists.
        // Calling Child twice with the same path returns the same object, so later helpers can
        // keep adding components to it.
        Transform t = parent.transform;
        foreach (string step in path.Split('/'))
        {
            // Empty steps are skipped, so "a//b" acts like "a/b" and an empty path returns parent
            // itself. Button(tab, "", ...) uses this to put the button on tab.
            if (step.Length == 0) continue;
            // Transform.Find searches direct children by name, so each step looks one level down.
            Transform c = t.Find(step);
            if (c == null)
            {
                GameObject go = new GameObject(step);
                // A new object takes its parent's layer at the moment it is created. Objects under
                // a "UI" root therefore land on layer UI; a later change to the parent's layer
                // does not reach children already made.
                go.layer = t.gameObject.layer;
                // Zero local position and unit scale put the child at its parent's origin. At can
                // then move it.
                go.transform.parent = t;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                c = go.transform;
            }
            t = c;
        }
        return t.gameObject;
    }

    /// <summary>
    /// Always adds a new component and never looks for an existing one. Two calls on the same path
    /// give two components of type T. Button, by contrast, reuses the UIButton.
    /// </summary>
    public static T Add<T>(GameObject parent, string path) where T : Component
    {
        return Child(parent, path).AddComponent<T>();
    }

    /// <summary>
    /// Adds the component to go itself, with no path walk.
    /// </summary>
    static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Sets the local position, not the world position, and returns go so calls can be chained.
    /// </summary>
    static GameObject At(GameObject go, float x, float y, float z = 0f)
    {
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Deactivates and returns the object. Device.Tap throws on an inactive object, and FindByPath
    /// scores inactive matches lower, so objects built with Off can't be tapped until the game
    /// shows them.
    /// </summary>
    static GameObject Off(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Text defaults to an empty string, so a label built without text reads "" in
    /// Device.ActiveLabels.
    /// </summary>
    static UILabel Label(GameObject parent, string path, string text = "")
    {
        UILabel label = Add<UILabel>(parent, path);
        label.text = text;
        return label;
    }

    static UISprite Sprite(GameObject parent, string path, string spriteName = "")
    {
        UISprite sprite = Add<UISprite>(parent, path);
        sprite.spriteName = spriteName;
        return sprite;
    }

    /// <summary>A UIButton at path whose onClick runs target.method (as an NGUI scene binds it). A
    /// UnityEngine.Object argument goes into the parameter's obj (so a clone maps it), others into value.</summary>
    public static UIButton Button(GameObject parent, string path, MonoBehaviour target, string method, params object[] args)
    {
        // Reuses an existing UIButton on the object. A second Button or Bind on the same path adds
        // another handler to the one button instead of a second component.
        GameObject go = Child(parent, path);
        UIButton button = go.GetComponent<UIButton>();
        if (button == null) button = go.AddComponent<UIButton>();
        // With a null target the button gets no handler. Callers use this to make the bare button
        // and then call Bind themselves with their own arguments.
        if (target != null) Bind(button, target, method, args);
        return button;
    }

    /// <summary>
    /// Binds the method by name and fills ed.parameters by position. The method must take at least
    /// args.Length parameters, because parameters[i] is indexed for every argument.
    /// </summary>
    static void Bind(UIButton button, MonoBehaviour target, string method, params object[] args)
    {
        EventDelegate ed = new EventDelegate(target, method);
        for (int i = 0; i < args.Length; i++)
        {
            // Anything that is not a UnityEngine.Object, such as the bool false or an int index,
            // goes into value.
            UnityEngine.Object obj = args[i] as UnityEngine.Object;
            if (obj != null) ed.parameters[i].obj = obj;
            else ed.parameters[i].value = args[i];
        }
        // Appends to onClick after any handlers added earlier, so one click reaches every handler
        // bound to that button.
        button.onClick.Add(ed);
    }

    /// <summary>
    /// Puts the object on the named layer, replacing the layer it inherited, and adds a box.
    /// Device.ScreenPoint aims taps at position + box.center, so the centre chooses where a
    /// simulated touch lands.
    /// </summary>
    static BoxCollider Collider(GameObject go, string layer, Vector3 size, Vector3 center)
    {
        go.layer = LayerMask.NameToLayer(layer);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        return box;
    }

    static BoxCollider UICollider(GameObject go)
    {
        // A 100 x 100 x 1 box on layer UI, centred on the object.
        return Collider(go, "UI", new Vector3(100f, 100f, 1f), Vector3.zero);
    }

    /// <summary>Sets a private [SerializeField] field.</summary>
    static void SetField(object target, string field, object value)
    {
        // Reflection looks up the field by name on the runtime type, public or not. GetField
        // returns null for a name it can't find, and SetValue on that null then throws, so the
        // field name must match exactly.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static GameObject EventMark(GameObject parent, string path)
    {
        // Builds a mark with GoodMark and BadMark children, both inactive at the start.
        GameObject mark = Child(parent, path);
        Off(Child(mark, "GoodMark"));
        Off(Child(mark, "BadMark"));
        return mark;
    }

    /// <summary>A particle effect that switches itself off after lifeTime (effects are played by re-activating them).</summary>
    static GameObject Effect(GameObject parent, string path, float lifeTime = 1.5f)
    {
        // Builds a particle effect object. lifeTime defaults to 1.5 seconds when a caller gives
        // none.
        GameObject go = Child(parent, path);
        go.AddComponent<ParticleSystem>();
        go.AddComponent<ParticleSystemRenderer>();
        go.AddComponent<AudoDelayDeactive>().lifeTime = lifeTime;
        return go;
    }

    /// <summary>
    /// Adds an AudioSource with the loaded clip. The "as" cast leaves clip null when the load
    /// returns something other than an AudioClip. Returns the source so callers can set loop.
    /// </summary>
    static AudioSource Sound(GameObject go, string resourcePath)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Resources.Load(resourcePath) as AudioClip;
        return source;
    }

    static TweenPosition Slide(GameObject go, Vector3 from, Vector3 to)
    {
        // Duration is 0.3 seconds.
        TweenPosition tween = go.AddComponent<TweenPosition>();
        tween.from = from;
        tween.to = to;
        tween.duration = 0.3f;
        tween.enabled = false; // plays only when the game toggles the banner
        // Puts the object at the tween's start, so it sits at from until the tween is enabled.
        // Both banners start 300 units to the left.
        go.transform.localPosition = from;
        return tween;
    }

    static TweenRotation Spin(GameObject go, float duration)
    {
        // Loops a full 0 to 360 degree turn about y. duration is the time for one turn.
        TweenRotation tween = go.AddComponent<TweenRotation>();
        tween.from = Vector3.zero;
        tween.to = new Vector3(0f, 360f, 0f);
        tween.duration = duration;
        tween.style = UITweener.Style.Loop;
        return tween;
    }

    static MeshRenderer Mesh(GameObject go)
    {
        return go.AddComponent<MeshRenderer>();
    }

    // ---------------------------------------------------------------- scenes

    static void BuildIntro()
    {
        // Clearing first leaves Roots with only this scene's roots, so path lookups and label
        // listings see nothing from the scene before.
        Roots.Clear();
        // Child objects made under this root take layer UI from it.
        GameObject uiRootObj = Root("UI Root", "UI");
        UIRoot uiRoot = Add<UIRoot>(uiRootObj);
        Add<Camera>(uiRootObj, "Camera");
        // Loading and logo labels start inactive. They are handed to IntroManager through its
        // fields, not looked up by path.
        GameObject loading = Off(Label(uiRootObj, "Loading", "Loading").gameObject);
        GameObject logo = Off(Label(uiRootObj, "CompanyLogo", "Logo").gameObject);

        // This root comes after "UI Root", so it is second in Roots.
        IntroManager intro = Add<IntroManager>(Root("IntroManager"));
        intro.uiRoot = uiRoot;
        intro.loading = loading;
        intro.companyLogo = logo;
    }

    static void BuildInGame()
    {
        // Roots is cleared for the same reason as in BuildIntro.
        Roots.Clear();

        // The manager root carries InGameManager and EventManager; the main camera is its child.
        GameObject managerObj = Root("InGameManager");
        // InGameManager and EventManager share one object. Device.Pause and Device.Quit send their
        // messages to this object through InGameManager._instance.
        InGameManager gm = Add<InGameManager>(managerObj);
        EventManager em = Add<EventManager>(managerObj);

        // The camera looks along +z at the world (z = 0); 22 units of it fit the screen's height.
        GameObject mainCamera = At(Child(managerObj, "MainCamera"), 0f, 2.5f, -20f);
        // Orthographic size 11 is half the view height. At y = 2.5 the camera starts at
        // BoundaryMax.y, the top of its range.
        mainCamera.tag = "MainCamera";
        Add<Camera>(mainCamera).orthographicSize = 11f;
        MobileTouchCamera touchCamera = Add<MobileTouchCamera>(mainCamera);
        // Min and max x are both 0, so the camera can't move sideways. It can move in y from -10.8
        // to 2.5, a span of 13.3 units, starting at the top. Device.Scroll moves it directly and
        // calls ResetCameraBoundaries each frame.
        touchCamera.BoundaryMin = new Vector2(0f, -10.8f);
        touchCamera.BoundaryMax = new Vector2(0f, 2.5f);
        Add<TouchInputController>(mainCamera);
        Add<DepthOfField>(mainCamera);
        Add<MarvelousBloom>(mainCamera);
        Add<ScreenTextureBlend>(mainCamera);
        // Looping music on a child of the camera, so it moves with the camera.
        Sound(Child(mainCamera, "DownBGM"), "Sound/BGM/INGAME").loop = true;

        // An empty root with no components. It sits between InGameManager and World in Roots
        // order.
        Root("MapGroup");
        // Must run before BuildUI. BuildUI reads gm.buildings[0] and gm.lastFloorObject, and
        // BuildDebugPanel reads gm.drillController; all three are set only inside BuildWorld, and
        // reading them before would hit null.
        BuildWorld(gm);

        // Intro panel with its own UI root and the blurred intro camera.
        GameObject introRootObj = Root("IntroRoot", "UI");
        // A second UIRoot, separate from the "UI Root" made in BuildUI, and on layer UI.
        gm.introUiRoot = Add<UIRoot>(introRootObj);
        gm.introPanelGroup = Child(introRootObj, "IntroPanel");
        GameObject title = Label(gm.introPanelGroup, "Title", "Idle Mining").gameObject;
        // The intro camera sits at local (0, -2, -10) under the intro panel. FollowCamera is given
        // the title label's transform as its target.
        gm.introCameraObj = At(Child(gm.introPanelGroup, "IntroCamera"), 0f, -2f, -10f);
        Add<Camera>(gm.introCameraObj);
        Add<Blur>(gm.introCameraObj).iterations = 20;
        FollowCamera follow = Add<FollowCamera>(gm.introCameraObj);
        follow.target = title.transform;

        // Passes the main camera's Camera component, which BuildMapTitle needs to project a world
        // point.
        BuildUI(gm, em, mainCamera.GetComponent<Camera>());
    }

    /// <summary>The 3D world: drill, last floor, buildings, shop and their effects.</summary>
    static void BuildWorld(InGameManager gm)
    {
        // All 3D objects hang under this root, so their paths start with "World/".
        GameObject world = Root("World");

        // Drill: the object InGameManager moves down each floor, tapped on layer Drill.
        DrillController drill = BuildDrill(world, "Drill", true);
        // The same drill is kept in three fields: its object, its controller and its boost effect.
        gm.drillerObject = drill.gameObject;
        gm.drillController = drill;
        gm.drillBoostEffect = drill.boostEffect;
        // This AudioSource goes on the BoostEffect child, separate from the two sounds BuildDrill
        // put on the drill root.
        Sound(gm.drillBoostEffect, "Sound/Drill/Explosion");
        // A 1.5 x 4 x 1.5 box on layer Drill with zero centre, so Device.TapWorld aims at the
        // drill root's own position.
        Collider(drill.gameObject, "Drill", new Vector3(1.5f, 4f, 1.5f), Vector3.zero);

        // The bottom of the floor being dug.
        GameObject last = Child(world, "LastFloor");
        LastFloorController lastFloor = Add<LastFloorController>(last);
        // Three empty children named 0, 1 and 2, reachable as "LastFloor/GroundBottom/0" and so
        // on.
        for (int i = 0; i < 3; i++) Child(last, "GroundBottom/" + i);
        // The number marker sits under Marker, with padding 0.05 and a Km child the controller is
        // given directly.
        ModelNumberController number = Add<ModelNumberController>(last, "Marker/ModelNumber");
        number.padding = 0.05f;
        number.kmObject = Child(last, "Marker/ModelNumber/Km");
        lastFloor.groundModel = new GameObject[FloorEventModelCount];
        string[] models = { "Normal", "Rock", "Lava" };
        for (int i = 0; i < FloorEventModelCount; i++)
            lastFloor.groundModel[i] = Child(last, "Models/" + models[i]);
        // Only the lava model gets a MeshRenderer and a UV animator, tiled 4 by 4.
        Mesh(lastFloor.groundModel[2]);
        AnimatedTextureUVs lava = Add<AnimatedTextureUVs>(lastFloor.groundModel[2]);
        lava._uvTieX = 4;
        lava._uvTieY = 4;
        gm.lastFloorObject = last;

        // Surface: the ground top, the storage buildings (layer SellStone) and the shop (layer PremiumShop).
        gm.topOneFloorObject = Child(world, "TopOneFloor");
        gm.topOneFloorObjectNormal = Child(world, "TopOneFloorNormal");
        // The building group sits at (-4, 4). Each of the four buildings has a title point 2 units
        // above it and a 3 x 3 x 2 collider on layer SellStone.
        gm.buildingGroup = At(Child(world, "Buildings"), -4f, 4f);
        Sound(gm.buildingGroup, "Sound/BGM/LOBBY").loop = true;
        gm.buildings = new GameObject[4];
        for (int i = 0; i < gm.buildings.Length; i++)
        {
            GameObject building = Child(gm.buildingGroup, "Storage_" + i);
            At(Child(building, "UITitleViewPos"), 0f, 2f);
            Collider(building, "SellStone", new Vector3(3f, 3f, 2f), Vector3.zero);
            gm.buildings[i] = building;
        }
        // The shop at (4, 4) mirrors the buildings across x = 0 and has its own collider layer,
        // PremiumShop.
        GameObject shop = At(Child(world, "PremiumShop"), 4f, 4f);
        Collider(shop, "PremiumShop", new Vector3(2f, 3f, 2f), Vector3.zero);

        // Effects the manager re-activates to play.
        gm.openFloorEffect = Effect(world, "OpenFloorEffect");
        gm.openUpperBlindEffect = Child(world, "OpenUpperBlindEffect");
        // Scales y to 0 while x and z stay at 1, and switches itself off after 1 second.
        Add<TweenScale>(gm.openUpperBlindEffect).to = new Vector3(1f, 0f, 1f);
        Add<AudoDelayDeactive>(gm.openUpperBlindEffect).lifeTime = 1f;
        gm.openBlindEffect = Child(world, "OpenBlindEffect");
        // GroundHit lasts 1 second, shorter than the 1.5-second default of the other effects.
        gm.groundHit = Effect(world, "GroundHit", 1f);
        gm.chestOpenCoinEffect = Effect(world, "ChestOpenCoinEffect");
        gm.chestOpenDiaEffect = Effect(world, "ChestOpenDiaEffect");
    }

    /// <summary>A drill model: parts per type (one shown), spinning amp and screw, sounds and dust.</summary>
    static DrillController BuildDrill(GameObject parent, string name, bool withSound)
    {
        // BuildDrill is used twice: for the world drill, with sound, and for the drill menu
        // preview, without sound. Only the caller in BuildWorld adds a collider.
        GameObject root = Child(parent, name);
        DrillController drill = Add<DrillController>(root);
        if (withSound)
        {
            // Two AudioSources on the drill root: a looping one, then a one-shot one.
            Sound(root, "Sound/Drill/GroundDrill").loop = true;
            Sound(root, "Sound/Drill/Explosion");
        }
        GameObject objects = Child(root, "DrillObjects");
        // The tween on DrillObjects moves the base, amp, screw and dust together toward y = -0.1.
        Add<TweenPosition>(objects).to = new Vector3(0f, -0.1f, 0f);
        drill.basePartsPos = Child(objects, "Base").transform;
        drill.ampPartsPos = Child(objects, "Amp").transform;
        drill.screwPartsPos = Child(objects, "Screw").transform;
        // Amp turns once every 15 seconds and the screw once every 2 seconds.
        Spin(drill.ampPartsPos.gameObject, 15f);
        Spin(drill.screwPartsPos.gameObject, 2f);
        drill.baseParts = new GameObject[DrillPartCount];
        drill.ampParts = new GameObject[DrillPartCount];
        drill.screwParts = new GameObject[DrillPartCount];
        for (int i = 0; i < DrillPartCount; i++)
        {
            drill.baseParts[i] = Child(objects, "Base/Base_" + i);
            drill.ampParts[i] = Child(objects, "Amp/Amp_" + i);
            // Screw parts are named Drill_i, not Screw_i; screw part 2, for example, is at
            // ".../DrillObjects/Screw/Drill_2". Each screw part gets an Effect child.
            drill.screwParts[i] = Child(objects, "Screw/Drill_" + i);
            Child(drill.screwParts[i], "Effect");
        }
        Add<ParticleSystem>(objects, "Dust");
        // BoostEffect is a direct child of the drill root, outside DrillObjects, so the
        // DrillObjects tween does not move it.
        drill.boostEffect = Child(root, "BoostEffect");
        return drill;
    }

    static void BuildUI(InGameManager gm, EventManager em, Camera mainCamera)
    {
        // The UI root sits at z = -1000 and its camera at local z = -10. Children made through
        // Child take layer UI from it.
        GameObject uiRootObj = At(Root("UI Root", "UI"), 0f, 0f, -1000f);
        gm.uiRoot = Add<UIRoot>(uiRootObj);
        Add<HUDFPS>(uiRootObj);
        GameObject uiCameraObj = At(Child(uiRootObj, "Camera"), 0f, 0f, -10f);
        gm.uiCamera = Add<Camera>(uiCameraObj);

        gm.versionLabel = Label(uiRootObj, "VersionLabel", "1.0.0");
        gm.blackMask = Child(uiRootObj, "BlackMask");

        // Loading overlay (hides itself after Common.LoadingWaitingTime), shared with the GDPR panel.
        gm.loadingUI = Off(Child(uiRootObj, "Loading"));
        Add<LoadingTopPanel>(gm.loadingUI);
        Label(gm.loadingUI, "Label", "Loading");

        // Korean private-data terms: both boxes must be ticked.
        gm.applyTextDialog = Off(Child(uiRootObj, "ApplyTextDialog"));
        Button(gm.applyTextDialog, "TopButton", gm, "OnApplyPrivateTop");
        // Each Selected mark is a child of its own button and starts hidden.
        gm.topSelected = Off(Child(gm.applyTextDialog, "TopButton/Selected"));
        Button(gm.applyTextDialog, "BottomButton", gm, "OnApplyPrivateBottom");
        gm.bottomSelected = Off(Child(gm.applyTextDialog, "BottomButton/Selected"));

        gm.gdprController = BuildGDPR(uiRootObj, gm.loadingUI);

        // In-game HUD and menus.
        gm.ingameUI = Child(uiRootObj, "IngameUI");
        GameObject ui = gm.ingameUI;
        gm.topLeftAnchor = Add<UIAnchor>(ui, "TopLeftAnchor");
        gm.topAnchor = Add<UIAnchor>(ui, "TopAnchor");
        gm.topRightAnchor = Add<UIAnchor>(ui, "TopRightAnchor");
        gm.centerAnchor = Add<UIAnchor>(ui, "CenterAnchor");
        gm.bottomLeftAnchor = Add<UIAnchor>(ui, "BottomLeftAnchor");
        gm.bottomAnchor = Add<UIAnchor>(ui, "BottomAnchor");
        gm.bottomRightAnchor = Add<UIAnchor>(ui, "BottomRightAnchor");

        GameObject topLeft = gm.topLeftAnchor.gameObject;
        // Device.Hud reads coinLabel and diaLabel straight from these fields.
        gm.coinLabel = Label(topLeft, "Coin/Label", "0");
        gm.diaLabel = Label(topLeft, "Dia/Label", "0");
        Button(topLeft, "SettingButton", gm, "OnClickSetting");
        Button(topLeft, "MoreGameButton", gm, "OnClickMoreGame");

        GameObject top = gm.topAnchor.gameObject;
        // Device.Hud joins front and rear with nothing between them. The starting texts "0" and
        // ".00" show as "floor 0.00 km", and storage "0" plus "" shows as "0%".
        gm.currentUnderDistanceDotFrontLabel = Label(top, "Distance/Front", "0");
        gm.currentUnderDistanceDotRearLabel = Label(top, "Distance/Rear", ".00");
        gm.currentFrontStoragePerLabel = Label(top, "Storage/Front", "0");
        gm.currentRearStoragePerLabel = Label(top, "Storage/Rear", "");

        GameObject topRight = gm.topRightAnchor.gameObject;
        Button(topRight, "ShopButton", gm, "OnShop");
        Button(topRight, "InfoButton", gm, "OnOpenTotalInfoMenu");
        gm.autoOpenChestBoxPopup = Child(topRight, "AutoOpenChestBoxPopup");
        // The popup switches itself off 3 seconds after each time it is shown.
        Add<AudoDelayDeactive>(gm.autoOpenChestBoxPopup).lifeTime = 3f;
        gm.autoOpenChestBoxPopupLabel = Label(gm.autoOpenChestBoxPopup, "Label");

        GameObject bottomLeft = gm.bottomLeftAnchor.gameObject;
        // Stone list cells are laid out 80 units apart.
        gm.totalStoneCountList = Add<UIGrid>(bottomLeft, "StoneList");
        gm.totalStoneCountList.cellWidth = 80f;
        Button(bottomLeft, "RewardVideoButton", gm, "OnViewADRewardCoin");
        gm.rewardVideoRemainTimeLabel = Label(bottomLeft, "RewardVideoButton/RemainTime");
        // Only the button's object is kept; the remaining-time label is a child of it.
        gm.gameSpeedX2Button = Button(bottomLeft, "SpeedX2Button", gm, "OnViewADSpeed").gameObject;
        gm.gameSpeedX2RemainTimeLabel = Label(bottomLeft, "SpeedX2Button/RemainTime");
        gm.chestOpenAdRewardCoinEffect = Effect(bottomLeft, "AdRewardCoinEffect");

        // Bottom bar: floor buttons, drill, miner, storage and mission buttons, the boost gauge.
        GameObject bottom = gm.bottomAnchor.gameObject;
        // The down arrow sits in the bottom anchor, while the up arrow sits in the bottom-right
        // anchor's FloorMoveButtons grid.
        gm.bottomFloorMoveButton = Button(bottom, "DownArrowButton", gm, "OnMoveBottomFloor").gameObject;
        Button(bottom, "Buttons/DrillButton", gm, "OnOpenDrillMenu");
        Button(bottom, "Buttons/UnitIcon", gm, "OnOpenUnitMenu");
        Button(bottom, "Buttons/StorageButton", gm, "OnOpenSellStoneMenu");
        Button(bottom, "Buttons/MissionButton", gm, "OnClickMission");
        // One hidden TutorialLine under each of three bottom buttons.
        foreach (string b in new string[] { "DrillButton", "UnitIcon", "StorageButton" })
            Off(Child(bottom, "Buttons/" + b + "/TutorialLine"));
        gm.newDrillBuyAlarm_UI = Off(Child(bottom, "Buttons/DrillButton/NewDrillAlarm"));
        Sprite(gm.newDrillBuyAlarm_UI, "DrillMask/DrillSprite");
        gm.newUnitBuyAlarm_UI = Off(Child(bottom, "Buttons/UnitIcon/NewUnitAlarm"));
        Sprite(gm.newUnitBuyAlarm_UI, "UnitMask/UnitSprite");
        // The mission alarm label starts hidden with the text "0".
        gm.missionCompleteAlarm_UI = Off(Label(bottom, "Buttons/MissionButton/Alarm", "0").gameObject);
        gm.missionCompleteAlarmEffect = Off(Child(bottom, "Buttons/MissionButton/AlarmEffect"));
        Add<TweenScale>(gm.missionCompleteAlarmEffect).to = new Vector3(1.2f, 1.2f, 1f);
        Add<AudoDelayDeactive>(gm.missionCompleteAlarmEffect).lifeTime = 1f;
        gm.missionCompleteAlarmBalloom = Off(Child(bottom, "Buttons/MissionButton/Balloom"));
        gm.drillHitGage = Sprite(bottom, "DrillGage", "Gage");
        // The boost icon is a hidden child of the gauge sprite.
        gm.boostIconEffect = Off(Child(bottom, "DrillGage/BoostIcon"));

        GameObject bottomRight = gm.bottomRightAnchor.gameObject;
        gm.floorMoveBottonsGrid = Add<UIGrid>(bottomRight, "FloorMoveButtons");
        gm.topFloorMoveButton = Button(bottomRight, "FloorMoveButtons/UpArrowButton", gm, "OnMoveTopFloor").gameObject;

        // Labels that follow world objects.
        gm.buildMapTitle = Add<FollowViewPosAtUI>(ui, "BuildMapTitle");
        gm.buildMapTitle.mainCamera = mainCamera;
        gm.buildMapTitle.uiCamera = gm.uiCamera;
        // Transform.Find looks up the title point that BuildWorld made under the first building.
        // If BuildWorld had not run first, buildings would be null here.
        gm.buildMapTitle.targetObject = gm.buildings[0].transform.Find("UITitleViewPos").gameObject;
        Label(ui, "BuildMapTitle/Label", "Storage");
        GameObject eventGroundUI = Child(ui, "EventGroundUI");
        // The event ground UI is wired into LastFloorController by component lookup on
        // gm.lastFloorObject.
        gm.lastFloorObject.GetComponent<LastFloorController>().eventGroundUI = eventGroundUI;

        BuildEventUI(ui, em);

        // Menus (built inactive; they do their work when opened).
        GameObject center = gm.centerAnchor.gameObject;
        gm.drillMenu = BuildDrillMenu(center);
        gm.unitMenu = BuildUnitMenu(center);
        gm.sellStoneMenu = BuildSellStoneMenu(center);
        gm.totalInfoMenu = BuildTotalInfoMenu(center);
        gm.premiumShopMenu = BuildShop(center);
        gm.missionController = BuildMission(center);
        gm.settingContainer = BuildSetting(center);
        // Two effect templates drawn with render queue 4000.
        gm.chestOpenInMenuCoinEffect = MenuEffect(center, "InMenuCoinEffect");
        gm.chestOpenInMenuDiaEffect = MenuEffect(center, "InMenuDiaEffect");

        // Device.AdvanceTutorial reads tutoralButton, nextTutorialButton and scroll_BG from the
        // controller returned here.
        gm.tutorialController = BuildTutorial(ui, gm);
        // The debug panel is a direct child of UI Root and stays active, so its buttons can be
        // tapped by path at any time, such as "DebugPanel/Events/OnRunFloorEvent".
        BuildDebugPanel(uiRootObj, gm, em);
    }

    /// <summary>Coin/dia effect template cloned under menu buttons (drawn in front of NGUI).</summary>
    static GameObject MenuEffect(GameObject parent, string path)
    {
        GameObject go = Effect(parent, path);
        // rQueue is set through SetField, by name.
        SetField(Add<RenderFrontThanNGUI>(go), "rQueue", 4000);
        return go;
    }

    static GDPRController BuildGDPR(GameObject uiRootObj, GameObject loadingUI)
    {
        // Three groups under GDPR: the intro check, the setting check and the app-close prompt.
        // Each holds its own buttons.
        GameObject root = Child(uiRootObj, "GDPR");
        GDPRController gdpr = Add<GDPRController>(root);
        gdpr.loadingUI = loadingUI;
        gdpr.debugLabel = Label(root, "DebugLabel");

        gdpr.introGDPRCheckObject = Child(root, "IntroGDPR");
        Label(gdpr.introGDPRCheckObject, "Desc", "GDPR");
        // The intro and setting groups bind the same three handlers. Only their close buttons
        // differ: intro close calls OnDisagree, setting close calls OnCloseSettingGDPRCheckObject.
        // A tap path must name the group, such as "GDPR/IntroGDPR/AgreeButton".
        Button(gdpr.introGDPRCheckObject, "AgreeButton", gdpr, "OnAgrre");
        Button(gdpr.introGDPRCheckObject, "DisagreeButton", gdpr, "OnDisagree");
        Button(gdpr.introGDPRCheckObject, "LearnMoreButton", gdpr, "OnClickLearnMoreButton");
        gdpr.introCloseButton = Button(gdpr.introGDPRCheckObject, "CloseButton", gdpr, "OnDisagree").gameObject;

        gdpr.settingGDPRCheckObject = Child(root, "SettingGDPR");
        Label(gdpr.settingGDPRCheckObject, "Desc", "GDPR");
        Button(gdpr.settingGDPRCheckObject, "AgreeButton", gdpr, "OnAgrre");
        Button(gdpr.settingGDPRCheckObject, "DisagreeButton", gdpr, "OnDisagree");
        Button(gdpr.settingGDPRCheckObject, "LearnMoreButton", gdpr, "OnClickLearnMoreButton");
        gdpr.settingCloseButton = Button(gdpr.settingGDPRCheckObject, "CloseButton", gdpr, "OnCloseSettingGDPRCheckObject").gameObject;

        // Quit and cancel buttons for the app-close prompt.
        gdpr.settingGDPRAppCloseObject = Child(root, "AppClose");
        Button(gdpr.settingGDPRAppCloseObject, "QuitButton", gdpr, "OnClickAppQuit");
        Button(gdpr.settingGDPRAppCloseObject, "CancelButton", gdpr, "OnClickCloseAppQuit");
        return gdpr;
    }

    static void BuildEventUI(GameObject ui, EventManager em)
    {
        // Market event: banner (slides out and back), remaining time, alerts.
        // Outside the in-game HUD: EventManager reads a hidden group as "no event", and the HUD is
        // hidden until Play, so a saved event would be redrawn at every start.
        em.uiEventGroup = Child(ui.transform.parent.gameObject, "EventGroup");
        em.uiEventGroupBanner = Child(em.uiEventGroup, "EventBanner");
        // The banner starts 300 units to the left, at the tween's start.
        Slide(em.uiEventGroupBanner, new Vector3(-300f, 0f, 0f), Vector3.zero);
        // Child returns the same EventBanner object Slide was given, so the button and the tween
        // share one object.
        Button(em.uiEventGroup, "EventBanner", em, "OnTouchedEventBanner");
        Label(em.uiEventGroup, "EventBanner/TitleLabel");
        Label(em.uiEventGroup, "EventBanner/ContextLabel");
        // false is not a UnityEngine.Object, so Bind stores it in the parameter's value.
        Button(em.uiEventGroup, "EventBanner/TabButton", em, "OnShowEventBanner", false);
        em.eventTimeGage = Sprite(em.uiEventGroup, "EventBanner/TimeGage", "Gage");
        em.eventTimeRemainTimeLabel = Label(em.uiEventGroup, "EventBanner/TimeLabel");
        em.newEventAlert = Off(Child(em.uiEventGroup, "NewAlert"));
        em.eventBG = EventMark(em.uiEventGroup, "EventBanner/EventBG");
        em.eventTutorialAlarm_1 = Child(em.uiEventGroup, "TutorialAlarm_1");
        em.eventTutorialAlarm_2 = Child(em.uiEventGroup, "TutorialAlarm_2");

        // Floor event: banner, the panel at the last floor with the reward and the timer buttons.
        em.uiFloorEventGroup = Child(ui, "FloorEventGroup");
        em.uiFloorEventGroupBanner = Child(em.uiFloorEventGroup, "EventBanner");
        Slide(em.uiFloorEventGroupBanner, new Vector3(-300f, 0f, 0f), Vector3.zero);
        Button(em.uiFloorEventGroup, "EventBanner", em, "OnTouchedFloorEventBanner");
        Label(em.uiFloorEventGroup, "EventBanner/TitleLabel");
        Label(em.uiFloorEventGroup, "EventBanner/ContextLabel");
        Button(em.uiFloorEventGroup, "EventBanner/TabButton", em, "OnShowFloorEventBanner", false);
        em.eventFloorTopTimeGage = Sprite(em.uiFloorEventGroup, "EventBanner/TimeGage", "Gage");
        em.eventFloorTopTimeRemainTimeLabel = Label(em.uiFloorEventGroup, "EventBanner/TimeLabel");
        em.floorEventAlert = Off(Child(em.uiFloorEventGroup, "NewAlert"));

        em.uiFloorGroup = Child(ui, "FloorGroup");
        // This "CenterAnchor" differs from IngameUI/CenterAnchor. A bare path "CenterAnchor"
        // matches both with equal score. Depth-first order visits the anchor made earlier under
        // IngameUI first, so that one is returned.
        GameObject panel = Child(em.uiFloorGroup, "CenterAnchor");
        Label(panel, "TitleLabel");
        Label(panel, "RewardStoneLabel");
        Sprite(panel, "RewardStoneLabel/Icon");
        Label(panel, "DrillPowerLabel");
        // A plain object with no sprite, unlike the banner's TimeGage.
        em.eventFloorBottomTimeGage = Child(panel, "TimeGage");
        em.floorEventRemainTimeLabel = Label(panel, "RemainTimeLabel");
        Button(panel, "UseDiaButton", em, "OnTouchedFloorEventUseDia");
        em.floorEventUseDiaDisTimeLabel = Label(panel, "UseDiaButton/DisTimeLabel");
        em.floorEventUseDiaLabel = Label(panel, "UseDiaButton/DiaLabel");
        Button(panel, "UseADButton", em, "OnTouchedFloorEventUseAD");
        em.floorEventUseDiaADTimeLabel = Label(panel, "UseADButton/DisTimeLabel");

        // Reward effects share one parent, RewardEffects, under IngameUI.
        em.effectRoot = Child(ui, "RewardEffects");
        em.rewardCoinEffect = Effect(em.effectRoot, "RewardCoin");
        em.rewardDiaEffect = Effect(em.effectRoot, "RewardDia");
        em.rewardStoneEffect = Effect(em.effectRoot, "RewardStone");
    }

    static GameObject BuildDrillMenu(GameObject parent)
    {
        GameObject root = Off(Child(parent, "DrillMenu"));
        DrillUpgradeMenuController menu = Add<DrillUpgradeMenuController>(root);
        // The preview drill has no collider and no sound, so it can only be reached by path, not
        // by a world tap.
        menu.upgradeDrillController = BuildDrill(root, "UpLayer/DrillView/Drill", false);
        // The scroll view and its UIPanel share one object.
        menu.scrollViews = Add<UIScrollView>(root, "UpLayer/ScrollView");
        Add<UIPanel>(menu.scrollViews.gameObject);
        menu.drillPowerLabel = Label(root, "UpLayer/DrillPowerLabel");
        menu.eventBG = EventMark(root, "UpLayer/EventBG");
        Button(root, "UpLayer/CloseButton", menu, "CloseButton");
        // Tabs, in DrillPartsType order, named after the part type.
        string[] tabs = { "Base", "Amp", "Screw" };
        menu.tabButtons = new GameObject[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            GameObject tab = At(Child(root, "UpLayer/Tabs/" + tabs[i]), -200f + 200f * i, 400f);
            // A null target makes the bare UIButton. The Bind that follows passes tab as both
            // arguments, into each parameter's obj.
            Button(tab, "", null, null);
            Bind(tab.GetComponent<UIButton>(), menu, "OnSelectedTab", tab, tab);
            // Gives the tab a 100 x 100 box on layer UI.
            UICollider(tab);
            Off(Child(tab, "Selected"));
            Label(tab, "Label", tabs[i]);
            menu.tabButtons[i] = tab;
        }
        menu.tutorialBGTap = Child(root, "UpLayer/TutorialBGTap");
        menu.tutorialBGItem = Child(root, "UpLayer/TutorialBGItem");
        menu.tutorialBGItem_Screw = Child(menu.tutorialBGItem, "Screw");
        menu.tutorialBGItem_Base = Child(menu.tutorialBGItem, "Base");
        menu.tutorialBGItem_Amp = Child(menu.tutorialBGItem, "Amp");
        return root;
    }

    static GameObject BuildUnitMenu(GameObject parent)
    {
        GameObject root = Off(Child(parent, "UnitMenu"));
        UnitUpgradeMenuController menu = Add<UnitUpgradeMenuController>(root);
        menu.unitLists = new List<GameObject>();
        menu.unitScrollView = Add<UIScrollView>(root, "Layer/UnitSlotList/BaseScrollView");
        Add<UIPanel>(menu.unitScrollView.gameObject);
        menu.eventBG = EventMark(root, "Layer/EventBG");
        Button(root, "Layer/CloseButton", menu, "CloseButton");

        // The five slots at the top, named by slot index.
        menu.upUnitSlots = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            // The five slots sit at x = -240 + 120·i, so -240, -120, 0, 120 and 240, all at y =
            // 450.
            GameObject slot = At(Child(root, "Layer/TopUnitSlot/TopSlot/" + i), -240f + 120f * i, 450f);
            // The slot itself becomes the button and is passed as OnSelectedUnitSlot's argument.
            Bind(Button(slot, "", null, null), menu, "OnSelectedUnitSlot", slot);
            Off(Child(slot, "SelectedLine"));
            Sprite(slot, "UnitIcon");
            Label(slot, "UnitIcon/Level");
            // The info button is a separate button with its own collider, and it also passes the
            // slot.
            UIButton info = Button(slot, "UnitIcon/InfoButton", menu, "OnSelectSlotUnitDetail", slot);
            UICollider(info.gameObject);
            GameObject lockObj = Child(slot, "Lock");
            Label(lockObj, "CoinLabel");
            menu.upUnitSlots[i] = slot;
        }

        // Detail dialog of one unit.
        GameObject dialog = Off(Child(root, "UnitInfoDialog"));
        UnitInfoDialogController dialogController = Add<UnitInfoDialogController>(dialog);
        Sprite(dialog, "Icon");
        Label(dialog, "Name");
        Label(dialog, "Name/Level");
        Label(dialog, "TotalMiningValue");
        Label(dialog, "DescLabel");
        // One sprite, named "Stone_i", and one value label per stone type, indexed 0 to
        // Common.MaxStoneCount - 1.
        for (int i = 0; i < Common.MaxStoneCount; i++)
        {
            Sprite(dialog, "AbilityGroup/" + i, "Stone_" + i);
            Label(dialog, "AbilityGroup/" + i + "/Value");
        }
        Add<UIGrid>(dialog, "ButtonAnchor/Grid");
        UIButton upgrade = Button(dialog, "ButtonAnchor/Grid/OnUpgradeButton", menu, "OnStartUpgrade");
        // The upgrade button now holds two handlers: OnStartUpgrade, bound first, then
        // OnEndUpgrade appended by Bind. One tap reaches both.
        Bind(upgrade, menu, "OnEndUpgrade");
        Label(dialog, "ButtonAnchor/Grid/OnUpgradeButton/CoinLabel");
        Button(dialog, "ButtonAnchor/Grid/UseButton", menu, "OnInfoDialogEquipUnit");
        Button(dialog, "ButtonAnchor/Grid/BuyButton", menu, "OnBuyUnit");
        // The dialog's close button is bound to the dialog's own controller, not to the menu.
        Button(dialog, "CloseButton", dialogController, "CloseButton");
        menu.unitInfoDialog = dialog;
        return root;
    }

    static GameObject BuildSellStoneMenu(GameObject parent)
    {
        GameObject root = Off(Child(parent, "SellStoneMenu"));
        SellStonMenuController menu = Add<SellStonMenuController>(root);
        Add<UIScrollView>(root, "ScrollGroup/ScrollView");
        // Child returns the scroll view object made on the line above, so the UIPanel joins the
        // same object.
        Add<UIPanel>(Child(root, "ScrollGroup/ScrollView"));
        Button(root, "CloseButton", menu, "CloseButton");
        menu.storageCountLabel = Label(root, "Storage/CountLabel");
        menu.storageLevelLabel = Label(root, "Storage/LevelLabel");
        Button(root, "Storage/UpgradeButton", menu, "OnUpgradeStorage");
        menu.upgradeCostLabel = Label(root, "Storage/UpgradeButton/CostLabel");
        Button(root, "AllSellButton", menu, "OnAllSellStone");
        menu.allSellCoinLabel = Label(root, "AllSellButton/CoinLabel");
        return root;
    }

    static GameObject BuildTotalInfoMenu(GameObject parent)
    {
        GameObject root = Off(Child(parent, "TotalInfoMenu"));
        // The info labels are children of the menu root, with names such as "MiningTime".
        TotalDataDialogController info = Add<TotalDataDialogController>(root);
        info.totalMiningTimeLB = Label(root, "MiningTime");
        info.totalFloorLB = Label(root, "Floor");
        info.totalDrillPowerLB = Label(root, "DrillPower");
        info.totalRemainTimeLB = Label(root, "RemainTime");
        info.totalStorageLB = Label(root, "Storage");
        info.currentStorageLB = Label(root, "CurrentStorage");
        info.maxRemainTimeLB = Label(root, "MaxRemainTime");
        info.eventBG = EventMark(root, "EventBG");
        UIGrid grid = Add<UIGrid>(root, "AbilityGroup");
        // A vertical grid with rows 40 units apart.
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellHeight = 40f;
        Button(root, "CloseButton", info, "CloseButton");
        return root;
    }

    static PremiumShopMenuController BuildShop(GameObject parent)
    {
        GameObject root = Off(Child(parent, "PremiumShop"));
        PremiumShopMenuController shop = Add<PremiumShopMenuController>(root);
        // Shop items go under the ScrollView transform, which also carries the UIScrollView.
        shop.itemRoot = Child(root, "ScrollView").transform;
        Add<UIScrollView>(shop.itemRoot.gameObject);
        Button(root, "CloseButton", shop, "CloseButton");
        return shop;
    }

    static MissionController BuildMission(GameObject parent)
    {
        GameObject root = Off(Child(parent, "Mission"));
        MissionController mission = Add<MissionController>(root);
        mission.dailyMissionPanel = Child(root, "DailyPanel");
        mission.dailyMissionItemPanel = Child(root, "DailyPanel/ItemPanel");
        mission.missionPanel = Child(root, "MissionPanel");
        mission.scrollView = Add<UIScrollView>(root, "MissionPanel/ScrollView");
        Add<UIPanel>(mission.scrollView.gameObject);
        // A vertical grid with rows 130 units apart inside the mission scroll view.
        mission.grid = Add<UIGrid>(root, "MissionPanel/ScrollView/Grid");
        mission.grid.arrangement = UIGrid.Arrangement.Vertical;
        mission.grid.cellHeight = 130f;
        // A debug button kept in a field, bound to DebugUpdateDailyMission.
        mission.debugDailyMissionUpdateButton = Button(root, "DebugDailyUpdateButton", mission, "DebugUpdateDailyMission").gameObject;
        Button(root, "CloseButton", mission, "OnClose");
        return mission;
    }

    static SettingContainer BuildSetting(GameObject parent)
    {
        GameObject root = Off(Child(parent, "Setting"));
        SettingContainer setting = Add<SettingContainer>(root);
        Button(root, "BGMButton", setting, "OnClickBGM");
        setting.bgmOnMark = Label(root, "BGMButton/On", "music on").gameObject;
        Button(root, "SFXButton", setting, "OnClickSFX");
        setting.sfxOnMark = Label(root, "SFXButton/On", "effects on").gameObject;
        Button(root, "QualityButton", setting, "OnClickQuality");
        setting.highQualityMark = Label(root, "QualityButton/On", "high quality").gameObject;
        Button(root, "LanguageButton", setting, "OnClickLanguage");
        setting.languageTypeSelect = Off(Child(root, "LanguageSelect"));
        // One button per LanguageType name, each named after its member and passing its own object
        // to OnSelectLanguage.
        foreach (string language in System.Enum.GetNames(typeof(LanguageType)))
        {
            GameObject choice = Child(setting.languageTypeSelect, language);
            Button(choice, "", setting, "OnSelectLanguage", choice);
        }
        Button(setting.languageTypeSelect, "CloseButton", setting, "OnCloseLanguageTypeSelect");
        Button(root, "GDPRButton", setting, "OnClickGDPR");
        // Login and logout buttons are kept as fields, each with its own label.
        setting.loginButton = Button(root, "LoginButton", setting, "OnClickLogin").gameObject;
        Label(setting.loginButton, "Label", "Sign in");
        setting.logoutButton = Button(root, "LogoutButton", setting, "OnClickLogout").gameObject;
        Label(setting.logoutButton, "Label", "Sign out");
        Button(root, "CloseButton", setting, "OnClickCloseSetting");
        return setting;
    }

    static TutorialController BuildTutorial(GameObject ui, InGameManager gm)
    {
        // Built inactive, so Device.AdvanceTutorial returns false until the game activates the
        // tutorial.
        GameObject root = Off(Child(ui, "Tutorial"));
        TutorialController tutorial = Add<TutorialController>(root);
        tutorial.back_bg = Child(root, "BackBG");
        tutorial.bg = Child(root, "BG");
        tutorial.drillBG = Child(root, "DrillBG");
        // Starts hidden. While it is active, AdvanceTutorial drags the map down.
        tutorial.scroll_BG = Off(Child(root, "ScrollBG"));
        tutorial.show_unit_BG = Off(Child(root, "ShowUnitBG"));
        tutorial.worker = Child(root, "Worker");
        // The Animator sits on the child Worker/Worker_0.
        Add<Animator>(tutorial.worker, "Worker_0");
        tutorial.tutorialTextPopup = Child(root, "TextPopup");
        tutorial.tutorialTextPopupLabel = Label(tutorial.tutorialTextPopup, "Label");
        tutorial.nextTutorialButton = Button(tutorial.tutorialTextPopup, "NextButton", tutorial, "OnClickNextTutoral");
        tutorial.tutorialButtonPopup = Child(root, "ButtonPopup");
        tutorial.tutorialButtonPopupLabel = Label(tutorial.tutorialButtonPopup, "Label");
        // Built with no children. AdvanceTutorial checks whatever children it holds at that moment
        // for an active, enabled UIButton.
        tutorial.tutoralButton = Child(root, "EventButtons");
        // Both tutorial effects start inactive, unlike most effects built by Effect.
        tutorial.coinEffect = Off(Effect(root, "CoinEffect"));
        tutorial.diaEffect = Off(Effect(root, "DiaEffect"));
        return tutorial;
    }

    /// <summary>The debug panel: buttons for the game's debug handlers.</summary>
    static void BuildDebugPanel(GameObject uiRootObj, InGameManager gm, EventManager em)
    {
        // The debug panel has no controller component; every child is a button bound to a game
        // handler.
        GameObject root = Child(uiRootObj, "DebugPanel");
        Button(root, "DrillBooster", gm, "DebugDrillBooster");
        Button(root, "ChangeEvent", gm, "DebugChangeEvent");
        Button(root, "DepthEffect", gm, "DebugOffDepthImageEffect");
        Button(root, "VineEffect", gm, "DebugOffVineImageEffect");
        Button(root, "ImageEffects", gm, "OnSetting");
        for (int i = 0; i < Common.MaxStoneCount; i++)
        {
            GameObject stone = Child(root, "AddStone/" + i);
            // The stone index is only in the object's name, so the stone object itself is passed
            // to DebugAddStone.
            Button(stone, "", gm, "DebugAddStone", stone);
        }
        for (int i = 0; i < DrillPartCount; i++)
            Button(root, "DrillObject/" + i, gm.drillController, "DebugSetDrillObject", i);
        // Each trigger name is used both as the child name and as the EventManager method, so
        // "DebugPanel/Events/OnDecStone" calls OnDecStone.
        foreach (string trigger in new string[] { "OnIncStone", "OnDecStone", "OnIncGroupStone", "OnDecGroupStone",
            "OnIncDrillUpgrade", "OnDecDrillUpgrade", "OnIncUnitUpgrade", "OnDecUnitUpgrade", "OnDecMinning",
            "OnIncMinning", "OnStopMinning", "OnDecDigging", "OnIncDigging", "OnRunFloorEvent" })
            Button(root, "Events/" + trigger, em, trigger);
    }

    // ---------------------------------------------------------------- prefabs

    static GameObject DialogPrefab()
    {
        // Prefab roots are made with new GameObject, not Root, so they are not in Roots and stay
        // on the default layer; their children take that layer too.
        GameObject root = new GameObject("DialogController");
        DialogController dialog = Add<DialogController>(root);
        dialog.title = Label(root, "Title");
        dialog.context = Label(root, "Context");
        dialog.buttonsGrid = Add<UIGrid>(root, "ButtonGrid");
        dialog.confirmButton = Button(root, "ButtonGrid/ConfirmButton", dialog, "OnConfirmButton").gameObject;
        Label(dialog.confirmButton, "Label");
        dialog.cancelButton = Button(root, "ButtonGrid/CancelButton", dialog, "OnCancelButton").gameObject;
        Label(dialog.cancelButton, "Label");
        dialog.moreGameButton = Button(root, "ButtonGrid/MoreGameButton", dialog, "OnMoreGame").gameObject;
        Label(dialog.moreGameButton, "Label", "More Games");
        // A TweenScale on the dialog root, starting at 0.8 in x and y.
        Add<TweenScale>(root).from = new Vector3(0.8f, 0.8f, 1f);
        return root;
    }

    static GameObject GroundPrefab()
    {
        GameObject root = new GameObject("Ground");
        CaveGroundController ground = Add<CaveGroundController>(root);
        // Miner slots sit apart from the drill's column and from the chest and mound.
        float[] slotX = { -4.5f, -3f, -1.5f, 1.5f, 3f };
        ground.unitSlots = new Transform[slotX.Length];
        for (int i = 0; i < slotX.Length; i++)
            ground.unitSlots[i] = At(Child(root, "Units/" + i), slotX[i], -4.5f).transform;
        ground.groundModels = new GameObject[3];
        for (int i = 0; i < ground.groundModels.Length; i++)
        {
            ground.groundModels[i] = Child(root, "Models/" + i);
            Mesh(ground.groundModels[i]);
        }
        ground.chestObject = At(Child(root, "Chest"), 4.5f, -4.5f);
        // 1 x 1 x 1 boxes on layers Chest and StoneMount, centred on each object.
        Collider(ground.chestObject, "Chest", Vector3.one, Vector3.zero);
        GameObject mound = At(Child(root, "StoneMount"), 6f, -4.5f);
        Collider(mound, "StoneMount", Vector3.one, Vector3.zero);
        Mesh(mound);
        // HitMaterialEffect on the mound, at speed 10, in red.
        HitMaterialEffect hit = Add<HitMaterialEffect>(mound);
        hit.speed = 10f;
        hit.effectColor = Color.red;
        ground.stoneMount = Add<StoneMountController>(mound);
        // The hit effect starts hidden and switches itself off after 0.5 seconds.
        ground.stoneMount.hitEffect = Off(Effect(mound, "HitEffect", 0.5f));
        return root;
    }

    static GameObject WorkerPrefab(string name)
    {
        // The root takes the name it was registered under, such as "Worker_3".
        GameObject root = new GameObject(name);
        UnitController unit = Add<UnitController>(root);
        unit.unitObject = Child(root, "Model");
        Add<Animator>(unit.unitObject);
        Mesh(unit.unitObject);
        unit.diggingEffect = Effect(root, "DiggingEffect");
        unit.diggingEffect_1 = Effect(root, "DiggingEffect_1");
        // A box 2 units tall centred 1 unit up, so it spans from the root to 2 above it. A tap
        // through ScreenPoint aims 1 unit above the root.
        Collider(root, "Unit", new Vector3(1f, 2f, 1f), new Vector3(0f, 1f, 0f));
        return root;
    }

    static GameObject PopupBalloomPrefab()
    {
        GameObject root = new GameObject("PopupBalloom");
        Mesh(root);
        Mesh(Child(root, "StoneImage"));
        // Render queue 3100, below the 4000 of the menu effects. The balloon switches itself off
        // after 2 seconds.
        SetField(Add<RenderFrontThanNGUI>(root), "rQueue", 3100);
        Add<AudoDelayDeactive>(root).lifeTime = 2f;
        return root;
    }

    static GameObject NumberPrefab(string name)
    {
        GameObject root = new GameObject(name);
        Mesh(root);
        // A digit with a MeshRenderer and LocalPositionFrontMove set to -0.2.
        Add<LocalPositionFrontMove>(root).frontMoveValue = -0.2f;
        return root;
    }

    static GameObject StoneListItemPrefab()
    {
        GameObject root = new GameObject("StoneListItem");
        StoneListItemController item = Add<StoneListItemController>(root);
        item.stoneIcon = Sprite(root, "Icon");
        item.bg0 = Sprite(root, "BG0");
        item.bg1 = Sprite(root, "BG1");
        item.bg2 = Sprite(root, "BG2");
        item.bg3 = Sprite(root, "BG3");
        item.countLabel = Label(root, "Count", "0");
        // A UIButton with no handler and no collider.
        Add<UIButton>(root);
        return root;
    }

    static GameObject DrillUpgradeListItemPrefab()
    {
        GameObject root = new GameObject("DrillUpgradeListItem");
        DrillUpgradeListItemController item = Add<DrillUpgradeListItemController>(root);
        // An empty path puts the button on the item root, which UICollider then gives a box.
        Button(root, "", item, "OnEquipButton");
        UICollider(root);
        Sprite(root, "BG");
        Sprite(root, "Icon");
        Child(root, "LockIcon");
        item.equipGroup = Child(root, "EquipGroup");
        item.nameLabel = Label(root, "NameLabel");
        item.levelLabel = Label(root, "LevelLabel");
        item.valueLabel = Label(root, "ValueLabel");
        UICollider(Button(root, "OnUpgradeButton", item, "OnClickUpgradeButton").gameObject);
        item.upgradeCostLabel = Label(root, "OnUpgradeButton/CostLabel");
        UICollider(Button(root, "OnBuyButton", item, "OnBuyButton").gameObject);
        Label(root, "OnBuyButton/StoneTypeLabel");
        Label(root, "OnBuyButton/Value");
        Sprite(root, "OnBuyButton/Value/Type");
        Sprite(root, "OnBuyButton/Value/Type/BG");
        return root;
    }

    static GameObject LockLimitLinePrefab()
    {
        GameObject root = new GameObject("LockLimitLine");
        Label(root, "BlockLabel");
        return root;
    }

    static GameObject UnitUpgradeListItemPrefab()
    {
        GameObject root = new GameObject("UnitUpgradeListItem");
        UnitUpgradeListItemController item = Add<UnitUpgradeListItemController>(root);
        Button(root, "", item, "OnClickListItem");
        UICollider(root);
        // Besides its own button and box, the list item carries a UIDragScrollView.
        Add<UIDragScrollView>(root);
        item.unitIcon = Sprite(root, "Icon");
        item.nameLabel = Label(root, "NameLabel");
        item.levelLabel = Label(root, "LevelLabel");
        item.miningLabel = Label(root, "MiningLabel");
        item.equipButton = Button(root, "EquipButton", item, "OnEquipButton").gameObject;
        UICollider(item.equipButton);
        item.upgradeButton = Button(root, "OnUpgradeButton", item, "OnUpgradeButton").gameObject;
        UICollider(item.upgradeButton);
        item.upgradeCostLabel = Label(root, "OnUpgradeButton/CoinLabel");
        item.buyButton = Button(root, "BuyButton", item, "OnBuyUnitButton").gameObject;
        UICollider(item.buyButton);
        item.buyPriceLabel = Label(root, "BuyButton/PriceLabel");
        item.buyPriceIcon = Sprite(root, "BuyButton/PriceLabel/Icon");
        item.equipGroup = Child(root, "EquipGroup");
        item.selectedGroup = Child(root, "SelectedGroup");
        return root;
    }

    static GameObject SellStoneListItemPrefab()
    {
        GameObject root = new GameObject("SellStoneListItem");
        SellStoneListItemController item = Add<SellStoneListItemController>(root);
        Add<UIButton>(root);
        UICollider(root);
        item.stoneIcon = Sprite(root, "Icon");
        item.stoneNameLabel = Label(root, "NameLabel");
        item.stoneCountLabel = Label(root, "CountLabel");
        item.rareBGs = new GameObject[4];
        for (int i = 0; i < item.rareBGs.Length; i++)
            item.rareBGs[i] = Off(Child(root, "RareBG/" + i));
        item.allSellButton = Button(root, "OnAllSellButton", item, "OnAllSellStone");
        UICollider(item.allSellButton.gameObject);
        item.allSellCoinLabel = Label(root, "OnAllSellButton/CoinLabel");
        item.sellButton = Button(root, "On10SellButton", item, "OnSellStone");
        UICollider(item.sellButton.gameObject);
        item.sellCoinLabel = Label(root, "On10SellButton/CoinLabel");
        item.sellLockButton = Button(root, "SellLockButton", item, "OnClickSellLock");
        item.sellLockIcon = Off(Child(root, "SellLockButton/LockIcon"));
        item.eventBG = EventMark(root, "EventBG");
        return root;
    }

    static GameObject PremiumShopListItemPrefab()
    {
        GameObject root = new GameObject("PremiumShopListItem");
        Sprite(root, "Icon");
        Label(root, "NameLabel");
        Label(root, "DescLabel");
        // The buy button has no handler bound, only a collider.
        UICollider(Button(root, "BuyButton", null, null).gameObject);
        Label(root, "BuyButton/PriceLabel");
        Sprite(root, "BuyButton/PriceLabel/Icon");
        return root;
    }

    static GameObject MissionListItemPrefab()
    {
        GameObject root = new GameObject("MissionListItem");
        MissionListItem item = Add<MissionListItem>(root);
        item.missionIcon = Sprite(root, "Icon");
        item.missionTitleLabel = Label(root, "TitleLabel");
        item.missionDescLabel = Label(root, "DescLabel");
        item.missionLevel = Label(root, "LevelLabel");
        item.gage = Sprite(root, "Gage");
        item.gagePer = Label(root, "Gage/PerLabel");
        item.rewardButton = Button(root, "RewardButton", item, "OnClickGetReward");
        item.rewardIcon = Sprite(root, "RewardButton/Icon");
        item.rewardLabel = Label(root, "RewardButton/Label");
        item.closeMission = Off(Child(root, "CloseMission"));
        return root;
    }

    static GameObject DailyMissionItemPrefab()
    {
        GameObject root = new GameObject("DailyMissionItem");
        DailyMissionItem item = Add<DailyMissionItem>(root);
        item.missionIcon = Sprite(root, "Icon");
        item.missionTitleLabel = Label(root, "TitleLabel");
        item.missionDescLabel = Label(root, "DescLabel");
        item.gage = Sprite(root, "Gage");
        item.gagePer = Label(root, "Gage/PerLabel");
        item.rewardButton = Button(root, "RewardButton", item, "OnClickGetReward");
        item.rewardIcon = Sprite(root, "RewardButton/Icon");
        item.rewardLabel = Label(root, "RewardButton/Label");
        item.closeMission = Off(Child(root, "CloseMission"));
        return root;
    }

    static GameObject InfoStoneCountPrefab()
    {
        GameObject root = new GameObject("InfoStoneCount");
        Sprite(root, "Icon");
        Label(root, "Value");
        return root;
    }

    static GameObject MoreGameContainerPrefab()
    {
        GameObject root = new GameObject("MoreGameContainer");
        MoreGameContainer container = Add<MoreGameContainer>(root);
        // Loads another registered prefab. This works because Register adds every prefab key
        // before any prefab is built.
        container.moreGameItemContainerPrefab = Resources.Load("Prefabs/UI/MoreGameItemContainer") as GameObject;
        container.mainBGTexture = Add<UITexture>(root, "MainBG");
        Label(root, "Title", "More games");
        container.closeButton = Button(root, "CloseButton", container, "OnClose").gameObject;
        Add<UIAnchor>(container.closeButton);
        container.closeBGTexture = Add<UITexture>(container.closeButton, "BG");
        container.moreButton = Button(root, "MoreButton", container, "OnClickMore").gameObject;
        Add<UIAnchor>(container.moreButton);
        container.moreBGTexture = Add<UITexture>(container.moreButton, "BG");
        container.startButton = Button(root, "StartButton", container, "OnClose").gameObject;
        Add<UIAnchor>(container.startButton);
        container.startBGTexture = Add<UITexture>(container.startButton, "BG");
        GameObject scroll = Child(root, "ScrollView");
        Add<UIPanel>(scroll);
        Add<UIScrollView>(scroll);
        container.itemGrid = Add<UIGrid>(scroll, "Grid");
        container.itemGrid.arrangement = UIGrid.Arrangement.Horizontal;
        container.itemGrid.cellWidth = 300f;
        UIScaleOnCenter scale = Add<UIScaleOnCenter>(container.itemGrid.gameObject);
        scale.scaleIncreaseBy = new Vector3(0.2f, 0.2f, 0f);
        return root;
    }

    static GameObject MoreGameItemContainerPrefab()
    {
        // The root is named "MoreGameItem", though it is registered as
        // ".../MoreGameItemContainer". Paths through clones use "MoreGameItem".
        GameObject root = new GameObject("MoreGameItem");
        MoreGameItemContainer item = Add<MoreGameItemContainer>(root);
        Button(root, "", item, "OnClickItem");
        Label(root, "Label", "Game");
        item.backBGTexture = Add<UITexture>(root, "BackBG");
        item.ItemBGTexture = Add<UITexture>(root, "ItemBG");
        // The GotItButton child is a plain object, with no UIButton or handler.
        item.gotItButton = Child(root, "GotItButton");
        item.GotItTexture = Add<UITexture>(item.gotItButton, "Texture");
        return root;
    }
}
