/*
 * Builds and tears down a Unity UI overlay that edits BepInEx config entries at runtime, plus the
 * hover tooltip panel that goes with it. OpenMenu creates the whole object tree under one canvas:
 * a centred panel, a scrolling list of rows (one per entry, built by GenerateConfigRows and
 * AddConfigRow) and a close button that saves the config file. Each row gets a control chosen by
 * the entry's setting type, and that control returns an action that redraws it from the stored
 * value. The reset button calls that action after restoring the default. The static fields hold
 * the canvas and tooltip between calls, so only one menu exists at a time and CloseMenu must run
 * before another can open.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BepInEx.Configuration;
using UnityEngine;

namespace AutoBuildingRepair;

public static class AutoRepairSettingsMenu
{
    /// <summary>
    /// Must be assigned before the close button is pressed for the config file to be written; when
    /// it is null, closing still works but nothing is saved.
    /// </summary>
    public static ConfigFile ConfigInstance;
    /// <summary>
    /// Root of every object the menu creates. Non-null exactly while the menu is open, so
    /// destroying it removes the whole menu in one call.
    /// </summary>
    private static GameObject _settingsCanvas;

    public static bool IsOpen => _settingsCanvas != null;

    /// <summary>
    /// Cleared each time the menu opens so actions holding controls from a previously destroyed
    /// menu do not pile up.
    /// </summary>
    private static readonly List<Action> _uiRefreshCallbacks = [];

    public static void ToggleSettingsMenu()
    {
        if (_settingsCanvas == null) OpenMenu();
        else CloseMenu();
    }

    public static void OpenMenu()
    {
        // Opening while already open is a no-op, so repeated calls never stack a second canvas.
        if (_settingsCanvas != null) return;
        _uiRefreshCallbacks.Clear();

        // Layer 5 is Unity's built-in UI layer; MakeRect and MakeText put every child on the same
        // layer.
        _settingsCanvas = new GameObject("AutoRepairSettingsCanvas");
        _settingsCanvas.layer = 5;
        // Keeps the menu alive across scene loads. It is removed only by CloseMenu.
        UnityEngine.Object.DontDestroyOnLoad(_settingsCanvas);

        var canvas = _settingsCanvas.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // A high sorting order draws this overlay above overlay canvases with a lower order.
        canvas.sortingOrder = 10000;

        _settingsCanvas.AddComponent<UnityEngine.UI.CanvasScaler>();
        _settingsCanvas.AddComponent<UnityEngine.UI.GraphicRaycaster>();

        GameObject panel = MakeRect("Background", _settingsCanvas.transform, new Color(0.06f, 0.06f, 0.07f, 0.98f));
        // Equal centre anchors make the size absolute: a fixed 680 by 430 panel at the screen
        // centre.
        SetRect(panel, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(680f, 430f), Vector2.zero);

        UnityEngine.UI.Outline panelOutline = panel.AddComponent<UnityEngine.UI.Outline>();
        panelOutline.effectColor = new Color(0.3f, 0.3f, 0.3f, 1f);
        panelOutline.effectDistance = new Vector2(2f, -2f);

        string title = LocalizationHelper.T("AUTO REPAIR CONFIGURATION", "НАСТРОЙКИ АВТОПОЧИНКИ", "НАЛАШТУВАННЯ АВТОПОЧИНКИ", "CONFIGURACIÓN DE AUTORREPARACIÓN");
        UnityEngine.UI.Text header = MakeText("Header", panel.transform, title, 20, new Color(1f, 0.72f, 0.15f), FontStyle.Bold);
        // Anchors from 0.88 to 1 give the header the top 12% of the panel height, shifted down 4
        // units.
        SetRect(header.gameObject, new Vector2(0f, 0.88f), new Vector2(1f, 1f), Vector2.zero, new Vector2(0, -4));

        GameObject scrollArea = MakeRect("ScrollArea", panel.transform, new Color(0f, 0f, 0f, 0.5f));
        // The list fills the band from 16% to 88% of the panel height with 3% side margins; the
        // bottom 16% is left for the close button.
        SetRect(scrollArea, new Vector2(0.03f, 0.16f), new Vector2(0.97f, 0.88f), Vector2.zero, Vector2.zero);

        GameObject viewport = MakeRect("Viewport", scrollArea.transform, Color.clear);
        SetRect(viewport, Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero);
        // RectMask2D clips rows that scroll outside the viewport.
        viewport.AddComponent<UnityEngine.UI.RectMask2D>();

        GameObject content = MakeRect("Content", viewport.transform, Color.clear);
        RectTransform contentRT = content.GetComponent<RectTransform>();
        contentRT.anchorMin = new Vector2(0f, 1f);
        contentRT.anchorMax = new Vector2(1f, 1f);
        // Anchoring and pivoting the content at the top edge makes the size fitter grow it
        // downward, so the first row stays at the top and scrolling starts there.
        contentRT.pivot = new Vector2(0.5f, 1f);
        contentRT.sizeDelta = Vector2.zero;

        UnityEngine.UI.VerticalLayoutGroup layout = content.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
        layout.childControlHeight = true;
        layout.childControlWidth = true;
        layout.childForceExpandHeight = false;
        layout.childForceExpandWidth = true;
        layout.spacing = 5f;
        layout.padding = new RectOffset(10, 10, 6, 6);

        UnityEngine.UI.ContentSizeFitter sizeFitter = content.AddComponent<UnityEngine.UI.ContentSizeFitter>();
        // Vertical PreferredSize sets the content height to the sum of its rows, spacing and
        // padding, which gives ScrollRect its scroll range.
        sizeFitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;

        UnityEngine.UI.ScrollRect scrollRect = scrollArea.AddComponent<UnityEngine.UI.ScrollRect>();
        scrollRect.content = contentRT;
        scrollRect.viewport = viewport.GetComponent<RectTransform>();
        scrollRect.horizontal = false;
        scrollRect.vertical = true;
        scrollRect.scrollSensitivity = 40f;

        // Rows are built after the layout components exist, so each row is laid out by the
        // vertical group as soon as it is added.
        GenerateConfigRows(content.transform);

        GameObject closeBtn = MakeRect("CloseBtn", panel.transform, new Color(0.75f, 0.2f, 0.2f, 1f));
        // A 280 by 40 button anchored at the bottom centre, lifted 32 units so it sits in the
        // strip below the scroll area.
        SetRect(closeBtn, new Vector2(0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(280f, 40f), new Vector2(0, 32f));
        string closeLabel = LocalizationHelper.T("CLOSE & SAVE", "ЗАКРЫТЬ И СОХРАНИТЬ", "ЗАКРИТИ ТА ЗБЕРЕГТИ", "CERRAR Y GUARDAR");
        MakeText("CloseTxt", closeBtn.transform, closeLabel, 15, Color.white, FontStyle.Bold);
        UnityEngine.UI.Button closeButton = closeBtn.AddComponent<UnityEngine.UI.Button>();
        closeButton.onClick.AddListener(() =>
        {
            // Saves before closing, so edits made in the rows reach the file only through this
            // button.
            ConfigInstance?.Save();
            CloseMenu();
        });

        // Created last so the tooltip is the canvas's last child and draws on top of the panel.
        CreateTooltipUI(_settingsCanvas.transform);
    }

    public static void CloseMenu()
    {
        // Hidden first, while the tooltip object still exists.
        HideTooltip();
        if (_settingsCanvas != null)
        {
            // Destroy is deferred to the end of the frame, so the field is cleared at once to let
            // IsOpen report false and OpenMenu build a new canvas right away. The tooltip is a
            // child of the canvas and goes with it.
            UnityEngine.Object.Destroy(_settingsCanvas);
            _settingsCanvas = null;
        }
    }

    private static void GenerateConfigRows(Transform parent)
    {
        // Each call adds one row, and rows appear in call order. The four strings per text are
        // passed to LocalizationHelper.T in the same order every time.
        AddConfigRow(parent, Plugin.ModEnabled,
            LocalizationHelper.T("Mod Enabled", "Включение мода", "Увімкнення моду", "Mod Habilitado"),
            LocalizationHelper.T("Enable or disable auto repair mod globally.", "Глобальное включение или выключение мода автопочинки.", "Глобальне увімкнення або вимкнення моду автопочинки.", "Habilita o deshabilita el mod de autorreparación globalmente."));

        AddConfigRow(parent, Plugin.RepairRadius,
            LocalizationHelper.T("Repair Radius (m)", "Радиус починки (м)", "Радіус починки (м)", "Radio de Reparación (m)"),
            LocalizationHelper.T("Radius around crafting station to search and repair pieces.", "Радиус вокруг верстака для поиска и починки построек.", "Радіус навколо верстака для пошуку та лагодження споруд.", "Radio alrededor del banco de trabajo para buscar y reparar piezas."));

        AddConfigRow(parent, Plugin.RepairInterval,
            LocalizationHelper.T("Repair Interval (0 = Morning)", "Интервал починки (0 = Утром)", "Інтервал починки (0 = Вранці)", "Intervalo (0 = Mañana)"),
            LocalizationHelper.T("Interval in seconds between repairs. Set to 0 to repair only in the morning (after sleep).", "Интервал в секундах между циклами автопочинки. Установите 0 для починки только утром при пробуждении ото сна.", "Інтервал у секундах між циклами автопочинки. Встановіть 0 для лагодження лише вранці після сну.", "Intervalo en segundos. Establece en 0 para reparar solo por la mañana al despertar."));

        AddConfigRow(parent, Plugin.AllowRepairOther,
            LocalizationHelper.T("Repair Other Players' Pieces", "Чинить чужие постройки", "Лагодити чужі споруди", "Reparar Piezas Ajenas"),
            LocalizationHelper.T("Allow repairing pieces built by other players.", "Разрешить верстаку чинить постройки других игроков.", "Дозволити верстаку лагодити споруди інших гравців.", "Permitir reparar piezas construidas por otros jugadores."));

        AddConfigRow(parent, Plugin.ShowRepairMessage,
            LocalizationHelper.T("HUD Notifications", "Уведомления на экране", "Сповіщення на екрані", "Notificaciones en Pantalla"),
            LocalizationHelper.T("Show top-left HUD message when pieces are repaired.", "Показывать уведомление в углу экрана при починке построек.", "Показувати сповіщення в кутку екрана під час лагодження споруд.", "Mostrar mensaje en la interfaz cuando se reparen piezas."));

        AddConfigRow(parent, Plugin.MenuHotkey,
            LocalizationHelper.T("Settings Menu Hotkey", "Горячая клавиша меню", "Гаряча клавіша меню", "Tecla de Menú de Ajustes"),
            LocalizationHelper.T("Hotkey to open this settings menu. Click to rebind.", "Горячая клавиша для открытия данного меню настроек. Нажмите для смены.", "Гаряча клавіша для відкриття цього меню налаштувань. Натисніть для зміни.", "Tecla rápida para abrir este menú de configuración. Haz clic para reasignar."));
    }

    private static void AddConfigRow(Transform parent, ConfigEntryBase entry, string localizedLabel, string localizedTooltip)
    {
        // The row name includes the entry key, so rows can be told apart in the hierarchy. The
        // faint white tint marks each row band.
        GameObject row = MakeRect("Row_" + entry.Definition.Key, parent, new Color(1f, 1f, 1f, 0.06f));
        UnityEngine.UI.LayoutElement le = row.AddComponent<UnityEngine.UI.LayoutElement>();
        le.minHeight = 44f;
        // Fixed 44-unit height, because the parent vertical group controls child heights without
        // force-expanding them.
        le.preferredHeight = 44f;

        // An empty tooltip adds no trigger component, so such a row has no hover text.
        if (!string.IsNullOrEmpty(localizedTooltip))
        {
            RepairTooltipTrigger trigger = row.AddComponent<RepairTooltipTrigger>();
            trigger.Description = localizedTooltip;
        }

        // Children are laid out left to right: label, value control, reset button.
        UnityEngine.UI.HorizontalLayoutGroup hlg = row.AddComponent<UnityEngine.UI.HorizontalLayoutGroup>();
        hlg.childControlWidth = true;
        hlg.childControlHeight = true;
        hlg.childForceExpandWidth = false;
        hlg.childForceExpandHeight = true;
        hlg.spacing = 10f;
        hlg.padding = new RectOffset(15, 15, 5, 5);

        UnityEngine.UI.Text labelTxt = MakeText("Label", row.transform, localizedLabel, 15, Color.white, FontStyle.Normal);
        labelTxt.alignment = TextAnchor.MiddleLeft;
        UnityEngine.UI.LayoutElement labelLe = labelTxt.gameObject.AddComponent<UnityEngine.UI.LayoutElement>();
        // Flexible width 1 makes the label take all width the fixed-width controls leave over.
        labelLe.flexibleWidth = 1f;

        Action refreshAction = null;

        // The control is chosen by the entry's runtime setting type. A type not listed here gets
        // only a label and reset button, and refreshAction stays null.
        if (entry.SettingType == typeof(bool))
        {
            // The cast holds because SettingType was just checked to be bool.
            refreshAction = CreateBoolToggle(row.transform, (ConfigEntry<bool>)entry);
        }
        else if (entry.SettingType == typeof(KeyCode))
        {
            refreshAction = CreateKeybindButton(row.transform, entry);
        }
        else if (entry.SettingType == typeof(float) || entry.SettingType == typeof(int))
        {
            refreshAction = CreateInputField(row.transform, entry);
        }

        if (refreshAction != null) _uiRefreshCallbacks.Add(refreshAction);
        // Reset is added for every row, even when no control could refresh after it.
        CreateResetButton(row.transform, entry, refreshAction);
    }

    private static Action CreateBoolToggle(Transform parent, ConfigEntry<bool> entry)
    {
        // Green for true, red for false. The same pair is applied again in updateUI.
        GameObject btnGo = MakeRect("ToggleBtn", parent, entry.Value ? new Color(0.2f, 0.6f, 0.2f, 1f) : new Color(0.6f, 0.2f, 0.2f, 1f));
        UnityEngine.UI.LayoutElement btnLe = btnGo.AddComponent<UnityEngine.UI.LayoutElement>();
        btnLe.minWidth = 180f;
        btnLe.preferredWidth = 180f;
        // Fixed 180-unit width, shared by the other controls, so value controls line up across
        // rows.
        btnLe.flexibleWidth = 0f;

        string onStr = LocalizationHelper.T("ENABLED", "ВКЛЮЧЕНО", "УВІМКНЕНО", "HABILITADO");
        string offStr = LocalizationHelper.T("DISABLED", "ВЫКЛЮЧЕНО", "ВИМКНЕНО", "DESACTIVADO");

        UnityEngine.UI.Text txt = MakeText("Txt", btnGo.transform, entry.Value ? onStr : offStr, 14, Color.white, FontStyle.Bold);

        UnityEngine.UI.Button btn = btnGo.AddComponent<UnityEngine.UI.Button>();
        // Reads entry.Value again on each call, so it shows whatever is stored: the toggled value
        // after a click, or the default after a reset.
        Action updateUI = () =>
        {
            btnGo.GetComponent<UnityEngine.UI.Image>().color = entry.Value ? new Color(0.2f, 0.6f, 0.2f, 1f) : new Color(0.6f, 0.2f, 0.2f, 1f);
            txt.text = entry.Value ? onStr : offStr;
        };
        btn.onClick.AddListener(() =>
        {
            // Flips the stored bool, then redraws. Without the redraw the button would keep the
            // old colour and label.
            entry.Value = !entry.Value;
            updateUI();
        });
        return updateUI;
    }

    private static Action CreateKeybindButton(Transform parent, ConfigEntryBase entry)
    {
        GameObject btnGo = MakeRect("KeybindBtn", parent, new Color(0.2f, 0.25f, 0.35f, 1f));
        UnityEngine.UI.LayoutElement btnLe = btnGo.AddComponent<UnityEngine.UI.LayoutElement>();
        btnLe.minWidth = 180f;
        btnLe.preferredWidth = 180f;
        btnLe.flexibleWidth = 0f;

        UnityEngine.UI.Image btnImage = btnGo.GetComponent<UnityEngine.UI.Image>();
        // Shows the stored value in upper case, or "NONE" when the boxed value is null.
        UnityEngine.UI.Text txt = MakeText("Txt", btnGo.transform, entry.BoxedValue?.ToString().ToUpper() ?? "NONE", 14, Color.white, FontStyle.Bold);

        UnityEngine.UI.Button btn = btnGo.AddComponent<UnityEngine.UI.Button>();
        // The listener is handed the entry, label, image and redraw action on click.
        RepairKeyBindListener listener = btnGo.AddComponent<RepairKeyBindListener>();

        Action updateUI = () =>
        {
            txt.text = entry.BoxedValue?.ToString().ToUpper() ?? "NONE";
            txt.color = Color.white;
            // Restores the label colour and the button colour to the values set when the button
            // was built.
            btnImage.color = new Color(0.2f, 0.25f, 0.35f, 1f);
        };

        btn.onClick.AddListener(() => listener.StartListening(entry, txt, btnImage, updateUI));
        return updateUI;
    }



    private static Action CreateInputField(Transform parent, ConfigEntryBase entry)
    {
        GameObject inputContainer = MakeRect("InputContainer", parent, Color.clear);
        UnityEngine.UI.LayoutElement containerLe = inputContainer.AddComponent<UnityEngine.UI.LayoutElement>();
        containerLe.minWidth = 180f;
        containerLe.preferredWidth = 180f;
        containerLe.flexibleWidth = 0f;

        // Splits the 180-unit cell between the text box (flexible) and a 24-unit stepper column.
        UnityEngine.UI.HorizontalLayoutGroup hlg = inputContainer.AddComponent<UnityEngine.UI.HorizontalLayoutGroup>();
        hlg.childControlWidth = true;
        hlg.childControlHeight = true;
        hlg.childForceExpandWidth = false;
        hlg.childForceExpandHeight = true;
        hlg.spacing = 3f;

        GameObject inputBg = MakeRect("InputBg", inputContainer.transform, new Color(0.12f, 0.12f, 0.14f, 1f));
        UnityEngine.UI.Outline bgOutline = inputBg.AddComponent<UnityEngine.UI.Outline>();
        bgOutline.effectColor = new Color(0.25f, 0.25f, 0.25f, 0.8f);
        bgOutline.effectDistance = new Vector2(1f, -1f);
        UnityEngine.UI.LayoutElement bgLe = inputBg.AddComponent<UnityEngine.UI.LayoutElement>();
        bgLe.flexibleWidth = 1f;

        // A null value shows as an empty box.
        string currentValStr = entry.BoxedValue?.ToString() ?? "";
        UnityEngine.UI.Text txt = MakeText("Text", inputBg.transform, currentValStr, 14, Color.white, FontStyle.Normal);
        txt.alignment = TextAnchor.MiddleCenter;

        UnityEngine.UI.InputField inputField = inputBg.AddComponent<UnityEngine.UI.InputField>();
        // The InputField draws through this Text child, and its text is seeded from the current
        // value.
        inputField.textComponent = txt;
        inputField.text = currentValStr;

        // Runs when editing ends. Parsed values below zero are clamped, so "-3" stores 0. Text
        // that does not parse, or an entry that is neither int nor float, puts the box back to the
        // stored value.
        inputField.onEndEdit.AddListener(val =>
        {
            // int parsing uses the default culture, while float parsing uses NumberStyles.Any with
            // the invariant culture, so "1.5" parses the same on every locale.
            if (entry.SettingType == typeof(int) && int.TryParse(val, out int iVal))
                entry.BoxedValue = Mathf.Max(0, iVal);
            else if (entry.SettingType == typeof(float) && float.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out float fVal))
                entry.BoxedValue = Mathf.Max(0f, fVal);
            else
                inputField.text = entry.BoxedValue?.ToString() ?? "";
        });

        GameObject stepperCol = MakeRect("StepperCol", inputContainer.transform, Color.clear);
        UnityEngine.UI.LayoutElement stepperLe = stepperCol.AddComponent<UnityEngine.UI.LayoutElement>();
        stepperLe.minWidth = 24f;
        stepperLe.preferredWidth = 24f;
        stepperLe.flexibleWidth = 0f;
        UnityEngine.UI.VerticalLayoutGroup vlg = stepperCol.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
        vlg.childControlWidth = true;
        vlg.childControlHeight = true;
        vlg.childForceExpandWidth = true;
        // Both children are force-expanded, so the two stepper buttons split the column height
        // evenly.
        vlg.childForceExpandHeight = true;
        vlg.spacing = 2f;

        GameObject upBtn = MakeRect("UpBtn", stepperCol.transform, new Color(0.22f, 0.22f, 0.22f, 0.95f));
        UnityEngine.UI.Text upTxt = MakeText("UpTxt", upBtn.transform, "▲", 8, Color.white, FontStyle.Normal);
        upTxt.alignment = TextAnchor.MiddleCenter;
        UnityEngine.UI.Button upButton = upBtn.AddComponent<UnityEngine.UI.Button>();
        // Up and down pass +1 and -1 as the step direction.
        upButton.onClick.AddListener(() => StepValue(entry, inputField, 1f));

        GameObject downBtn = MakeRect("DownBtn", stepperCol.transform, new Color(0.22f, 0.22f, 0.22f, 0.95f));
        UnityEngine.UI.Text downTxt = MakeText("DownTxt", downBtn.transform, "▼", 8, Color.white, FontStyle.Normal);
        downTxt.alignment = TextAnchor.MiddleCenter;
        UnityEngine.UI.Button downButton = downBtn.AddComponent<UnityEngine.UI.Button>();
        downButton.onClick.AddListener(() => StepValue(entry, inputField, -1f));

        // Refresh action: rewrites the box from the stored value, used after a reset.
        return () => { inputField.text = entry.BoxedValue?.ToString() ?? ""; };
    }

    /// <summary>
    /// Adds dir to the stored value, clamps at zero, and writes the result back to both the entry
    /// and the text box. Other setting types are left unchanged.
    /// </summary>
    private static void StepValue(ConfigEntryBase entry, UnityEngine.UI.InputField inputField, float dir)
    {
        if (entry.SettingType == typeof(float))
        {
            float cur = (float)entry.BoxedValue;
            // Rounded to one decimal before clamping. Example: 2.5 up gives 3.5, and 0.5 down
            // gives -0.5, which clamps to 0.
            float newVal = Mathf.Max(0f, (float)Math.Round(cur + dir, 1));
            entry.BoxedValue = newVal;
            // Invariant formatting keeps a '.' decimal point, matching how onEndEdit parses
            // floats.
            inputField.text = newVal.ToString(CultureInfo.InvariantCulture);
        }
        else if (entry.SettingType == typeof(int))
        {
            int cur = (int)entry.BoxedValue;
            // Example: 0 down gives -1, which Mathf.Max turns back into 0.
            int newVal = Mathf.Max(0, cur + (int)dir);
            entry.BoxedValue = newVal;
            inputField.text = newVal.ToString();
        }
    }



    private static void CreateResetButton(Transform parent, ConfigEntryBase entry, Action refreshAction)
    {
        GameObject btnGo = MakeRect("ResetBtn", parent, new Color(0.18f, 0.45f, 0.85f, 1f));
        UnityEngine.UI.LayoutElement btnLe = btnGo.AddComponent<UnityEngine.UI.LayoutElement>();
        btnLe.minWidth = 34f;
        btnLe.preferredWidth = 34f;
        btnLe.minHeight = 34f;
        btnLe.preferredHeight = 34f;
        // A 34 by 34 square that does not grow.
        btnLe.flexibleWidth = 0f;

        UnityEngine.UI.Text arrowTxt = MakeText("ArrowTxt", btnGo.transform, "↺", 16, Color.white, FontStyle.Bold);
        arrowTxt.alignment = TextAnchor.MiddleCenter;

        RepairTooltipTrigger trigger = btnGo.AddComponent<RepairTooltipTrigger>();
        // The default value is formatted into the tooltip once, when the button is built.
        trigger.Description = LocalizationHelper.T($"Reset to default: {entry.DefaultValue}", $"Сбросить на значение по умолчанию: {entry.DefaultValue}", $"Скинути на стандартне значення: {entry.DefaultValue}", $"Restablecer al valor predeterminado: {entry.DefaultValue}");

        UnityEngine.UI.Button btn = btnGo.AddComponent<UnityEngine.UI.Button>();
        btn.onClick.AddListener(() =>
        {
            // Assigns the default through BoxedValue, then redraws the row's control. With a null
            // refreshAction the value still resets but the control keeps showing the old one.
            entry.BoxedValue = entry.DefaultValue;
            refreshAction?.Invoke();
        });
    }

    /// <summary>
    /// Tooltip panel and its text, built by CreateTooltipUI on each open. Both are children of the
    /// menu canvas.
    /// </summary>
    private static GameObject _tooltipGO;
    private static UnityEngine.UI.Text _tooltipText;

    private static void CreateTooltipUI(Transform parent)
    {
        _tooltipGO = MakeRect("TooltipPanel", parent, new Color(0.08f, 0.08f, 0.08f, 0.95f));
        // Starts hidden until ShowTooltip is called.
        _tooltipGO.SetActive(false);

        RectTransform rt = _tooltipGO.GetComponent<RectTransform>();
        // A top-left pivot makes any position given to the panel become its top-left corner.
        rt.pivot = new Vector2(0f, 1f);

        UnityEngine.UI.Outline outline = _tooltipGO.AddComponent<UnityEngine.UI.Outline>();
        outline.effectColor = new Color(0.4f, 0.4f, 0.4f, 0.9f);
        outline.effectDistance = new Vector2(1f, -1f);

        UnityEngine.UI.VerticalLayoutGroup vlg = _tooltipGO.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
        vlg.padding = new RectOffset(12, 12, 10, 10);

        UnityEngine.UI.ContentSizeFitter csf = _tooltipGO.AddComponent<UnityEngine.UI.ContentSizeFitter>();
        csf.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
        // The fitter sizes the panel to its preferred size: width from the 360-unit LayoutElement
        // below, height from the vertical group wrapping the text plus padding.
        csf.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;

        UnityEngine.UI.LayoutElement tooltipLe = _tooltipGO.AddComponent<UnityEngine.UI.LayoutElement>();
        tooltipLe.preferredWidth = 360f;

        _tooltipText = MakeText("TooltipText", _tooltipGO.transform, "", 14, new Color(0.9f, 0.9f, 0.9f, 1f), FontStyle.Normal);
        _tooltipText.alignment = TextAnchor.MiddleLeft;
        // Wrapping inside the 360-unit width makes long descriptions grow downward rather than
        // sideways.
        _tooltipText.horizontalOverflow = UnityEngine.HorizontalWrapMode.Wrap;

        _tooltipGO.AddComponent<RepairTooltipFollower>();
    }

    /// <summary>
    /// Does nothing before the tooltip UI exists, or after the canvas holding it is destroyed,
    /// since Unity objects then compare equal to null.
    /// </summary>
    public static void ShowTooltip(string text)
    {
        if (_tooltipGO == null || _tooltipText == null) return;
        _tooltipText.text = text;
        _tooltipGO.SetActive(true);
        // Moving it to the last sibling draws it over the panel and the other canvas children.
        _tooltipGO.transform.SetAsLastSibling();
    }

    public static void HideTooltip()
    {
        if (_tooltipGO != null) _tooltipGO.SetActive(false);
    }

    /// <summary>
    /// Shared builder for every panel, row and button. Adding an Image also brings a RectTransform,
    /// which SetRect and the layout code rely on.
    /// </summary>
    public static GameObject MakeRect(string name, Transform parent, Color color)
    {
        GameObject go = new GameObject(name);
        go.layer = 5;
        // Passing false keeps local position, rotation and scale, rather than the world values,
        // when the object is parented under a UI transform.
        go.transform.SetParent(parent, false);
        // Color.clear gives an invisible Image, used for pure containers.
        go.AddComponent<UnityEngine.UI.Image>().color = color;
        return go;
    }

    public static UnityEngine.UI.Text MakeText(string name, Transform parent, string text, int size, Color color, FontStyle style = FontStyle.Normal)
    {
        GameObject go = new GameObject(name);
        go.layer = 5;
        go.transform.SetParent(parent, false);
        UnityEngine.UI.Text txt = go.AddComponent<UnityEngine.UI.Text>();
        txt.text = text;
        // Looks the font up again on every call.
        txt.font = GetValheimFont();
        txt.fontSize = size;
        txt.color = color;
        txt.fontStyle = style;
        // Centred by default; callers that need another alignment set it after this returns.
        txt.alignment = TextAnchor.MiddleCenter;

        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        // Stretches the text over its whole parent. Layout groups that control child size override
        // this.
        rt.anchoredPosition = Vector2.zero;
        return txt;
    }

    /// <summary>
    /// With equal min and max anchors, size is an absolute width and height. With spread anchors, a
    /// zero size fills the anchored area exactly.
    /// </summary>
    public static void SetRect(GameObject go, Vector2 min, Vector2 max, Vector2 size, Vector2 pos)
    {
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchorMin = min;
        rt.anchorMax = max;
        rt.sizeDelta = size;
        rt.anchoredPosition = pos;
    }

    public static Font GetValheimFont()
    {
        // Searches every loaded Font for a name containing "Averia" and returns the first match.
        // The built-in Arial is returned when none is found.
        Font[] fonts = UnityEngine.Object.FindObjectsByType<Font>(FindObjectsSortMode.None);
        foreach (Font f in fonts)
        {
            if (f != null && f.name.Contains("Averia")) return f;
        }
        return Resources.GetBuiltinResource<Font>("Arial.ttf");
    }
}
