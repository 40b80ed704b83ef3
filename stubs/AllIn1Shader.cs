// Stand-in for the AllIn1Shader asset's component: an empty component, nothing is drawn.
using UnityEngine;

public class AllIn1Shader : MonoBehaviour { }
