/*
 * Holds a sphere collider's center and radius, edits them through fixed-position or auto-layout
 * GUI, and writes or reads them as XML. As in the box collider, a cached text per field lets
 * partial input stay on screen while the value changes only on a parsable number. Save writes a
 * Sphere element with a Center child of X, Y and Z and a Radius child holding the number as text;
 * Load reads that element's children back.
 */
using System;
using System.Security;
using UnityEngine;

namespace Game
{
public class ColliderSphere : ColliderBase
{
	public float radius;

	/// <summary>
	/// Null until first drawn, then they hold what the user typed; center z has no field.
	/// </summary>
	private string centerXText, centerYText, radiusText;

	public ColliderSphere()
	{
        type = ColliderType.Collider_Sphere;
		// Default radius, kept when Load finds no Radius tag.
		radius = 0.5f;
	}
    public override int GetLayoutOffset(int y)
    {
        // Must match DrawGui's advance: 20 + 20 + 30 = 70.
        return y + 70;
    }

    public override void DrawLayout()
    {
        GUILayout.BeginHorizontal();
        {
            GUILayout.Label("碰撞体类型:球体");
            GUILayout.FlexibleSpace();
            // Red only for the remove button; reset to white after it so later controls keep their
            // normal color.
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
            // The typed text is kept while it is empty or partial, and the value changes only
            // when the text parses as a number.
            this.centerXText = GUILayout.TextField(FieldText(this.centerXText, this.center.x));
            this.center.x = ParseField(this.centerXText, this.center.x);
            GUILayout.Label("Y:");
            this.centerYText = GUILayout.TextField(FieldText(this.centerYText, this.center.y));
            this.center.y = ParseField(this.centerYText, this.center.y);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        {
            GUILayout.Label("半径:");
            this.radiusText = GUILayout.TextField(FieldText(this.radiusText, this.radius));
            this.radius = ParseField(this.radiusText, this.radius);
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
        this.centerXText = GUI.TextField(new Rect(95, y, 80, 20), FieldText(this.centerXText, this.center.x));
        this.center.x = ParseField(this.centerXText, this.center.x);
        GUI.Label(new Rect(180, y, 15, 20), "Y:");
        this.centerYText = GUI.TextField(new Rect(200, y, 80, 20), FieldText(this.centerYText, this.center.y));
        this.center.y = ParseField(this.centerYText, this.center.y);

        y += 20;
        GUI.Label(new Rect(40, y, 30, 20), "半径:");
        this.radiusText = GUI.TextField(new Rect(95, y, 80, 20), FieldText(this.radiusText, this.radius));
        this.radius = ParseField(this.radiusText, this.radius);

        y += 30;
        return y;
    }

    /// <summary>
    /// Expects the Sphere element Save writes; other tags are skipped. Radius uses the invariant
    /// culture, so "0.75" reads as 0.75 whatever the machine's locale, and a Radius text that is
    /// not a number throws from Convert.
    /// </summary>
    public bool Load(SecurityElement SE)
    {
        foreach (SecurityElement se in SE.Children)
        {
            if (se.Tag == "Center")
                this.center = ParseVector3(se);
            else if (se.Tag == "Radius")
                this.radius = Convert.ToSingle(se.Text, System.Globalization.CultureInfo.InvariantCulture);
        }

        return true;
    }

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

        // Invariant culture matches Load, so 0.5 is written as "0.5" and not "0,5" under a
        // comma-decimal locale.
        SecurityElement radius = new SecurityElement("Radius", this.radius.ToString(System.Globalization.CultureInfo.InvariantCulture));
        sphere.AddChild(radius);

        parent.AddChild(sphere);

        return true;
    }
}
}
