// Does the Unity player's part: builds the game's scene in code, wired as the scripts read it (the prefabs under an
// inactive holder, art as blank placeholders), runs frames of 1/60 s, turns commands into the player's taps and
// tells in one line what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Game
{
    /// <summary>
    /// Length of one frame in seconds. Every Engine.Step call in this class advances by it, so
    /// "wait 1" runs Math.Round(1 / Frame) = 60 frames.
    /// </summary>
    public const float Frame = 1f / 60;
    public const string Usage = "commands: tap | hold | release | wait SECONDS | pause | resume | quit";
    public readonly Camera camera;
    public readonly UiManager ui;
    public readonly MyCar car;
    public readonly LevelManager levels;
    public readonly ThemeManager themes;

    /// <summary>
    /// The scene is built in this order: camera, services, themes, UI, car, then prefabs and the
    /// level manager. One frame runs before the constructor returns, so the first status Program
    /// prints comes after a step.
    /// </summary>
    public Game(float aspect)
    {
        Engine.Reset();
        var cameraObject = Make("Main Camera", null);
        // The stub's Camera.main returns the first active Camera tagged MainCamera, so without
        // this tag it would be null.
        cameraObject.tag = "MainCamera";
        camera = cameraObject.AddComponent<Camera>();
        camera.aspect = aspect;
        cameraObject.AddComponent<CamRatio>();

        var services = Make("Services", null);
        services.AddComponent<FacebookManager>();
        services.AddComponent<MyGa>();
        services.AddComponent<LevelParameters>();

        themes = Make("ThemeManager", null).AddComponent<ThemeManager>();
        // Three themes in the order city, desert, snow. Each gets placeholder textures named after
        // it, such as "cityRoad" and "cityBg", and Status reads these names back from the
        // materials' mainTexture.
        themes.themes = new List<Theme>();
        foreach (var name in new[] { "city", "desert", "snow" })
            themes.themes.Add(new Theme { road = new Texture(name + "Road"), bg = new Texture(name + "Bg") });
        themes.roadMaterial = new Material("road");
        themes.bgMaterial = new Material("bg");
        themes.roadHorizontalMaterial = new Material("roadHorizontal");

        ui = BuildUi();

        var carObject = Make("MyCar", null);
        carObject.tag = "Player";
        Box(carObject, 0.6f, 1.2f);
        carObject.AddComponent<Animation>();
        car = carObject.AddComponent<MyCar>();
        // Both particle objects are children of the car, so they follow it. Status tells turbo
        // from normal by turboParticle.activeSelf alone.
        car.normalParticle = Make("normalParticle", carObject);
        car.turboParticle = Make("turboParticle", carObject);
        car.crashParticle = Make("crashParticle", null).AddComponent<ParticleSystem>();

        var prefabs = Make("Prefabs", null);
        // The holder is deactivated before any prefab is put under it. AddComponent awakens a
        // MonoBehaviour only when its object is active in the hierarchy, so the VerticleRoad and
        // Car scripts on these templates are never awoken themselves.
        prefabs.SetActive(false);
        levels = Make("LevelManager", null).AddComponent<LevelManager>();
        levels.verticleRoadPrefab = Make("VerticleRoad", prefabs);
        levels.verticleRoadPrefab.AddComponent<VerticleRoad>();
        // Lengths run 1.4, 2, 2.6, 3.2 from short to long. Each prefab gets a box collider 0.6
        // wide with that length.
        levels.carPrefabShort = CarPrefab(prefabs, CarType.shortCar, 1.4f);
        levels.carPrefab = CarPrefab(prefabs, CarType.normalCar, 2f);
        levels.carPrefabMiddle = CarPrefab(prefabs, CarType.middleCar, 2.6f);
        levels.carPrefabLong = CarPrefab(prefabs, CarType.longCar, 3.2f);
        levels.finishLine = Make("FinishLine", null).transform;
        // All pools start empty. Status counts activeRoads and activeCars.
        levels.activeCars = new List<Car>();
        levels.passiveCars = new List<Car>();
        levels.passiveCarsShort = new List<Car>();
        levels.passiveCarsMiddle = new List<Car>();
        levels.passiveCarsLong = new List<Car>();
        levels.activeRoads = new List<Transform>();
        levels.passiveRoads = new List<Transform>();

        Engine.Step(Frame);
    }

    UiManager BuildUi()
    {
        var canvas = Make("Canvas", null);
        var manager = canvas.AddComponent<UiManager>();
        manager.menuPanel = Make("MenuPanel", canvas);
        manager.lastSocreTxt = Label(manager.menuPanel, "LastScore");
        manager.gamePanel = Make("GamePanel", canvas);
        manager.scoreInGameTxt = Label(manager.gamePanel, "Score");
        var levelBar = Make("LevelBar", manager.gamePanel);
        var barBack = Make("BarBack", levelBar);
        barBack.AddComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f, 1);
        manager.fillBar = Make("Fill", barBack).AddComponent<Image>();
        manager.fillBar.color = new Color(0.2f, 0.8f, 0.2f, 1);
        var current = Make("CurrentLevel", levelBar);
        current.AddComponent<Image>();
        manager.currentLevelBarTxt = Label(current, "CurrentLevelText");
        var next = Make("NextLevel", levelBar);
        next.AddComponent<Image>();
        manager.nextLevelBarTxt = Label(next, "NextLevelText");
        manager.turboBar = Make("TurboBar", manager.gamePanel).AddComponent<Image>();
        manager.levelPassPanel = Make("LevelPassPanel", canvas);
        manager.levelPassTxt = Label(manager.levelPassPanel, "LevelPassText");
        manager.gameOverPanel = Make("GameOverPanel", canvas);
        manager.lastScoreOnOver = Label(manager.gameOverPanel, "LastScoreOnOver");
        manager.bestScoreTxt = Label(manager.gameOverPanel, "BestScore");
        // The tutorial panels and the four bonus texts are created inactive, so nothing of them
        // shows until the scripts turn them on.
        manager.tutorialCompletedPanel = Make("TutorialCompletedPanel", canvas, false);
        manager.tutorialHold = Make("TutorialHold", canvas, false);
        manager.tutorialRelease = Make("TutorialRelease", canvas, false);
        manager.crashBonusScoreTexts = new List<Transform>();
        for (int i = 0; i < 4; i++)
        {
            var bonus = Make("CrashBonus" + i, canvas, false);
            bonus.AddComponent<Text>().text = "+50";
            manager.crashBonusScoreTexts.Add(bonus.transform);
        }
        // The bonus texts' animation target is the in-game score text's transform.
        manager.bonusAnimTargetPos = manager.scoreInGameTxt.transform;
        return manager;
    }

    /// <summary>
    /// For length 2 the Front child sits at local z 2/2 + 0.4 = 1.4. Its 0.6-long box spans z 1.1
    /// to 1.7, leaving a 0.1 gap after the car's own box, which ends at z 1.0.
    /// </summary>
    static GameObject CarPrefab(GameObject holder, CarType type, float length)
    {
        var prefab = Make(type.ToString(), holder);
        prefab.tag = "CarVert";
        // Kinematic, so the stub's AddForce and AddTorque leave its velocity unchanged.
        prefab.AddComponent<Rigidbody>().isKinematic = true;
        Box(prefab, 0.6f, length);
        var car = prefab.AddComponent<Car>();
        car.carType = type;
        // Euler angles turning the car ±90 degrees about y.
        car.rightForward = new Vector3(0, 90, 0);
        car.leftForward = new Vector3(0, -90, 0);
        car.skins = new List<GameObject>();
        // Three skin children, all active at first. Status reports the index of the first active
        // one, or -1 when none is.
        for (int i = 0; i < 3; i++)
            car.skins.Add(Make("Skin" + i, prefab));
        var front = Make("Front", prefab);
        front.transform.localPosition = new Vector3(0, 0, length / 2 + 0.4f);
        Box(front, 0.4f, 0.6f);
        front.AddComponent<NoCrash>();
        return prefab;
    }

    /// <summary>
    /// The object is parented before SetActive runs, so activeInHierarchy already takes the parent
    /// into account at that point.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool active = true)
    {
        var made = new GameObject(name);
        if (parent != null)
            made.transform.parent = parent.transform;
        made.SetActive(active);
        return made;
    }

    static Text Label(GameObject parent, string name) => Make(name, parent).AddComponent<Text>();

    /// <summary>
    /// The box height is fixed at 1, and its center keeps the default zero.
    /// </summary>
    static void Box(GameObject owner, float width, float length) => owner.AddComponent<Collider>().size = new Vector3(width, 1, length);

    // Runs one command and returns what the screen shows, or the usage line when the command is unknown.
    public string Do(string command)
    {
        // Empty entries are dropped, so "wait   2" still gives two words. A blank command makes
        // FirstOrDefault null, which reaches default and returns Usage.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "tap":
                if (!Tap())
                    return "no button on screen; " + Usage;
                break;
            case "hold":
            case "release":
                // Sets the press or release flag of button 0, then runs one frame so the scripts
                // see it.
                Input.SetMouseButton(words[0] == "hold");
                Engine.Step(Frame);
                break;
            // Needs exactly two words and a number that parses, else the command falls to default.
            // For example, "wait 0.5" runs 30 frames; "wait 0.005" rounds to 0 frames, and a
            // negative value runs none.
            case "wait" when words.Length == 2 && float.TryParse(words[1], out var seconds):
                for (int i = 0; i < Math.Round(seconds / Frame); i++)
                    Engine.Step(Frame);
                break;
            case "pause":
            case "resume":
                // "pause" sends true and "resume" sends false. No frame runs, so the status shows
                // the state right after the message.
                Engine.SendToAll("OnApplicationPause", words[0] == "pause");
                break;
            default:
                return Usage;
        }
        return Status();
    }

    /// <summary>
    /// The menu takes priority over the other panels. Otherwise the first visible panel among level
    /// passed, game over and tutorial completed is hidden and NextLevel is called for any of them.
    /// No frame is run here.
    /// </summary>
    bool Tap()
    {
        if (ui.menuPanel.activeSelf)
        {
            ui.StartGame();
            return true;
        }
        var shown = new[] { ui.levelPassPanel, ui.gameOverPanel, ui.tutorialCompletedPanel }.FirstOrDefault(p => p.activeSelf);
        if (shown == null)
            return false;
        shown.SetActive(false);
        ui.NextLevel();
        return true;
    }

    public string Status()
    {
        // Parts are joined with " | ". The first part is always MyCar's static gameState, and
        // panel parts are added only for panels that are active.
        var parts = new List<string> { MyCar.gameState.ToString() };
        if (ui.menuPanel.activeSelf)
            parts.Add("menu: last score " + ui.lastSocreTxt.text);
        if (ui.gamePanel.activeSelf)
        {
            parts.Add("score " + ui.scoreInGameTxt.text);
            // The level bar part appears only while the fill image is active in the hierarchy.
            // Fill amounts print with two decimals.
            if (ui.fillBar.gameObject.activeInHierarchy)
                parts.Add($"level bar {ui.currentLevelBarTxt.text}>{ui.nextLevelBarTxt.text} {ui.fillBar.fillAmount:0.00}");
            parts.Add($"turbo bar {ui.turboBar.fillAmount:0.00}");
        }
        if (ui.levelPassPanel.activeSelf)
            parts.Add("level passed: " + ui.levelPassTxt.text);
        if (ui.gameOverPanel.activeSelf)
            parts.Add($"game over: score {ui.lastScoreOnOver.text} best {ui.bestScoreTxt.text}");
        if (ui.tutorialCompletedPanel.activeSelf)
            parts.Add("tutorial completed");
        if (ui.tutorialHold.activeSelf)
            parts.Add("prompt: hold");
        if (ui.tutorialRelease.activeSelf)
            parts.Add("prompt: release");
        parts.Add($"car z {car.transform.position.z:0.0} speed {car.lastSpeed:0.0} {(car.turboParticle.activeSelf ? "turbo" : "normal")} particle");
        parts.Add($"fov {camera.fieldOfView} theme {themes.roadMaterial.mainTexture.name}/{themes.bgMaterial.mainTexture.name}");
        parts.Add($"level {levels.activeRoads.Count} roads {levels.activeCars.Count} cars finish {levels.finishLine.position.z:0.0}");
        // The nearest road ahead is the active road with the lowest z above the car's. It lists
        // running cars within 0.5 of that road's z, each with its effective speed (speed ×
        // speedMultilier) and skin index.
        var road = levels.activeRoads.Where(r => r.position.z > car.transform.position.z).OrderBy(r => r.position.z).FirstOrDefault();
        if (road != null)
            parts.Add($"road ahead z {road.position.z:0.0}: " + string.Join(", ", levels.activeCars
                .Where(c => c.running && Math.Abs(c.transform.position.z - road.position.z) < 0.5f)
                .Select(c => $"car x {c.transform.position.x:0.0} speed {c.speed * c.speedMultilier:0.00} skin {c.skins.FindIndex(s => s.activeSelf)}")));
        return string.Join(" | ", parts);
    }
}
