// The start's scenes: the engine's scene files are not here, so each scene is built in code with the
// named objects, the project's components that the code looks up, and the art and prefab slots a scene fills.
using System;
using UnityEngine;

/// <summary>
/// Register hands EngineHost each scene's index, name and builder method; the builders create the
/// objects when their scene is loaded.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// LoadingCard is registered under the name "TutorialScene", so index and name do not share a
	/// word.
	/// </summary>
	public const int Boot = 0, FrontEnd = 1, Game = 2, LoadingCard = 3;

	public static void Register()
	{
		EngineHost.RegisterScene(Boot, "Boot", BuildBoot);
		EngineHost.RegisterScene(FrontEnd, "FrontEnd", BuildFrontEnd);
		EngineHost.RegisterScene(Game, "GameScene", BuildGame);
		EngineHost.RegisterScene(LoadingCard, "TutorialScene", BuildLoadingCard);
	}

	/// <summary>
	/// Components are added in the listed order, so a component added later can find earlier ones
	/// on the same object through GetComponent.
	/// </summary>
	static GameObject Object(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Works like Object, but starts from EngineHost.NewPrefab instead of a plain new GameObject.
	/// </summary>
	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = EngineHost.NewPrefab(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Adds a Renderer with its own fresh Diffuse material, so each marker has a visible surface
	/// that is not shared with other markers.
	/// </summary>
	static GameObject Marker(string name, params Type[] components)
	{
		GameObject go = Prefab(name, components);
		go.AddComponent(typeof(Renderer));
		go.renderer.material = new Material(Shader.Find("Diffuse"));
		return go;
	}

	static void BuildBoot()
	{
		GameObject app = Object("ApplicationController", typeof(TaskManagerScript), typeof(OnlineMultiplayerManagerScript),
			typeof(AudioManager), typeof(CommonUtils), typeof(SocialLibPlugin));
		TaskManagerScript task = (TaskManagerScript)app.GetComponent(typeof(TaskManagerScript));
		// Both skins are given empty GUISkin instances, so the fields are never null when this
		// scene is built.
		task.fennoroSkin = new GUISkin();
		task.fennoroSkinSmall = new GUISkin();
	}

	static void BuildFrontEnd()
	{
		GameObject menu = Object("MenuController", typeof(MenuControllerScript), typeof(InputMgr), typeof(Controls), typeof(Background));
		MenuControllerScript script = (MenuControllerScript)menu.GetComponent(typeof(MenuControllerScript));
		script.additiveMaterial = new Material(Shader.Find("Particles/Additive"));
		script.outlineMaterial = new Material(Shader.Find("Outline"));
		Camera cam = (Camera)Object("FECam", typeof(Camera)).GetComponent(typeof(Camera));
		cam.orthographic = true;
		// An orthographic size of 240 makes the view 480 units tall.
		cam.orthographicSize = 240;
	}

	static void BuildLoadingCard()
	{
		Object("TutorialCard", typeof(TutorialScript));
	}

	static void BuildGame()
	{
		// ZoomCamera shares this object with MasterCamera because its Awake finds the camera
		// through GetComponent.
		Object("Main Camera", typeof(Camera), typeof(MasterCamera), typeof(GyroCam), typeof(UserCamera), typeof(ZoomCamera));
		GameObject osd = Object("OSDCamera", typeof(Camera), typeof(OSDElements));
		Camera osdCam = (Camera)osd.GetComponent(typeof(Camera));
		osdCam.orthographic = true;
		osdCam.orthographicSize = 240;
		GameObject ground = Object("GroundPlane", typeof(BoxCollider), typeof(GroundPlane));
		((BoxCollider)ground.GetComponent(typeof(BoxCollider))).size = new Vector3(100, 1, 100);
		// The box is 1 unit thick and centred at y = -0.5, so its top face lies at y = 0.
		ground.transform.position = new Vector3(0, -0.5f, 0);
		Object("Directional light", typeof(Light));
		Object("CamLight", typeof(Light));

		// ZoomCamera finds this object by the name GameControlObj. TowerSetUp is listed before
		// TowerStateCache, so it is already there when TowerStateCache looks for it.
		GameObject control = Object("GameControlObj", typeof(TowerSetUp), typeof(Approx), typeof(BrickSelect), typeof(InputMgr),
			typeof(DragRigidbody), typeof(Replace), typeof(Extract), typeof(TowerTopple), typeof(GameTimer), typeof(TowerStateCache),
			typeof(ArcadeScript), typeof(PassNPlay), typeof(FriendTower), typeof(Intro), typeof(GameFlow));
		TowerSetUp tower = (TowerSetUp)control.GetComponent(typeof(TowerSetUp));
		tower.brickPrefab = Prefab("Brick", typeof(Rigidbody), typeof(BoxCollider));
		// The brick's look is its first child (TowerSetUp.objRender), a box of the brick's size.
		GameObject look = Marker("BrickMesh");
		look.transform.parent = tower.brickPrefab.transform;
		// The brick look takes its size from the TowerSetUp fields as they stand when this scene
		// is built.
		look.transform.localScale = new Vector3(tower.brickLength, tower.brickHeight, tower.brickSize);
		tower.boostPrefab = Marker("Boost");
		tower.selectedCornerObj = Object("SelectedCorner", typeof(Renderer));
		tower.selectedCornerObj.renderer.material = new Material(Shader.Find("Diffuse"));
		((Approx)control.GetComponent(typeof(Approx))).SATop = Prefab("SATop", typeof(BoxCollider));
		BrickSelect select = (BrickSelect)control.GetComponent(typeof(BrickSelect));
		select.TouchCollider = Prefab("TouchCollider", typeof(BoxCollider), typeof(TouchColliderScript));
		// The touch collider gets its own layer and is made a trigger on the next line, so it
		// registers contacts without pushing bricks.
		select.TouchCollider.layer = 8;
		((BoxCollider)select.TouchCollider.GetComponent(typeof(BoxCollider))).isTrigger = true;
		((GameFlow)control.GetComponent(typeof(GameFlow))).textPrefab = Prefab("Text", typeof(GUIText));
	}
}
