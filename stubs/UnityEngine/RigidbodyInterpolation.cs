// Engine stand-in: UnityEngine.RigidbodyInterpolation.
namespace UnityEngine
{
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
}
