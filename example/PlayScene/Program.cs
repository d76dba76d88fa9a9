// The host's part of PipeGame (Unity's, in the real game): builds PlayScene as Unity loads it, runs frames on
// the stand-in engine, and reads device commands from standard input, one a line (README.md lists them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UIElements;
using Fluid = FluidPrototypeId;
using Id = PropPrototypeId;
using Item = InventoryItemPrototypeId;
using Object = UnityEngine.Object;

public static class Program
{
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;
    static readonly List<UIDocument> documents = new();

    static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] != "--")
        {
            // SystemHolder reads what follows a literal "--", as a Unity player's command line has it.
            Console.Error.WriteLine("Put the mode after \"--\": dotnet run --project example/PlayScene -- -- " + args[0]);
            return 2;
        }
        Engine.RegisterScene("PlayScene", BuildPlayScene);
        Time.fixedDeltaTime = 1f / 60f;
        Engine.LoadScene("PlayScene");
        Engine.Frame(); // the first frame: Start builds the HUD and the menu before any command
        string line;
        while ((line = Console.ReadLine()) != null && Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), line))
        {
        }
        Application.Quit();
        return 0;
    }

    // ---- the scene ----

    public static void BuildPlayScene()
    {
        documents.Clear();
        new GameObject("SystemHolder").AddComponent<SystemHolder>();

        var player = new GameObject("Player");
        player.transform.position = new Vector3(0f, 0f, -24f);
        var camera = new GameObject("Camera");
        camera.transform.SetParent(player.transform, false);
        camera.transform.localPosition = new Vector3(0f, 1.7f, 0f);
        player.AddComponent<FirstPersonController>().characterCamera = camera.AddComponent<Camera>();

        // Start runs in creation order: GameHud fills the HUD before TestHud names the location in it
        var hud = Document("ScreenUI", Resources.Load<VisualTreeAsset>("UI/Hud"));
        hud.gameObject.AddComponent<ScreenUIHolder>();
        BuildModes(camera.transform, hud);
        new GameObject("GameHud").AddComponent<GameHud>();
        Document("MainMenu", null).gameObject.AddComponent<MainMenu>().styleSheet = Resources.Load<StyleSheet>("UI/MainMenu");
        new GameObject("TestHud").AddComponent<TestHud>();

        // the hull: a floor and four walls that pipes and buildings attach to
        Surface("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f));
        Surface("WallNorth", new Vector3(0f, 2f, 30.5f), new Vector3(60f, 4f, 1f));
        Surface("WallSouth", new Vector3(0f, 2f, -30.5f), new Vector3(60f, 4f, 1f));
        Surface("WallEast", new Vector3(30.5f, 2f, 0f), new Vector3(1f, 4f, 60f));
        Surface("WallWest", new Vector3(-30.5f, 2f, 0f), new Vector3(1f, 4f, 60f));
        PlaceProps();
        LevelDesign.Build();
    }

    static UIDocument Document(string name, VisualTreeAsset layout)
    {
        var document = new GameObject(name).AddComponent<UIDocument>();
        document.visualTreeAsset = layout;
        documents.Add(document);
        return document;
    }

    // The tools, in toolbar order (hotkeys 1..9), on objects under the camera; the holograms stand in the world.
    static void BuildModes(Transform camera, UIDocument hud)
    {
        var selector = new GameObject("InteractionModeSelector");
        selector.transform.SetParent(camera, false);
        var good = Resources.Load<Material>("Materials/HologramGood");
        var bad = Resources.Load<Material>("Materials/HologramBad");
        T Mode<T>() where T : InteractionMode
        {
            var o = new GameObject(typeof(T).Name);
            o.transform.SetParent(selector.transform, false);
            var mode = o.AddComponent<T>();
            mode.interactorTransform = camera;
            mode.visibleOnToolbar = true;
            return mode;
        }
        GameObject Hologram(string name)
        {
            var prop = new GameObject(name).AddComponent<HologramProp>();
            (prop.correctMaterial, prop.wrongMaterial) = (good, bad);
            return prop.gameObject;
        }

        var finger = Mode<FingerInteraction>();
        var pipe = Mode<PipeInteraction>();
        pipe.mainCamera = camera.GetComponent<Camera>();
        pipe.pipeHologramPrefab = Resources.Load<GameObject>("PipeHologram");
        (pipe.goodPlacement, pipe.badPlacement) = (good, bad);
        var placer = Mode<ObjectPlacerInteraction>();
        placer.hologramInstance = Hologram("PlacerHologram");
        placer.currentlyPlacing = Id.Cauldron;
        var move = Mode<MoveObjectInteraction>();
        move.hologramInstance = Hologram("MoveHologram");
        var modes = new List<InteractionMode> { finger, pipe, placer, move, Mode<DisintegratorTool>(),
            Mode<LightPlacerInteraction>(), Mode<PlatformInteraction>(), Mode<PipePaintTool>() };
        var super = Mode<SuperTool>();
        super.controlledModes = new InteractionMode[] { finger, pipe, move };
        modes.Add(super);

        var modeSelector = selector.AddComponent<InteractionModeSelector>();
        modeSelector.allModes = modes;
        modeSelector.uiRoot = hud;
    }

    static GameObject Box(string name, Vector3 center, Vector3 size)
    {
        var o = new GameObject(name);
        o.transform.position = center;
        o.AddComponent<BoxCollider>().size = size;
        return o;
    }

    static void Surface(string name, Vector3 center, Vector3 size) =>
        Box(name, center, size).AddComponent<PlacementTargetProvider>().AllowedPlacementTypes =
            PlacementTargetProvider.PlacementTypes.Pipes | PlacementTargetProvider.PlacementTypes.Buildings;

    // A prop placed from its prefab on the floor, with its level-design settings.
    static void Prop<T>(Id id, float x, float z, Action<T> set) where T : PropBehaviour
    {
        var prefab = Resources.Load<GameObject>("PropPrefabs/" + id);
        var prop = Object.Instantiate(prefab, new Vector3(x, 0f, z), Quaternion.identity).GetComponent<T>();
        set?.Invoke(prop);
    }

    static void Prop(Id id, float x, float z) => Prop<PropBehaviour>(id, x, z, null);

    static void PlaceProps()
    {
        // the cryo storage chamber: a hack spike behind a secret compartment, then two hack spike doors with decontamination between
        Prop<CollectableItemBehavior>(Id.CollectableHackSpike, -4f, -24f, c => c.editorOnly_givenItem = Item.HackSpike);
        Box("SecretCompartment", new Vector3(-3.4f, 0.75f, -24f), new Vector3(0.2f, 1.5f, 1.5f)).AddComponent<SecretCompartment>();
        Prop(Id.DoorSingleItem, 0f, -18f);
        Prop<CollectableItemBehavior>(Id.CollectableHackSpike, -2f, -16f, c => c.editorOnly_givenItem = Item.HackSpike); // for the second door
        Prop(Id.DoorSingleItem, 0f, -14f);

        // local access: a broken pipe to clear, then a pipe puzzle to mend from the source behind it; loot around them
        Prop<BrokenPipeBehaviour>(Id.BrokenPipe, 5f, -10f, b => b.meshIndex = 0);
        Prop(Id.PipePuzzle, 8f, -10f);
        Prop(Id.SourceSmall, 2f, -10f);
        Prop<RefreshableLootBehavior>(Id.ToolRack, -6f, -10f, r =>
            (r.editorOnly_itemGiven, r.editorOnly_maxAmount, r.editorOnly_amountPerPull) = (Item.Scrap, 3, 1));
        Prop<CollectableItemBehavior>(Id.CollectablePowerCell, -4f, -6f, c =>
            (c.editorOnly_givenItem, c.editorOnly_amount) = (Item.PowerCell, 1));
        Prop<JunkObjectBehavior>(Id.JunkObject, -8f, -6f, j =>
            (j.editorOnly_givenItem, j.editorOnly_neededItem, j.editorOnly_meshIndex) = (Item.Scrap, Item.DisintegratorCharge, 0));

        // workshop: recycler, vending machine, a trigger that starts placing a cauldron, and obtainium for it, the spikes, modules and pipes
        Prop(Id.Recycler, 4f, 0f);
        Prop(Id.VendingMachine, 8f, 0f);
        var trigger = Box("PlacementModeTrigger", new Vector3(11f, 1f, 0f), Vector3.one * 0.5f).AddComponent<PlacementModeTrigger>();
        (trigger.whatToPlace, trigger.enablingResearch) = (Id.Cauldron, ResearchId.Base);
        Prop<CollectableItemBehavior>(Id.CollectableGeneric, 6f, 3f, c => (c.editorOnly_givenItem, c.editorOnly_amount) = (Item.Obtainium, 100));

        // tech: the substrate maker and two more substrates, a row of research nodes (what their inputs need) and sources to feed them
        Prop(Id.SubstrateMaker, -16f, 8f);
        Prop<CollectableItemBehavior>(Id.CollectableGeneric, -14f, 5f, c => (c.editorOnly_givenItem, c.editorOnly_amount) = (Item.Substrate, 2));
        Research(ResearchId.Pipes, -11f, -3f);
        Research(ResearchId.HackSpikes, -11f, 0f, Fluid.Spark);
        Research(ResearchId.Lights, -11f, 3f);
        Research(ResearchId.MachineMoving, -11f, 6f);
        Research(ResearchId.OverrideModules, -11f, 9f, Fluid.Matter);
        Research(ResearchId.Platforms, -11f, 12f, Fluid.Flux);
        Research(ResearchId.DisintegrationTool, -11f, 15f);
        Research(ResearchId.OrganicsProcessing, -11f, 18f, Fluid.Aether);
        Research(ResearchId.PowerCellManufacture, -11f, 21f, Fluid.Matter, Fluid.Spark);
        Prop(Id.SourceSpark, -6f, 3f);
        Prop(Id.SourceMatter, -6f, 8f);
        Prop(Id.SourceFlux, -6f, 13f);

        // a source feeding a machine (Aether into the refinery, Matter out) that feeds an overclocker by the substrate maker
        Prop(Id.SourceAether, -26f, 20f);
        Prop(Id.Refinery, -22f, 16f);
        Prop<EndGoalSinkBehaviour>(Id.EndGoalSink, -20f, 10f, s => s.editorOnly_startingInput = Fluid.Matter);

        // the other ship systems, a pair of teleport pads powered by Spark, and the big door
        Prop(Id.MachineMaker, 18f, 12f);
        Prop(Id.LifeSupport, 18f, -12f);
        Prop(Id.SourceSpark, 12f, -16f); // and an overclocker by life support to feed from it
        Prop<EndGoalSinkBehaviour>(Id.EndGoalSink, 14f, -12f, s => s.editorOnly_startingInput = Fluid.Spark);
        foreach (var (x, z) in new[] { (22f, 22f), (-22f, -22f) })
        {
            Prop<TeleportPadBehavior>(Id.TeleportPad, x, z, p =>
                (p.editorOnly_group, p.editorOnly_fluidRequired) = (0, Fluid.Spark));
        }
        Prop(Id.DoorGarageItem, 0f, 28f);

        // two more hack spike doors to explore beyond, beside the big door
        Prop(Id.DoorSingleItem, -8f, 26f);
        Prop(Id.DoorSingleItem, 8f, 26f);
    }

    // A research node: its research and, in order, the fluids its input points need (none: the substrate alone unlocks it).
    static void Research(ResearchId research, float x, float z, params Fluid[] needs) =>
        Prop<ResearchNodeBehaviour>(Id.ResearchNode, x, z, node =>
        {
            node.editorOnly_startingResearchId = research;
            int i = 0;
            foreach (var point in node.GetComponent<NodeBody>().myConnectionPointBodies)
            {
                if (point.editorOnly_connectionPointType == ConnectionPointType.Input)
                {
                    point.editorOnly_fluidType = i < needs.Length ? needs[i++] : Fluid.None;
                }
            }
        });

    // ---- device commands ----

    static bool Run(string[] w, string line)
    {
        if (w.Length == 0) return true;
        var fpc = Object.FindFirstObjectByType<FirstPersonController>();
        try
        {
            switch (w[0])
            {
                case "frames": for (int i = int.Parse(w[1], inv); i > 0; i--) Engine.Frame(); break;
                case "press": Input.SetKey(Key(w[1]), true); Engine.Frame(); Input.SetKey(Key(w[1]), false); break;
                case "hold": Input.SetKey(Key(w[1]), true); break;
                case "release": Input.SetKey(Key(w[1]), false); break;
                case "scroll": Input.SetMouseScrollDelta(new Vector2(0f, F(w[1]))); Engine.Frame(); break;
                case "mouse":
                    {
                        (float dx, float dy) = (F(w[1]), F(w[2]));
                        Input.SetAxis("Mouse X", dx);
                        Input.SetAxis("Mouse Y", dy);
                        Engine.Frame();
                        Input.SetAxis("Mouse X", 0f);
                        Input.SetAxis("Mouse Y", 0f);
                        break;
                    }
                case "look":
                    {
                        // FirstPersonController.teleport takes the camera's pitch and the body's yaw
                        var d = new Vector3(F(w[1]), F(w[2]), F(w[3])) - fpc.characterCamera.transform.position;
                        float yaw = MathF.Atan2(d.x, d.z) * 180f / MathF.PI;
                        float pitch = -MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * 180f / MathF.PI;
                        fpc.teleport(fpc.transform.position, new Vector3(pitch, yaw, 0f));
                        break;
                    }
                case "goto":
                    fpc.teleport(new Vector3(F(w[1]), F(w[2]), F(w[3])),
                        new Vector3(fpc.characterCamera.transform.localEulerAngles.x, fpc.transform.eulerAngles.y, 0f));
                    break;
                case "click":
                    {
                        var name = line.Trim().Substring(5).Trim();
                        // only what is shown: no display None on the button or above it
                        var buttons = documents.SelectMany(d => d.rootVisualElement.Query<Button>().ToList())
                            .Where(b => !Ancestry(b).Any(e => e.style.display.value == DisplayStyle.None)).ToList();
                        var button = buttons.FirstOrDefault(b => b.name == name)
                            ?? buttons.FirstOrDefault(b => string.IsNullOrEmpty(b.name) && b.text == name);
                        if (button == null) { Console.WriteLine("no button " + name); break; }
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
                case "call": Call(w[1], w[2]); break;
                case "tree":
                    foreach (var o in Object.FindObjectsOfType<GameObject>(true).Where(o => o.name == w[1])) Tree(o.transform, 0);
                    break;
                case "screen":
                    foreach (var document in documents)
                    {
                        Console.WriteLine("== " + document.gameObject.name);
                        Console.Write(UIRenderer.Dump(document.rootVisualElement));
                    }
                    break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        catch (Exception e) when (e is FormatException or IndexOutOfRangeException or ArgumentException or OverflowException)
        {
            Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
        }
        return true;
    }

    // As the editor's buttons do: a public parameterless method of a component of the named scene object.
    static void Call(string objectName, string methodName)
    {
        foreach (var component in Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.gameObject.name == objectName))
        {
            var method = component.GetType().GetMethod(methodName, Type.EmptyTypes);
            if (method == null) continue;
            object result;
            try { result = method.Invoke(component, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            Console.WriteLine(objectName + "." + methodName + (method.ReturnType == typeof(void) ? "" : " = " + result));
            return;
        }
        Console.WriteLine("no method " + objectName + "." + methodName);
    }

    // The host's hierarchy view: an object a line, then its children indented.
    static void Tree(Transform t, int depth)
    {
        var o = t.gameObject;
        var mesh = o.GetComponent<MeshFilter>()?.sharedMesh;
        Console.WriteLine(new string(' ', depth * 2) + o.name + (o.activeSelf ? " active" : " inactive") + " at " + t.position
            + " rot " + t.eulerAngles + (mesh != null ? " mesh " + mesh.name : "")
            + string.Concat(o.GetComponents<Component>().Where(c => c is not Transform).Select(c => " " + c.GetType().Name)));
        for (int i = 0; i < t.childCount; i++) Tree(t.GetChild(i), depth + 1);
    }

    static IEnumerable<VisualElement> Ancestry(VisualElement e)
    {
        for (; e != null; e = e.parent) yield return e;
    }

    static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);

    static float F(string s) => float.Parse(s, inv);
}
