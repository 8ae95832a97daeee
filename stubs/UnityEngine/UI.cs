// Part of the stand-in for the Unity engine: UnityEngine.UI components that keep their state and call their listeners.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		Color m_Color = Color.white;
		Material m_Material;
		static Material s_DefaultMaterial;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		// As in Unity, a graphic with no material of its own gives the one default material all such graphics share.
		public virtual Material material
		{
			get { return m_Material ?? (s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default")))); }
			set { m_Material = value; }
		}
		/// <summary>
		/// With no texture this gives null, whereas Unity's graphics fall back to a white texture.
		/// </summary>
		public virtual Texture mainTexture { get { return m_Material != null ? m_Material.mainTexture : null; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual void SetNativeSize() { }
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		float m_FillAmount = 1;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public override Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }
		public override void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public override Texture mainTexture { get { return texture; } }
		public override void SetNativeSize() { if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get; set; } = 14;
		// Approximation: half the font size per character.
		public virtual float preferredWidth { get { return m_Text.Length * fontSize * 0.5f; } }
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color disabledColor { get; set; }
		public static ColorBlock defaultColorBlock
		{
			// Unity's ColorBlock also carries pressed and selected colours, a colour multiplier
			// and a fade duration, which this stub leaves out.
			get { return new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) }; }
		}
	}

	public class Selectable : UIBehaviour
	{
		Image m_Image;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		// The target graphic; by default the Image on the same object.
		public Image image { get { return m_Image != null ? m_Image : GetComponent<Image>(); } set { m_Image = value; } }
		/// <summary>
		/// Select does nothing here, whereas Unity makes this object the EventSystem's current
		/// selection.
		/// </summary>
		public virtual void Select() { }
	}

	/// <summary>
	/// This Button has no onClick event, unlike Unity's.
	/// </summary>
	public class Button : Selectable { }

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		ToggleGroup m_Group;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public ToggleGroup group
		{
			get { return m_Group; }
			set { m_Group = value; if (m_IsOn && value != null) value.NotifyToggleOn(this); }
		}
		// Setting isOn calls the listeners when it changes; in a group, turning one on turns the others off,
		// and the last one on stays on unless the group allows switching off.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (!value && m_IsOn && m_Group != null && !m_Group.allowSwitchOff && gameObject.activeInHierarchy && !m_Group.AnyOtherOn(this)) return;
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (value && m_Group != null) m_Group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff { get; set; }
		List<Toggle> Members()
		{
			var r = new List<Toggle>();
			foreach (Object o in Engine.FindAll(typeof(Toggle))) if (((Toggle)o).group == this) r.Add((Toggle)o);
			return r;
		}
		internal void NotifyToggleOn(Toggle on)
		{
			foreach (Toggle t in Members()) if (t != on && t.isOn) { bool a = allowSwitchOff; allowSwitchOff = true; t.isOn = false; allowSwitchOff = a; }
		}
		internal bool AnyOtherOn(Toggle t) { return Members().Exists(o => o != t && o.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return Members().FindAll(t => t.isOn); }
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		float m_Min, m_Max = 1, m_Value;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public bool wholeNumbers { get; set; }
		public float minValue { get { return m_Min; } set { m_Min = value; Set(m_Value); } }
		public float maxValue { get { return m_Max; } set { m_Max = value; Set(m_Value); } }
		public virtual float value { get { return m_Value; } set { Set(value); } }
		void Set(float v)
		{
			v = Mathf.Clamp(v, m_Min, m_Max);
			if (wholeNumbers) v = Mathf.Round(v);
			if (v == m_Value) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }
		float m_Value;
		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
		public float value
		{
			get { return m_Value; }
			set { value = Mathf.Clamp01(value); if (value == m_Value) return; m_Value = value; onValueChanged.Invoke(value); }
		}
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		string m_Text = "";
		public OnChangeEvent onValueChange { get; set; } = new OnChangeEvent();
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public string text
		{
			get { return m_Text; }
			set { value = value ?? ""; if (value == m_Text) return; m_Text = value; onValueChange.Invoke(value); }
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public enum MovementType { Unrestricted = 0, Elastic = 1 }
		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		/// <summary>
		/// These settings are only stored: nothing here moves the content by velocity, deceleration
		/// or elastic pull, as Unity's ScrollRect does every frame.
		/// </summary>
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public float decelerationRate { get; set; } = 0.135f;
		public Vector2 velocity { get; set; }

		// Normalized positions are computed from the content rect against this object's rect, as in Unity:
		// 0 = content's left/bottom edge at the view's left/bottom, 1 = right/top edge at the view's right/top.
		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
		}
		public float horizontalNormalizedPosition { get { return Get(0); } set { Set(0, value); } }
		public float verticalNormalizedPosition { get { return Get(1); } set { Set(1, value); } }

		bool Extents(int axis, out float contentMin, out float viewMin, out float hidden)
		{
			contentMin = viewMin = hidden = 0;
			var view = transform as RectTransform;
			if (content == null || view == null) return false;
			Rect cr = content.rect, vr = view.rect;
			Vector3 lo = view.InverseTransformPoint(content.TransformPoint(new Vector3(cr.x, cr.y)));
			Vector3 hi = view.InverseTransformPoint(content.TransformPoint(new Vector3(cr.xMax, cr.yMax)));
			contentMin = axis == 0 ? lo.x : lo.y;
			viewMin = axis == 0 ? vr.x : vr.y;
			hidden = (axis == 0 ? hi.x - lo.x - vr.width : hi.y - lo.y - vr.height);
			return true;
		}
		float Get(int axis)
		{
			if (!Extents(axis, out float cMin, out float vMin, out float hidden)) return 0;
			if (Mathf.Abs(hidden) < 1e-4f) return vMin > cMin ? 1 : 0;
			return (vMin - cMin) / hidden;
		}
		void Set(int axis, float value)
		{
			if (!Extents(axis, out float cMin, out float vMin, out float hidden)) return;
			float delta = vMin - value * hidden - cMin;
			Vector3 p = content.localPosition;
			if (axis == 0) p.x += delta; else p.y += delta;
			content.localPosition = p;
		}
	}

	public class ContentSizeFitter : UIBehaviour
	{
		// Fits the width to the Text on the same object, if any.
		public virtual void SetLayoutHorizontal()
		{
			var t = GetComponent<Text>();
			var rt = transform as RectTransform;
			if (t != null && rt != null) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, t.preferredWidth);
		}
	}

	/// <summary>
	/// These layout groups exist only as types and never position their children, unlike Unity's.
	/// </summary>
	public class LayoutGroup : UIBehaviour { }
	public class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
	}
}
