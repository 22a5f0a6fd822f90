// The scenes Unity would load from the game's scene files, built in code. Level 0 is the loader (LoadGame and its
// label); its LoadLevelAsync(1) brings in level 1, the main scene: GameMain with its managers, GameData, the UI
// panels, the hall, the game with the player, the pools with the unit prefabs, and the role and pet prefabs named by
// the role and pet CSVs. Fields the scene would fill with plain child objects (labels, sprites, tweens...) are
// filled by Fill; the values a scene sets by hand are set here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using com.unity3d.player;
using PathologicalGames;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scenes
{
    public const string SecretKey = "dh.hero";

    // the root objects of the loaded scene (the commands look for components under them)
    public static readonly List<GameObject> roots = new List<GameObject>();
    static GameObject prefabs, uiRoot;
    static readonly Assembly game = typeof(GameMain).Assembly;

    // Settings: Resources.root is the repo's 002_Assets/src/Assets/Resources; the save folder is saveDir, else
    // GAME_SAVE_DIR, else a folder under the user's local data folder (./save without one). The other settings
    // (GAME_EVENTS_URL, GAME_FB_PLAYER, GAME_FB_FILE) have their defaults in the stand-ins that read them.
    public static void Setup(string saveDir = null)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        Application.persistentDataPath = saveDir ?? Environment.GetEnvironmentVariable("GAME_SAVE_DIR")
            ?? (local.Length > 0 ? Path.Combine(local, "dh.hero") : Path.GetFullPath("save"));
        foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "002_Assets/src/Assets/Resources")))
                {
                    Resources.root = Path.Combine(dir.FullName, "002_Assets/src/Assets/Resources");
                    return;
                }
    }

    // Loads level 0. Loading level 1 destroys it and builds the main scene.
    public static void Load()
    {
        roots.Clear();
        Application.levelLoader = level =>
        {
            foreach (var r in roots) Object.Destroy(r);
            roots.Clear();
            BuildMain();
        };
        var loader = Root("Loader");
        Add<LoadGame>(loader);
        FillAll(loader);
        loader.SetActive(true);
    }

    static void BuildMain()
    {
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var scene = Root("Main");

        var main = Add<GameMain>(scene);
        main._task = Add<GameTask>(main);
        main._mail = Add<GameMail>(main);
        main._rank = Add<GameRank>(main);
        main._role = Add<GameRole>(main);
        main._pet = Add<GamePet>(main);
        main._shop = Add<GameShop>(main);
        main._fb = Add<FacebookTool>(main);
        main._ad = Add<ADTool>(main, UnityPlayer.ADToolObject);
        main._analytics = Add<AnalyticsTool>(main);
        main._purchase = Add<PurchaseTool>(main, UnityPlayer.PurchaseToolObject);

        var data = Add<GameData>(scene);
        data.secretKeyString = SecretKey;
        Add<EventData>(data);

        var ui = Add<UIController>(scene, "UI");
        uiRoot = ui.gameObject;
        ui.panels = new GameUI[] { Add<CoverUI>(ui), Add<HallUI>(ui), Add<RuntimeUI>(ui), Add<ResultUI>(ui), Add<MessageBox>(ui) };
        var hud = (RuntimeUI)ui.panels[2];
        hud.tagInfo = new[] { "Gorilla", "Phoenix", "Rocket" }
            .Select(s => new RuntimeUI.SkillTagInfo { tag = s + "Skill", sprite = "skill_" + s.ToLower() }).ToArray();

        main.hallScene = Add<HallController>(scene, "Hall");
        main.gameScene = BuildGame(scene, hud);
        BuildPools(scene);
        foreach (var row in Csv("Config/role")) Role((string)row["game_model"], (string)row["hall_model"]);
        foreach (var row in Csv("Config/pet")) Pet((string)row["game_model"], (string)row["hall_model"], (string)row["shop_icon_model"]);

        FillAll(prefabs);
        FillAll(scene);

        // what the scene sets by hand on the objects filled in
        var shop = scene.GetComponentInChildren<ShopPanel>(true);
        shop.lifeKey = "Life";
        shop.coinKey = "Coin";
        shop.diamondKey = "Diamond";
        shop.coinPanel.buyType = GameConfig.TradeType.Coin;
        shop.diamondPanel.buyType = GameConfig.TradeType.Diamond;
        var rolePanel = scene.GetComponentInChildren<RolePanel>(true);
        rolePanel.propertyList = new[] { "Iron", "Magnet", "PhoenixSkill", "GorillaSkill", "RocketSkill" }
            .Select(k => (RolePanel.PropertyBlock)Fill(new RolePanel.PropertyBlock { key = k }, rolePanel.roleSelectPart, 1, k + ".")).ToArray();
        var hall = (HallUI)ui.panels[1];
        Under(hall.lifeNormalBlock, hall.lifeCountLabel, hall.lifeRecoverTimeLabel);
        Under(hall.lifeInfiniteBlock, hall.lifeInfiniteTimeLabel);
        Under(rolePanel.upgradePart.gameObject, rolePanel.upgradeCostIcon, rolePanel.upgradeCostLabel);
        Under(rolePanel.lockedPart, rolePanel.lockedCostIcon, rolePanel.lockedCostValue);
        Under(rolePanel.roleSelectPart, rolePanel.levelLabel, rolePanel.nameLable, rolePanel.normalPart.transform, rolePanel.upgradePart,
            rolePanel.lvMaxPart, rolePanel.lockedPart.transform, rolePanel.onSaleBlock);
        Under(rolePanel.roleSelectPart, rolePanel.additionDesc);
        Under(rolePanel.roleSelectPart, rolePanel.additionLabel);
        var setting = scene.GetComponentInChildren<SettingPanel>(true);
        Under(setting.fbReward, setting.fbRewardIcon, setting.fbRewardLabel);
        var petCell = prefabs.GetComponentInChildren<PetCell>(true);
        Under(petCell.buyPart.gameObject, petCell.buyCostIcon, petCell.buyCostValue);
        var propCell = prefabs.GetComponentInChildren<PropCell>(true);
        Under(propCell.countDot.gameObject, propCell.countNumber);
        var rank = scene.GetComponentInChildren<RankPanel>(true);
        Under(rank.NoListPanel, rank.bestScoreLabel, rank.fbReward, rank.avatarIcon);
        Under(rank.fbReward.gameObject, rank.fbRewardIcon, rank.fbRewardCount);
        Under(rank.ListPanel, rank.uiScrollView, rank.uiGrid);
        var days = scene.GetComponentInChildren<DailyRewardPanel>(true).table;
        for (int i = 0; i < Csv("Config/daily_reward").Count; i++)
        {
            var cell = Add<DailyRewardCell>(days, "Day" + (i + 1));
            Fill(cell, cell.gameObject, 1);
        }
        var guide = scene.GetComponentInChildren<GreenHandUI>(true);
        Label(guide.touchGuide, "Tap to jump to the other wall");
        Label(guide.coinGuide, "Jump through the coins to collect them");
        Label(guide.killGuide, "Jump into an enemy to knock it down");
        Label(guide.skillGuide, "Three of a kind give you a skill");
        hud.propUsePanel.panel = hud.propUsePanel.gameObject.AddComponent<UIPanel>();  // Show/hide switch the panel's own object
        Under(hud.propUsePanel.additionPanel.gameObject, hud.propUsePanel.scoreAdditionLabel, hud.propUsePanel.coinAdditionLabel);
        foreach (GameUI part in new GameUI[] { hud.propUsePanel, hud.greenHandPanel }) part.transform.parent = hud.transform;  // HUD parts, gone with it

        scene.SetActive(true);
    }

    static GameController BuildGame(GameObject scene, RuntimeUI hud)
    {
        var game = Add<GameController>(scene, "Game");
        game.gameUI = hud;
        var cam = game.gameCamera = Add<GameCamera>(game, "Camera");
        cam.frontCamera = Add<Camera>(cam, "Front").transform;
        cam.frontCamera.tag = "MainCamera";
        cam.backCamera = Add<Camera>(cam, "Back").transform;

        var player = game.player = Add<GamePlayer>(game, "Player");
        var mover = Add<PlayerBaseCtrl>(player);
        var move = mover.playerMove = mover.gameObject.AddComponent<PlayerMove>();
        mover.gameObject.AddComponent<ParabolaTween>();
        // the left wall is at +x, as the units, the skills' landings and the roles' start jumps have it
        (move.leftClimbX, move.rightClimbX, move.leftJumpX, move.rightJumpX) = (55, -55, 53, -53);
        // a jump takes about half a second (t runs from -1 to 1 at 4 a second) on a 12-unit arc
        move.jumpSpeedCurve = AnimationCurve.Linear(-1, 4, 1, 4);
        move.jumpCurve = new AnimationCurve(new Keyframe(-1, 0), new Keyframe(0, 12), new Keyframe(1, 0));
        move.fallDownSpeedCurve = AnimationCurve.Linear(-1, 20, 1, -20);  // a fall drifts to the middle
        Add<PlayerBodyCtrl>(player);
        var effect = Add<PlayerEffectCtrl>(player);
        Add<PlayerTail>(effect);
        Effects(Add<EffectController>(effect), "SkillOn", "SkillOff", "PhoenixSkillOn");
        var skills = Add<PlayerSkillCtrl>(player);
        skills.skillArray = new[] { Skill<PlayerSkill_Gorilla>(skills, "GorillaSkill"), Skill<PlayerSkill_Phoenix>(skills, "PhoenixSkill"),
            Skill<PlayerSkill_Rocket>(skills, "RocketSkill"), Skill<PlayerSkill_Dash>(skills, "DashSkill") };
        foreach (var skill in skills.skillArray) Trigger(skill.skill.gameObject, 24, 24);
        var gorilla = (PlayerSkill_Gorilla)skills.skillArray[0].skill;
        gorilla.rule = new[] { new PlayerSkill_Gorilla.SkillRuleData { timeSplit = 2, jumpCount = 2 } };
        gorilla.anim = SkillAnim(gorilla, ("Run", "Run", 1), ("Jump1", "Jump", 1), ("Jump2", "Jump", 1));
        var phoenix = (PlayerSkill_Phoenix)skills.skillArray[1].skill;
        phoenix.anim = SkillAnim(phoenix, ("Glide", "Fly", 1), ("GlideAction", "Fly", 0.6f), ("Fly1", "Fly", phoenix.timeAnim1),
            ("Fly2", "Fly", phoenix.timeAnim2), ("Fly3", "Fly", phoenix.timeAnim3));
        phoenix.PhoenixBox = Trigger(Add<PhoenixSkillBox>(phoenix, "PhoenixBox").gameObject, 30, 30);
        // the strike timeline: a strike on alternate walls every second and a half of each circling flight
        var strike = phoenix.strikeEffect = Add<PhoenixStrikeEffect>(phoenix, "strikeEffect");
        strike.timeLine = strike.gameObject.AddComponent<Animation>();
        foreach (var (n, length) in new[] { ("phoenix_1", phoenix.timeAnim1), ("phoenix_2", phoenix.timeAnim2), ("phoenix_3", phoenix.timeAnim3) })
        {
            var clip = Clip(strike.timeLine, n, length, false);
            for (int i = 1; i * 1.5f < length; i++)
                clip.AddEvent(new AnimationEvent { time = i * 1.5f, functionName = "StrikeEvent", stringParameter = (i % 2 == 0 ? "left" : "right") + "#100" });
        }
        var buff = Add<PlayerBuffManager>(player);
        buff.effect = Effects(Add<EffectController>(buff, "effect"), "shell_on", "shell", "iron_on", "iron", "magnet", "clear");
        buff.buffMagnet = Add<PlayerBuff_Magnet>(buff);
        buff.buffMagnet.magnetBox = Box(Add<PlayerBox>(buff.buffMagnet, "magnetBox"), PlayerBox.BoxType.Magnet, 60, 60);

        game.petManager = Add<PetManager>(game);
        game.sceneView = Add<SceneViewCtrl>(game);
        game.sceneView.bonus = game.sceneView.gameObject.AddComponent<BonusView>();
        game.gameRule = Add<GameRule>(game);
        Add<SceneBuild>(game);
        Add<CoinGroup>(game);
        Add<KillFlare>(game);
        var fx = Add<GameEffect>(game);
        fx.effects = Effects(fx.gameObject.AddComponent<EffectController>(), "LeftJump", "RightJump", "LeftLand", "RightLand", "StartJump", "SpeedUpLine");
        var startJump = fx.effects.transform.Find("StartJump").gameObject.AddComponent<MoveTween>();
        startJump.from = new Vector3(40, 67, -2);
        startJump.to = new Vector3(-50, 28, -5);
        startJump.speed = 150;
        return game;
    }

    static PlayerSkillData Skill<T>(Component ctrl, string name) where T : PlayerSkillBase =>
        new PlayerSkillData { name = name, skill = Add<T>(ctrl, name) };

    // The pools: "Units" with a prefab for every unit name in the rule data and those the code spawns,
    // "Coins" with UnitCoin, "Misc" with the pool effects.
    static void BuildPools(GameObject scene)
    {
        var names = new SortedSet<string> { "UnitBonus", "UnitNewRecord", "UnitCoinGroup", "UnitRisingScore", "UnitSkillEffect", "UnitBomb", "UnitSquirrel" };
        foreach (var file in Resources.LoadAll<TextAsset>("Rule"))
            foreach (Match m in Regex.Matches(file.text, "\"name\"\\s*:\\s*\"([^\"]+)\"")) names.Add(m.Groups[1].Value);
        var units = Add<SpawnPool>(scene, "Units");
        foreach (string name in names) units.AddPrefab(name, Unit(name).transform);
        var coin = Unit("UnitCoin");
        coin.tag = "Coin";
        Add<SpawnPool>(scene, "Coins").AddPrefab("UnitCoin", coin.transform);
        var misc = Add<SpawnPool>(scene, "Misc");
        misc.AddPrefab("tv_warning", Anim(Child(prefabs, "tv_warning"), "warning").transform);
        misc.AddPrefab("daoguang_shouji", Child(prefabs, "daoguang_shouji").transform);
    }

    // A unit prefab: the class is the name up to '_', the rest names the skill its kill counts for.
    static GameObject Unit(string name)
    {
        string[] part = name.Split('_');
        var go = Child(prefabs, name);
        var unit = (UnitBase)AddTo(go, game.GetType(part[0]));
        go.transform.localPosition = unit is UnitCoinGroup ? Vector3.zero : new Vector3(unit is UnitSquirrel || unit is UnitShuriken ? 0 : 45, 220, 0);
        unit.isLocal = !(unit is UnitBird);  // a bird flies in, hovers and dives by its own tween, not with the walls
        if (unit is UnitBalcony b) b.shootY = 100;  // high enough for the bombs' arc to reach the other wall
        if (unit is UnitEnemy enemy)
        {
            bool pickup = unit is UnitCoin || unit is UnitReward;
            enemy.killJump = false;
            enemy.killClimb = !pickup;
            enemy.score = pickup ? 0 : 20;
            enemy.skillTag = part.Length > 1 ? part[1] + "Skill" : "";
            Trigger(go, 12, 12);
        }
        // a coin the magnet draws must outrun the world, which scrolls 100 a second and up to 1.5 times that
        if (unit is UnitCoin c) (c.rotateAnimation, c.attractSpeed) = (Anim(Child(go, "rotateAnimation"), "rotate").GetComponent<Animation>(), 300);
        if (unit is UnitReward r) r.rewardList = new[] { "Shell", "Iron", "Magnet" }.Select(n => Child(go, n).transform).ToArray();
        if (unit is UnitSkillEffect s) s.effectList = new[] { "Phoenix", "GorillaLand", "GorillaJump", "Missile" }.Select(n => Child(go, n).transform).ToArray();
        return go;
    }

    // The role prefabs of a role row (the level rows have none): the game model (its PlayerRole_* with the clips,
    // hit boxes and the start scenario whose events call PlayStartAudio and StartJump) and the hall model.
    static void Role(string gamePath, string hallPath)
    {
        if (gamePath.Length > 0)
        {
            var go = Child(prefabs, Path.GetFileName(gamePath));
            var role = (PlayerRoleBase)AddTo(go, game.GetType("PlayerRole_" + Key(gamePath)));
            role.animationManager = Add<AnimationManager>(go, "body");
            role.roleBody = role.animationManager.transform;
            Anim(role.roleBody.gameObject, "StartIdle", "StartJump", "Jump", "Run", "Fall", "Rocket", "Fly", "Std", "Atk");
            role.roleCenter = Child(go, "roleCenter", 0, 8).transform;
            role.petFollow = Child(go, "petFollow", 15, 25).transform;
            role.runBuffCenter = new Vector3(8.5f, 6.5f, -7);
            role.jumpBuffCenter = new Vector3(0, 8.5f, -7);
            role.boxManager = Add<PlayerBoxManager>(go, "boxes");
            foreach (var (time, type, w, h) in new[] { (PlayerBoxManager.BoxTime.Run, PlayerBox.BoxType.RunBody, 20, 16),
                (PlayerBoxManager.BoxTime.Jump, PlayerBox.BoxType.JumpBody, 12, 16), (PlayerBoxManager.BoxTime.Jump, PlayerBox.BoxType.JumpAttack, 16, 20) })
                role.boxManager.boxList.Add(new PlayerBoxManager.BoxData { time = time, box = Box(Add<PlayerBox>(role.boxManager, type.ToString()), type, w, h) });
            var scenario = new AnimationClip { name = "StartScenario", length = 1.2f };
            scenario.AddEvent(new AnimationEvent { time = 0.1f, functionName = "PlayStartAudio" });
            scenario.AddEvent(new AnimationEvent { time = 1f, functionName = "StartJump" });
            (role.startScenario = go.AddComponent<Animation>()).clip = scenario;
            Resources.RegisterPrefab(gamePath, go);
        }
        if (hallPath.Length == 0) return;
        var hall = Child(prefabs, Path.GetFileName(hallPath));
        var show = (HallPlayerBase)AddTo(hall, game.GetType("HallPlayer_" + Key(hallPath)) ?? typeof(HallPlayerBase));
        show.animationManager = Add<AnimationManager>(hall, "model");
        Anim(show.animationManager.gameObject, "Idle", "Action", "ShowIn", "Show", "ShowOut");
        Resources.RegisterPrefab(hallPath, hall);
    }

    static void Pet(string gamePath, string hallPath, string shopPath)
    {
        var go = Child(prefabs, Path.GetFileName(gamePath));
        AddTo(go, game.GetType("Pet_" + Key(gamePath)) ?? typeof(PetBase));
        Resources.RegisterPrefab(gamePath, go);
        Resources.RegisterPrefab(hallPath, Child(prefabs, Path.GetFileName(hallPath)));
        Resources.RegisterPrefab(shopPath, Child(prefabs, Path.GetFileName(shopPath)));
    }

    // "Role/Ninja_game" -> "Ninja"
    static string Key(string path) => Path.GetFileName(path).Split('_')[0];

    static List<Dictionary<string, object>> Csv(string path) => CSVReader.Read(Resources.Load<TextAsset>(path).text);

    // Components that come with another on its object, and the clips and effects some components' objects hold.
    static readonly Dictionary<Type, Type[]> companions = new Dictionary<Type, Type[]>
    {
        [typeof(UILocalize)] = new[] { typeof(UILabel) },
        [typeof(TrailRenderEx)] = new[] { typeof(MeshFilter) },
        [typeof(SkillTagCtrl)] = new[] { typeof(TweenScale) },
        [typeof(PlayerSkill_Gorilla)] = new[] { typeof(JumpTween) },
        [typeof(UnitFalling)] = new[] { typeof(AudioSource), typeof(EffectController) },
        [typeof(UnitBomb)] = new[] { typeof(ParabolaTween), typeof(EffectController) },
        [typeof(UnitBird)] = new[] { typeof(AnimationManager), typeof(MoveTween), typeof(ParabolaTween) },
        [typeof(UnitSquirrel)] = new[] { typeof(AnimationManager), typeof(ParabolaTween) },
        [typeof(UnitBalcony)] = new[] { typeof(AnimationManager), typeof(ParabolaTween) },
        [typeof(UnitSkillEffect)] = new[] { typeof(EffectController) },
    };
    static readonly Dictionary<Type, string[]> clips = new Dictionary<Type, string[]>
    {
        [typeof(UnitBird)] = new[] { "Fly", "Fall" },
        [typeof(UnitSquirrel)] = new[] { "Run", "Fall" },
        [typeof(UnitBalcony)] = new[] { "Std", "Atk" },
    };
    static readonly Dictionary<Type, string[]> effects = new Dictionary<Type, string[]>
    {
        [typeof(UnitFalling)] = new[] { "TV_Explode1", "TV_Explode2" },
        [typeof(UnitBomb)] = new[] { "Fire", "BlowUp" },
        [typeof(UnitSkillEffect)] = new[] { "Phoenix_Left", "Phoenix_Right", "Gorilla_LeftLand", "Gorilla_RightLand",
            "Gorilla_LeftJump", "Gorilla_RightJump", "Missile1", "Missile2" },
    };
    // Array fields the code indexes, with the length the scene gives them.
    static readonly Dictionary<string, int> lengths = new Dictionary<string, int>
    {
        ["RuntimeUI.skillTag"] = 3, ["RuntimeUI.scoreTarget"] = 2, ["RolePanel.additionDesc"] = 2, ["RolePanel.additionLabel"] = 2,
        ["PetCell.additionDesc"] = 2, ["PetCell.additionLabel"] = 2, ["PetCell.starList"] = 3,
        ["WallMove.leftWall"] = 2, ["WallMove.rightWall"] = 2,
    };
    // The cell prefab of each list panel.
    static readonly Dictionary<Type, Type> cells = new Dictionary<Type, Type>
    {
        [typeof(SubShopPanel)] = typeof(ShopCell), [typeof(SubTaskPanel)] = typeof(TaskCell), [typeof(MailPanel)] = typeof(MailCell),
        [typeof(RankPanel)] = typeof(RankCell), [typeof(PetPanel)] = typeof(PetCell), [typeof(PropPanel)] = typeof(PropCell),
    };
    // Fields the code sets itself or wants empty: a tween's target defaults to its own transform; a list cell's
    // panel, grid and scroll view are set when the panel makes it.
    static readonly HashSet<string> leaveNull = new HashSet<string> { "target", "role", "pet", "petTransform", "followTarget",
        "ListCell.panel", "ListCell.grid", "ListCell.scrollView" };

    static GameObject Root(string name)
    {
        var g = new GameObject(name);
        g.SetActive(false);
        roots.Add(g);
        return g;
    }

    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    static T Add<T>(GameObject parent, string name = null) where T : Component => (T)AddTo(Child(parent, name ?? typeof(T).Name), typeof(T));
    static T Add<T>(Component parent, string name = null) where T : Component => Add<T>(parent.gameObject, name);

    static Component AddTo(GameObject go, Type type)
    {
        if (companions.TryGetValue(type, out var with)) foreach (var t in with) go.AddComponent(t);
        var c = go.AddComponent(type);
        if (clips.TryGetValue(type, out var names)) Anim(go, names);
        if (effects.TryGetValue(type, out names)) Effects(go.GetComponent<EffectController>(), names);
        return c;
    }

    // An Animation holding a one-second clip per name (the idle and moving ones loop); the first is its clip.
    static GameObject Anim(GameObject go, params string[] names)
    {
        var anim = go.AddComponent<Animation>();
        foreach (string n in names) Clip(anim, n, 1, new[] { "Idle", "Run", "Fly", "Std", "StartIdle", "Show", "rotate" }.Contains(n));
        anim.clip = anim.GetClip(names[0]);
        return go;
    }

    static AnimationClip Clip(Animation anim, string name, float length, bool loop)
    {
        var clip = new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Default };
        anim.AddClip(clip, name);
        return clip;
    }

    // A skill's animation: its clips, each with the player's clip that goes with it.
    static SkillAnimation SkillAnim(Component skill, params (string name, string player, float length)[] clips)
    {
        var anim = Add<SkillAnimation>(skill, "anim");
        anim.skillAnimation = anim.GetComponent<AnimationManager>();
        var a = anim.gameObject.AddComponent<Animation>();
        anim.animations = clips.Select(c =>
        {
            Clip(a, c.name, c.length, c.name == "Glide");
            return new SkillAnimation.SkillAnimationData { name = c.name, playerAnim = c.player };
        }).ToArray();
        return anim;
    }

    // Effects are child objects named as the code plays them, inactive until played.
    static EffectController Effects(EffectController ec, params string[] names)
    {
        foreach (string n in names) Child(ec.gameObject, n).AddComponent<ParticleSystem>().gameObject.SetActive(false);
        return ec;
    }

    static PlayerBox Box(PlayerBox box, PlayerBox.BoxType type, float w, float h)
    {
        box.type = type;
        Trigger(box.gameObject, w, h).offset = new Vector2(0, h / 2);
        return box;
    }

    static BoxCollider2D Trigger(GameObject go, float w, float h)
    {
        var c = go.AddComponent<BoxCollider2D>();
        c.isTrigger = true;
        c.size = new Vector2(w, h);
        return c;
    }

    // Parts the scene keeps inside a block that the code shows or hides.
    static void Under(GameObject block, params Component[] parts)
    {
        foreach (var part in parts) part.transform.parent = block.transform;
    }

    static void Label(GameObject go, string text) => go.AddComponent<UILabel>().text = text;

    static void FillAll(GameObject root)
    {
        foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true)) Fill(c, c.gameObject, 0);
    }

    // As Unity's serialisation leaves them: in the game's own classes, null strings become "", arrays empty (or of
    // the length in `lengths`), curves flat, [Serializable] classes new; a null GameObject, Transform or component
    // field gets a child object named after the field, holding it (GameUI panels of HallUI, RuntimeUI and MessageBox
    // go under the UI root, beside the other panels). Scene singletons (with a static Instance) are set by hand.
    // depth guards against reference cycles.
    static object Fill(object o, GameObject owner, int depth, string prefix = "")
    {
        for (Type t = o.GetType(); t != null && t.Assembly == game; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                object v = f.GetValue(o);
                if (v is Object u ? u : v != null)
                {
                    if (Nested(f.FieldType)) Fill(v, owner, depth, prefix + f.Name + ".");
                    continue;
                }
                if (leaveNull.Contains(f.Name) || leaveNull.Contains(t.Name + "." + f.Name) || depth > 8) continue;
                Type ft = f.FieldType;
                string name = prefix + f.Name;
                if (ft == typeof(string)) v = "";
                else if (ft == typeof(AnimationCurve)) v = AnimationCurve.Linear(0, 0, 1, 0);
                else if (o is ListPanel && f.Name == "prefabCell") v = CellPrefab(o.GetType(), depth);
                else if (ft.IsArray)
                {
                    lengths.TryGetValue(t.Name + "." + f.Name, out int n);
                    var a = Array.CreateInstance(ft.GetElementType(), n);
                    for (int i = 0; i < n; i++) a.SetValue(New(ft.GetElementType(), o, owner, name + i, depth), i);
                    v = a;
                }
                else v = New(ft, o, owner, name, depth);
                if (v != null) f.SetValue(o, v);
            }
        return o;
    }

    static object New(Type type, object o, GameObject owner, string name, int depth)
    {
        if (type == typeof(GameObject)) return Child(owner, name);
        if (type == typeof(Transform)) return Child(owner, name).transform;
        if (Nested(type)) return Fill(Activator.CreateInstance(type, true), owner, depth, name + ".");
        if (!typeof(Component).IsAssignableFrom(type) || type.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) != null) return null;
        if (type.IsAbstract) type = type == typeof(Renderer) ? typeof(MeshRenderer) : type == typeof(Collider2D) ? typeof(BoxCollider2D) : type == typeof(UITweener) ? typeof(TweenPosition) : null;
        if (type == null) return null;
        var parent = typeof(GameUI).IsAssignableFrom(type) && (o is HallUI || o is RuntimeUI || o is MessageBox) ? uiRoot : owner;
        var c = AddTo(Child(parent, name), type);
        if (c is UITweener tween)
        {
            tween.enabled = false;  // the code plays it
            tween.duration = 0.3f;
        }
        return type.Assembly == game ? Fill(c, c.gameObject, depth + 1) : c;
    }

    static bool Nested(Type t) => t.IsClass && t.Assembly == game && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
        && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

    static Transform CellPrefab(Type panel, int depth)
    {
        Type cell = cells.TryGetValue(panel, out var t) ? t : typeof(ListCell);
        var go = Child(prefabs, cell.Name);
        go.AddComponent<UIWidget>();
        Fill(AddTo(go, cell), go, depth + 1);
        return go.transform;
    }
}
