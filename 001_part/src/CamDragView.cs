/*
 * Component that disables itself on awake and does nothing else.
 */
using System;
using UnityEngine;

[Serializable]
public class CamDragView : MonoBehaviour
{
    public virtual void Awake() => enabled = false;

    public virtual void Main()
    {
    }
}
