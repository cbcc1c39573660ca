/*
 * Marks a monster placement for the scene; the public fields carry its spawn settings. Because it
 * runs in edit mode as well, every frame it drops the object vertically onto the ground below.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class MonsterScript : MonoBehaviour
{
    public int ZoneId;

    public int Index = 10005;
    public int Number = 1;
    public int Relife = 2000;

    public float X;
    public float Y;
    public bool RandRange;

    public int Dir = 0;
    public int County = 0;
    public bool Hide = false;
    public bool Enable = true;

    public string DeadScript = "NULL";
    public string LuaScript = "NULL";
    public int AIValue = 1000;

    public int Slkpos = 5;

    void Update()
    {

        RaycastHit hitInfo;
        // The ray starts at height 100 and reaches 150 units down, so it only finds ground between
        // y=100 and y=-50; on a miss the position is left unchanged.
        if (Physics.Raycast(new Vector3(transform.position.x,
                            100.0f, transform.position.z), -(Vector3.up), out hitInfo, 150))
        {
            transform.position = new Vector3(transform.position.x, hitInfo.point.y,
                                                  transform.position.z);
        }

    }


}
