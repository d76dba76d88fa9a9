/*
 * PlayScene is started through the engine and driven with simulated keys, mouse axes and menu
 * button events, and the tests check the world, the HUD, save files and settings.json. The
 * constructor points HOME at a new temporary directory, so the profile folder is created inside
 * it. It also sets a 1/60 s fixed step and records every log message. Dispose undoes each of
 * these: it removes SystemHolder's fatal log handler once for each recorded awake, clears
 * SystemHolder.instance, and deletes the directory. The network test instead runs the game in its
 * own process from a command script and checks the printed screen dumps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;
using Item = InventoryItemPrototypeId;
using Object = UnityEngine.Object;

// The main menu and what it starts in SystemHolder, in PlayScene as the example builds it, with a scratch profile
// folder ($HOME/Documents/PipeGame). Tests share the engine's scene and SystemHolder.instance, so they run one at a time
// (NetworkTests.cs turns off parallel runs for the assembly).
public unsafe class MenuAndSaveTests : IDisposable
{
    /// <summary>
    /// Each test instance gets a new temporary home, so saves and settings from one test never
    /// reach another.
    /// </summary>
    readonly string home = Directory.CreateTempSubdirectory("pipegame-menu").FullName;
    /// <summary>
    /// The old HOME and fixed step are kept so Dispose can restore them.
    /// </summary>
    readonly string oldHome = Environment.GetEnvironmentVariable("HOME");
    readonly float oldStep = Time.fixedDeltaTime;
    readonly List<string> log = new();
    string profile => Path.Join(home, "Documents", "PipeGame");
    string saves => Path.Join(profile, "Saves");

    public MenuAndSaveTests()
    {
        Directory.CreateDirectory(Path.Join(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
        Time.fixedDeltaTime = 1f / 60f;
        Application.logMessageReceivedThreaded += record;
    }

    /// <summary>
    /// The log serves two tests and Dispose: the message checks in the load test, and counting
    /// awakes so each handler can be removed.
    /// </summary>
    void record(string text, string stackTrace, LogType type) => log.Add(text);

    public void Dispose()
    {
        Engine.DestroyScene();
        // each SystemHolder.Awake added the game's handler that ends the process on an error log
        var fatal = Delegate.CreateDelegate(typeof(Application.LogCallback),
            typeof(SystemHolder).GetMethod("logMessageReceivedThreadedCallback", BindingFlags.NonPublic | BindingFlags.Static));
        foreach (var awake in log.Where(l => l == "SYSTEM HOLDER AWAKE"))
            Application.logMessageReceivedThreaded -= (Application.LogCallback)fatal;
        Application.logMessageReceivedThreaded -= record;
        // Clearing the static instance stops the next test from reaching a holder destroyed with
        // this test's scene.
        SystemHolder.instance = null;
        Time.fixedDeltaTime = oldStep;
        Environment.SetEnvironmentVariable("HOME", oldHome);
        Directory.Delete(home, true);
    }

    static SystemHolder game => SystemHolder.instance;
    static World world => SystemHolder.instance.world;
    static Vector3 playerAt => game.playerObject.transform.position;

    /// <summary>
    /// The scene is rebuilt from scratch on every call, so calling start twice gives a new
    /// SystemHolder. The single frame runs the new scene's first update.
    /// </summary>
    static void start()
    {
        Engine.DestroyScene();
        Engine.RegisterScene("PlayScene", Program.BuildPlayScene);
        Engine.LoadScene("PlayScene");
        Engine.Frame();
    }

    static void frames(int n)
    {
        for (; n > 0; n--) Engine.Frame();
    }

    /// <summary>
    /// The key is held for one frame and released on the next, so it reads as one press.
    /// </summary>
    static void press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Frame();
        Input.SetKey(key, false);
        Engine.Frame();
    }

    static VisualElement hud => Object.FindFirstObjectByType<ScreenUIHolder>().GetComponent<UIDocument>().rootVisualElement;
    static VisualElement menu => Object.FindFirstObjectByType<MainMenu>().GetComponent<UIDocument>().rootVisualElement;

    /// <summary>
    /// A button is matched by name or by its text, because Quit and Save Game are found by text and
    /// the others by name. Only a MouseUpEvent is sent, and then a frame runs.
    /// </summary>
    static void click(string name)
    {
        menu.Query<Button>().ToList().First(b => b.name == name || b.text == name).SendEvent(new MouseUpEvent());
        Engine.Frame();
    }

    static Prop* find(PropPrototypeId id)
    {
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (prop->slabHeader.allocated && prop->prototypeId == id) return prop;
        }
        return null;
    }

    /// <summary>
    /// This returns the first connection point of the given type on node 0 of the first allocated
    /// prop with that prototype.
    /// </summary>
    static ConnectionPointHandle point(PropPrototypeId id, ConnectionPointType type)
    {
        Node* node = world.get(find(id)->getNode(0));
        return Enumerable.Range(0, node->connectionPointCount).Select(i => node->getConnectionPoint(i))
            .First(h => world.get(h)->connectionType == type);
    }

    static string settingsId(string file) => (string)Topten.JsonKit.Json.Parse<Dictionary<string, object>>(File.ReadAllText(file))["playerId"];

    [Fact]
    public void LoadGameBringsBackTheSavedInventoryPropsPipesAndPlayerPlace()
    {
        start();
        world.data.inventory.setCount(Item.PowerCell, 2);
        ConnectionPointHandle aether = point(PropPrototypeId.SourceAether, ConnectionPointType.Output);
        ConnectionPointHandle refinery = point(PropPrototypeId.Refinery, ConnectionPointType.Input);
        NodeLogic.connect(world, aether, refinery);
        // The teleport's second vector puts 90° on the body's yaw and 10° on the camera's pitch,
        // as the checks after loading show.
        game.playerObject.teleport(new Vector3(3f, 0f, -20f), new Vector3(10f, 90f, 0f));
        frames(2);
        Assert.Single(Object.FindObjectsOfType<PipeBody>());
        click("Save Game");
        Assert.True(File.Exists(Path.Join(saves, "save.bin")));

        // take the hack spike, pull out the pipe, walk away
        Prop* spike = find(PropPrototypeId.CollectableHackSpike);
        PropHandle spikeHandle = spike->getHandleToSelf();
        // The spike is collected and its handle freed directly, without an action, so the world
        // and HUD differ from the save in ways the load must undo.
        PropLogic.CollectCollectable(world, spike);
        world.free(spikeHandle);
        NodeLogic.disconnect(world, refinery);
        game.playerObject.teleport(new Vector3(10f, 0f, 10f), Vector3.zero);
        frames(2);
        Assert.Equal(1, world.data.inventory.getCount(Item.HackSpike));
        Assert.Null(game.syncer.propSyncer.tryGet(spikeHandle));
        Assert.Empty(Object.FindObjectsOfType<PipeBody>());
        Assert.NotNull(hud.Q("HackSpike-item"));

        click("load");
        Assert.Equal(2, world.data.inventory.getCount(Item.PowerCell));
        Assert.Equal(0, world.data.inventory.getCount(Item.HackSpike));
        Assert.Null(hud.Q("HackSpike-item")); // the saved world never had one
        Assert.Equal(new Vector3(3f, 0f, -20f), playerAt);
        Assert.Equal(90f, game.playerObject.transform.eulerAngles.y, 3);
        Assert.Equal(10f, game.playerObject.characterCamera.transform.localEulerAngles.x, 3);
        // After loading, the old spike handle resolves again, because the saved world still had
        // the prop there. The one pipe is rebuilt for the same aether–refinery connection.
        Assert.NotNull(game.syncer.propSyncer.tryGet(spikeHandle));
        Assert.Equal(new ConnectionPair(world, aether, refinery), Object.FindObjectsOfType<PipeBody>().Single().connection);
        Assert.Equal(aether, world.get(refinery)->connectedTo);
    }

    [Fact]
    public void LoadWithNoSavesSaysSoAndChangesNothing()
    {
        start();
        world.data.inventory.setCount(Item.Scrap, 3);
        // With no save files, load logs the message, keeps the 3 Scrap and does not create the
        // Saves folder.
        click("load");
        Assert.Contains("Cannot load save file, no saves available", log);
        Assert.Equal(3, world.data.inventory.getCount(Item.Scrap));
        Assert.False(Directory.Exists(saves));
    }

    [Fact]
    public void AutosavesGoRoundFiveSlotsAndLoadTakesTheNewest()
    {
        start();
        // the autosave clock is real time; moving the last autosave 180 s back makes the next tick save
        var last = typeof(SystemHolder).GetField("lastAutosaveTimeMs", BindingFlags.NonPublic | BindingFlags.Instance);
        for (int i = 0; i < 6; i++)
        {
            world.data.inventory.setCount(Item.Scrap, 10 + i);
            // 180001 ms puts the last autosave just past 180 s ago. Six rounds write Scrap 10 to
            // 15, and the sixth goes back to slot 0.
            last.SetValue(game, (long)last.GetValue(game) - 180001L);
            Engine.Frame();
            Engine.Frame(); // the next tick is under 180 s later: no autosave
            // Loading picks the newest file by its time, so the short wait keeps successive
            // autosave times apart.
            Thread.Sleep(20); // the file times of successive autosaves differ
        }
        Assert.Equal(Enumerable.Range(0, 5).Select(i => $"autosave{i}.bin"),
            Directory.GetFiles(saves).Select(Path.GetFileName).Order());
        world.data.inventory.setCount(Item.Scrap, 0);
        click("load");
        // Load takes the newest slot, which is slot 0 with 15 Scrap, even though the count was set
        // to 0 just before.
        Assert.Equal(15, world.data.inventory.getCount(Item.Scrap)); // the sixth, written over slot 0
    }

    [Fact]
    public void SettingsKeepThePlayerIdFromRunToRun()
    {
        start();
        // The first start writes the id to settings.json, and the second start must read the same
        // id back.
        NetUid id = game.playerId;
        Assert.Equal(id.ToString(), settingsId(Path.Join(profile, "settings.json")));
        start();
        Assert.Equal(id, game.playerId);
    }

    [Fact]
    public void UnreadableSettingsGiveANewIdThatIsWrittenBack()
    {
        Directory.CreateDirectory(profile);
        // The settings file does not parse as JSON. The game must make a new non-empty id and
        // write it over the bad file.
        File.WriteAllText(Path.Join(profile, "settings.json"), "{ \"playerId\": not json");
        start();
        Assert.NotEqual(NetUid.Empty, game.playerId);
        Assert.Equal(game.playerId.ToString(), settingsId(Path.Join(profile, "settings.json")));
    }

    [Fact]
    public void RestartBuildsTheSceneAndAFreshWorld()
    {
        start();
        SystemHolder first = game;
        world.data.inventory.setCount(Item.Scrap, 7);
        click("restart");
        Assert.NotSame(first, game);
        // Unity's overloaded == treats a destroyed object as null, which shows the first holder
        // went down with the old scene.
        Assert.True(first == null); // destroyed with the old scene
        Assert.Equal(0, world.data.inventory.getCount(Item.Scrap));
        // The new world has no Scrap and is rebuilt with its LifeSupport prop. The prop behaviours
        // only appear after a couple of frames.
        Assert.True(find(PropPrototypeId.LifeSupport) != null);
        frames(2);
        Assert.NotEmpty(Object.FindObjectsOfType<PropBehaviour>());
    }

    [Fact]
    public void EscapeMenuFreesTheCursorAndStopsLookMovementAndInteraction()
    {
        start();
        world.data.researchData.setUnlocked(ResearchId.Base, true);
        var modeLabel = hud.Q<Label>("mode-label");
        string pipeMode = Object.FindFirstObjectByType<PipeInteraction>().GetEnglishName();
        // walk forward turning right, then take the pipe tool (hotkey 2)
        void walkLookAndPickTheSecondTool()
        {
            Input.SetKey(KeyCode.W, true);
            Input.SetAxis("Mouse X", 3f);
            frames(10);
            Input.SetKey(KeyCode.W, false);
            Input.SetAxis("Mouse X", 0f);
            press(KeyCode.Alpha2);
        }

        // the menu is open at the start
        Assert.Equal(DisplayStyle.Flex, menu.Q<Label>("status").parent.style.display.value);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        walkLookAndPickTheSecondTool();
        // While the menu is open, movement, look and the tool hotkey are ignored. The player stays
        // at (0, 0, -24), the yaw stays at 0, and the mode stays on interaction.
        Assert.Equal(new Vector3(0f, 0f, -24f), playerAt);
        Assert.Equal(0f, game.playerObject.transform.eulerAngles.y);
        Assert.Equal("Interaction mode", modeLabel.text); // the finger, as before

        // Escape closes the menu and locks and hides the cursor. The same input then moves the
        // player forward, turns it right, and switches to the pipe tool.
        press(KeyCode.Escape);
        Assert.Equal(DisplayStyle.None, menu.Q<Label>("status").parent.style.display.value);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        walkLookAndPickTheSecondTool();
        Assert.True(playerAt.z > -24f);
        Assert.True(game.playerObject.transform.eulerAngles.y > 0f);
        Assert.Equal(pipeMode, modeLabel.text);

        // A second Escape opens the menu again and shows the cursor.
        press(KeyCode.Escape);
        Assert.Equal(DisplayStyle.Flex, menu.Q<Label>("status").parent.style.display.value);
        Assert.True(Cursor.visible);
    }

    // In its own process (Quit ends it): the status and buttons follow hosting and joining, and Quit ends the run
    // after disposing the network manager (the client's thread stops: "CLIENT worker end").
    [Fact]
    public void MenuFollowsTheNetworkStateAndQuitEndsTheRun()
    {
        var clock = System.Diagnostics.Stopwatch.StartNew(); // hosting takes UDP port 1337: wait for another test's server to end
        // Opening the port is retried every 50 ms. After 5 s the exception filter stops catching,
        // and the SocketException fails the test.
        while (true)
        {
            try { new System.Net.Sockets.UdpClient(Server.port).Dispose(); break; }
            catch (System.Net.Sockets.SocketException) when (clock.ElapsedMilliseconds < 5000) { Thread.Sleep(50); }
        }
        // Each script line is one command. screen prints the current UI, and Quit should end the
        // process with exit code 0 before the last screen command runs.
        var (exitCode, output) = StartTests.runGame(
            "click host\nframes 5\nscreen\nclick stophosting\ntype ip 127.0.0.1\nclick join\nframes 5\nscreen\nclick Quit\nscreen\n");
        Assert.Equal(0, exitCode);
        // Each dump starts with "== MainMenu" and ends at the next "== ". screens[0] is taken
        // while hosting and screens[1] while connected.
        string[] screens = output.Split("== MainMenu").Skip(1).Select(s => s.Split("== ")[0]).ToArray();
        Assert.Equal(2, screens.Length); // nothing after Quit
        Assert.Contains("Label #status .hudtext-large \"Hosting multiplayer server\"", screens[0]);
        Assert.Contains("Button #stophosting", screens[0]);
        Assert.DoesNotContain("Button #host", screens[0]);
        Assert.DoesNotContain("Button #restart", screens[0]);
        Assert.Contains("SERVER worker end", output);
        Assert.Contains("Label #status .hudtext-large \"Connected to server at 127.0.0.1\"", screens[1]);
        Assert.Contains("Button #disconnect", screens[1]);
        Assert.DoesNotContain("Button #load", screens[1]);
        Assert.DoesNotContain("TextField #ip", screens[1]);
        Assert.Contains("CLIENT worker end", output);
    }
}
