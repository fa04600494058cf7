using UnityEngine;

/// <summary>
/// The screen of UIStage.Launch: the title logo on the empty background for launchDuration
/// seconds (a touch skips it), then the main menu, with the stage stack cleared so Launch is not
/// returned to.
/// </summary>
[System.Serializable]
public class GUILaunchScript : MonoBehaviour
{
	public MenuControllerScript parentScript;
	public TaskManagerScript taskMgrScript;
	public Texture2D logoTexture;
	public UIInputData uiInput;
	public float launchDuration = 1.0f;
	public float launchTime;

	public virtual void Awake()
	{
		GameObject dataController = GameObject.Find("ApplicationController");
		if (dataController)
			taskMgrScript = (TaskManagerScript) dataController.GetComponent(typeof(TaskManagerScript));
		parentScript = (MenuControllerScript) GetComponent(typeof(MenuControllerScript));
		logoTexture = (Texture2D)Resources.Load("Textures/Fennoro_logoFE", typeof(Texture2D));
		launchTime = 0;
	}

	public virtual void Update()
	{
		uiInput = parentScript.GetUIInputData();
		launchTime += Time.deltaTime;
		if (launchTime >= launchDuration || uiInput.m_released)
		{
			EndScene();
			parentScript.NavigateBackToMainMenuUI();
		}
	}

	public virtual void OnGUI()
	{
		if (Event.current.type == EventType.Repaint && logoTexture)
		{
			float width = logoTexture.width * TaskManagerScript.uiScaleFactor.x;
			Rect logoRect = new Rect((taskMgrScript.UIWidth - width) / 2, 300 * TaskManagerScript.uiScaleFactor.y, width, logoTexture.height * TaskManagerScript.uiScaleFactor.y);
			Graphics.DrawTexture(logoRect, logoTexture);
		}
	}

	public virtual void EndScene()
	{
		logoTexture = null;
		UnityEngine.Object.Destroy(this);
		Resources.UnloadUnusedAssets();
	}
}
