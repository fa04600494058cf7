/*
 * Empty Unity component that declares no fields, methods or behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class InGameTutorial : MonoBehaviour
{
}
