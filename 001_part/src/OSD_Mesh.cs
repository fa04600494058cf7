/*
 * Groups a mesh with its material, vertex and UV arrays.
 */
using UnityEngine;
using System; // System.Serializable

[System.Serializable]
public class OSD_Mesh {
	
	public Mesh mesh;
	public Material material;
	public Vector3[] verts;
	public Vector2[] uvs;
	
}
