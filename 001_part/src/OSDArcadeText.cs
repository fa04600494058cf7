/*
 * Shows one animated message at a time, cut from a texture atlas onto a single quad. Awake builds
 * seven atlas regions and their half-sizes, loads two materials and creates a one-quad mesh.
 * OSD_MessageSet then loads a region into the quad, sizes it and picks its material, and it
 * restarts the timer. OSD_MessageProcess is called every frame and draws the quad, swelling and
 * bobbing, until the timer reaches 2.
 */
using System;
using UnityEngine;

[System.Serializable]
public class OSDArcadeText : MonoBehaviour
{
	public TaskManagerScript taskMgrScript;
	
	// Camera + Phase IF
	private Camera OSDCam;
	private int OSDLayer = 9;

	// Mesh
	private OSD_Elements[] eles;
	private Vector2[]      eleDims;
	private Material       material;
	private OSD_Mesh       mesh;
	
	private Material materialRewind;
	private Material materialUsed;
	
	private float time;
	
	public OSDArcadeText()
	{
		
	}
	
	public virtual void Init_SourceElements()
	{
		// Source Textures
		eles = OSDMeshUtils.CreateElements(7);
		// Elements 0 to 5 are full-width bands about 85 pixels tall, running from the top of the
		// atlas down; element 6 is a 256x256 square from the lower right.
		eles[0].uvBL = new Vector2(0, 427);
		eles[0].uvTR = new Vector2(512,512);
		
		eles[1].uvBL = new Vector2(0, 342);
		eles[1].uvTR = new Vector2(512,427);

		eles[2].uvBL = new Vector2(0, 257);
		eles[2].uvTR = new Vector2(512,342);
		
		eles[3].uvBL = new Vector2(0, 172);
		eles[3].uvTR = new Vector2(512,257);

		eles[4].uvBL = new Vector2(0,  87);
		eles[4].uvTR = new Vector2(512,172);

		eles[5].uvBL = new Vector2(0,  2);
		eles[5].uvTR = new Vector2(512,87);

		eles[6].uvBL = new Vector2(256,  0);
		eles[6].uvTR = new Vector2(512,256);

		
		material = (Material)Resources.Load("Materials/OSD_Messages");
		materialRewind = (Material)Resources.Load("Materials/Boosts");
		
		eleDims = new Vector2[eles.Length];
		for(int i = 0; i < eles.Length; i++)
		{
			// Half the region size; element 0, for example, gives (256, 42.5).
			eleDims[i].x = (eles[i].uvTR.x - eles[i].uvBL.x)*.5f;
			eleDims[i].y = (eles[i].uvTR.y - eles[i].uvBL.y)*.5f;
		}
		
		// Do Render
		mesh = OSDMeshUtils.CreateMesh(1, material);
		time = 0;
	}
	
	public virtual void Awake()
	{
		Init_SourceElements();
	}
	
	public virtual void OSD_MessageSet(int ele)
	{
		OSDMeshUtils.SetQuad(mesh, 0, eles[ele]);
		// Element 6 is the square one, so it gets a 200x200 quad and the second material; every
		// band gets 320x53.
		if(ele != 6)
		{
			OSDMeshUtils.SetQuadPosSize(mesh, 0, new Vector3(160, 240, 4), new Vector3(320, 53, 0));
			materialUsed = material;
		}else
		{
			OSDMeshUtils.SetQuadPosSize(mesh, 0, new Vector3(160, 240, 4), new Vector3(200, 200, 0));
			materialUsed = materialRewind;
		}
		OSDMeshUtils.SubmitMesh(mesh);
		time = 0;
	}
	
	public virtual void OSD_MessageProcess()
	{
		Matrix4x4 matrix = new Matrix4x4();
		if(time < 2)
	    {
			// Time runs at twice real speed, so the 0-to-2 animation lasts about one second.
			time += Time.deltaTime*2;
			float scale;
			// The scale starts at 0, peaks at 1.5 when time is about 1.12, and ends near 0.5 (sin
			// 2.8 × 1.5). The quad bobs up and down by up to 8 units.
			scale = Mathf.Sin(time*1.4f)*1.5f;
			matrix.SetTRS(new Vector3(0,Mathf.Sin(time*10)*8,0), Quaternion.identity, new Vector3(scale,scale,1));
			Graphics.DrawMesh(mesh.mesh, matrix, materialUsed, OSDLayer, OSDCam);
		}
	}
}
