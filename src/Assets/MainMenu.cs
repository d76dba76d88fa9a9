/*
 * Builds a pause menu in UI Toolkit at startup and keeps it in step with the game's network mode
 * every frame. Start creates the buttons and the status label in code, names the ones Update
 * needs, and wires each button's mouse-up to a SystemHolder.instance call. Update finds those
 * elements by name, shows or hides them with IsSinglePlayer, IsHostingMP and IsClientInMP,
 * rewrites the status text, and toggles the menu on Escape. SetMenuState alone flips menuOpen, and
 * it also frees or locks the cursor and turns the player's look, movement and interaction off or
 * on.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

public class MainMenu : MonoBehaviour
{
    private VisualElement uiRoot;

    public StyleSheet styleSheet;

    /// <summary>
    /// Only SetMenuState writes this, and Update's Escape toggle reads it as the current state.
    /// </summary>
    private bool menuOpen = false;

    /// <summary>
    /// Holds every menu element, so hiding it hides the whole menu; Update finds its children by
    /// name.
    /// </summary>
    private VisualElement container;

    // Start is called before the first frame update
    void Start()
    {
        // Needs a UIDocument on the same GameObject, and styleSheet is assigned in the inspector
        // so the classes added below can be styled from it.
        uiRoot = GetComponent<UIDocument>().rootVisualElement;
        uiRoot.styleSheets.Add(styleSheet);
        container = new VisualElement();
        uiRoot.Add(container);
        container.AddToClassList("main_menu_container");


        // Names given here must match the Q lookups in Update; an element without a name, such as
        // Quit, is never toggled there.
        var button = new Button() { name = "restart" };
        button.text = "Restart";
        button.RegisterCallback<MouseUpEvent>(evt =>
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("PlayScene");
        }, TrickleDown.NoTrickleDown);
        container.Add(button);


        container.Add(new Button() { text = "Unstuck" });
        var saveButton = new Button() { text = "Save Game" };
        saveButton.RegisterCallback<MouseUpEvent>(evt =>
        {
            SystemHolder.instance.SaveGame();
        }, TrickleDown.NoTrickleDown);
        container.Add(saveButton);

        var loadButton = new Button() { name = "load" };
        loadButton.text = "Load Game";
        loadButton.RegisterCallback<MouseUpEvent>(evt =>
        {
            SystemHolder.instance.LoadGame();
        }, TrickleDown.NoTrickleDown);
        container.Add(loadButton);

        var hostButton = new Button() { name = "host" };
        hostButton.text = "Begin Hosting";
        hostButton.RegisterCallback<MouseUpEvent>(evt =>
        {
            SystemHolder.instance.StartHosting();
        }, TrickleDown.NoTrickleDown);
        container.Add(hostButton);

        var stopHostButton = new Button() { name = "stophosting" };
        stopHostButton.text = "End Hosting";
        stopHostButton.RegisterCallback<MouseUpEvent>(evt =>
        {
            SystemHolder.instance.StopHosting();
        }, TrickleDown.NoTrickleDown);
        container.Add(stopHostButton);

        var ipAddressField = new TextField() { name = "ip" };
        ipAddressField.value = "10.10.0.1";
        var joinButton = new Button() { name = "join" };
        joinButton.text = "Join Game";
        joinButton.RegisterCallback<MouseUpEvent>(evt =>
        {
            // The field is read when the button is released, so the address typed at that moment
            // is used.
            SystemHolder.instance.JoinByIP(ipAddressField.value);
        }, TrickleDown.NoTrickleDown);
        var disconnectButton = new Button() { name = "disconnect" };
        disconnectButton.text = "Disconnect";
        disconnectButton.RegisterCallback<MouseUpEvent>(evt =>
        {
            SystemHolder.instance.StopHosting();
        }, TrickleDown.NoTrickleDown);
        container.Add(joinButton);
        container.Add(disconnectButton);

        container.Add(ipAddressField);

        var quitButton = new Button();
        quitButton.text = "Quit";
        quitButton.RegisterCallback<MouseUpEvent>(evt =>
        {
            Application.Quit();
        }, TrickleDown.NoTrickleDown);
        container.Add(quitButton);

        var label = new Label() { name = "status" };
        label.text = "status";
        container.Add(label);
        label.AddToClassList("hudtext-large");

        // Opening the menu at once means the game starts with a free cursor and the player's
        // controls off.
        SetMenuState(true);
    }

    // Update is called once per frame
    void Update()
    {
        // In single player, join, host, the address field and restart show; load shows in single
        // player or while hosting; disconnect shows only as a client; end hosting only while
        // hosting.
        if (SystemHolder.instance.IsSinglePlayer()) { container.Q<Button>("join").style.display = DisplayStyle.Flex; } else
        {
            container.Q<Button>("join").style.display = DisplayStyle.None;
        }
        if (SystemHolder.instance.IsSinglePlayer()) { container.Q<Button>("host").style.display = DisplayStyle.Flex; }
        else
        {
            container.Q<Button>("host").style.display = DisplayStyle.None;
        }
        if (SystemHolder.instance.IsClientInMP()) { container.Q<Button>("disconnect").style.display = DisplayStyle.Flex; }
        else
        {
            container.Q<Button>("disconnect").style.display = DisplayStyle.None;
        }
        if (SystemHolder.instance.IsHostingMP()) { container.Q<Button>("stophosting").style.display = DisplayStyle.Flex; }
        else
        {
            container.Q<Button>("stophosting").style.display = DisplayStyle.None;
        }
        if (SystemHolder.instance.IsSinglePlayer()) { container.Q<TextField>("ip").style.display = DisplayStyle.Flex; }
        else
        {
            container.Q<TextField>("ip").style.display = DisplayStyle.None;
        }
        if (SystemHolder.instance.IsSinglePlayer() || SystemHolder.instance.IsHostingMP()) { container.Q<Button>("load").style.display = DisplayStyle.Flex; }
        else
        {
            container.Q<Button>("load").style.display = DisplayStyle.None;
        }
        if (SystemHolder.instance.IsSinglePlayer()) { container.Q<Button>("restart").style.display = DisplayStyle.Flex; }
        else
        {
            container.Q<Button>("restart").style.display = DisplayStyle.None;
        }

        // These checks run in order, so if several modes are true the last wins: client over
        // hosting over single player. If none is true, the label keeps its old text, at first
        // "status".
        var label = container.Q<Label>("status");
        var ipAddressField = container.Q<TextField>("ip");
        if (SystemHolder.instance.IsSinglePlayer())
        {
            label.text = "Singleplayer";
        }
        if (SystemHolder.instance.IsHostingMP())
        {
            label.text = "Hosting multiplayer server";
        }
        if (SystemHolder.instance.IsClientInMP())
        {
            label.text = "Connected to server at " + ipAddressField.value;

        }



        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SetMenuState(!menuOpen);
        }
    }

    /// <summary>
    /// FindFirstObjectByType returns null when no such object exists, so a FirstPersonController
    /// and an InteractionModeSelector must be in the scene or these lines throw.
    /// </summary>
    private void SetMenuState(bool state)
    {
        menuOpen = state;

        container.style.display = menuOpen ? DisplayStyle.Flex : DisplayStyle.None;

        // A closed menu locks and hides the cursor for mouse look, and an open one frees it so the
        // buttons can be clicked.
        Cursor.lockState = menuOpen ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = menuOpen;

        UnityEngine.Object.FindFirstObjectByType<FirstPersonController>().mouselookActive = !menuOpen;
        UnityEngine.Object.FindFirstObjectByType<FirstPersonController>().movementActive = !menuOpen;
        UnityEngine.Object.FindFirstObjectByType<InteractionModeSelector>().interactionActive = !menuOpen;
    }
}
