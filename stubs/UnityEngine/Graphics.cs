// Engine stand-in: UnityEngine.Graphics. DrawTexture records the texture (through GUI.matrix, as inside OnGUI);
// DrawMesh records each visible quad (4 vertices) of the mesh projected by the camera, named by the
// material's texture (and, for an atlas quad, where its uv starts).
namespace UnityEngine
{
	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) => Tex(screenRect, texture);
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) => Tex(screenRect, texture);
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) => Tex(screenRect, texture);
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color) => Tex(screenRect, texture);
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color, Material mat) => Tex(screenRect, texture);

		static void Tex(Rect r, Texture t)
		{
			if (t != null && ScreenRecord.Recording) ScreenRecord.Add("texture", t.name, GUI.ToScreen(r));
		}

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera) =>
			DrawMesh(mesh, matrix, material, layer, camera, 0, null);
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties)
		{
			camera = camera != null ? camera : Camera.main;
			if (mesh == null || material == null || camera == null) return;
			Vector3[] v = mesh.vertices;
			if (v == null || v.Length == 0) return;
			Texture tex = material.mainTexture;
			string name = tex != null ? tex.name : material.name;
			Vector2[] uv = mesh.uv;
			int step = v.Length % 4 == 0 ? 4 : v.Length;
			for (int i = 0; i < v.Length; i += step)
			{
				float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue, u0 = float.MaxValue, w0 = float.MaxValue;
				bool behind = false;
				Vector3[] s = new Vector3[step];
				for (int k = i; k < i + step; k++)
				{
					Vector3 p = s[k - i] = camera.WorldToScreenPoint(matrix.MultiplyPoint3x4(v[k]));
					if (p.z <= 0 && !camera.orthographic) behind = true;
					x0 = Mathf.Min(x0, p.x); x1 = Mathf.Max(x1, p.x); y0 = Mathf.Min(y0, p.y); y1 = Mathf.Max(y1, p.y);
					if (uv != null && uv.Length == v.Length) { u0 = Mathf.Min(u0, uv[k].x); w0 = Mathf.Min(w0, uv[k].y); }
				}
				if (behind || x1 - x0 < 0.5f || y1 - y0 < 0.5f || x1 < 0 || y1 < 0 || x0 > Screen.width || y0 > Screen.height) continue;
				// A quad seen from the back (counter-clockwise on screen) is culled, as the engine's shaders do.
				if (step == 4 && (s[1].x - s[0].x) * (s[2].y - s[0].y) - (s[1].y - s[0].y) * (s[2].x - s[0].x) > 0) continue;
				// An atlas quad is also named by the lower-left corner of its uv (texels when the material has a texture).
				string at = step == 4 && u0 != float.MaxValue && (u0 != 0 || w0 != 0) ? " " + Mathf.Round(u0 * (tex != null ? tex.width : 1)) + "," + Mathf.Round(w0 * (tex != null ? tex.height : 1)) : "";
				ScreenRecord.Queue("mesh", name + at, new Rect(x0, Screen.height - y1, x1 - x0, y1 - y0));
			}
		}
	}
}
