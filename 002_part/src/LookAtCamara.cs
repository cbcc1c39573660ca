/*
 * Matches the main camera's rotation each physics step; Lock keeps only the rotation's y and w
 * quaternion parts.
 */
using UnityEngine;

public class LookAtCamara : MonoBehaviour {
	public bool Lock=false;
	private Transform TheCamera;

	void Start()
	{
		TheCamera=Camera.main.transform;
	}
	void FixedUpdate()
	{		
		transform.rotation=TheCamera.transform.rotation;		
		if(Lock)
		{
			transform.rotation=new Quaternion(0,transform.rotation.y,0,transform.rotation.w);
		}
	}
}
