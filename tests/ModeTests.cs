/*
 * Drives each interaction mode end to end in a rebuilt scene. load registers and loads a scene
 * with a player, camera, HUD, mode selector, modes, floor, goal props and any test props, and
 * fills the player, hud and selector fields. Each test then aims with look, reads the HUD through
 * prompt and modeName, clicks or picks a mode with press, and checks the world through count and
 * all. Every frames call fails the test with the error logs collected in the shared errors list
 * since load cleared it, so load must run before anything else, and unlock must follow a load that
 * placed research nodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;
using Item = InventoryItemPrototypeId;
using Id = PropPrototypeId;
using Object = UnityEngine.Object;

// Each interaction mode through its ModeUpdate in a scene built as PlayScene is: the player looks and clicks,
// SystemHolder's FixedUpdate runs the mode and applies the action a tick later.
public unsafe class ModeTests
{
    /// <summary>
    /// Static, so the log handler registered once can reach it from any thread; load clears it once
    /// the scene has loaded, so each test's checks start from an empty list.
    /// </summary>
    static readonly List<string> errors = new();
    UIDocument hud;
    FirstPersonController player;
    InteractionModeSelector selector;
    /// <summary>
    /// Read through SystemHolder.instance on every use, so it always refers to the world of the
    /// scene loaded last.
    /// </summary>
    World world => SystemHolder.instance.world;

    /// <summary>
    /// Runs once for the type, so one handler serves every test in this class.
    /// </summary>
    static ModeTests()
    {
        Application.logMessageReceivedThreaded += (text, stack, type) =>
        {
            // Warnings and plain logs are not collected; the stack trace follows the message so a
            // failing assert shows where the error came from.
            if (type is LogType.Error or LogType.Exception or LogType.Assert) errors.Add(text + "\n" + stack);
        };
    }

    // the player at the origin facing +z on a floor, the HUD, the modes in toolbar order, the goals behind, then `props`
    void load(Action props)
    {
        // SystemHolder.instance is one per process, so the previous test's scene is destroyed
        // before a new one is registered.
        Engine.DestroyScene();
        // FixedUpdate ticks at 60 Hz, one per frame the tests step.
        Time.fixedDeltaTime = 1f / 60f;
        // The builder runs inside LoadScene and sets the player, hud and selector fields the
        // helpers below read.
        Engine.RegisterScene("ModeTests", () =>
        {
            new GameObject("SystemHolder").AddComponent<SystemHolder>();
            player = new GameObject("Player").AddComponent<FirstPersonController>();
            var camera = new GameObject("Camera").AddComponent<Camera>();
            camera.transform.SetParent(player.transform, false);
            // Eye height 1.7 above the player's feet; look aims from this camera position, not
            // from the player's origin.
            camera.transform.localPosition = new Vector3(0f, 1.7f, 0f);
            player.characterCamera = camera;
            hud = new GameObject("ScreenUI").AddComponent<UIDocument>();
            hud.visualTreeAsset = Resources.Load<VisualTreeAsset>("UI/Hud");
            hud.gameObject.AddComponent<ScreenUIHolder>();
            selector = new GameObject("InteractionModeSelector").AddComponent<InteractionModeSelector>();
            selector.uiRoot = hud;
            // Each call appends to selector.allModes, so call order is toolbar order: the number
            // keys the tests press assume pipe is 2, move 4, disintegrator 5, light 6, platform 7
            // and super tool 9.
            T mode<T>() where T : InteractionMode
            {
                var m = new GameObject(typeof(T).Name).AddComponent<T>();
                (m.interactorTransform, m.visibleOnToolbar) = (camera.transform, true);
                selector.allModes.Add(m);
                return m;
            }
            // Placer and move modes preview a prop through a HologramProp on a GameObject of their
            // own.
            GameObject hologram() => new GameObject("Hologram").AddComponent<HologramProp>().gameObject;
            var finger = mode<FingerInteraction>();
            var pipe = mode<PipeInteraction>();
            (pipe.mainCamera, pipe.pipeHologramPrefab) = (camera, Resources.Load<GameObject>("PipeHologram"));
            mode<ObjectPlacerInteraction>().hologramInstance = hologram();
            var move = mode<MoveObjectInteraction>();
            move.hologramInstance = hologram();
            mode<DisintegratorTool>();
            mode<LightPlacerInteraction>();
            mode<PlatformInteraction>();
            mode<PipePaintTool>();
            // The super tool can hand clicks only to these three modes, which its test exercises.
            mode<SuperTool>().controlledModes = new InteractionMode[] { finger, pipe, move };
            new GameObject("GameHud").AddComponent<GameHud>();
            var floor = new GameObject("Floor");
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            // Centered at y = -0.5 and 1 high, the floor's top is at y = 0, so a look at a point
            // with y = 0 hits the floor; 60 by 60 covers every point the tests aim at.
            floor.AddComponent<BoxCollider>().size = new Vector3(60f, 1f, 60f);
            // The floor accepts both pipes and buildings, so the placer, move and pipe tools can
            // target it.
            floor.AddComponent<PlacementTargetProvider>().AllowedPlacementTypes = PlacementTargetProvider.PlacementTypes.Pipes | PlacementTargetProvider.PlacementTypes.Buildings;
            prop<PropBehaviour>(Id.LifeSupport, new Vector3(0f, 0f, -20f));
            prop<PropBehaviour>(Id.SubstrateMaker, new Vector3(6f, 0f, -20f));
            // Test props are built last, after the goals; a null action adds nothing.
            props?.Invoke();
        });
        // HOME points at a fresh temporary directory only while the scene loads, so the settings
        // file is written there, and it is then set back.
        string home = Environment.GetEnvironmentVariable("HOME");
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("pipegame").FullName); // the settings file
        Engine.LoadScene("ModeTests");
        Environment.SetEnvironmentVariable("HOME", home);
        // SystemHolder ends the process on an error log; here the test reports it
        Application.logMessageReceivedThreaded -= (Application.LogCallback)Delegate.CreateDelegate(typeof(Application.LogCallback),
            typeof(SystemHolder).GetMethod("logMessageReceivedThreadedCallback", BindingFlags.NonPublic | BindingFlags.Static));
        errors.Clear();
        // Three frames settle the new scene; any error logged during them fails the test here.
        frames(3);
    }

    /// <summary>
    /// Loads the prefab named after the prototype id from PropPrefabs and turns it by yaw degrees
    /// about the vertical axis; the result is null if the prefab has no component of type T.
    /// </summary>
    static T prop<T>(Id id, Vector3 position, float yaw = 0f) where T : PropBehaviour =>
        Object.Instantiate(Resources.Load<GameObject>("PropPrefabs/" + id), position, Quaternion.Euler(0f, yaw, 0f)).GetComponent<T>();

    // a research node that needs only its substrate; unlock() puts one in
    static void research(ResearchId id, float x) => prop<ResearchNodeBehaviour>(Id.ResearchNode, new Vector3(x, 0f, -10f)).editorOnly_startingResearchId = id;

    /// <summary>
    /// Finds every live research node, clears the static item type of its first connection point
    /// and marks upgrade slot 0 done, then steps two frames so the unlocked modes show on the HUD.
    /// </summary>
    void unlock()
    {
        // The slab array keeps freed entries up to size, so the allocated flag filters them out.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* p = world.props.slabs.get(i);
            if (p->slabHeader.allocated && p->prototypeId == Id.ResearchNode)
            {
                world.get(TestWorld.pointOf(world, p, 0, 0))->setStaticItemType(world, FluidPrototypeId.None); // the prefab's Spark input
                p->setUpgraded(0, true);
            }
        }
        frames(2);
    }

    /// <summary>
    /// With n = 0 this only checks the log; on failure the message joins every collected error.
    /// </summary>
    static void frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    /// <summary>
    /// The key is held for exactly one frame so a mode sees a single click; the two frames after it
    /// let the action apply before the test asserts.
    /// </summary>
    static void press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Frame();
        Input.SetKey(key, false);
        frames(2);
    }

    /// <summary>
    /// Turns the player in place so the camera faces the point. For look(0, 0.25, 3) from the
    /// camera at (0, 1.7, 0), d = (0, -1.45, 3), so pitch = -atan2(-1.45, 3) ≈ 25.8°, a positive
    /// pitch that looks down, and yaw = atan2(0, 3) = 0, facing +z.
    /// </summary>
    void look(float x, float y, float z)
    {
        var d = new Vector3(x, y, z) - player.characterCamera.transform.position;
        float pitch = -MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * 180f / MathF.PI;
        player.teleport(player.transform.position, new Vector3(pitch, MathF.Atan2(d.x, d.z) * 180f / MathF.PI, 0f));
        frames(2);
    }

    /// <summary>
    /// Returns an empty string when the prompt element is hidden, otherwise the text of its action
    /// label; the default is the left-click prompt.
    /// </summary>
    string prompt(string name = "prompt-left-click")
    {
        var element = hud.rootVisualElement.Q<InteractionPromptElement>(name);
        return element.style.display.value == DisplayStyle.None ? "" : element.Q<Label>("action").text;
    }

    string modeName => hud.rootVisualElement.Q<Label>("mode-label").text;

    int count(Item item) => world.data.inventory.getCount(item);

    /// <summary>
    /// Handles come in slab order, which the platform test relies on for the first and second
    /// segment.
    /// </summary>
    List<PropHandle> all(Id id)
    {
        var found = new List<PropHandle>();
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* p = world.props.slabs.get(i);
            if (p->slabHeader.allocated && p->prototypeId == id) found.Add(p->getHandleToSelf());
        }
        return found;
    }

    /// <summary>
    /// Single throws unless exactly one quest has the title; completion is read from the class on
    /// its first label.
    /// </summary>
    bool questDone(string title) => hud.rootVisualElement.Query<QuestItemElement>().ToList()
        .Single(q => q.title == title).Q<Label>().ClassListContains("quest-item-title-completed");

    [Fact]
    public void FingerTakesInsertsOpensAndTeleports()
    {
        GameObject compartment = null;
        load(() =>
        {
            prop<PropBehaviour>(Id.CollectableHackSpike, new Vector3(0f, 0f, 3f));
            prop<PropBehaviour>(Id.DoorSingleItem, new Vector3(3f, 0f, 4f), 180f); // its socket faces the player
            compartment = new GameObject("SecretCompartment");
            compartment.transform.position = new Vector3(-2f, 1f, 3f);
            compartment.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            compartment.AddComponent<SecretCompartment>();
            prop<PropBehaviour>(Id.SourceSpark, new Vector3(-3f, 0f, 6f));
            prop<PropBehaviour>(Id.TeleportPad, new Vector3(-3f, 0f, 1f));
            prop<PropBehaviour>(Id.TeleportPad, new Vector3(15f, 0f, 15f));
        });
        // The spike lies at (0, 0, 3); aiming at 0.25 above its base hits it.
        look(0f, 0.25f, 3f);
        Assert.Equal("Take Hack Spike", prompt());
        // Hovering also shows the item's tooltip.
        Assert.Equal("Hack Spike", hud.rootVisualElement.Q<TooltipElement>().Q<Label>("heading").text);
        press(KeyCode.Mouse0);
        Assert.Equal(1, count(Item.HackSpike));
        Assert.Empty(all(Id.CollectableHackSpike));
        Assert.True(questDone("Pick up a hack spike"));

        look(2.1f, 1.2f, 3.8f);
        Assert.Equal("Insert Hack Spike", prompt());
        press(KeyCode.Mouse0);
        // Inserting sets upgrade slot 0 of the door and uses the only spike.
        Assert.True(world.get(all(Id.DoorSingleItem)[0])->getUpgraded(0));
        Assert.Equal(0, count(Item.HackSpike));
        Assert.Equal("", prompt()); // the socket latches
        Assert.True(questDone("Use the hack spike on the door"));

        look(-2f, 1f, 3f);
        Assert.Equal("Open Secret Compartment", prompt());
        press(KeyCode.Mouse0);
        Assert.False(compartment.activeSelf);

        // powered by Spark, the pad takes the player to the other pad of its group
        Prop* pad = world.get(all(Id.TeleportPad).First(h => world.get(h)->position.x < 0));
        // Joins the Spark source's first point to the pad at x = -3; the pad at (15, 0, 15) is the
        // one the player should land on.
        NodeLogic.connect(world, TestWorld.pointOf(world, world.get(all(Id.SourceSpark)[0]), 0, 0), TestWorld.pointOf(world, pad, 0, 0));
        look(-3f, 0.1f, 1f);
        Assert.Equal("Teleport", prompt());
        press(KeyCode.Mouse0);
        // The player ends exactly on the other pad's position.
        Assert.Equal(new Vector3(15f, 0f, 15f), player.transform.position);
    }

    [Fact]
    public void ObjectPlacerPlacesFromATriggerAtTheExactCostRemovesWithRefundAndRefusesBelowIt()
    {
        PlacementModeTrigger trigger = null;
        load(() =>
        {
            var o = new GameObject("PlacementModeTrigger");
            o.transform.position = new Vector3(0f, 1f, 2f);
            o.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            trigger = o.AddComponent<PlacementModeTrigger>();
            (trigger.whatToPlace, trigger.availableObject, trigger.cantAffordGameObject) = (Id.Cauldron, new GameObject("Available"), new GameObject("CantAfford"));
        });
        // The placer mode instance whose hologram and rotation the test reads.
        var placer = Object.FindObjectOfType<ObjectPlacerInteraction>();
        world.data.inventory.setCount(Item.Obtainium, 50); // half the cauldron's cost
        look(0f, 1f, 2f);
        // Below the cost, the trigger offers no prompt and shows its can't-afford object.
        Assert.Equal("", prompt());
        Assert.True(trigger.cantAffordGameObject.activeSelf && !trigger.availableObject.activeSelf);
        world.data.inventory.setCount(Item.Obtainium, 100); // exactly its cost
        // One frame lets the trigger re-check affordability after the count changes.
        frames(1);
        Assert.True(trigger.availableObject.activeSelf && !trigger.cantAffordGameObject.activeSelf);
        Assert.Equal("Start Placing", prompt());
        press(KeyCode.Mouse0);
        Assert.Equal("Object Placer mode", modeName);
        // Starting placement switches to the placer mode and its hologram gets a prop to show.
        Assert.NotNull(placer.hologramInstance.GetComponent<HologramProp>().lastHologram);

        look(3f, 0f, 4f);
        Assert.Equal("Place", prompt());
        Assert.Equal("Finish placing", prompt("prompt-right-click"));
        // One scroll notch up changes the rotation before placing.
        Input.SetMouseScrollDelta(new Vector2(0f, 1f));
        frames(1);
        Assert.Equal(43f, placer.rotationAmount);
        press(KeyCode.Mouse0);
        // Single also asserts exactly one cauldron was placed.
        Prop* cauldron = world.get(all(Id.Cauldron).Single());
        Assert.True((cauldron->position - new Vector3(3f, 0f, 4f)).magnitude < 0.01f);
        // Placing takes the whole 100, leaving 0.
        Assert.Equal(0, count(Item.Obtainium));

        // Aiming at the placed cauldron's body, one unit up, targets the prop, so the right-click
        // prompt offers removal.
        look(3f, 1f, 4f);
        Assert.Equal("Remove", prompt("prompt-right-click"));
        press(KeyCode.Mouse1);
        Assert.Empty(all(Id.Cauldron));
        // Removal refunds the full cost, back to 100.
        Assert.Equal(100, count(Item.Obtainium));

        // One short of the cost: the prompt refuses and a click places nothing.
        world.data.inventory.setCount(Item.Obtainium, 99);
        look(3f, 0f, 4f);
        Assert.Equal("Can't afford", prompt());
        press(KeyCode.Mouse0);
        Assert.Empty(all(Id.Cauldron));
    }

    [Fact]
    public void PipeToolConnectsASourceToAMachineAndTheFluidReachesIt()
    {
        load(() =>
        {
            prop<PropBehaviour>(Id.SourceAether, new Vector3(-3f, 0f, 5f)); // its output point at (-1.9, 1, 5)
            prop<PropBehaviour>(Id.Refinery, new Vector3(3f, 0f, 5f)); // its Aether input at (1.9, 1, 5)
        });
        // Ten Obtainium, more than the pipe's quoted cost.
        world.data.inventory.setCount(Item.Obtainium, 10);
        // Key 2 selects the pipe mode, second on the toolbar.
        press(KeyCode.Alpha2);
        look(-1.9f, 1f, 5f);
        Assert.Equal("Start pipe", prompt());
        press(KeyCode.Mouse0);
        look(1.9f, 1f, 5f);
        Assert.Equal("Connect pipe (4 Obtainium)", prompt());
        press(KeyCode.Mouse0);
        // Two more frames let the Aether flow reach the refinery's input.
        frames(2);
        Prop* refinery = world.get(all(Id.Refinery).Single());
        ConnectionPoint* input = world.get(TestWorld.pointOf(world, refinery, 0, 0));
        Assert.True(input->satisfied);
        Assert.Equal(FluidPrototypeId.Aether, input->currentItemType);
        // The quoted 4 is exactly what is deducted: 10 − 4 = 6.
        Assert.Equal(6, count(Item.Obtainium));
    }

    [Fact]
    public void PlatformToolPlacesATwoPlatformSegment()
    {
        // The platform tool stays locked until its research node is unlocked.
        load(() => research(ResearchId.Platforms, -10f));
        unlock();
        world.data.inventory.setCount(Item.Platform, 2);
        press(KeyCode.Alpha7);
        Assert.Equal("Platform manipulation mode", modeName);
        look(0f, 0f, 4f);
        Assert.Equal("LMB: start platform", prompt());
        press(KeyCode.Mouse0);
        look(3f, 0f, 6f);
        Assert.Equal("LMB: place platform", prompt());
        press(KeyCode.Mouse0);
        var platforms = all(Id.Platform);
        Assert.Equal(2, platforms.Count);
        Prop* first = world.get(platforms[0]), second = world.get(platforms[1]);
        // Positions are rounded to two decimals before comparing, since snapping may leave tiny
        // float offsets.
        Assert.Equal((0f, 4f), ((float)Math.Round(first->position.x, 2), (float)Math.Round(first->position.z, 2)));
        Assert.Equal((3f, 6f), ((float)Math.Round(second->position.x, 2), (float)Math.Round(second->position.z, 2)));
        // The two segments link both ways, first.next to second and second.previous to first.
        Assert.Equal(second->getHandleToSelf(), first->data.platform.next);
        Assert.Equal(first->getHandleToSelf(), second->data.platform.previous);
        // Each segment takes one platform item, so both are used.
        Assert.Equal(0, count(Item.Platform));
    }

    [Fact]
    public void MoveToolIsLockedUntilResearchedThenMovesAMachineOrCancels()
    {
        load(() =>
        {
            research(ResearchId.MachineMoving, -10f);
            prop<PropBehaviour>(Id.Cauldron, new Vector3(2f, 0f, 3f));
            prop<PropBehaviour>(Id.SourceMatter, new Vector3(6f, 0f, 3f));
        });
        Prop* cauldron = world.get(all(Id.Cauldron).Single());
        // A pipe from the Matter source's point (0, 1) to the cauldron's input gives the cauldron
        // a pipe to carry along when moved.
        NodeLogic.connect(world, TestWorld.pointOf(world, world.get(all(Id.SourceMatter)[0]), 0, 1), TestWorld.pointOf(world, cauldron, 0, 0));
        var moveIcon = hud.rootVisualElement.Q("icon-move-mode");
        // While locked the move icon is hidden; neither key 4 nor a direct request leaves
        // interaction mode.
        Assert.Equal(DisplayStyle.None, moveIcon.style.display.value);
        press(KeyCode.Alpha4);
        Assert.Equal("Interaction mode", modeName);
        selector.SkipToMode(Object.FindObjectOfType<MoveObjectInteraction>()); // asked for in code, as the super tool does
        frames(1);
        Assert.Equal("Interaction mode", modeName);

        unlock();
        var node = Object.FindObjectOfType<ResearchNodeBehaviour>();
        node.activeIndicator = null;
        node.resetVisualisation(false); // a node with no indicator resets too
        // Unlocking shows the icon and key 4 now selects the mode and marks the icon selected.
        Assert.Equal(DisplayStyle.Flex, moveIcon.style.display.value);
        press(KeyCode.Alpha4);
        Assert.Equal("Move Machine mode", modeName);
        Assert.True(moveIcon.ClassListContains("selected"));

        // One unit up hits the cauldron at (2, 0, 3).
        look(2f, 1f, 3f);
        Assert.Equal("Move (Cauldron)", prompt());
        press(KeyCode.Mouse0);
        Assert.IsType<HologramProp>(Assert.Single(Object.FindObjectOfType<MoveObjectInteraction>().hologramInstance.GetComponentsInChildren<MonoBehaviour>(true))); // the copy keeps no game script
        look(-2f, 0f, 2f);
        Assert.Equal("Place", prompt());
        press(KeyCode.Mouse0);
        Assert.True((cauldron->position - new Vector3(-2f, 0f, 2f)).magnitude < 0.01f);
        // Local (0, 0, 1) of the pipe mesh is its far end, mapped to world space.
        var pipeEnd = Object.FindObjectOfType<PipeBody>().pipeMesh.TransformPoint(new Vector3(0f, 0f, 1f));
        Assert.True((pipeEnd - world.get(TestWorld.pointOf(world, cauldron, 0, 0))->getPosition(world)).magnitude < 0.001f); // its pipe follows

        // turned where it stands, it is shown once, turned
        SystemHolder.instance.inputActionManager.add(new MovePropData { prop = new PropNetworkIdentifier(cauldron), position = cauldron->position, eulerRotation = new Vector3(0f, 90f, 0f) });
        frames(3);
        // Exactly one Cauldron behaviour exists after the rotation, so the prop is not shown
        // twice.
        var shown = Assert.Single(Object.FindObjectsOfType<PropBehaviour>(), b => b.PropPrototypeId == Id.Cauldron);
        Assert.Equal(90f, shown.transform.eulerAngles.y, 0.01f);

        // Picks the cauldron up again and aims at its old spot, then a right-click cancels; the
        // following left-click must not place it.
        look(-2f, 1f, 2f);
        press(KeyCode.Mouse0);
        look(2f, 0f, 3f);
        Assert.Equal("Cancel placement", prompt("prompt-right-click"));
        press(KeyCode.Mouse1);
        press(KeyCode.Mouse0);
        // The cauldron is still where the first move left it.
        Assert.True((cauldron->position - new Vector3(-2f, 0f, 2f)).magnitude < 0.01f);
    }

    [Fact]
    public void DisintegratorNeedsTheJunksItem()
    {
        load(() =>
        {
            research(ResearchId.DisintegrationTool, -10f);
            // The junk gives Scrap and needs a Disintegrator Charge to be removed.
            var junk = prop<JunkObjectBehavior>(Id.JunkObject, new Vector3(0f, 0f, 3f));
            (junk.editorOnly_givenItem, junk.editorOnly_neededItem) = (Item.Scrap, Item.DisintegratorCharge);
        });
        unlock();
        press(KeyCode.Alpha5);
        Assert.Equal("Disintegrator mode", modeName);
        look(0f, 0.5f, 3f);
        // Without the charge the prompt refuses and a click leaves the junk in place.
        Assert.Equal("Need item", prompt());
        press(KeyCode.Mouse0);
        Assert.Single(all(Id.JunkObject));

        world.data.inventory.setCount(Item.DisintegratorCharge, 1);
        // One frame lets the prompt see the new charge.
        frames(1);
        Assert.Equal("Disintegrate", prompt());
        press(KeyCode.Mouse0);
        Assert.Empty(all(Id.JunkObject));
        Assert.Equal(1, count(Item.Scrap));
        // Disintegrating uses the charge and gives one Scrap.
        Assert.Equal(0, count(Item.DisintegratorCharge));
    }

    [Fact]
    public void LightPlacerPlacesAndRemovesALamp()
    {
        load(() => research(ResearchId.Lights, -10f));
        unlock();
        // One light unit is enough for exactly one lamp.
        world.data.inventory.setCount(Item.LightUnit, 1);
        press(KeyCode.Alpha6);
        Assert.Equal("Spawn Light mode", modeName);
        look(1f, 0f, 3f);
        Assert.Equal("Place Light", prompt());
        press(KeyCode.Mouse0);
        Assert.Single(all(Id.PlaceableLamp));
        Assert.Equal(0, count(Item.LightUnit));

        // Aiming 0.15 up hits the lamp rather than the floor, so right-click offers removal.
        look(1f, 0.15f, 3f);
        Assert.Equal("Remove Lamp", prompt("prompt-right-click"));
        press(KeyCode.Mouse1);
        Assert.Empty(all(Id.PlaceableLamp));
        // Removal gives the light unit back.
        Assert.Equal(1, count(Item.LightUnit));
    }

    [Fact]
    public void SuperToolHandsTheClickToTheModeUnderTheCursorAndSwitchesWhenItAsks()
    {
        load(() =>
        {
            research(ResearchId.MachineMoving, -10f);
            prop<PropBehaviour>(Id.CollectableHackSpike, new Vector3(0f, 0f, 3f));
            // The existing comments give the points each prop exposes at the listed placement.
            prop<PropBehaviour>(Id.SourceSpark, new Vector3(-4.1f, 0f, 3f)); // its output point at (-3, 1, 3)
            prop<PropBehaviour>(Id.Cauldron, new Vector3(4f, 0f, 4.1f)); // its grab handle at (4, 1, 3)
        });
        unlock();
        press(KeyCode.Alpha9);
        Assert.Equal("Super interaction mode", modeName);
        look(0f, 0.25f, 3f);
        Assert.Equal("Take Hack Spike", prompt());
        // Taking an item is done inside the super tool, which keeps its mode.
        press(KeyCode.Mouse0);
        Assert.Equal(1, count(Item.HackSpike));
        Assert.Equal("Super interaction mode", modeName);

        look(-3f, 1f, 3f);
        Assert.Equal("Start pipe", prompt());
        press(KeyCode.Mouse0);
        // Starting a pipe switches to the pipe mode, which records that the super tool sent it.
        Assert.Equal("Pipe manipulation mode", modeName);
        Assert.True(Object.FindObjectOfType<PipeInteraction>().cameFromSuperTool);

        press(KeyCode.Mouse1); // cancels the pipe, and the pipe tool hands back
        // Key 9 returns to the super tool before the next hand-off.
        press(KeyCode.Alpha9);
        look(4f, 1f, 3f);
        Assert.Equal("Move (Cauldron)", prompt());
        press(KeyCode.Mouse0);
        Assert.Equal("Move Machine mode", modeName);
        // The click has already picked the cauldron up, so the move mode offers cancelling.
        Assert.Equal("Cancel placement", prompt("prompt-right-click"));
    }
}
