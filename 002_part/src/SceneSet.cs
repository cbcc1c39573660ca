/*
 * At start, gives one layer (LayerCull, which must be 0 to 31) of the main camera a cull distance;
 * every other layer gets zero.
 */
using UnityEngine;

public class SceneSet : MonoBehaviour {

	public float CameraAngle;

	public int LayerCull;
	public float CullDistances;
	// Use this for initialization
	void Start () {
		float[] distances = new float[32];

		distances[LayerCull] = CullDistances;

		Camera.main.layerCullDistances = distances;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
