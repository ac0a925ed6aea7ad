// Stand-in for the Unity engine (UnityEngine.UI): plain working replacement written for this project, not Unity's code.
// UI components keep their values; nothing is laid out or drawn. Clicks: button.onClick.Invoke() or Host.Click.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>
	/// Concrete here; Unity's Graphic is abstract.
	/// </summary>
	public class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public Color color {
			get => m_Color;
			set => m_Color = value;
		}
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;
		[SerializeField] TextAnchor m_Alignment;
		[SerializeField] bool m_AlignByGeometry;

		public string text {
			get => m_Text;
			set => m_Text = value ?? "";
		}

		public Font font {
			get => m_Font;
			set => m_Font = value;
		}

		public int fontSize {
			get => m_FontSize;
			set => m_FontSize = value;
		}

		public TextAnchor alignment {
			get => m_Alignment;
			set => m_Alignment = value;
		}

		public bool alignByGeometry {
			get => m_AlignByGeometry;
			set => m_AlignByGeometry = value;
		}
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1;

		public Sprite sprite {
			get => m_Sprite;
			set => m_Sprite = value;
		}

		// Kept within 0..1.
		public float fillAmount {
			get => m_FillAmount;
			set => m_FillAmount = Mathf.Clamp(value, 0, 1);
		}
	}

	public class Selectable : MonoBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable {
			get => m_Interactable;
			set => m_Interactable = value;
		}
	}

	public class Button : Selectable
	{
		[SerializeField] UnityEvent m_OnClick = new UnityEvent();

		public UnityEvent onClick {
			get => m_OnClick;
			set => m_OnClick = value;
		}
	}

	public class Toggle : Selectable
	{
		[SerializeField] bool m_IsOn = true;
		[SerializeField] UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

		public UnityEvent<bool> onValueChanged {
			get => m_OnValueChanged;
			set => m_OnValueChanged = value;
		}

		// Setting a new value raises onValueChanged.
		public bool isOn {
			get => m_IsOn;
			set {
				if (m_IsOn == value) {
					return;
				}
				m_IsOn = value;
				m_OnValueChanged.Invoke(value);
			}
		}

		public void SetIsOnWithoutNotify(bool value)
		{
			m_IsOn = value;
		}
	}

	public class Slider : Selectable
	{
		[SerializeField] float m_MaxValue = 1;
		[SerializeField] float m_Value;

		// Kept within 0..maxValue.
		public float value {
			get => m_Value;
			set => m_Value = Mathf.Clamp(value, 0, m_MaxValue);
		}

		public float maxValue {
			get => m_MaxValue;
			set {
				m_MaxValue = value;
				m_Value = Mathf.Clamp(m_Value, 0, m_MaxValue);
			}
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Vertical = true;

		public RectTransform content {
			get => m_Content;
			set => m_Content = value;
		}

		public bool vertical {
			get => m_Vertical;
			set => m_Vertical = value;
		}
	}

	public class CanvasScaler : MonoBehaviour
	{
		[SerializeField] Vector2 m_ReferenceResolution = new Vector2(1920, 1080);
		[SerializeField] float m_MatchWidthOrHeight;

		public Vector2 referenceResolution {
			get => m_ReferenceResolution;
			set => m_ReferenceResolution = value;
		}

		public float matchWidthOrHeight {
			get => m_MatchWidthOrHeight;
			set => m_MatchWidthOrHeight = value;
		}
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		[SerializeField] Vector2 m_CellSize = new Vector2(100, 100);

		public Vector2 cellSize {
			get => m_CellSize;
			set => m_CellSize = value;
		}
	}

	public class LayoutElement : MonoBehaviour
	{
		[SerializeField] float m_PreferredHeight = -1;
		[SerializeField] float m_FlexibleHeight = -1;

		public float preferredHeight {
			get => m_PreferredHeight;
			set => m_PreferredHeight = value;
		}

		public float flexibleHeight {
			get => m_FlexibleHeight;
			set => m_FlexibleHeight = value;
		}
	}

	public class Shadow : MonoBehaviour
	{
	}
}
