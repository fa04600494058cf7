/*
 * Empty component whose only method, Main, does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class SmoothFollow : MonoBehaviour
{
    public virtual void Main()
    {
    }
}
