using UnityEngine;

/// <summary>
/// The game clock on GameControlObj. It keeps whole seconds and their fraction in one total, so
/// Set(1, 75) reads back as 2:15. Counting down stops at zero.
/// </summary>
[System.Serializable]
public class GameTimer : MonoBehaviour
{
	public float totalSeconds;
	public bool running;
	public ETIMERMODE mode;

	public virtual void Awake()
	{
		GameFlow.gameTimer = this;
		Reset();
	}

	/// <summary>
	/// Also the engine's Start message, so the clock runs from the scene start until someone
	/// pauses or resets it.
	/// </summary>
	public virtual void Start()
	{
		running = true;
	}

	public virtual void Pause()
	{
		running = false;
	}

	public virtual void Reset()
	{
		totalSeconds = 0;
		running = false;
		mode = ETIMERMODE.eUp;
	}

	public virtual void Set(int minutes, int seconds)
	{
		totalSeconds = minutes * 60 + seconds;
	}

	public virtual void SetMode(ETIMERMODE newMode)
	{
		mode = newMode;
	}

	public virtual void Update()
	{
		if (!running)
			return;
		if (mode == ETIMERMODE.eDown)
			totalSeconds = Mathf.Max(0, totalSeconds - Time.deltaTime);
		else
			totalSeconds += Time.deltaTime;
	}

	/// <summary>
	/// The whole time in minutes, e.g. 2:45 gives 2.75.
	/// </summary>
	public virtual float GetFloatMinutes()
	{
		return totalSeconds / 60f;
	}

	/// <summary>
	/// The seconds past the whole minutes, 0 to just under 60.
	/// </summary>
	public virtual float GetFloatSeconds()
	{
		return totalSeconds - (int)(totalSeconds / 60f) * 60f;
	}

	public virtual float GetFloatTotalSeconds()
	{
		return totalSeconds;
	}

	/// <summary>
	/// Minutes and two-digit seconds, e.g. "2:05": whole seconds, as the HUD caches them (OSDArcade
	/// rebuilds its text when (int) of the total changes).
	/// </summary>
	public virtual string GetString()
	{
		int seconds = (int)totalSeconds;
		return (seconds / 60) + ":" + (seconds % 60).ToString("00");
	}
}
