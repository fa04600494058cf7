/*
 * Empty component whose only method, Main, does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class SmoothLookAt : MonoBehaviour
{
    public virtual void Main()
    {
    }
}
