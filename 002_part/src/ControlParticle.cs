/*
 * Each frame, turns this object to face the lookat object whenever one is set.
 */
using UnityEngine;
/// <summary>
/// 特效控制脚本
/// </summary>
public class ControlParticle : MonoBehaviour
{   
    public GameObject lookat;
    public void Update()
    {
        if (lookat != null)
        {
            this.gameObject.transform.LookAt(lookat.transform);
        }

    }
}
