/*
 * Tests for the auto-repair plugin's settings menu, driven the way a player would drive it. Each
 * test gets a fresh temp folder as its working directory and a host object carrying the Plugin
 * component. The tests press keys, click buttons and type into fields, and each action is followed
 * by one PlayerLoop frame. They then check the static Plugin settings, the menu's UI text and
 * colours, and the config file. Restart destroys the host and adds a new Plugin, which shows what
 * a later start reads back from disk.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace AutoBuildingRepair.Tests;

// Each test loads the plugin as BepInEx does, in a folder of its own, and runs frames as Unity does.
public class MenuJobTests : IDisposable
{
    /// <summary>
    /// Relative to the working directory, so each test's file lands inside its own temp folder.
    /// </summary>
    private const string ConfigPath = "BepInEx/config/AutoBuildingRepair.cfg";
    /// <summary>
    /// The Radius, Interval and Hotkey constants are GameObject.Find paths into the open menu; the
    /// helpers append "/Text" or "/Txt" to read the labels beneath them.
    /// </summary>
    private const string Radius = "Row_RepairRadius/InputContainer/InputBg";
    private const string Interval = "Row_RepairInterval/InputContainer/InputBg";
    private const string Hotkey = "Row_MenuHotkey/KeybindBtn";
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private GameObject _host;

    public MenuJobTests()
    {
        // This must run before Start so the plugin resolves ConfigPath inside this folder.
        Directory.SetCurrentDirectory(_folder);
        // Pins the menu language to English; the language theory overrides it before opening the
        // menu.
        PlayerPrefs.SetString("language", "English");
        Start();
    }

    public void Dispose()
    {
        // Closes the menu before destroying the host, so no menu object or rebinding listener
        // carries over into the next test.
        AutoRepairSettingsMenu.CloseMenu();
        UnityEngine.Object.Destroy(_host);
        Directory.Delete(_folder, true);
    }

    private void Start()
    {
        _host = new GameObject("BepInEx_Manager");
        _host.AddComponent<Plugin>();
    }

    private void Restart()
    {
        // Destroying and re-adding the component rebinds the static settings, which lets a test
        // check what a new start reads from the config file.
        UnityEngine.Object.Destroy(_host);
        Start();
    }

    private static void Press(KeyCode key) => PlayerLoop.RunFrame(key);

    /// <summary>
    /// Invokes the button's onClick directly, then runs one frame so the menu can update in
    /// response.
    /// </summary>
    private static void Click(string path)
    {
        GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
        PlayerLoop.RunFrame();
    }

    /// <summary>
    /// Sets the text and raises onEndEdit, the event a finished edit fires; the value is applied
    /// there, not while typing.
    /// </summary>
    private static void Type(string path, string text)
    {
        InputField field = GameObject.Find(path).GetComponent<InputField>();
        field.text = text;
        field.onEndEdit.Invoke(text);
        PlayerLoop.RunFrame();
    }

    private static string TextOf(string path) => GameObject.Find(path).GetComponent<Text>().text;

    [Fact]
    public void Start_BindsSixSettings_FromTheConfigFileWhereItExists()
    {
        // Defaults with no config file: enabled, radius 20, interval 0, repair-other off, message
        // on, hotkey F8.
        Assert.Equal((true, 20f, 0, false, true, KeyCode.F8),
            (Plugin.ModEnabled.Value, Plugin.RepairRadius.Value, Plugin.RepairInterval.Value, Plugin.AllowRepairOther.Value, Plugin.ShowRepairMessage.Value, Plugin.MenuHotkey.Value));

        Directory.CreateDirectory("BepInEx/config");
        // The file sets only three keys, so RepairInterval stays at its default of 0 after the
        // restart.
        File.WriteAllText(ConfigPath, "[General]\nModEnabled = false\nRepairRadius = 7.5\nMenuHotkey = K\n");
        Restart();

        Assert.Equal((false, 7.5f, 0, KeyCode.K), (Plugin.ModEnabled.Value, Plugin.RepairRadius.Value, Plugin.RepairInterval.Value, Plugin.MenuHotkey.Value));
    }

    [Fact]
    public void Hotkey_OpensAndClosesTheMenu_AlsoWhenRebound()
    {
        Press(KeyCode.F8);
        Assert.True(AutoRepairSettingsMenu.IsOpen);
        // K is not the bound key yet, so the menu stays open.
        Press(KeyCode.K);
        Assert.True(AutoRepairSettingsMenu.IsOpen);
        Press(KeyCode.F8);
        Assert.False(AutoRepairSettingsMenu.IsOpen);

        // Rebinding through the setting alone takes effect at once: F8 stops working and K opens
        // the menu.
        Plugin.MenuHotkey.Value = KeyCode.K;
        Press(KeyCode.F8);
        Assert.False(AutoRepairSettingsMenu.IsOpen);
        Press(KeyCode.K);
        Assert.True(AutoRepairSettingsMenu.IsOpen);
    }

    [Theory]
    [InlineData("English", "AUTO REPAIR CONFIGURATION", "ENABLED", "CLOSE & SAVE")]
    [InlineData("Russian", "НАСТРОЙКИ АВТОПОЧИНКИ", "ВКЛЮЧЕНО", "ЗАКРЫТЬ И СОХРАНИТЬ")]
    [InlineData("Ukrainian", "НАЛАШТУВАННЯ АВТОПОЧИНКИ", "УВІМКНЕНО", "ЗАКРИТИ ТА ЗБЕРЕГТИ")]
    [InlineData("Spanish", "CONFIGURACIÓN DE AUTORREPARACIÓN", "HABILITADO", "CERRAR Y GUARDAR")]
    [InlineData("German", "AUTO REPAIR CONFIGURATION", "ENABLED", "CLOSE & SAVE")]
    public void Menu_ShowsHeaderSixRowsWithTheirValuesAndCloseButton_InThePlayerPrefsLanguage(string language, string header, string enabled, string close)
    {
        PlayerPrefs.SetString("language", language);
        Plugin.RepairRadius.Value = 7.5f;
        Plugin.RepairInterval.Value = 30;
        Press(KeyCode.F8);

        Assert.Equal(header, TextOf("Header"));
        Assert.Equal(6, GameObject.Find("Content").transform.childCount);
        // Rows in order: enabled toggle, radius, interval, show-message toggle and hotkey label.
        // AllowRepairOther defaults to off, so its label is checked on the next line to differ
        // from the enabled text.
        Assert.Equal([enabled, "7.5", "30", enabled, "F8"],
            [TextOf("Row_ModEnabled/ToggleBtn/Txt"), TextOf(Radius + "/Text"), TextOf(Interval + "/Text"), TextOf("Row_ShowRepairMessage/ToggleBtn/Txt"), TextOf(Hotkey + "/Txt")]);
        Assert.NotEqual(enabled, TextOf("Row_AllowRepairOther/ToggleBtn/Txt"));
        Assert.Equal(close, TextOf("CloseTxt"));
    }

    [Fact]
    public void ToggleButton_FlipsItsSettingLabelAndColour()
    {
        Press(KeyCode.F8);

        Click("Row_ModEnabled/ToggleBtn");
        Assert.False(Plugin.ModEnabled.Value);
        Assert.Equal("DISABLED", TextOf("Row_ModEnabled/ToggleBtn/Txt"));
        // Disabled colour (0.6, 0.2, 0.2); enabled is (0.2, 0.6, 0.2).
        Assert.Equal(new Color(0.6f, 0.2f, 0.2f, 1f), GameObject.Find("Row_ModEnabled/ToggleBtn").GetComponent<Image>().color);

        Click("Row_ModEnabled/ToggleBtn");
        Assert.True(Plugin.ModEnabled.Value);
        Assert.Equal("ENABLED", TextOf("Row_ModEnabled/ToggleBtn/Txt"));
        Assert.Equal(new Color(0.2f, 0.6f, 0.2f, 1f), GameObject.Find("Row_ModEnabled/ToggleBtn").GetComponent<Image>().color);
    }

    [Fact]
    public void NumberField_SetsFloatAndIntSettings_ANegativeNumberBecomesZero()
    {
        Press(KeyCode.F8);

        Type(Radius, "12.5");
        Type(Interval, "45");
        Assert.Equal((12.5f, 45), (Plugin.RepairRadius.Value, Plugin.RepairInterval.Value));

        // A negative entry is clamped to 0 for both the float and the int setting, not rejected.
        Type(Radius, "-3");
        Type(Interval, "-30");
        Assert.Equal((0f, 0), (Plugin.RepairRadius.Value, Plugin.RepairInterval.Value));
    }

    [Theory]
    [InlineData(Radius, "abc", "20")]
    [InlineData(Radius, "", "20")]
    [InlineData(Interval, "2.5", "0")]
    [InlineData(Interval, "", "0")]
    public void NumberField_RefusesTextThatIsNotANumber_AndShowsTheCurrentValueAgain(string field, string typed, string current)
    {
        Press(KeyCode.F8);

        Type(field, typed);

        Assert.Equal((20f, 0), (Plugin.RepairRadius.Value, Plugin.RepairInterval.Value));
        // After a refusal the field's text goes back to the current value, not the typed text.
        Assert.Equal(current, TextOf(field + "/Text"));
    }

    [Fact]
    public void Steppers_AddOrTakeOne_NeverBelowZero()
    {
        Press(KeyCode.F8);

        Click("Row_RepairRadius/InputContainer/StepperCol/UpBtn");
        Assert.Equal(21f, Plugin.RepairRadius.Value);
        Assert.Equal("21", TextOf(Radius + "/Text"));

        // Traced: 2.34 plus one is 3.34, but 3.3 is expected, so the stepper's result is rounded
        // to one decimal place.
        Type(Radius, "2.34");
        Click("Row_RepairRadius/InputContainer/StepperCol/UpBtn");
        Assert.Equal(3.3f, Plugin.RepairRadius.Value);

        // The interval is already 0, so the down step stays at 0.
        Click("Row_RepairInterval/InputContainer/StepperCol/DownBtn");
        Assert.Equal(0, Plugin.RepairInterval.Value);
        Click("Row_RepairInterval/InputContainer/StepperCol/UpBtn");
        Assert.Equal(1, Plugin.RepairInterval.Value);
        Assert.Equal("1", TextOf(Interval + "/Text"));
    }

    [Fact]
    public void HotkeyButton_RebindsToTheNextKey_ShowsItAndSavesItAtOnce()
    {
        Press(KeyCode.F8);

        Click(Hotkey);
        Assert.Equal("[ PRESS ANY KEY ]", TextOf(Hotkey + "/Txt"));
        Press(KeyCode.K);

        Assert.Equal(KeyCode.K, Plugin.MenuHotkey.Value);
        Assert.Equal("K", TextOf(Hotkey + "/Txt"));
        // The file is written here, while the menu is still open, whereas other changes wait for
        // Close & Save.
        Assert.Contains("MenuHotkey = K", File.ReadAllText(ConfigPath));
        Assert.True(AutoRepairSettingsMenu.IsOpen);
        Press(KeyCode.K);
        Assert.False(AutoRepairSettingsMenu.IsOpen);
    }

    [Fact]
    public void Rebinding_IsCancelledByEscapeOrByClosingTheMenu_AndTheHotkeyWorksAfterwards()
    {
        Press(KeyCode.F8);

        Click(Hotkey);
        // Escape cancels rebinding and keeps F8.
        Press(KeyCode.Escape);
        Assert.Equal(KeyCode.F8, Plugin.MenuHotkey.Value);
        Assert.Equal("F8", TextOf(Hotkey + "/Txt"));
        Assert.True(AutoRepairSettingsMenu.IsOpen);

        Click(Hotkey);
        // Pressing the current key during rebinding neither closes the menu nor changes the shown
        // binding.
        Press(KeyCode.F8);
        Assert.True(AutoRepairSettingsMenu.IsOpen);
        Assert.Equal("F8", TextOf(Hotkey + "/Txt"));

        Click(Hotkey);
        Click("CloseBtn");
        // Closing the menu clears the active listener, so F8 opens the menu again afterwards.
        Assert.Null(RepairKeyBindListener.ActiveListener);
        Press(KeyCode.F8);
        Assert.True(AutoRepairSettingsMenu.IsOpen);
    }

    [Fact]
    public void ResetButton_RestoresTheDefaultAndRefreshesTheRow_ItsTooltipNamesTheDefault()
    {
        Press(KeyCode.F8);
        Type(Radius, "5");
        Click("Row_ModEnabled/ToggleBtn");
        // The hotkey is changed through the setting rather than the UI, yet its reset button still
        // restores F8.
        Plugin.MenuHotkey.Value = KeyCode.K;

        Click("Row_RepairRadius/ResetBtn");
        Click("Row_ModEnabled/ResetBtn");
        Click("Row_MenuHotkey/ResetBtn");

        Assert.Equal((20f, true, KeyCode.F8), (Plugin.RepairRadius.Value, Plugin.ModEnabled.Value, Plugin.MenuHotkey.Value));
        Assert.Equal(["20", "ENABLED", "F8"], [TextOf(Radius + "/Text"), TextOf("Row_ModEnabled/ToggleBtn/Txt"), TextOf(Hotkey + "/Txt")]);

        PlayerLoop.Hover(GameObject.Find("Row_RepairRadius/ResetBtn"));
        Assert.Equal("Reset to default: 20", TextOf("TooltipText"));
    }

    [Fact]
    public void Tooltip_ShowsOverARow_FollowsTheMouseInsideTheScreen_AndHidesOnExitAndClose()
    {
        Press(KeyCode.F8);
        PlayerLoop.Hover(GameObject.Find("Row_RepairRadius"));
        Assert.Equal("Radius around crafting station to search and repair pieces.", TextOf("TooltipText"));

        Input.mousePosition = new Vector3(960f, 540f);
        PlayerLoop.RunFrame();
        // With the cursor at (960, 540) the panel is expected at (15, -15).
        Assert.Equal(new Vector2(15f, -15f), ((RectTransform)GameObject.Find("TooltipPanel").transform).anchoredPosition);
        Input.mousePosition = new Vector3(1915f, 5f);
        PlayerLoop.RunFrame();
        // Near the bottom-right corner the panel no longer follows the cursor and is kept inside
        // the screen at the expected (960 - 360, -540 + 75).
        Assert.Equal(new Vector2(960f - 360f, -540f + 75f), ((RectTransform)GameObject.Find("TooltipPanel").transform).anchoredPosition);

        // Hovering nothing removes the tooltip panel entirely, not just hides it.
        PlayerLoop.Hover(null);
        Assert.Null(GameObject.Find("TooltipPanel"));

        PlayerLoop.Hover(GameObject.Find("Row_RepairRadius"));
        // Closing the menu while a row is hovered also removes the tooltip.
        Press(KeyCode.F8);
        Assert.Null(GameObject.Find("TooltipPanel"));
    }

    [Fact]
    public void CloseAndSave_WritesEverySetting_AndTheNextStartReadsThemBack()
    {
        Press(KeyCode.F8);
        Click("Row_ModEnabled/ToggleBtn");
        Type(Radius, "7.5");
        Type(Interval, "60");
        Click("Row_AllowRepairOther/ToggleBtn");
        Click("Row_ShowRepairMessage/ToggleBtn");
        Plugin.MenuHotkey.Value = KeyCode.K;
        // No file exists yet, so none of these changes has been written before Close & Save.
        Assert.False(File.Exists(ConfigPath));

        Click("CloseBtn");
        Assert.False(AutoRepairSettingsMenu.IsOpen);

        Restart();
        // Every value reads back as set, which shows all six settings were written on close.
        Assert.Equal((false, 7.5f, 60, true, false, KeyCode.K),
            (Plugin.ModEnabled.Value, Plugin.RepairRadius.Value, Plugin.RepairInterval.Value, Plugin.AllowRepairOther.Value, Plugin.ShowRepairMessage.Value, Plugin.MenuHotkey.Value));
    }
}
