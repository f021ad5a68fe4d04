/*
 * Three UI behaviours for a settings menu: a hover trigger that asks the menu to show or hide its
 * shared tooltip, a follower that keeps that tooltip beside the mouse inside its parent's rect,
 * and a key-binding listener that captures the next key press into a config entry. Only one
 * listener captures at a time, tracked by the static ActiveListener, and starting another cancels
 * the previous one. A captured key is stored, the config is saved and the completion callback
 * runs; Escape or disabling the object restores the previous label instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace AutoBuildingRepair
{
    public class RepairTooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public string Description = "";

        public void OnPointerEnter(PointerEventData eventData)
        {
            // An empty description shows nothing, yet leaving the element still hides whatever
            // tooltip is showing.
            if (!string.IsNullOrEmpty(Description))
            {
                AutoRepairSettingsMenu.ShowTooltip(Description);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            AutoRepairSettingsMenu.HideTooltip();
        }
    }

    public class RepairTooltipFollower : MonoBehaviour
    {
        private RectTransform _rt;
        private RectTransform _canvasRt;

        private void Awake()
        {
            _rt = GetComponent<RectTransform>();
        }

        private void Update()
        {
            // The parent's rect is looked up each frame until one is found, and positions are then
            // computed in that parent's local space.
            if (_canvasRt == null && transform.parent != null)
            {
                _canvasRt = transform.parent.GetComponent<RectTransform>();
            }
            if (_canvasRt == null) return;

            Vector2 mousePos = Input.mousePosition;
            Vector2 localPoint;
            // The null camera suits a screen-space overlay canvas.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRt, mousePos, null, out localPoint))
            {
                float offsetX = 15f;
                float offsetY = -15f;
                // Before layout has sized the tooltip its rect can be zero, so fixed fallback
                // sizes stand in.
                float tooltipWidth = _rt.rect.width > 0 ? _rt.rect.width : 360f;
                float tooltipHeight = _rt.rect.height > 0 ? _rt.rect.height : 75f;

                float halfCanvasWidth = _canvasRt.rect.width / 2f;
                float halfCanvasHeight = _canvasRt.rect.height / 2f;

                // The bounds treat the anchored position as the tooltip's top-left corner relative
                // to the canvas centre: with a 1920 wide canvas and a 360 wide tooltip, x may
                // range from -960 to 600, so a mouse at 700 gives 715, clamped to 600.
                float posX = Mathf.Clamp(localPoint.x + offsetX, -halfCanvasWidth, halfCanvasWidth - tooltipWidth);
                float posY = Mathf.Clamp(localPoint.y + offsetY, -halfCanvasHeight + tooltipHeight, halfCanvasHeight);

                _rt.anchoredPosition = new Vector2(posX, posY);
            }
        }
    }

    public class RepairKeyBindListener : MonoBehaviour
    {
        private BepInEx.Configuration.ConfigEntryBase _entry;
        private UnityEngine.UI.Text _text;
        private UnityEngine.UI.Image _btnImage;
        private System.Action _onFinished;
        private float _startTime;
        private bool _isListening = false;

        public static RepairKeyBindListener ActiveListener { get; private set; }

        public void StartListening(BepInEx.Configuration.ConfigEntryBase entry, UnityEngine.UI.Text buttonText, UnityEngine.UI.Image btnImage, System.Action onFinished)
        {
            // Cancelling the earlier listener restores its button before this one takes over.
            if (ActiveListener != null && ActiveListener != this)
            {
                ActiveListener.CancelListening();
            }

            _entry = entry;
            _text = buttonText;
            _btnImage = btnImage;
            _onFinished = onFinished;
            _isListening = true;
            _startTime = Time.unscaledTime;
            ActiveListener = this;

            _text.text = LocalizationHelper.T("[ PRESS ANY KEY ]", "[ НАЖМИТЕ КЛАВИШУ ]", "[ НАТИСНІТЬ КЛАВІШУ ]", "[ PULSA UNA TECLA ]");
            _text.color = new Color(1f, 0.85f, 0.2f);
            if (_btnImage != null)
                _btnImage.color = new Color(0.32f, 0.38f, 0.52f, 1f);
        }

        public void CancelListening()
        {
            _isListening = false;
            if (ActiveListener == this) ActiveListener = null;

            if (_text != null && _entry != null)
            {
                // A null value shows "NONE".
                _text.text = _entry.BoxedValue?.ToString().ToUpper() ?? "NONE";
                _text.color = Color.white;
            }
            if (_btnImage != null)
                _btnImage.color = new Color(0.2f, 0.25f, 0.35f, 1f);
        }

        private void Update()
        {
            // The 0.08 second delay keeps input from the moment listening began from being taken
            // as the binding.
            if (!_isListening || Time.unscaledTime - _startTime < 0.08f) return;

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CancelListening();
                return;
            }

            if (Input.anyKeyDown)
            {
                // The first pressed key in enum order wins; left click is skipped so the click on
                // the button itself is never bound.
                foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode)))
                {
                    if (kcode == KeyCode.None || kcode == KeyCode.Mouse0) continue;
                    if (Input.GetKeyDown(kcode))
                    {
                        ApplyKey(kcode);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Key events also arrive here, without the delay; whichever path fires first applies the
        /// key, and clearing _isListening stops the other.
        /// </summary>
        private void OnGUI()
        {
            if (!_isListening) return;

            Event e = Event.current;
            if (e != null && e.isKey && e.type == EventType.KeyDown)
            {
                if (e.keyCode == KeyCode.Escape)
                {
                    CancelListening();
                }
                else if (e.keyCode != KeyCode.None)
                {
                    ApplyKey(e.keyCode);
                }
            }
        }

        private void ApplyKey(KeyCode key)
        {
            // The entry is assumed to hold a KeyCode value.
            _entry.BoxedValue = key;
            _isListening = false;
            if (ActiveListener == this) ActiveListener = null;

            if (_text != null)
            {
                _text.text = key.ToString().ToUpper();
                _text.color = Color.white;
            }
            if (_btnImage != null)
                _btnImage.color = new Color(0.2f, 0.25f, 0.35f, 1f);

            // A failed save is ignored, and the callback still runs.
            try
            {
                AutoRepairSettingsMenu.ConfigInstance?.Save();
            }
            catch { }

            _onFinished?.Invoke();
        }

        /// <summary>
        /// Cancelling on disable keeps ActiveListener from pointing at an inactive listener.
        /// </summary>
        private void OnDisable()
        {
            if (_isListening) CancelListening();
        }
    }
}
