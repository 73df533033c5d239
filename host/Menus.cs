// The system menu (the main menu or quit, the settings), the pause and the parallax of the scene, and the effects that mute the
// sound or stop the parallax, built as the scene and prefab files would hold them.
using System.Linq;
using UnityEngine;

public static class MenusScreens
{
    public static void Register()
    {
        EngineHost.RegisterPrefab("Effects/MuteAudio", () => Scene.WithScript("MuteAudio", typeof(MuteAudio)));
        EngineHost.RegisterPrefab("Effects/StopParallax", () => Scene.WithScript("StopParallax", typeof(StopParallax)));
    }

    /// <summary>The system menu (its button leads back to the main menu, or quits there), the settings menu as
    /// the pause that takes the system menu's input, and the parallax floater.</summary>
    public static void Build(UI_Manager settingsMenu, SettingsManager settings)
    {
        settings.fontSize = 6f;
        settings.muteAudio = EngineHost.prefabs["Effects/MuteAudio"];

        GameObject root = Scene.Make("SystemMenu");
        root.transform.localPosition = new Vector3(7f, 4.5f, 0f);
        UI_Manager menu = root.AddComponent<UI_Manager>();
        menu.id = "SYSTEM";
        root.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 0.6f);
        MenuOpener opener = root.AddComponent<MenuOpener>();
        opener.menuName = "SystemMenu";
        opener.openMenu = UI_Manager.MenuTab.BG;
        opener.openOnClick = true;
        opener.removeOnActivate = false;
        Scene.Text("Label", root.transform, "Menu");

        GameObject panel = Scene.Make("SystemMenuPanel", root.transform);
        panel.AddComponent<UI_Element>();
        menu.bg_elements = new[] { panel };

        UI_Button leave = Scene.Button("MainMenuButton", panel.transform, "Main Menu", new Vector3(0f, -1f, 0f));
        MainMenuButton mainMenu = leave.gameObject.AddComponent<MainMenuButton>();
        leave.gameObject.AddComponent<RequiresConfirmation>();
        QuitButton quit = leave.gameObject.AddComponent<QuitButton>();
        mainMenu.OnClickMainMenu.AddPersistentCall(quit, "ExitGame");
        EventUIOptionSelect back = leave.gameObject.AddComponent<EventUIOptionSelect>();
        back.storeInPlayerAttribute = false;
        back.event_option = new EventOption();
        back.event_option.option_destinations = new[] { new EventDestination("MainMenu", "fade") };
        mainMenu.OnClickInGame.AddPersistentCall(back, "OnInvoke");
        TMPro.TextMeshPro label = leave.GetComponentInChildren<TMPro.TextMeshPro>();
        mainMenu.OnUpdateMainMenu.AddPersistentCall(label, "set_text", "Quit");
        mainMenu.OnUpdateInGame.AddPersistentCall(label, "set_text", "Main Menu");
        mainMenu.OnClickMainMenu.AddPersistentCall(menu, "AnimateClose");
        mainMenu.OnClickInGame.AddPersistentCall(menu, "AnimateClose");

        UI_Button openSettings = Scene.Button("GameSettings", panel.transform, "Settings", new Vector3(0f, -2f, 0f));
        openSettings.OnClick.AddPersistentCall(openSettings.gameObject.AddComponent<OpenSettingsMenu>(), "OpenSettings");
        UI_Button close = Scene.Button("CloseSystemMenu", panel.transform, "Close", new Vector3(0f, -3f, 0f));
        close.OnClick.AddPersistentCall(menu, "AnimateClose");
        foreach (UI_Button button in new[] { leave, openSettings, close }) Scene.FadesWithPanel(button.gameObject);

        // While the settings are up the game is paused: the system menu takes no input, the settings' buttons do.
        PauseUI pause = settingsMenu.gameObject.AddComponent<PauseUI>();
        pause.uimanager_object = root;
        pause.pauseUI = settingsMenu.bg_elements[0];
        pause.ui_elements = settingsMenu.GetComponentsInChildren<BoxCollider>(true).Select(c => c.gameObject).ToArray();

        // What the backgrounds' parallax follows; an animation would move it, and it floats on its own.
        GameObject floater = Scene.Make("ParallaxFloater", null, "ParallaxFloater");
        floater.AddComponent<ParallaxFloater>();
        floater.AddComponent<Animator>();
    }
}
