// The host's part of PipeGame (Unity's, in the real game): builds PlayScene as Unity loads it, runs frames on
// the stand-in engine, and reads device commands from standard input, one a line (README.md lists them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

static class Program
{
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;
    static readonly List<UIDocument> documents = new();

    static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] != "--")
        {
            // SystemHolder reads what follows a literal "--", as a Unity player's command line has it.
            Console.Error.WriteLine("Pass the mode after \"--\": dotnet run --project example/PlayScene -- -- " + string.Join(' ', args));
            return 2;
        }
        Engine.RegisterScene("PlayScene", BuildPlayScene);
        Time.fixedDeltaTime = 1f / 60f;
        Engine.LoadScene("PlayScene");
        string line;
        while ((line = Console.ReadLine()) != null && Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), line))
        {
        }
        Application.Quit();
        return 0;
    }

    // ---- the scene ----

    static void BuildPlayScene()
    {
        documents.Clear();
        new GameObject("SystemHolder").AddComponent<SystemHolder>();

        var player = new GameObject("Player");
        player.transform.position = new Vector3(0f, 0f, -24f);
        var camera = new GameObject("Camera");
        camera.transform.SetParent(player.transform, false);
        camera.transform.localPosition = new Vector3(0f, 1.7f, 0f);
        var fpc = player.AddComponent<FirstPersonController>();
        fpc.characterCamera = camera.AddComponent<Camera>();

        var hud = Document("ScreenUI", "UI/Hud");
        hud.gameObject.AddComponent<ScreenUIHolder>();
        BuildModes(camera.transform, hud);
        new GameObject("GameHud").AddComponent<GameHud>();
        var menu = Document("MainMenu", null);
        menu.gameObject.AddComponent<MainMenu>().styleSheet = Resources.Load<StyleSheet>("UI/MainMenu");
        new GameObject("TestHud").AddComponent<TestHud>();

        // the hull: a floor and four walls that pipes and buildings attach to
        Surface("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f));
        Surface("WallNorth", new Vector3(0f, 2f, 30.5f), new Vector3(60f, 4f, 1f));
        Surface("WallSouth", new Vector3(0f, 2f, -30.5f), new Vector3(60f, 4f, 1f));
        Surface("WallEast", new Vector3(30.5f, 2f, 0f), new Vector3(1f, 4f, 60f));
        Surface("WallWest", new Vector3(-30.5f, 2f, 0f), new Vector3(1f, 4f, 60f));

        PlaceProps();
    }

    static UIDocument Document(string name, string layout)
    {
        var document = new GameObject(name).AddComponent<UIDocument>();
        if (layout != null)
        {
            document.visualTreeAsset = Resources.Load<VisualTreeAsset>(layout);
        }
        documents.Add(document);
        return document;
    }

    static void BuildModes(Transform camera, UIDocument hud)
    {
        var selectorObject = new GameObject("InteractionModeSelector");
        selectorObject.transform.SetParent(camera, false);
        var good = Resources.Load<Material>("Materials/HologramGood");
        var bad = Resources.Load<Material>("Materials/HologramBad");
        T Mode<T>() where T : InteractionMode
        {
            var o = new GameObject(typeof(T).Name);
            o.transform.SetParent(selectorObject.transform, false);
            var mode = o.AddComponent<T>();
            mode.interactorTransform = camera;
            mode.visibleOnToolbar = true;
            return mode;
        }
        GameObject Hologram(string name)
        {
            var o = new GameObject(name);
            var prop = o.AddComponent<HologramProp>();
            prop.correctMaterial = good;
            prop.wrongMaterial = bad;
            return o;
        }

        var finger = Mode<FingerInteraction>();
        var pipe = Mode<PipeInteraction>();
        pipe.mainCamera = camera.GetComponent<Camera>();
        pipe.pipeHologramPrefab = Resources.Load<GameObject>("PipeHologram");
        pipe.goodPlacement = good;
        pipe.badPlacement = bad;
        var placer = Mode<ObjectPlacerInteraction>();
        placer.hologramInstance = Hologram("PlacerHologram");
        placer.currentlyPlacing = PropPrototypeId.BioVat;
        var move = Mode<MoveObjectInteraction>();
        move.hologramInstance = Hologram("MoveHologram");
        var modes = new List<InteractionMode> { finger, pipe, placer, move, Mode<DisintegratorTool>(),
            Mode<LightPlacerInteraction>(), Mode<PlatformInteraction>(), Mode<PipePaintTool>() };
        var super = Mode<SuperTool>();
        super.controlledModes = new InteractionMode[] { finger, pipe, move };
        modes.Add(super);

        var selector = selectorObject.AddComponent<InteractionModeSelector>();
        selector.allModes = modes;
        selector.uiRoot = hud;
    }

    static void Surface(string name, Vector3 center, Vector3 size)
    {
        var o = new GameObject(name);
        o.transform.position = center;
        o.AddComponent<BoxCollider>().size = size;
        o.AddComponent<PlacementTargetProvider>().AllowedPlacementTypes =
            PlacementTargetProvider.PlacementTypes.Pipes | PlacementTargetProvider.PlacementTypes.Buildings;
    }

    static T Prop<T>(PropPrototypeId id, float x, float z, float yaw = 0f) where T : Component
    {
        var prefab = Resources.Load<GameObject>("PropPrefabs/" + id);
        return Object.Instantiate(prefab, new Vector3(x, 0f, z), Quaternion.Euler(0f, yaw, 0f)).GetComponent<T>();
    }

    static PropBehaviour Prop(PropPrototypeId id, float x, float z, float yaw = 0f) => Prop<PropBehaviour>(id, x, z, yaw);

    static void PlaceProps()
    {
        // the cryo storage chamber: a hack spike behind a secret compartment, then two hack spike doors
        Prop<CollectableItemBehavior>(PropPrototypeId.CollectableHackSpike, -4f, -24f).editorOnly_givenItem = InventoryItemPrototypeId.HackSpike;
        var compartment = new GameObject("SecretCompartment");
        compartment.transform.position = new Vector3(-3.4f, 0.75f, -24f);
        compartment.AddComponent<BoxCollider>().size = new Vector3(0.2f, 1.5f, 1.5f);
        compartment.AddComponent<SecretCompartment>();
        Prop(PropPrototypeId.DoorSingleItem, 0f, -18f);
        Prop(PropPrototypeId.DoorSingleItem, 0f, -14f);

        // local access: broken pipes to clear and a pipe puzzle to mend; loot around it
        Prop<BrokenPipeBehaviour>(PropPrototypeId.BrokenPipe, 5f, -10f).meshIndex = 0;
        Prop(PropPrototypeId.PipePuzzle, 8f, -10f);
        var rack = Prop<RefreshableLootBehavior>(PropPrototypeId.ToolRack, -6f, -10f);
        rack.editorOnly_itemGiven = InventoryItemPrototypeId.Scrap;
        rack.editorOnly_maxAmount = 3;
        rack.editorOnly_amountPerPull = 1;
        var cell = Prop<CollectableItemBehavior>(PropPrototypeId.CollectablePowerCell, -4f, -6f);
        cell.editorOnly_givenItem = InventoryItemPrototypeId.PowerCell;
        cell.editorOnly_amount = 1;
        var junk = Prop<JunkObjectBehavior>(PropPrototypeId.JunkObject, -8f, -6f);
        junk.editorOnly_givenItem = InventoryItemPrototypeId.Scrap;
        junk.editorOnly_neededItem = InventoryItemPrototypeId.DisintegratorCharge;
        junk.editorOnly_meshIndex = 0;

        // workshop: recycler, vending machine and a placement trigger
        Prop(PropPrototypeId.Recycler, 4f, 0f);
        Prop(PropPrototypeId.VendingMachine, 8f, 0f);
        var trigger = new GameObject("PlacementModeTrigger");
        trigger.transform.position = new Vector3(11f, 1f, 0f);
        trigger.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        var placement = trigger.AddComponent<PlacementModeTrigger>();
        placement.whatToPlace = PropPrototypeId.BioVat;
        placement.enablingResearch = ResearchId.Base;

        // tech: the substrate maker and a row of research nodes
        Prop(PropPrototypeId.SubstrateMaker, -15f, 5f);
        Research(ResearchId.Pipes, -11f, 0f);
        Research(ResearchId.HackSpikes, -11f, 3f, FluidPrototypeId.Spark);
        Research(ResearchId.Lights, -11f, 6f, FluidPrototypeId.Spark);
        Research(ResearchId.Platforms, -11f, 9f, FluidPrototypeId.Flux);
        Research(ResearchId.MachineMoving, -11f, 12f, FluidPrototypeId.Flux);
        Research(ResearchId.OverrideModules, -11f, 15f, FluidPrototypeId.Matter);
        Research(ResearchId.DisintegrationTool, -11f, 18f, FluidPrototypeId.Matter);

        // a source feeding a machine that feeds an overclocker beside the substrate maker
        Prop(PropPrototypeId.SourceSpark, -24f, 16f);
        Prop(PropPrototypeId.Congealer, -20f, 16f);
        Prop<EndGoalSinkBehaviour>(PropPrototypeId.EndGoalSink, -19f, 9f).editorOnly_startingInput = FluidPrototypeId.Matter;

        // the other ship systems, a pair of teleport pads and the big door
        Prop(PropPrototypeId.MachineMaker, 18f, 12f);
        Prop(PropPrototypeId.LifeSupport, 18f, -12f);
        foreach (var (x, z) in new[] { (22f, 22f), (-22f, -22f) })
        {
            var pad = Prop<TeleportPadBehavior>(PropPrototypeId.TeleportPad, x, z);
            pad.editorOnly_group = 0;
            pad.editorOnly_fluidRequired = FluidPrototypeId.Spark;
        }
        Prop(PropPrototypeId.DoorGarageItem, 0f, 28f);
    }

    // A research node: its research, and the fluid that its input points need (None: the substrate alone unlocks it).
    static void Research(ResearchId research, float x, float z, FluidPrototypeId needs = FluidPrototypeId.None)
    {
        var node = Prop<ResearchNodeBehaviour>(PropPrototypeId.ResearchNode, x, z, 90f);
        node.editorOnly_startingResearchId = research;
        foreach (var point in node.GetComponent<NodeBody>().myConnectionPointBodies)
        {
            if (point.editorOnly_connectionPointType == ConnectionPointType.Input)
            {
                point.editorOnly_fluidType = needs;
            }
        }
    }

    // ---- device commands ----

    static bool Run(string[] w, string line)
    {
        if (w.Length == 0) return true;
        var fpc = Object.FindFirstObjectByType<FirstPersonController>();
        switch (w[0])
        {
            case "frames":
                for (int i = int.Parse(w[1], inv); i > 0; i--) Engine.Frame();
                break;
            case "press":
                Input.SetKey(Key(w[1]), true);
                Engine.Frame();
                Input.SetKey(Key(w[1]), false);
                break;
            case "hold":
                Input.SetKey(Key(w[1]), true);
                break;
            case "release":
                Input.SetKey(Key(w[1]), false);
                break;
            case "scroll":
                Input.SetMouseScrollDelta(new Vector2(0f, F(w[1])));
                Engine.Frame();
                Input.SetMouseScrollDelta(Vector2.zero);
                break;
            case "look":
                {
                    var d = new Vector3(F(w[1]), F(w[2]), F(w[3])) - fpc.characterCamera.transform.position;
                    float yaw = MathF.Atan2(d.x, d.z) * 180f / MathF.PI;
                    float pitch = -MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * 180f / MathF.PI;
                    fpc.teleport(fpc.transform.position, new Vector3(pitch, yaw, 0f));
                    break;
                }
            case "goto":
                {
                    var pitch = fpc.characterCamera.transform.localEulerAngles.x;
                    fpc.teleport(new Vector3(F(w[1]), F(w[2]), F(w[3])), new Vector3(pitch, fpc.transform.eulerAngles.y, 0f));
                    break;
                }
            case "click":
                {
                    var name = line.Substring(line.IndexOf("click") + 5).Trim();
                    var buttons = documents.SelectMany(d => d.rootVisualElement.Query<Button>().ToList()).ToList();
                    var button = buttons.FirstOrDefault(b => b.name == name) ?? buttons.FirstOrDefault(b => string.IsNullOrEmpty(b.name) && b.text == name);
                    if (button == null)
                    {
                        Console.WriteLine("no button " + name);
                        break;
                    }
                    button.SendEvent(new MouseUpEvent());
                    Engine.Frame();
                    break;
                }
            case "type":
                {
                    var field = documents.Select(d => d.rootVisualElement.Q<TextField>(w[1])).FirstOrDefault(f => f != null);
                    if (field == null) Console.WriteLine("no text field " + w[1]);
                    else field.value = string.Join(' ', w.Skip(2));
                    break;
                }
            case "call":
                Call(w[1], w[2]);
                break;
            case "screen":
                foreach (var document in documents)
                {
                    Console.WriteLine("== " + document.gameObject.name);
                    Console.Write(UnityEngine.UIElements.UIRenderer.Dump(document.rootVisualElement));
                }
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
        return true;
    }

    static void Call(string objectName, string methodName)
    {
        foreach (var component in Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.gameObject.name == objectName))
        {
            var method = component.GetType().GetMethod(methodName, Type.EmptyTypes);
            if (method != null && method.IsPublic)
            {
                var result = method.Invoke(component, null);
                Console.WriteLine(objectName + "." + methodName + (method.ReturnType == typeof(void) ? "" : " = " + result));
                return;
            }
        }
        Console.WriteLine("no method " + objectName + "." + methodName);
    }

    static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);

    static float F(string s) => float.Parse(s, inv);
}
