/*
 * Draws expanding, fading coloured bands around consecutive tower layers. Awake collects scene
 * components, builds a shared open-box mesh and allocates four flash slots. SetParams then places
 * one flash per layer, and StartFlash plays the matching sound. While the component is enabled,
 * Update redraws every flash each frame, grows it, and disables the component once the last flash
 * reaches full size.
 */
using System;

using System.Runtime.CompilerServices;

using UnityEngine;

[System.Serializable]
public class ArcadeFlash : MonoBehaviour
{
	public TowerSetUp towerSetUp;
	public InputMgr inputMgr;
	public MasterCamera camMaster;
	public AudioManager audioMgrScript;
	public OSDElements OSDEle;

	private Mesh mesh;
	private Vector3[] verts;
	private Vector2[] uvs;
	
	float timeAccum;
	float timeThresh;
	public Material material;

	public int flashCount;
	float pitch;

	/// <summary>
	/// Each side uses two triangles over its four vertices, giving four vertical faces with no top
	/// or bottom.
	/// </summary>
	public int[] triangles = {
		0,1,2,
		0,2,3,
		4,5,6,
		4,6,7,
		8,9,10,
		8,10,11,
		12,13,14,
		12,14,15};

	public TFlash[] flashes;

	public virtual void BuildMesh()
	{
		mesh = new Mesh();
		// Each side has its own four vertices so that every face gets the full 0..1 UV square,
		// since a shared corner vertex could carry only one UV.
		verts = new Vector3[16];
		uvs = new Vector2[16];

		verts[0] = new Vector3(-1.5f, -0.29f, -1.5f);
		verts[1] = new Vector3(-1.5f, 0.29f, -1.5f);
		verts[2] = new Vector3(1.5f, 0.29f, -1.5f);
		verts[3] = new Vector3(1.5f, -0.29f, -1.5f);

		verts[4] = new Vector3(1.5f, -0.29f, -1.5f);
		verts[5] = new Vector3(1.5f, 0.29f, -1.5f);
		verts[6] = new Vector3(1.5f, 0.29f, 1.5f);
		verts[7] = new Vector3(1.5f, -0.29f, 1.5f);

		verts[8] = new Vector3(1.5f, -0.29f, 1.5f);
		verts[9] = new Vector3(1.5f, 0.29f, 1.5f);
		verts[10] = new Vector3(-1.5f, 0.29f, 1.5f);
		verts[11] = new Vector3(-1.5f, -0.29f, 1.5f);

		verts[12] = new Vector3(-1.5f, -0.29f, 1.5f);
		verts[13] = new Vector3(-1.5f, 0.29f, 1.5f);
		verts[14] = new Vector3(-1.5f, 0.29f, -1.5f);
		verts[15] = new Vector3(-1.5f, -0.29f, -1.5f);

		uvs[0] = new Vector2(0, 0);
		uvs[1] = new Vector2(0, 1);
		uvs[2] = new Vector2(1, 1);
		uvs[3] = new Vector2(1, 0);

		uvs[4] = new Vector2(0, 0);
		uvs[5] = new Vector2(0, 1);
		uvs[6] = new Vector2(1, 1);
		uvs[7] = new Vector2(1, 0);

		uvs[8] = new Vector2(0, 0);
		uvs[9] = new Vector2(0, 1);
		uvs[10] = new Vector2(1, 1);
		uvs[11] = new Vector2(1, 0);

		uvs[12] = new Vector2(0, 0);
		uvs[13] = new Vector2(0, 1);
		uvs[14] = new Vector2(1, 1);
		uvs[15] = new Vector2(1, 0);

		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.triangles = triangles;

		material = (Material)Resources.Load("Materials/Flashes", typeof(Material));
	}
	public virtual void Awake()
	{
		towerSetUp = (TowerSetUp)gameObject.GetComponent(typeof(TowerSetUp));
		inputMgr = (InputMgr)gameObject.GetComponent(typeof(InputMgr));
		camMaster = (MasterCamera)Camera.main.GetComponent(typeof(MasterCamera));
		OSDEle = (OSDElements)GameObject.Find("OSDCamera").GetComponent(typeof(OSDElements));
		audioMgrScript = (AudioManager)GameObject.Find("ApplicationController").GetComponent(typeof(AudioManager));
		BuildMesh();
		mesh.RecalculateBounds();
		// There are four slots, so SetParams can place at most four flashes.
		flashes = new TFlash[4];
		for (int i = 0; i < flashes.Length; i++)
			flashes[i] = new TFlash();
	}

	public virtual void SetParams(int[] col, int count)
	{
		Color[] cols = {
			new Color(0.71f, 0.36f, 0.36f), new Color(0.33f, 0.64f, 0.43f), new Color(0.57f, 0.31f, 0.67f), new Color(0.00f, 0.45f, 0.65f)
		};
		flashCount = count;
		// Flashes cover the top count layers: with height 10 and count 3, they use layers 7, 8 and
		// 9.
		int height = towerSetUp.height - count;

		int i;
		for (i = 0; i < count; i++)
		{
			BrickData averageBrick = towerSetUp.Tower_GetNearestAveragePosition(towerSetUp.layers[height]);
			flashes[i].layer = height;
			flashes[i].center = averageBrick.obj.transform.position;
			// Starting scales fall by 0.5 per flash (0.7, 0.2, -0.3, -0.8), so at 2 units per
			// second each flash reaches full size a quarter second after the one before.
			flashes[i].scale = 0.7f - i * 0.5f;
			flashes[i].col = cols[col[i]];
			height++;

		}

		enabled = true;
	}

	public virtual void StartFlash()
	{
		timeAccum = flashCount * 0.2f;
		timeThresh = timeAccum;
		pitch = 1;

		enabled = true;
		// The sound ID is offset by flashCount - 1, so each count picks its own effect counting up
		// from LAYER_COLOURS_MATCHED1.
		AudioManager.Play(AudioTag.SOUNDFX, (int)SoundEffectsIDs.LAYER_COLOURS_MATCHED1 + (flashCount - 1), pitch, 1f, false);
	}

	public virtual void Update()
	{
		int i;
		Matrix4x4 matrix = new Matrix4x4();

		for (i = 0; i < flashCount; i++)
		{
			MaterialPropertyBlock matPropBlock = new MaterialPropertyBlock();
			matPropBlock.Clear();
			// Alpha is (2 - scale) * 0.5, so a flash at scale 0.7 draws at 0.65 and fades to 0 at
			// full size 2.
			matPropBlock.AddColor("_Color", new Color(flashes[i].col.r, flashes[i].col.g, flashes[i].col.b, (2 - flashes[i].scale) * 0.5f));

			matrix = Matrix4x4.TRS(flashes[i].center, Quaternion.identity, new Vector3(flashes[i].scale, flashes[i].scale, flashes[i].scale));
			Graphics.DrawMesh(mesh, matrix, material, 0, null, 0, matPropBlock);
			flashes[i].scale = flashes[i].scale + Time.deltaTime * 2;
			if (!(flashes[i].scale <= 2))
				flashes[i].scale = 2;
		}
		// The last flash starts smallest and so finishes last, which means all flashes are done
		// once it is clamped at 2.
		if (flashes[flashCount - 1].scale == 2.0f)
			enabled = false;
	}

	public virtual void Hide()
	{
		enabled = false;
	}

	public virtual void ShutDown()
	{ 
		// After this call, Update cannot draw until the mesh and flashes are built again.
		flashes = null;
		verts = null;
		uvs = null;
		Destroy(mesh);
		mesh = null;
	}

	public virtual void Main()
	{
		
	}
}
