// Engine stand-in: UnityEngine.Camera — real perspective/orthographic projection over the whole screen.
// Camera.main is the enabled camera on an active object named "Main Camera" (the engine's MainCamera tag).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public bool orthographic;
		public float orthographicSize = 5;
		float aspectValue = -1;

		public Camera() { Registry<Camera>.Add(this); }

		public static Camera main
		{
			get
			{
				foreach (Camera c in Registry<Camera>.Live())
					if (c.enabled && c.gameObject.active && (c.gameObject.name == "Main Camera" || c.gameObject.name == "MainCamera")) return c;
				return null;
			}
		}

		public float aspect
		{
			get => aspectValue > 0 ? aspectValue : Screen.width / (float)Screen.height;
			set => aspectValue = value;
		}

		float HalfHeight(float depthZ) => orthographic ? orthographicSize : depthZ * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		// Screen point: pixels with y up; z = distance along the view direction.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hh = HalfHeight(orthographic ? 1 : v.z), hw = hh * aspect;
			if (hh == 0) return new Vector3(0, 0, v.z);
			return new Vector3((v.x / hw + 1) * 0.5f * Screen.width, (v.y / hh + 1) * 0.5f * Screen.height, v.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Quaternion q = transform.rotation;
			float nx = position.x / Screen.width * 2 - 1, ny = position.y / Screen.height * 2 - 1;
			if (orthographic)
			{
				Vector3 o = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
				return new Ray(transform.position + q * o, q * Vector3.forward);
			}
			float hh = HalfHeight(1);
			Vector3 d = new Vector3(nx * hh * aspect, ny * hh, 1);
			return new Ray(transform.position + q * (d * nearClipPlane), q * d);
		}
	}
}
