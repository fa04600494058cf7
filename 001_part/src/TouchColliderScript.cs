using UnityEngine;

///<description>
/// Handles the collision through delegation for each brick. Especially, it checks intersection with stray objects
/// that have fallen off the tower.
///</description>
[System.Serializable]
public class TouchColliderScript : MonoBehaviour {
	public int id;
	/// <summary>
	/// This points back to the data of the brick this collider belongs to.
	/// </summary>
	public BrickData    brick;

	public virtual void Main() {}
}
