// Engine stand-in: UnityEngine.Graphics. DrawTexture records the texture (through GUI.matrix, as inside OnGUI);
// DrawMesh records each visible quad (4 vertices) of the mesh projected by the camera, named by the
// material's texture.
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
			string name = material.mainTexture != null ? material.mainTexture.name : material.name;
			int step = v.Length % 4 == 0 ? 4 : v.Length;
			for (int i = 0; i < v.Length; i += step)
			{
				float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
				bool behind = false;
				for (int k = i; k < i + step; k++)
				{
					Vector3 s = camera.WorldToScreenPoint(matrix.MultiplyPoint3x4(v[k]));
					if (s.z <= 0 && !camera.orthographic) behind = true;
					x0 = Mathf.Min(x0, s.x); x1 = Mathf.Max(x1, s.x); y0 = Mathf.Min(y0, s.y); y1 = Mathf.Max(y1, s.y);
				}
				if (behind || x1 - x0 < 0.5f || y1 - y0 < 0.5f || x1 < 0 || y1 < 0 || x0 > Screen.width || y0 > Screen.height) continue;
				ScreenRecord.Queue("mesh", name, new Rect(x0, Screen.height - y1, x1 - x0, y1 - y0));
			}
		}
	}
}
