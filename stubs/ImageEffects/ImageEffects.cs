// Stand-in for the engine's standard image effects (renderer post effects): components that keep
// their intensity; nothing is drawn.
using UnityEngine;

public class FastBloom : MonoBehaviour
{
	public float intensity;
}

public class Vignetting : MonoBehaviour
{
	public float intensity;
}
