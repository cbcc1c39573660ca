/*
 * Single shared instance, created once in a static readonly field. It finds a scene object by
 * name, plays an Animator state on it and hands out its transform.
 */
using UnityEngine;


namespace Game
{
    //动画路径点
   public class CameraWayPoint
    {
       //单件
       public static CameraWayPoint Instance
       {
           get
           {
               return m_Instance;
           }
       }
       //移动动画点的名称
       public GameObject WayPoint = null;
        //相机路径点动画
       public Animator animator = null;
       //播放动画
       public void PlayAnim(string Name, string AnimName)
       {
           WayPoint = GameObject.Find(Name);
           if (WayPoint != null)
           {
               animator = WayPoint.GetComponent<Animator>();
           }
            
            if (animator != null)
            {
                // Plays the state on Animator layer 0.
                animator.Play(AnimName,0);
            }
       }

       public Transform  GetTransform()
       {
           // Null until PlayAnim has found both the object and its Animator.
           if (WayPoint == null || animator == null)
               return null;
           return WayPoint.transform;
       }

       static readonly CameraWayPoint m_Instance = new CameraWayPoint();
    }
}
