// The scenes that the engine would load from scene files, built in code with the names and wiring the scripts look up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TaxiHost
{
    /// <summary>
    /// Scenes are built by name. Small helpers create objects, colliders, NGUI labels, textures and
    /// buttons, and Town assigns PlayManager, Player and the panel scripts the objects and
    /// references they read.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The UI lives far from the town; one world unit is one screen pixel of the UI camera.</summary>
        static readonly Vector3 UiOrigin = new Vector3(10000f, 0f, 0f);

        /// <summary>
        /// One silent clip per name is made in this order for SoundManager.clips in Town.
        /// </summary>
        static readonly string[] SoundNames = {
            "Click", "Warning", "Gameover", "Success", "WaterFall", "EatItem", "Hit2", "Jump", "Fire",
            "Timeover", "TakeTaxi", "Death", "Death_female", "Explosion" };

        /// <summary>Destinations ahead of the start, named by StringBag place ids.</summary>
        static readonly string[] Places = {
            "Mega_Mall", "Gas_Station", "Town_Hall", "Cinema", "Bakery", "City_Bank", "Pizza_Place", "Office" };

        /// <summary>
        /// The locale is set before any scene is built, ahead of the SB.GET text lookups. An
        /// unknown name only logs an error and builds nothing.
        /// </summary>
        public static void Build(string scene)
        {
            Locale.SetLocale();
            switch (scene)
            {
                case "title": Title(); break;
                case "town": Town(); break;
                case "faces": Faces(); break;
                // The crossshock scene is a single object carrying csCrossShock.
                case "crossshock": new GameObject("CrossShock").AddComponent<csCrossShock>(); break;
                default: Debug.LogError("no scene named " + scene); break;
            }
        }

        #region helpers
        /// <summary>
        /// The object is placed before it is deactivated. Children added to an inactive object are
        /// hidden along with it.
        /// </summary>
        static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
        {
            var g = new GameObject(name);
            if (parent != null)
                g.transform.parent = parent;
            g.transform.localPosition = new Vector3(x, y, z);
            if (!active)
                g.SetActive(false);
            return g;
        }

        /// <summary>
        /// A null layer leaves the object's layer unchanged.
        /// </summary>
        static BoxCollider Box(GameObject g, string layer, Vector3 size, bool trigger = false)
        {
            if (layer != null)
                g.layer = LayerMask.NameToLayer(layer);
            var box = g.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        static UILabel Label(Transform parent, string name, string text = "", float x = 0, float y = 0)
        {
            var label = Obj(name, parent, x, y).AddComponent<UILabel>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// withTexture attaches a 4x4 texture, which Screen prints as "texture 4x4".
        /// </summary>
        static UITexture Tex(Transform parent, string name, bool withTexture = false, float x = 0, float y = 0)
        {
            var tex = Obj(name, parent, x, y).AddComponent<UITexture>();
            if (withTexture)
                tex.mainTexture = new Texture2D(4, 4);
            return tex;
        }

        static UIButtonMessage Message(GameObject button, GameObject target, string function, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
        {
            var message = button.AddComponent<UIButtonMessage>();
            message.target = target;
            message.functionName = function;
            message.trigger = trigger;
            return message;
        }

        /// <summary>An NGUI button: a collider for the touch and a UIButtonMessage to its handler.</summary>
        static GameObject Button(Transform parent, string name, GameObject target, string function, string text = null, float x = 0, float y = 0)
        {
            // The 100x60 collider on the UI layer is what Session.Button requires before it sends
            // anything. A null function adds no message. The text child is named "Label", and
            // ResultUI later finds it by that name.
            var button = Obj(name, parent, x, y);
            Box(button, "UI", new Vector3(100, 60, 1));
            if (function != null)
                Message(button, target, function);
            if (text != null)
                Label(button.transform, "Label", text);
            return button;
        }

        /// <summary>A held button: one message on press, another on release.</summary>
        static GameObject HoldButton(Transform parent, string name, GameObject target, string press, string release, float x, float y)
        {
            // Button gets no function here, so the only messages are the OnPress one and the
            // optional OnRelease one added below.
            var button = Button(parent, name, null, null, null, x, y);
            Message(button, target, press, UIButtonMessage.Trigger.OnPress);
            if (release != null)
                Message(button, target, release, UIButtonMessage.Trigger.OnRelease);
            return button;
        }

        /// <summary>
        /// The tween is added disabled, so it does nothing until a script enables it.
        /// </summary>
        static TweenAlpha Fade(GameObject g, float from, float to, float duration)
        {
            var tween = g.AddComponent<TweenAlpha>();
            tween.from = from;
            tween.to = to;
            tween.duration = duration;
            tween.enabled = false;
            return tween;
        }

        static Camera UiCamera(Transform root)
        {
            // An orthographic size is half the view height, so 360 gives a 720-unit-tall view. At
            // one unit per pixel, UI y positions from -360 to 360 around the root are on screen.
            // The camera sits 500 units in front of the root.
            var cam = Obj("UICamera", root, 0, 0, -500).AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 360;
            cam.gameObject.AddComponent<UICamera>();
            return cam;
        }
        #endregion

        static void Title()
        {
            var root = Obj("UI Root", null, UiOrigin.x, UiOrigin.y, UiOrigin.z);
            UiCamera(root.transform);
            // Clicking Start sends GotoTown to the Title object.
            var title = Obj("Title").AddComponent<Title>();
            Label(root.transform, "TitleLabel", SB.GET("title"), 0, 100);
            Button(root.transform, "Start", title.gameObject, "GotoTown", SB.GET("touch_to_start"));
        }

        static void Faces()
        {
            // FaceScreenShot writes into this folder and needs it to exist.
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "screenshots"));
            var cam = Obj("FaceCamera", null, 0, 1, -3);
            cam.AddComponent<Camera>().backgroundColor = Color.white;
            var faces = cam.AddComponent<FaceScreenShot>();
            faces.chair = Obj("Chair");
            faces.people = PassengerDataManager.passengers.Select(p =>
            {
                // Each passenger's model prefab is loaded from Resources. Renaming the clone
                // removes the "(Clone)" suffix Unity adds to instantiated objects.
                var person = Object.Instantiate(Resources.Load("Prefab/Person/" + p.model)) as GameObject;
                person.name = p.model;
                return person;
            }).ToArray();
        }

        static void Town()
        {
            // Vehicles, People and Items are empty top-level objects created here. Sound, the
            // world, the taxi, the cameras and then the UI follow in that order.
            var scene = Obj("_Scene");
            Obj("Vehicles");
            Obj("People");
            Obj("Items");
            Obj("GameManager").AddComponent<GameManager>();
            Obj("MissionManager").AddComponent<MissionManager>();

            var sound = Obj("SoundManager").AddComponent<SoundManager>();
            sound.bgmSource = Obj("BgmSource", sound.transform).AddComponent<AudioSource>();
            sound.source = Obj("SfxSource", sound.transform).AddComponent<AudioSource>();
            // Each clip is one sample on one channel at 44100 Hz, not streamed, so every slot
            // holds a clip.
            sound.clips = SoundNames.Select(n => AudioClip.Create(n, 1, 1, 44100, false)).ToArray();
            sound.mainBGM = AudioClip.Create("MainBGM", 1, 1, 44100, false);
            sound.gameBGM = AudioClip.Create("GameBGM", 1, 1, 44100, false);

            World(scene.transform);

            // the player's taxi: the car model is put under it by PlayManager
            var playerObj = Obj("Player");
            playerObj.layer = LayerMask.NameToLayer("Player");
            var body = playerObj.AddComponent<Rigidbody>();
            body.drag = 0.5f;
            playerObj.AddComponent<AudioSource>();
            var player = playerObj.AddComponent<Player>();
            // Unity serializes a public list as an empty one
            player.passengers = new List<Person>();

            // cameras
            var mainCam = Obj("Main Camera");
            mainCam.tag = "MainCamera";
            mainCam.AddComponent<Camera>();
            // The follow camera targets the player object and is given two background colours.
            var targetCamera = mainCam.AddComponent<TargetCamera>();
            targetCamera.target = playerObj;
            targetCamera.backgroundColors = new[] { new Color(0.55f, 0.8f, 1f), new Color(1f, 0.75f, 0.55f) };
            var effectCamera = Obj("EffectCamera").AddComponent<Camera>();
            var minimapCamera = Obj("MinimapCamera");
            minimapCamera.AddComponent<Camera>();
            var minimapPlayer = Obj("MinimapPlayer");

            // The arrow is a child of the main camera, 3 units below and 10 ahead, so it moves
            // with the view. Its MeshRenderer sits on a "model" child and is found with
            // GetComponentInChildren.
            var arrowObj = Obj("Arrow", mainCam.transform, 0, -3, 10);
            Obj("model", arrowObj.transform).AddComponent<MeshRenderer>();
            var arrow = arrowObj.AddComponent<Arrow>();
            arrow.arrowModel = arrowObj.GetComponentInChildren<MeshRenderer>();

            // user interface
            var ui = Obj("UI Root", null, UiOrigin.x, UiOrigin.y, UiOrigin.z).transform;
            var uiCamera = UiCamera(ui);
            // PlayManager is given its cameras, player and arrow directly. policeCars starts as an
            // empty list.
            var pm = Obj("PlayManager").AddComponent<PlayManager>();
            GameObject pmObj = pm.gameObject;
            pm.targetCamera = targetCamera;
            pm.effectCamera = effectCamera;
            pm.uiCamera = uiCamera;
            pm.player = player;
            pm.arrowObject = arrowObj;
            pm.arrow = arrow;
            pm.minimapCamera = minimapCamera;
            pm.minimapPlayer = minimapPlayer;
            pm.policeCars = new List<PoliceCar>();

            var loading = Obj("LoadingUI", ui).AddComponent<LoadingUI>();
            loading.myPanel = Obj("LoadingPanel", loading.transform).AddComponent<UIPanel>();
            loading.label = Label(loading.myPanel.transform, "LoadingLabel");

            // The message object starts inactive, so no dialog text shows until DialogManager
            // turns it on.
            var dialog = Obj("DialogManager", ui).AddComponent<DialogManager>();
            dialog.messageObject = Obj("Message", dialog.transform, 0, 0, 0, false);
            dialog.messageLabel = dialog.messageObject.AddComponent<UILabel>();

            // The FPS label sits at the top left, and its FPSCounter on the same object writes
            // into it.
            var fps = Label(ui, "FPS", "", -600, 340);
            fps.gameObject.AddComponent<FPSCounter>().label = fps;

            // menu
            pm.menuUI = Obj("MenuPanel", ui).AddComponent<UIPanel>();
            var menu = pm.menuUI.transform;
            menu.gameObject.AddComponent<MenuUI>();
            Button(menu, "Play", pmObj, "OnClickStart", SB.GET("menu_play"), 0, -200);
            Button(menu, "Garage", pmObj, "OnClickCarShop", SB.GET("menu_garage"), -300, -200);
            Button(menu, "Passengers", pmObj, "OnClickPassengerView", SB.GET("menu_passengers"), 300, -200);
            Button(menu, "Options", pmObj, "OnClickOption", null, 580, 320);
            Button(menu, "Achievements", pmObj, "OnClickAchievement", null, 580, 200);
            Button(menu, "Leaderboard", pmObj, "OnClickLeaderboard", null, 580, 100);
            // FreeCoin has an empty label, which Screen skips until a script gives it text.
            pm.freeCoinButton = Button(menu, "FreeCoin", pmObj, "OnClickCoinBonus", "", -500, 0);
            pm.bestScoreInMenu = Label(menu, "MenuBest", "", 0, 300);
            pm.mainCarPosition = Obj("MainCar", menu, 0, 0, 0);
            pm.mainCarPosition.AddComponent<MainCarHolder>();

            pm.coinUI = Obj("CoinPanel", ui).AddComponent<UIPanel>();
            pm.currentCoinInMenu = Label(pm.coinUI.transform, "Coins", "", 400, 340);

            // GameUI writes pm.arrow.distanceLabel, so pm.arrow has to be assigned above before
            // this call.
            GameUI(pm, ui, playerObj, player);
            ResultUI(pm, ui, pmObj);
            CarUI(pm, ui);
            PassengerUI(pm, ui);
            OptionUI(pm, ui);

            // The tutorial panel starts inactive. Its Next button sends OnClickNext to the panel,
            // where the TutorialUI sits.
            var tutorial = Obj("TutorialPanel", ui, 0, 0, 0, false);
            pm.tutorialUI = tutorial.AddComponent<TutorialUI>();
            pm.tutorialUI.titleLabel = Label(tutorial.transform, "TutorialTitle", "", 0, 200);
            pm.tutorialUI.contentsLabel = Label(tutorial.transform, "TutorialText");
            Button(tutorial.transform, "TutorialNext", tutorial, "OnClickNext", ">", 0, -200);

            // The capture rig sits 2000 units above the UI centre, outside the 720-unit UI view,
            // and has its own orthographic camera.
            var capture = Obj("CaptureMan", ui, 0, 2000, 0);
            pm.captureMan = capture.AddComponent<CaptureMan>();
            pm.captureMan.captureCamera = Obj("CaptureCamera", capture.transform, 0, 0, -500).AddComponent<Camera>();
            pm.captureMan.captureCamera.orthographic = true;
            pm.captureMan.carPosition = Obj("CapturePosition", capture.transform);
            pm.captureMan.scoreLabel = Label(capture.transform, "CaptureScore", "", 0, 200);
            pm.captureMan.bestLabel = Label(capture.transform, "CaptureBest", "", 0, 150);
            pm.captureMan.backgroundTexture = Tex(capture.transform, "CaptureBackground");

        }

        /// <summary>
        /// Ground (top at y 0, x -30..150, z -30..430) with water beyond; the road runs north along x 0
        /// from the start; lamps, destinations and item spots beside it; a traffic loop to the east.
        /// </summary>
        static void World(Transform scene)
        {
            // Centre (60, -1, 200) with a 180x2x460 box gives a top at y 0, x from -30 to 150 and
            // z from -30 to 430. Water sits 5 units lower and only gets its layer, with no
            // collider.
            var ground = Obj("Ground", null, 60, -1, 200);
            Box(ground, "Ground", new Vector3(180, 2, 460));
            var water = Obj("Water", null, 60, -6, 200);
            water.layer = LayerMask.NameToLayer("Water");

            // buildings; the one behind the start stands between the taxi and the camera
            float[,] buildings = { { 0, -19, 12, 6 }, { -18, 100, 8, 30 }, { 18, 200, 8, 30 }, { -18, 300, 8, 30 } };
            // Each row holds x, z, width and depth. With centre y 15 and height 30, every building
            // stands on y 0. Building0 at z -19 is 12 wide and 6 deep.
            for (int i = 0; i < buildings.GetLength(0); i++)
                Box(Obj("Building" + i, null, buildings[i, 0], 15, buildings[i, 1]), "Building", new Vector3(buildings[i, 2], 30, buildings[i, 3]));

            // lamps: people stand 3 units left of a lamp and one forward
            var lamps = new List<Vector3>();
            // Fourteen pairs alternate sides of the road: x 6 at z 8, 36, up to 372, and x -3 at z
            // 22, 50, up to 386. Two more lamps follow by the traffic loops, giving 30 lamps
            // tagged Lamp.
            for (int i = 0; i < 14; i++)
            {
                lamps.Add(new Vector3(6, 0, 8 + i * 28));
                lamps.Add(new Vector3(-3, 0, 22 + i * 28));
            }
            lamps.Add(new Vector3(63, 0, 50));
            lamps.Add(new Vector3(143, 0, 150));
            for (int i = 0; i < lamps.Count; i++)
            {
                var lamp = Obj("Lamp" + i, null, lamps[i].x, lamps[i].y, lamps[i].z);
                lamp.tag = "Lamp";
            }

            // Even places go at x 8 and odd ones at x -8, from z 130 in steps of 30, so Office,
            // the eighth, lands at z 340.
            for (int i = 0; i < Places.Length; i++)
                Obj(Places[i], null, i % 2 == 0 ? 8 : -8, 0, 130 + i * 30).AddComponent<Destination>();

            // Item spots lie on the road's centre line at z 40, 70 and 100.
            float[] itemSpots = { 40, 70, 100 };
            for (int i = 0; i < itemSpots.Length; i++)
                Obj("ItemPosition" + i, null, 0, 0, itemSpots[i]).tag = "ItemPosition";

            float[,] policeSpots = { { -20, 40 }, { 20, 60 }, { 20, -20 } };
            for (int i = 0; i < policeSpots.GetLength(0); i++)
                Obj("PoliceGen" + i, null, policeSpots[i, 0], 0, policeSpots[i, 1]).tag = "PoliceGen";

            // two traffic loops east of the road
            for (int p = 0; p < 2; p++)
            {
                // Each loop runs north along x 60 and back south along x 140, with five points per
                // side. Loop 0 covers z 0 to 200 and loop 1 covers z 210 to 410. Steps of 50 are
                // exact in float, so z1 is included, and the points are named Waypoint0 to
                // Waypoint9 by index.
                var path = Obj("Path" + p).AddComponent<SWS.PathManager>();
                var points = new List<Transform>();
                float z0 = p * 210, z1 = z0 + 200;
                for (float z = z0; z <= z1; z += 50)
                    points.Add(Obj("Waypoint" + points.Count, path.transform, 60, 0, z).transform);
                for (float z = z1; z >= z0; z -= 50)
                    points.Add(Obj("Waypoint" + points.Count, path.transform, 140, 0, z).transform);
                path.waypoints = points.ToArray();
            }

            // props put back at every new run
            var cone = Obj("TrafficCone", scene, -12, 0.5f, 50);
            // The cone gets a 1-unit collider on the Environment layer. The bench gets no
            // collider.
            Box(cone, "Environment", Vector3.one);
            cone.AddComponent<Prop>();
            Obj("Bench", scene, -10, 0, 80).AddComponent<Prop>();
        }

        static void GameUI(PlayManager pm, Transform ui, GameObject playerObj, Player player)
        {
            pm.gameUI = Obj("GamePanel", ui).AddComponent<UIPanel>();
            var game = pm.gameUI.transform;
            GameObject pmObj = pm.gameObject;

            pm.scoreLabel = Label(game, "Score", "0", 0, 330);
            pm.bestScoreLabel = Label(game, "GameBest", "", 0, 300);
            pm.coinLabel = Label(game, "Coin", "", -500, 330);
            pm.comboLabel = Label(game, "Combo", "", -500, 250);
            // Combo fades from 0.5 to 1 over 0.3 s once its tween is enabled.
            Fade(pm.comboLabel.gameObject, 0.5f, 1f, 0.3f);
            pm.missionText = Label(game, "Mission", "", 0, 260);

            // The label sits on the button object itself, so Session.Button refuses TouchToStart
            // whenever that label is disabled.
            var touch = Button(game, "TouchToStart", pmObj, "OnStart");
            pm.touchToStartLabel = touch.AddComponent<UILabel>();
            pm.touchToStartLabel.text = SB.GET("touch_to_start");

            var earned = Label(game, "Earned", "", 0, 100);
            // Earned fades out over 2 s once enabled. EarnedLabel is added to the same object.
            Fade(earned.gameObject, 1f, 0f, 2f);
            pm.earnedLabel = earned.gameObject.AddComponent<EarnedLabel>();

            // Three passenger slots sit at x 350, 480 and 610. Each has a Destination label 60
            // below it and a Slot texture.
            pm.passengerTexture = new UITexture[3];
            for (int i = 0; i < 3; i++)
            {
                pm.passengerTexture[i] = Tex(game, "Passenger" + (i + 1), false, 350 + i * 130, 273);
                Label(pm.passengerTexture[i].transform, "Destination", "", 0, -60);
                Tex(pm.passengerTexture[i].transform, "Slot", true);
            }
            pm.passengerLeftTimeLabel = Label(game, "LeftTime", "", 480, 190);
            pm.arrow.distanceLabel = Label(game, "ArrowDistance", "", 0, 200);

            pm.fuelNeedle = Tex(game, "FuelNeedle", true, -560, -250);
            pm.fuelBar = Tex(game, "FuelBar", true, -480, -300);
            pm.fuelLabel = Label(game, "FuelLabel", "", -480, -270);
            var warning = Label(game, "FuelWarning", "", 0, 150);
            Fade(warning.gameObject, 0f, 1f, 0.5f);
            // The fuel warning starts inactive, so Screen does not list it until it is activated.
            warning.gameObject.SetActive(false);
            pm.fuelWarning = warning;

            pm.policeWarningTexture = Tex(game, "PoliceWarning", true, 0, 220);
            var gaugeRoot = Obj("ArrestGaugeRoot", game, 0, 180);
            pm.policeArrestGauge = Tex(gaugeRoot.transform, "ArrestGauge", true);

            // Skill sends only OnPressSkill. Up and Down also send a release message, so holding
            // and letting go are both reported to the player.
            pm.skillButton = HoldButton(game, "Skill", playerObj, "OnPressSkill", null, 500, -100);
            Tex(pm.skillButton.transform, "SkillIcon", true);
            HoldButton(game, "Up", playerObj, "OnPressUp", "OnReleaseUp", 560, -200);
            HoldButton(game, "Down", playerObj, "OnPressDown", "OnReleaseDown", 560, -300);
            // the steering area: its centre is at screen x 200 (press with X below it steers left)
            player.touchLRHandler = HoldButton(game, "LR", playerObj, "OnPressLR", "OnReleaseLR", -440, -220);
            // The steering collider is widened from the default 100x60 to 400x200.
            player.touchLRHandler.GetComponent<BoxCollider>().size = new Vector3(400, 200, 1);
            // Dpad and its Center are plain objects with no collider, so Session.Button cannot
            // press them.
            player.touchDpadHandler = Obj("Dpad", game, -440, -220);
            player.touchDpadCenter = Obj("Center", player.touchDpadHandler.transform);
            Button(game, "Camera", pmObj, "OnClickCamera", null, 580, 100);
            Button(game, "Pause", pmObj, "OnClickPause", null, 580, 320);
            pm.pauseObject = Obj("PauseMenu", game);
            Button(pm.pauseObject.transform, "Resume", pmObj, "OnClickResume", "Resume");
        }

        static void ResultUI(PlayManager pm, Transform ui, GameObject pmObj)
        {
            pm.resultUI = Obj("ResultPanel", ui).AddComponent<UIPanel>();
            var result = pm.resultUI.transform;
            // The whole result panel fades in over 0.5 s once its tween is enabled.
            Fade(result.gameObject, 0f, 1f, 0.5f);

            pm.gameOverLabel = Label(result, "GameOver", "", 0, 320);
            Label(result, "RecordTitle", SB.GET("record_title"), -400, 100);
            pm.resultLabel = Label(result, "ResultValues", "", -250, 100);
            pm.resultMissionLabel = Label(result, "ResultMission", "", -300, -80);
            pm.missionSuccessLabel = Label(result, "MissionSuccess", "", -300, -120);
            Fade(pm.missionSuccessLabel.gameObject, 0f, 1f, 0.5f);
            pm.newRecordObject = Label(result, "NewRecord", SB.GET("new_record"), -300, 200).gameObject;
            pm.missionBonusButton = Button(result, "MissionBonus", pmObj, "OnClickMissionBonus", SB.GET("BONUS"), -300, -170);
            pm.resultCameraTexture = Tex(result, "ResultTexture", false, 0, 0);

            Button(result, "Retry", pmObj, "OnClickRetry", null, -100, -300);
            Button(result, "Home", pmObj, "OnClickHome", null, 100, -300);
            Button(result, "Share", pmObj, "OnClickCommonShare", null, 300, -300);
            Button(result, "ShareFacebook", pmObj, "OnClickFacebook", null, 400, -300);
            Button(result, "ShareTwitter", pmObj, "OnClickTwitter", null, 500, -300);
            Button(result, "ShareInstagram", pmObj, "OnClickInstagram", null, 600, -300);
            pm.freeCoinVideoButton = Button(result, "Video", pmObj, "OnClickWatchVideo", SB.GET("free_coin_label"), -500, -300);
            // The lookup depends on Button naming its text child "Label".
            Fade(pm.freeCoinVideoButton.transform.Find("Label").gameObject, 0f, 1f, 0.5f);

            var rank = Obj("RankTable", result, 350, 100).AddComponent<RankTable>();
            pm.rankTable = rank;
            // Ten rows run from y 200 down to -160 in steps of 40, and every cell starts as "-".
            rank.rankLabels = new UILabel[10];
            rank.nameLabels = new UILabel[10];
            rank.scoreLabels = new UILabel[10];
            for (int i = 0; i < 10; i++)
            {
                var row = Obj("Row" + i, rank.transform, 0, 200 - i * 40).transform;
                rank.rankLabels[i] = Label(row, "Rank", "-", -150);
                rank.nameLabels[i] = Label(row, "Name", "-", 0);
                rank.scoreLabels[i] = Label(row, "Score", "-", 150);
            }
            // All and Today send their clicks to the RankTable object and each carry a "bg"
            // texture.
            rank.allButton = Button(rank.transform, "All", rank.gameObject, "OnClickAll", SB.GET("All"), -100, 260);
            Tex(rank.allButton.transform, "bg");
            rank.todayButton = Button(rank.transform, "Today", rank.gameObject, "OnClickToday", SB.GET("Today"), 100, 260);
            Tex(rank.todayButton.transform, "bg");
            rank.loadingObject = Label(rank.transform, "RankLoading", SB.GET("Loading")).gameObject;
        }

        static void CarUI(PlayManager pm, Transform ui)
        {
            pm.carUI = Obj("CarPanel", ui).AddComponent<UIPanel>();
            var cars = pm.carUI.transform;
            // CarShop sits on the panel object, which the Draw and CarsOk buttons below target.
            var shop = cars.gameObject.AddComponent<CarShop>();
            shop.parentObj = Obj("CarGrid", cars, 0, 0);
            // The grid uses 300-wide cells, and UICenterOnChild centres on one of its children.
            shop.parentObj.AddComponent<UIGrid>().cellWidth = 300;
            shop.parentObj.AddComponent<UICenterOnChild>();
            shop.nameLabel = Label(cars, "CarName", "", 0, 300);
            shop.classLabel = Label(cars, "CarClass", "", 0, 260);
            shop.statsLabel = Label(cars, "CarStats", "", -200, -200);
            shop.contentsLabel = Label(cars, "CarContents", "", 0, -200);
            // The Draw label puts the price on a second line: the localized draw text, a newline,
            // then "1000" and the localized coin word.
            Button(cars, "Draw", cars.gameObject, "OnClickDraw", SB.GET("draw_a_car") + "\n1000 " + SB.GET("coin"), 400, -300);
            Button(cars, "CarsOk", cars.gameObject, "OnClickOk", "OK", 580, -300);
        }

        static void PassengerUI(PlayManager pm, Transform ui)
        {
            pm.passengerUI = Obj("PassengerPanel", ui).AddComponent<UIPanel>();
            var panel = pm.passengerUI.transform;
            var view = panel.gameObject.AddComponent<PassengerView>();
            view.parentObj = Obj("PassengerGrid", panel, 0, 0);
            view.parentObj.AddComponent<UIGrid>().cellWidth = 300;
            view.parentObj.AddComponent<UICenterOnChild>();
            view.nameLabel = Label(panel, "PassengerName", "", 0, 300);
            Label(panel, "PassengerInfo", SB.GET("passenger_info"), -200, -200);
            view.contentsLabel = Label(panel, "PassengerContents", "", 0, -200);
            view.expBar = Tex(panel, "ExpBar", true, 0, -300);
            // LevelUp starts with an empty label and a child texture named "Texture".
            view.levelupButton = Button(panel, "LevelUp", panel.gameObject, "OnClickLevelUp", "", 400, -300);
            Tex(view.levelupButton.transform, "Texture");
            Button(panel, "PassengersOk", panel.gameObject, "OnClickOk", "OK", 580, -300);
        }

        static void OptionUI(PlayManager pm, Transform ui)
        {
            pm.optionUI = Obj("OptionPanel", ui).AddComponent<UIPanel>();
            var panel = pm.optionUI.transform;
            GameObject optionObj = panel.gameObject;
            // global:: is needed because inside Scenes the bare name OptionUI means this static
            // method.
            var option = optionObj.AddComponent<global::OptionUI>();

            var input = Obj("CodeInput", panel, -200, 250).AddComponent<UIInput>();
            // The input's label and option.codeLabel are the same UILabel, so text written by
            // "type CodeInput" is what codeLabel holds.
            input.label = option.codeLabel = Label(input.transform, "CodeLabel");
            Button(panel, "CodeButton", optionObj, "OnClickCode", "OK", 0, 250);

            option.bgmButton = IconButton(panel, "BGM", optionObj, "OnClickBGM", -300, 150);
            option.sfxButton = IconButton(panel, "SFX", optionObj, "OnClickSFX", 0, 150);
            option.graphicButton = Button(panel, "Graphic", optionObj, "OnClickGraphic", "", 300, 150);

            option.facebookButton = IconButton(panel, "FacebookLogin", optionObj, "OnClickFacebook", -300, 0);
            // The first icon is hidden, the second icon's texture is disabled and the label is
            // rewritten, so only the text and a Balloon texture remain visible.
            option.facebookButton.transform.Find("icon").gameObject.SetActive(false);
            option.facebookButton.GetComponentInChildren<UILabel>().text = "Facebook\nLogin";
            option.facebookButton.transform.Find("icon2").GetComponent<UITexture>().enabled = false;
            Tex(option.facebookButton.transform, "Balloon", true);
            Button(panel, "FriendButton", optionObj, "OnClickFacebookFriend", null, 0, 0);
            option.facebookLikeButton = Button(panel, "Like", optionObj, "OnClickLike", null, 300, 0);
            Tex(option.facebookLikeButton.transform, "Balloon", true);
            option.facebookShareButton = Button(panel, "FacebookShare", optionObj, "OnClickFacebookShare", null, 450, 0);
            Tex(option.facebookShareButton.transform, "Balloon", true);

            option.restoreButton = Button(panel, "Restore", optionObj, "OnClickRestore", null, -300, -150);
            Button(panel, "CreditButton", optionObj, "OnClickCredit", SB.GET("credit"), 0, -150);
            option.creditObject = Obj("Credit", panel, 0, 0, 0, false);
            Label(option.creditObject.transform, "CreditText", SB.GET("title"));
            Button(option.creditObject.transform, "CreditExit", optionObj, "OnClickCreditExit", null, 0, -250);
            Button(panel, "Exit", optionObj, "OnClickExit", null, 580, 320);

            // FacebookFriend sits under a Dialog holder 250 units below the panel centre, with a
            // Name label and a Picture texture.
            var friend = Obj("FacebookFriend", Obj("Dialog", panel, 0, -250).transform);
            Label(friend.transform, "Name");
            Tex(friend.transform, "Picture");
        }

        /// <summary>A toggle with its label first, then the on icon and the off icon.</summary>
        static GameObject IconButton(Transform parent, string name, GameObject target, string function, float x, float y)
        {
            // The empty text still creates the "Label" child before icon and icon2. The Facebook
            // setup in OptionUI then finds the icons by these names.
            var button = Button(parent, name, target, function, "", x, y);
            Tex(button.transform, "icon", true);
            Tex(button.transform, "icon2", true);
            return button;
        }
    }
}
