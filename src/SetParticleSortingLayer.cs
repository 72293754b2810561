/*
 * Sets the particle system's renderer to the named sorting layer once at Start.
 */
using UnityEngine;

public class SetParticleSortingLayer : MonoBehaviour {
    public string sortingLayerName;

	void Start () {
        particleSystem.renderer.sortingLayerName = sortingLayerName;
	}

}
