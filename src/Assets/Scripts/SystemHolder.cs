/*
 * Runs the game. Awake chooses a mode from the command line. In game mode, initGame loads
 * settings, finds the player, the mode selector and the HUD in the scene, and builds the managers,
 * the World, the network manager and SystemSync. FixedUpdate then drives each tick in a fixed
 * order: input, network, input actions, world update, sync to Unity objects, raycast, UI and
 * audio, and then a rotating autosave. Other code reaches all of this through the static instance,
 * and the public methods swap the network manager or save and load the World under the Documents
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Topten.JsonKit;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class SystemHolder
    : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. A second SystemHolder trips the debug assert there.
    /// </summary>
    public static SystemHolder instance;

    public Material[] pipeColors;

    public int colorIndex = 0;

    public World world;
    public SystemSync syncer;

    NetworkManager networkManager;

    public InputActionManager inputActionManager;

    /// <summary>
    /// The parent for idle pooled objects, such as audio sources that have finished playing. It is
    /// created in initGame.
    /// </summary>
    [HideInInspector]
    public GameObject freeListObject;
    /// <summary>
    /// The parent for objects in use, such as live props and playing audio sources.
    /// </summary>
    [HideInInspector]
    public GameObject liveListObject;

    // SystemHolder finds the player controller when the game is initialised.
    [HideInInspector]
    public FirstPersonController playerObject;
    [HideInInspector]
    public InteractionModeSelector interactionModeSelector;
    [HideInInspector]
    public GameHud hud;
    [HideInInspector]
    public MusicManager musicManager;
    [HideInInspector]
    public SoundEffectManager soundEffectManager;

    public NetUid playerId;
    /// <summary>
    /// Runs from game start. Autosaves compare its elapsed milliseconds with lastAutosaveTimeMs.
    /// </summary>
    Stopwatch autosaveStopwatch = new Stopwatch();
    long lastAutosaveTimeMs;
    int autosaveSlot;

    /// <summary>
    /// Editor runs use a separate folder name, so their settings and saves stay apart from those of
    /// the built game.
    /// </summary>
    static string profileFolder => Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Application.isEditor ? "PipeGameInEditor" : "PipeGame");
    static string saveGameFolder => Path.Join(profileFolder, "Saves");
    static string settingsFilePath => Path.Join(profileFolder, "settings.json");

    void loadDefaultSettings()
    {
        playerId = new NetUid(System.Guid.NewGuid());
    }

    /// <summary>
    /// Both failures are swallowed. A missing or unparsable file leaves an empty dictionary, and
    /// then the key lookup throws. A missing or non-string playerId also leaves playerId as it was.
    /// </summary>
    void loadSettings()
    {
        var dict = new Dictionary<string, object>();
        try
        {
            dict = Json.Parse<Dictionary<string, object>>(File.ReadAllText(settingsFilePath));
        }
        catch
        {
        }
        try
        {
            playerId = new NetUid((string)dict["playerId"]);
        }
        catch
        {
        }
    }

    void saveSettings()
    {
        var dict = new Dictionary<string, object>();
        dict["playerId"] = playerId.ToString();
        Directory.CreateDirectory(profileFolder);
        File.WriteAllText(settingsFilePath, Json.Format(dict));
    }

    static object mutex = new();
    static bool hasShownError = false;
    void Awake()
    {
        SUtil.DebugAssert(instance == null);
        instance = this;
        hasShownError = false;
        // Registered before anything else runs, so any error, exception or assert logged later,
        // from any thread, ends the process.
        Application.logMessageReceivedThreaded += logMessageReceivedThreadedCallback;
        Debug.Log("SYSTEM HOLDER AWAKE");
        doAsserts();

        SystemInit.init();
        var mode = "run_game";
        string[] others = new string[] { };
        var commandlineArgs = System.Environment.GetCommandLineArgs();
        // Arguments after a lone "--" choose the mode and its extra arguments. For game.exe
        // -batchmode -- run_tests a b, the length is 6 and i is 2, so mode is run_tests and the
        // last 6 - 2 - 2 = 2 arguments, a and b, are passed on. Without "--", the game runs.
        for (int i = 0; i < commandlineArgs.Length; ++i)
        {
            if (commandlineArgs[i] == "--")
            {
                mode = commandlineArgs[i + 1];
                others = commandlineArgs.TakeLast(commandlineArgs.Length - i - 2).ToArray();
                break;
            }
        }
        if (mode == "run_game")
        {
            initGame();
            return;
        }
        else if (mode == "run_tests")
        {
            Tests.testsMain(others);
        }
        else if (mode == "inspect_padding")
        {
            InspectPaddingMain.inspectPaddingMain(others);
        }
        else
        {
            // Unity logs this as an exception, and the log callback then ends the process with
            // code 1.
            throw new System.Exception("bad args");
        }
        Debug.Log("EXIT SUCCESS");
        // The test and inspection modes end the process with code 0 instead of returning to Unity.
        NativeFuncs.TerminateProcess(NativeFuncs.GetCurrentProcess(), 0);
    }

    private static void logMessageReceivedThreadedCallback(string logEntry, string stackTrace, LogType logType)
    {
        if (logType != LogType.Exception
            && logType != LogType.Error
            && logType != LogType.Assert)
        {
            return;
        }
        // The lock lets one thread at a time write its report and flush the console before the
        // process ends with code 1.
        lock (mutex)
        {
            Debug.Log("FATAL ERRROR");
            Debug.Log(logEntry + "\n" + stackTrace);
            Console.Out.Flush();
            Console.Error.Flush();
            NativeFuncs.TerminateProcess(NativeFuncs.GetCurrentProcess(), 1);
        }
    }

    void initGame()
    {
        Application.targetFrameRate = 60;
        // Defaults come first, so playerId holds a fresh Guid when no stored id loads. Saving
        // after loading writes back whichever id was kept, so the id lasts across runs.
        loadDefaultSettings();
        loadSettings();
        saveSettings();    // Write default settings if the settings file doesn't exist or is incomplete
        Debug.Log("player id: " + playerId);

        freeListObject = new GameObject();
        freeListObject.name = "FreeList";
        liveListObject = new GameObject();
        liveListObject.name = "LiveList";

        // Each of these must exist in the scene, or the release assert stops the game.
        playerObject = FindObjectOfType<FirstPersonController>();
        SUtil.ReleaseAssert(playerObject != null);

        interactionModeSelector = GameObject.FindObjectOfType<InteractionModeSelector>();
        SUtil.ReleaseAssert(interactionModeSelector != null);

        hud = GameObject.FindObjectOfType<GameHud>();
        SUtil.ReleaseAssert(hud != null);

        musicManager = new MusicManager();
        soundEffectManager = new SoundEffectManager();
        world = new World();
        inputActionManager = new InputActionManager();
        networkManager = new SingleplayerNetworkManager();
        // Built after the World it reads. The scene props are moved into that World straight away,
        // before the first FixedUpdate.
        syncer = new SystemSync(world);
        syncer.movePropsFromSceneToSystem(world);
        // Disposes whichever network manager is current when the application exits.
        Application.exitCancellationToken.Register(() =>
        {
            if (networkManager != null)
            {
                networkManager.Dispose();
            }
        });

        autosaveStopwatch.Start();
    }

    void FixedUpdate()
    {
        // The world updates after network input and input actions are applied and before sync.
        // This lets the Unity objects and the raycast in the same step see this tick's state.
        InputFixed.update();
        networkManager.update(world, inputActionManager);
        InputActionManager.apply(world, inputActionManager.inputActions);
        world.update();
        syncer.sync();
        playerObject.updateRaycast();
        interactionModeSelector.doUpdate();
        hud.doUpdate();
        musicManager.doUpdate();
        soundEffectManager.doUpdate();

        // 180000 ms is three minutes. The slot goes 0, 1, 2, 3, 4 and back to 0, so autosave0.bin
        // to autosave4.bin are reused and the oldest is overwritten.
        if (autosaveStopwatch.ElapsedMilliseconds - lastAutosaveTimeMs > 180000L)
        {
            string path = Path.Join(saveGameFolder, $"autosave{autosaveSlot}.bin");
            Debug.Log("Autosaving to " + path);
            Directory.CreateDirectory(saveGameFolder);
            File.WriteAllBytes(path, world.save());
            lastAutosaveTimeMs = autosaveStopwatch.ElapsedMilliseconds;
            autosaveSlot = (autosaveSlot + 1) % 5;
        }
    }

    unsafe void doAsserts()
    {
        // FixedUpdate must run at 60 Hz, so fixedDeltaTime must be about 1/60, or 0.01667 s. The
        // size checks fix the byte layout of the two structs.
        SUtil.ReleaseAssert(Math.Abs(60f - 1f / Time.fixedDeltaTime) < 1e-3f);
        SUtil.ReleaseAssertEqual(sizeof(PlayerData), 40);
        SUtil.ReleaseAssertEqual(sizeof(ClientToServerPacket), 555);
        SUtil.ReleaseAssert(false == false);
    }

    public void JoinByIP(string ip)
    {
        // Set before the manager is replaced, so that the next World load resets the syncer.
        world.resetSyncerOnNextLoad = true;
        networkManager.Dispose();
        networkManager = new Client(ip);
    }

    public void StopHosting()
    {
        networkManager.Dispose();
        networkManager = new SingleplayerNetworkManager();
    }

    public void StartHosting()
    {
        networkManager.Dispose();
        networkManager = new Server();
    }

    public void LoadGame()
    {
        String saveFileName = null;
        try {
            // Takes the newest file by last write time, whether it is an autosave or save.bin. A
            // missing or empty folder throws, which leaves saveFileName null.
            saveFileName = new DirectoryInfo(saveGameFolder).GetFiles().OrderByDescending(info => info.LastWriteTime).First().FullName;
        }
        catch (Exception) {}
        if (saveFileName != null) {
            Debug.Log("Loading save file " + saveFileName);
            byte[] save = File.ReadAllBytes(saveFileName);
            world.resetSyncerOnNextLoad = true;
            world.load(save);
            // Moves the local player to the position and rotation stored for this playerId, if an
            // entry matches.
            for (int i = 0; i < PlayerDataList.Count; ++i)
            {
                var data = world.data.players.get(i);
                if (data.id == playerId)
                {
                    playerObject.teleport(data.position, data.rotation);
                    break;
                }
            }
            // Restarts the autosave countdown from the moment of loading.
            lastAutosaveTimeMs = autosaveStopwatch.ElapsedMilliseconds;
        }
        else {
            Debug.Log("Cannot load save file, no saves available");
        }
    }

    public void SaveGame()
    {
        Debug.Log("Saving to save file");
        Directory.CreateDirectory(saveGameFolder);
        // The file name never changes, so each manual save overwrites the previous one.
        File.WriteAllBytes(Path.Join(saveGameFolder, "save.bin"), world.save());
    }

    public bool IsSinglePlayer()
    {
        // This checks the static instance's manager, not this object's.
        return instance.networkManager is SingleplayerNetworkManager;
    }

    public bool IsHostingMP()
    {
        return instance.networkManager is Server;
    }

    public bool IsClientInMP()
    {
        return instance.networkManager is Client;
    }
}
