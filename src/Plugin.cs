/*
 * Binds six settings in the General section of the plugin's config when the component wakes, hands
 * that config to the settings menu, and then, once a frame, toggles the menu when the hotkey goes
 * down.
 */
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;

namespace AutoBuildingRepair;

[BepInPlugin("AutoBuildingRepair", "Auto Building Repair", "1.0.0")]
public class Plugin : BaseUnityPlugin
{
    public static ConfigEntry<bool> ModEnabled;
    public static ConfigEntry<float> RepairRadius;
    public static ConfigEntry<int> RepairInterval;
    public static ConfigEntry<bool> AllowRepairOther;
    public static ConfigEntry<bool> ShowRepairMessage;
    public static ConfigEntry<KeyCode> MenuHotkey;

    private void Awake()
    {
        ModEnabled = Config.Bind("General", nameof(ModEnabled), true, "Enable or disable auto repair mod globally.");
        RepairRadius = Config.Bind("General", nameof(RepairRadius), 20f, "Radius around crafting station to search and repair pieces.");
        RepairInterval = Config.Bind("General", nameof(RepairInterval), 0, "Interval in seconds between repairs. Set to 0 to repair only in the morning (after sleep).");
        AllowRepairOther = Config.Bind("General", nameof(AllowRepairOther), false, "Allow repairing pieces built by other players.");
        ShowRepairMessage = Config.Bind("General", nameof(ShowRepairMessage), true, "Show top-left HUD message when pieces are repaired.");
        MenuHotkey = Config.Bind("General", nameof(MenuHotkey), KeyCode.F8, "Hotkey to open this settings menu. Click to rebind.");
        AutoRepairSettingsMenu.ConfigInstance = Config;
    }

    private void Update()
    {
        // The hotkey is read from its entry every frame, so a rebind takes effect at once; while a
        // key-bind listener is active the press does not toggle the menu.
        if (Input.GetKeyDown(MenuHotkey.Value) && RepairKeyBindListener.ActiveListener == null)
            AutoRepairSettingsMenu.ToggleSettingsMenu();
    }
}
