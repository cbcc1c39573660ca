using System;
using System.Security;
using UnityEngine;

namespace Game
{
/// <summary>
/// Sphere hit area. Only the X and Y of center and the radius can be edited in the fields.
/// </summary>
public class ColliderSphere : ColliderBase
{
	public float radius;

	public ColliderSphere()
	{
        type = ColliderType.Collider_Sphere;
		radius = 0.5f;
	}
    /// <summary>
    /// 70 matches the 65-pixel box in DrawGui plus a gap, and equals the y step that DrawGui
    /// returns.
    /// </summary>
    public override int GetLayoutOffset(int y)
    {
        return y + 70;
    }

    public override void DrawLayout()
    {
        GUILayout.BeginHorizontal();
        {
            GUILayout.Label("碰撞体类型:球体");
            GUILayout.FlexibleSpace();
            // Red text is set only for the remove button and then reset to white.
            GUI.contentColor = new Color(1f, 0f, 0f);
            if (GUILayout.Button("X"))
            {
                GamePortal.Instance.RemoveCollider(this);
            }
            GUI.contentColor = new Color(1, 1, 1);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        {
            GUILayout.Label("位置:");
            GUILayout.Label("X:");
            // float.Parse throws on empty or non-numeric text, so a field that is cleared while
            // typing raises an exception.
            this.center.x = float.Parse(GUILayout.TextField(this.center.x.ToString()));
            GUILayout.Label("Y:");
            this.center.y = float.Parse(GUILayout.TextField(this.center.y.ToString()));
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        {
            GUILayout.Label("半径:");
            this.radius = float.Parse(GUILayout.TextField(this.radius.ToString()));
        }
        GUILayout.EndHorizontal();
    }
    public override int DrawGui(int y)
    {
        GUI.Box(new Rect(35, y, 250, 65), "碰撞体类型:球体");
        GUI.contentColor = new Color(1f, 0f, 0f);
        if (GUI.Button(new Rect(40, y + 4, 16, 16), "X"))
        {
            GamePortal.Instance.RemoveCollider(this);
        }
        GUI.contentColor = new Color(1, 1, 1);
        y += 20;
        GUI.Label(new Rect(40, y, 30, 20), "位置:");
        GUI.Label(new Rect(75, y, 15, 20), "X:");
        this.center.x = float.Parse(GUI.TextField(new Rect(95, y, 80, 20), this.center.x.ToString()));
        GUI.Label(new Rect(180, y, 15, 20), "Y:");
        this.center.y = float.Parse(GUI.TextField(new Rect(200, y, 80, 20), this.center.y.ToString()));

        y += 20;
        GUI.Label(new Rect(40, y, 30, 20), "半径:");
        this.radius = float.Parse(GUI.TextField(new Rect(95, y, 80, 20), this.radius.ToString()));

        // The offsets 20 + 20 + 30 add up to 70, keeping this in step with GetLayoutOffset.
        y += 30;
        return y;
    }

    /// <summary>
    /// A missing Radius keeps the current value, which is 0.5 on a new instance. A non-numeric
    /// radius throws.
    /// </summary>
    public bool Load(SecurityElement SE)
    {
        foreach (SecurityElement se in SE.Children)
        {
            if (se.Tag == "Center")
                this.center = ParseVector3(se);
            else if (se.Tag == "Radius")
                this.radius = Convert.ToSingle(se.Text);
        }

        return true;
    }

    /// <summary>
    /// Writes a Sphere element holding a Center vector and a Radius. It returns false when parent
    /// is null.
    /// </summary>
    public override bool Save(SecurityElement parent)
    {
        if (parent == null)
        {
            return false;
        }

        SecurityElement sphere = new SecurityElement("Sphere");

        SecurityElement center = new SecurityElement("Center");
        SaveVector3(center, this.center);
        sphere.AddChild(center);

        SecurityElement radius = new SecurityElement("Radius", this.radius.ToString());
        sphere.AddChild(radius);

        parent.AddChild(sphere);

        return true;
    }
}
}
