// Stand-in for 2D Toolkit (tk2d, text and buttons): text meshes keep their text and estimate their
// size; a UI item raises OnDown, OnRelease and OnClick and sends its message when tapped; sprites
// keep their colour and sprite id; a scrollable area keeps its content length and value.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	static readonly List<string> spriteNames = new List<string>();
	public Color color = Color.white;
	public int spriteId;

	/// <summary>The blank placeholder collection holds every sprite name asked for.</summary>
	public int GetSpriteIdByName(string name)
	{
		if (!spriteNames.Contains(name)) spriteNames.Add(name);
		return spriteNames.IndexOf(name);
	}
}

public class tk2dTextMesh : MonoBehaviour, IBoundsSource
{
	/// <summary>The font's glyph width and line height in local units, before scale.</summary>
	public const float CharWidth = 0.5f, LineHeight = 1f;
	string textValue = "";
	public Color color = Color.white;
	public Color color2 = Color.white;
	public Vector3 scale = Vector3.one;
	Action textChanged;

	public string text
	{
		get { return textValue; }
		set
		{
			if (textValue == value) return;
			textValue = value ?? "";
			textChanged?.Invoke();
		}
	}

	protected virtual void OnEnable() { }

	public void Commit() { }
	public void AddTextChangedHandler(Action handler) { textChanged -= handler; textChanged += handler; }
	public void RemoveTextChangedHandler(Action handler) { textChanged -= handler; }

	/// <summary>The font covers Latin-1; other characters need the system font.</summary>
	public bool HasUnsupportedCharacters(string str) { return str != null && str.Any(c => c > '\u00ff'); }

	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = (str ?? "").Split('\n');
		return new Bounds(Vector3.zero, new Vector3(lines.Max(l => l.Length) * CharWidth * scale.x, lines.Length * LineHeight * scale.y, 0));
	}

	Bounds IBoundsSource.LocalBounds { get { return GetEstimatedMeshBoundsForString(text); } }
}

public class tk2dUITouch
{
	public TouchPhase phase;
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float deltaTime;

	public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime)
	{
		phase = _phase; fingerId = _fingerId; position = _position; deltaPosition = _deltaPosition; deltaTime = _deltaTime;
	}
}

public class tk2dUIItem : MonoBehaviour
{
	/// <summary>The object that gets the click message, and the message (a method's name), as the scene sets them.</summary>
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";
	bool pressed;

	public event Action OnDown;
	public event Action OnRelease;
	public event Action OnClick;

	public tk2dUITouch Touch { get; private set; }

	public bool Press(tk2dUITouch touch)
	{
		if (pressed) return false;
		pressed = true;
		Touch = touch;
		OnDown?.Invoke();
		return true;
	}

	public void Release()
	{
		if (!pressed) return;
		pressed = false;
		OnRelease?.Invoke();
		OnClick?.Invoke();
		if (sendMessageTarget != null && SendMessageOnClickMethodName != "")
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName, SendMessageOptions.RequireReceiver);
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	/// <summary>The object that scrolls, and how much of its length shows at once (set by the scene).</summary>
	public GameObject contentContainer;
	public float VisibleAreaLength = 10f;
	float value;
	Vector3 origin;
	bool originSet;

	public float ContentLength { get; set; }
	public float Value
	{
		get { return value; }
		set
		{
			this.value = Mathf.Clamp01(value);
			if (contentContainer == null) return;
			if (!originSet) { origin = contentContainer.transform.localPosition; originSet = true; }
			contentContainer.transform.localPosition = origin + new Vector3(0f, this.value * Mathf.Max(0f, ContentLength - VisibleAreaLength), 0f);
		}
	}

	/// <summary>A finger moving up or down scrolls the content with it.</summary>
	void Update()
	{
		float scrollable = ContentLength - VisibleAreaLength;
		if (scrollable <= 0f || Camera.main == null) return;
		foreach (Touch touch in Input.touches)
			if (touch.phase == TouchPhase.Moved)
				Value += touch.deltaPosition.y * Camera.main.orthographicSize * 2f / Screen.height / scrollable;
	}
}

public class tk2dUITweenItem : MonoBehaviour { }
