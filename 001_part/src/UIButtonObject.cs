using UnityEngine;

/// <summary>
/// A button drawn as a texture and/or a label over the draw rect and hit-tested on its touch rect
/// (m_position). A press or hold only highlights it; Check with clicked true reports a release
/// inside the touch rect of an enabled button.
/// Animations advance once per Perform* call: the intro waits m_delay seconds, grows from the
/// button's start scale to the shared end scale at m_speed, then squashes through the two shake
/// scales and settles (IDLE); the exit shrinks it to the shared start scale and settles (IDLE)
/// too, whether or not the button is enabled or drawn. A speed of 0 makes both instant.
/// </summary>
[System.Serializable]
public class UIButtonObject : UIObject
{
	public static Material s_additiveMaterial;
	public static Material s_outlineMaterial;
	public static Texture2D s_highlightTexture;
	public static Vector2 s_startScale = new Vector2(0.01f, 0.01f);
	public static Vector2 s_endScale = new Vector2(1f, 1f);
	public static Vector2 s_shakeScaleLarger = new Vector2(1.01f, 0.93f);
	public static Vector2 s_shakeScaleSmaller = new Vector2(0.93f, 1.01f);

	public UITextureObject m_textureObject;
	public UITextObject m_textObject;
	public bool m_hoveredOver;
	public UIAnimationStates m_transitionState;
	public float m_transitionTime;
	public bool m_transitioningOut;
	public float m_speed;
	public float m_delay;
	public Vector2 m_startScale;
	public Vector2 m_scale;
	public Vector2 m_shrinkFromScale;
	public bool m_bPulse;
	public float m_fPulseSize = 0.1f;
	public float m_fPulseDuration = 0.45f;
	public float m_pulseTime;

	public UIButtonObject(Rect position, Rect touchArea, float rotation, string text, TextStyle style, Texture2D texture, float speed, float delay, Vector2 startScale)
	{
		m_position = touchArea;
		m_textureObject = new UITextureObject(position, texture);
		m_textureObject.m_rotation = rotation;
		m_textObject = new UITextObject(position, text, style, false);
		m_speed = speed;
		ResetAnimationSettings(delay, startScale);
	}

	public UIButtonObject(Rect position, Rect touchArea, bool rotated, string text, TextStyle style, Texture2D texture, float speed, float delay, Vector2 startScale)
		: this(position, touchArea, 0f, text, style, texture, speed, delay, startScale)
	{
	}

	public static void SetShakeAnimationScales(Vector2 startScale, Vector2 endScale, Vector2 shakeScaleLarger, Vector2 shakeScaleSmaller)
	{
		s_startScale = startScale;
		s_endScale = endScale;
		s_shakeScaleLarger = shakeScaleLarger;
		s_shakeScaleSmaller = shakeScaleSmaller;
	}

	public virtual void SetText(string text)
	{
		m_textObject.SetText(text);
	}

	public virtual bool GetHoverOver(Vector3 inputPosition)
	{
		return Controls.PointInsidePosition(inputPosition, m_position);
	}

	/// <summary>
	/// Highlights the button while the input is over it (clicked false, returns false). With
	/// clicked true the highlight goes, and a hit plays click sound 1 and returns true.
	/// </summary>
	public virtual bool Check(Vector3 inputPosition, bool clicked = false)
	{
		bool inside = m_enabled && GetHoverOver(inputPosition);
		m_hoveredOver = inside && !clicked;
		if (inside && clicked)
		{
			AudioManager.StopSoundEffect(1);
			AudioManager.Play(AudioTag.SOUNDFX, 1, 1f, 1f, false);
			return true;
		}
		return false;
	}

	public override void Update(UIInputData inputData, bool scrolling)
	{
		if (scrolling || !(inputData.m_touching || inputData.m_pressed))
			m_hoveredOver = false;
	}

	public override void Move(Vector2 offset)
	{
		base.Move(offset);
		m_textureObject.Move(offset);
		m_textObject.Move(offset);
	}

	public virtual void ResetAnimationSettings(float transitionDelay, Vector2 startScale)
	{
		m_delay = transitionDelay;
		m_startScale = startScale;
		m_transitioningOut = false;
		m_pulseTime = 0;
		StartIntro();
	}

	public virtual void GoToFullSize()
	{
		m_scale = s_endScale;
		m_transitionState = UIAnimationStates.IDLE;
		m_transitionTime = 0;
	}

	public virtual bool GetAnimationComplete()
	{
		return m_transitionState == UIAnimationStates.IDLE;
	}

	/// <summary>
	/// Acts on a change only: going out starts the shrink from the current size, coming back in
	/// starts the intro again.
	/// </summary>
	public virtual void SetTransitioningOut(bool flag)
	{
		if (flag == m_transitioningOut)
			return;
		m_transitioningOut = flag;
		if (!flag)
		{
			StartIntro();
			return;
		}
		m_transitionTime = 0;
		m_shrinkFromScale = m_scale;
		m_transitionState = UIAnimationStates.SHRINKING;
		if (m_speed <= 0)
			PerformShrinkAnimation();
	}

	public virtual void StartIntro()
	{
		m_transitionTime = 0;
		m_scale = m_startScale;
		m_transitionState = UIAnimationStates.WAITING;
		if (m_speed <= 0)
			GoToFullSize();
	}

	public virtual void PerformShakeAnimation()
	{
		if (m_transitioningOut)
			return;
		if (m_transitionState == UIAnimationStates.WAITING)
		{
			m_transitionTime += Time.deltaTime;
			if (m_transitionTime >= m_delay)
			{
				m_transitionState = UIAnimationStates.GROWING;
				m_transitionTime = 0;
			}
		}
		else if (m_transitionState == UIAnimationStates.GROWING)
		{
			m_transitionTime = Mathf.Min(1, m_transitionTime + Time.deltaTime * m_speed * 0.25f);
			m_scale = Vector2.Lerp(m_startScale, s_endScale, m_transitionTime);
			if (m_transitionTime >= 1)
			{
				m_transitionState = UIAnimationStates.SHAKING;
				m_transitionTime = 0;
			}
		}
		else if (m_transitionState == UIAnimationStates.SHAKING)
		{
			// Three legs: end to larger, larger to smaller, smaller back to end.
			m_transitionTime += Time.deltaTime * m_speed;
			if (m_transitionTime < 1)
				m_scale = Vector2.Lerp(s_endScale, s_shakeScaleLarger, m_transitionTime);
			else if (m_transitionTime < 2)
				m_scale = Vector2.Lerp(s_shakeScaleLarger, s_shakeScaleSmaller, m_transitionTime - 1);
			else if (m_transitionTime < 3)
				m_scale = Vector2.Lerp(s_shakeScaleSmaller, s_endScale, m_transitionTime - 2);
			else
				GoToFullSize();
		}
		else if (m_bPulse)
			m_pulseTime += Time.deltaTime;
	}

	public virtual void PerformShrinkAnimation()
	{
		if (!m_transitioningOut || m_transitionState != UIAnimationStates.SHRINKING)
			return;
		m_transitionTime = (m_speed <= 0) ? 1 : Mathf.Min(1, m_transitionTime + Time.deltaTime * m_speed * 0.25f);
		m_scale = Vector2.Lerp(m_shrinkFromScale, s_startScale, m_transitionTime);
		if (m_transitionTime >= 1)
		{
			m_transitionState = UIAnimationStates.IDLE;
			m_transitionTime = 0;
		}
	}

	/// <summary>
	/// Eases the button a quarter of the remaining way toward destination per call and snaps when
	/// under a pixel away.
	/// </summary>
	public virtual void PerformSlideAnimation(Vector2 destination)
	{
		Vector2 current = new Vector2(m_position.x, m_position.y);
		Vector2 step = (destination - current) * 0.25f;
		if (Mathf.Abs(destination.x - current.x) < 1 && Mathf.Abs(destination.y - current.y) < 1)
			step = destination - current;
		Move(step);
	}

	/// <summary>
	/// The animation scale, times the pulse while a settled button pulses.
	/// </summary>
	public virtual Vector2 GetDrawScale()
	{
		if (m_bPulse && m_transitionState == UIAnimationStates.IDLE && m_fPulseDuration > 0)
			return m_scale * (1 + m_fPulseSize * 0.5f * (1 - Mathf.Cos(m_pulseTime / m_fPulseDuration * 2 * Mathf.PI)));
		return m_scale;
	}

	/// <summary>
	/// The draw rect scaled about its centre.
	/// </summary>
	public virtual Rect GetDrawRect()
	{
		Vector2 scale = GetDrawScale();
		Rect rect = m_textureObject.m_position;
		float width = rect.width * scale.x;
		float height = rect.height * scale.y;
		return new Rect(rect.x + (rect.width - width) * 0.5f, rect.y + (rect.height - height) * 0.5f, width, height);
	}

	public override void Draw()
	{
		if (!m_enabled || (m_transitioningOut && m_transitionState == UIAnimationStates.IDLE))
			return;
		Rect rect = GetDrawRect();
		if (m_hoveredOver && s_highlightTexture != null)
		{
			Rect glow = new Rect(rect.x - rect.width * 0.1f, rect.y - rect.height * 0.1f, rect.width * 1.2f, rect.height * 1.2f);
			if (s_additiveMaterial != null)
				Graphics.DrawTexture(glow, s_highlightTexture, s_additiveMaterial);
			else
				Graphics.DrawTexture(glow, s_highlightTexture);
		}
		m_textureObject.Draw(rect);
		if (!string.IsNullOrEmpty(m_textObject.m_text))
		{
			Vector2 textScale = m_textObject.m_scale;
			Vector2 scale = GetDrawScale();
			m_textObject.m_scale = new Vector2(textScale.x * scale.x, textScale.y * scale.y);
			m_textObject.m_rotation = m_textureObject.m_rotation;
			m_textObject.Draw();
			m_textObject.m_scale = textScale;
		}
	}

	/// <summary>
	/// Draws the texture's silhouette in one colour through the outline material (badges not yet
	/// earned).
	/// </summary>
	public virtual void DrawTextureOutline(Color color)
	{
		if (m_enabled)
			m_textureObject.DrawAt(GetDrawRect(), color, s_outlineMaterial);
	}
}
