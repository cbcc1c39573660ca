/*
 * Each physics step, puts this object at the main camera's position with y multiplied by height;
 * Awake replaces any assigned target.
 */
using UnityEngine;
 

//平滑摄像机
public class SmoothFollowTarget : MonoBehaviour {
	//跟随物体
	public Transform target;
	public float height = 1f;  
        
	void Awake()   
    {   
        //查找跟随的主摄像机  
        target = Camera.main.gameObject.transform;   
    }   
 
	void FixedUpdate () {
		 
		Vector3 pos = new Vector3(target.position.x, target.position.y * height ,target.position.z);
		
        transform.position = pos;
	}
}
