/*
 * Marks a monster zone. Every frame, in edit mode too, it sizes the object from Length and Width
 * and snaps it onto the ground.
 */
using UnityEngine;


[ExecuteInEditMode]
public class MonsterZoneScript : MonoBehaviour
{

    public int Name;
    public float Length = 1f;
    public float Width = 1f;

    public string EnterScript = "NULL";
    public string LeaveScript = "NULL";

    void Update()
    {
        // Length sets the x scale and Width sets the z scale, while the y scale is kept.
        transform.localScale = new Vector3(Length, transform.localScale.y, Width);
        RaycastHit hitInfo;
        if (Physics.Raycast(new Vector3(transform.position.x,
                       100.0f, transform.position.z), -(Vector3.up), out hitInfo, 150))
        {
            transform.position = new Vector3(transform.position.x, hitInfo.point.y,
                                                  transform.position.z);
        }



    }
}
