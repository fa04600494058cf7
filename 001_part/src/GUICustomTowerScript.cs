/*
 * Declares a serializable Unity component whose only method, Main, is empty.
 */
using System;

[Serializable]
public class GUICustomTowerScript : UnityEngine.MonoBehaviour
{
    public virtual void Main()
    {
    }

}
