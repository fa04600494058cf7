using UnityEngine;

/// <summary>
/// The HUD atlas on OSDCamera, set up the way OSDArcadeText sets up its messages: the source
/// elements (texel rects of the atlas, indexed as EHE says), their sizes in the 320x480 layout
/// (half the texel extent), the atlas material and the HUD font. It also draws the paper
/// backdrop of the pause, game-over and online popups, and the caution hint.
/// </summary>
[System.Serializable]
public class OSDElements : MonoBehaviour
{
	public static OSD_Elements[] eles;
	public static Vector2[] eleDims;

	public Material material;
	public Font font;

	private int OSDLayer = 9;
	private Camera OSDCam;
	private TaskManagerScript taskMgrScript;
	private OSD_ImageElement[] paper;
	private OSD_Mesh cautionMesh;
	private bool cautionShown;
	private BrickSelect brickSelect;
	private InputMgr inputMgr;

	public virtual void Init_SourceElements()
	{
		int i;
		eles = OSDMeshUtils.CreateElements(38);
		// Top strip: height panel, clock/pause, combo frame.
		EleSet(0, 0, 432, 128, 512);
		EleSet(1, 128, 432, 256, 512);
		EleSet(2, 256, 432, 512, 512);
		// Brick icons bottom, mid, top.
		for (i = 0; i < 3; i++)
			EleSet(3 + i, 0, 400 - i * 16, 64, 416 - i * 16);
		// Buttons: online/pig, gyro off, gyro on, take picture, caution.
		for (i = 0; i < 5; i++)
			EleSet(6 + i, 64 + i * 64, 352, 128 + i * 64, 416);
		EleSet(11, 256, 416, 512, 432);
		// Coin frames 18..25, digits 0..9 at 26..35.
		for (i = 0; i < 8; i++)
			EleSet(18 + i, i * 32, 320, 32 + i * 32, 352);
		for (i = 0; i < 10; i++)
			EleSet(26 + i, i * 24, 272, 24 + i * 24, 320);
		EleSet(36, 0, 240, 128, 272);
		EleSet(37, 128, 240, 384, 272);
		eleDims = new Vector2[eles.Length];
		for (i = 0; i < eles.Length; i++)
			eleDims[i] = (eles[i].uvTR - eles[i].uvBL) * .5f;
	}

	public virtual void EleSet(int i, float left, float bottom, float right, float top)
	{
		eles[i].uvBL = new Vector2(left, bottom);
		eles[i].uvTR = new Vector2(right, top);
	}

	public static Vector2 ODSEle_GetSize(EHE element)
	{
		return eleDims[(int)element];
	}

	/// <summary>
	/// Called by OSDManager.Init before any overlay is added.
	/// </summary>
	public virtual void Initialise()
	{
		int i;
		Init_SourceElements();
		OSDCam = (Camera)GetComponent(typeof(Camera));
		brickSelect = (BrickSelect)GameObject.Find("GameControlObj").GetComponent(typeof(BrickSelect));
		inputMgr = (InputMgr)GameObject.Find("GameControlObj").GetComponent(typeof(InputMgr));
		taskMgrScript = (TaskManagerScript)GameObject.Find("ApplicationController").GetComponent(typeof(TaskManagerScript));
		if (!material)
			material = (Material)Resources.Load("Materials/OSD_Elements");
		if (!font)
			font = taskMgrScript.UIFont;
		paper = new OSD_ImageElement[6];
		paper[0] = OSDMeshUtils.CreateImage(taskMgrScript.paperTop, OSDLayer, TaskManagerScript.uiScaleFactor);
		for (i = 1; i < 5; i++)
			paper[i] = OSDMeshUtils.CreateImage(taskMgrScript.paperMiddle, OSDLayer, TaskManagerScript.uiScaleFactor);
		paper[5] = OSDMeshUtils.CreateImage(taskMgrScript.paperBottom, OSDLayer, TaskManagerScript.uiScaleFactor);
		OSDPaper_Hide();
		cautionMesh = OSDMeshUtils.CreateMesh(1, material);
		OSDMeshUtils.SetQuad(cautionMesh, 0, eles[10]);
		OSDMeshUtils.SetQuadPosSize(cautionMesh, 0, new Vector3(160, 400, 4), eleDims[10]);
		OSDMeshUtils.SubmitMesh(cautionMesh);
		cautionShown = false;
	}

	public virtual void OSD_TextApplyFont(OSD_TextElement text)
	{
		text.guiText.font = font;
		text.guiText.material = font.material;
	}

	/// <summary>
	/// The x in the 320-wide layout that centres an image of this many texels on the screen.
	/// </summary>
	public virtual float OSD_GetMacCenteredPosX(float width)
	{
		return 160 - width * TaskManagerScript.uiScaleFactor.x * 160 / Screen.width;
	}

	/// <summary>
	/// Shows the paper centred on position.y with its left edge at position.x: a top, one middle
	/// section more than the length (eZERO has one) and a bottom.
	/// </summary>
	public virtual void OSDPaper_Set(Vector3 position, EPAPERLENGTH length, bool flag)
	{
		int i;
		int middles = (int)length + 1;
		float y = position.y + (PaperHeight(0) + middles * PaperHeight(1) + PaperHeight(5)) * .5f;
		for (i = 0; i < paper.Length; i++)
		{
			bool used = i == 0 || i == 5 || i <= middles;
			paper[i].go.active = used;
			if (!used)
				continue;
			y -= PaperHeight(i);
			paper[i].go.transform.position = OSDMeshUtils.FontCoord(new Vector3(position.x, y, position.z));
		}
	}

	public virtual float PaperHeight(int piece)
	{
		return paper[piece].guiTexture.pixelInset.height * 480 / Screen.height;
	}

	public virtual void OSDPaper_Hide()
	{
		int i;
		for (i = 0; i < paper.Length; i++)
			paper[i].go.active = false;
	}

	public virtual void OSDMessage_Hide()
	{
		cautionShown = false;
	}

	/// <summary>
	/// Called every frame with the touch in layout space. Until the player has seen it, the
	/// caution hint comes up when a loaded brick is selected; tapping it marks it seen.
	/// </summary>
	public virtual void OSD_CautionUpdate(Vector3 position)
	{
		BrickData brick = brickSelect.GetSelectedBrickData();
		if (ProfileManager.GetSeenCautionLink())
			return;
		if (!cautionShown && brick != null && brick.load > 0)
			cautionShown = true;
		if (!cautionShown)
			return;
		if (inputMgr.InpMgr_GetTouchPressed(0) && OSDMeshUtils.PointInQuad(cautionMesh, position) == 0)
		{
			ProfileManager.SetSeenCautionLink(true);
			cautionShown = false;
			return;
		}
		Graphics.DrawMesh(cautionMesh.mesh, Matrix4x4.identity, material, OSDLayer, OSDCam);
	}
}
