/*
 * Holds a box collider's center and size, lets the user edit them through either fixed-position
 * GUI or auto-layout GUI, and writes or reads them as XML. Both drawing paths share the cached
 * text fields, so text typed in one path shows in the other. In either path the X button asks
 * GamePortal to remove this collider, but the rest of the drawing method still runs that frame.
 * Save writes a Box element holding Center and Size, and Load expects that Box element's children.
 */
using UnityEngine;
using System.Security;

namespace Game
{
public class ColliderBox : ColliderBase
{
    public Vector3 size;

    /// <summary>
    /// Per-field text caches, null until first drawn, when FieldText fills them from the current
    /// value. Size z has no field, so it keeps whatever the constructor or Load gave it.
    /// </summary>
    private string centerXText, centerYText, sizeXText, sizeYText;

	public ColliderBox()
	{
		type = ColliderType.Collider_Box;
		// Default box is 2 long and 0.2 high and deep; a Load without a Size tag keeps these.
		size = new Vector3(2.0f, 0.2f, 0.2f);
	}

    public override int GetLayoutOffset(int y)
    {
        // Must match how far DrawGui advances y: 20 for the header, 20 for the position row and 30
        // for the size row, 70 in all.
        return y + 70;
    }

    public override int DrawGui(int y)
    {
        GUI.Box(new Rect(35, y, 250, 65), "碰撞体类型:立方体");
        // Red tints only the remove button; GUI.contentColor persists, so it is set back to white
        // right after, or every later control would draw red.
        GUI.contentColor = new Color(1f, 0f, 0f);
        if (GUI.Button(new Rect(40, y + 4, 16, 16), "X"))
        {
            GamePortal.Instance.RemoveCollider(this);
        }
        GUI.contentColor = new Color(1, 1, 1);
        y += 20;
        GUI.Label(new Rect(40, y, 30, 20), "位置:");
        GUI.Label(new Rect(75, y, 15, 20), "X");
        // The typed text is kept while it is empty or partial, and the value changes only when
        // the text parses as a number.
        this.centerXText = GUI.TextField(new Rect(95, y, 80, 20), FieldText(this.centerXText, this.center.x));
        this.center.x = ParseField(this.centerXText, this.center.x);
        GUI.Label(new Rect(180, y, 15, 20), "Y");
        this.centerYText = GUI.TextField(new Rect(200, y, 80, 20), FieldText(this.centerYText, this.center.y));
        this.center.y = ParseField(this.centerYText, this.center.y);

        y += 20;
        GUI.Label(new Rect(40, y, 30, 20), "大小:");
        GUI.Label(new Rect(75, y, 15, 20), "长");
        this.sizeXText = GUI.TextField(new Rect(95, y, 80, 20), FieldText(this.sizeXText, this.size.x));
        this.size.x = ParseField(this.sizeXText, this.size.x);
        GUI.Label(new Rect(180, y, 15, 20), "高");
        this.sizeYText = GUI.TextField(new Rect(200, y, 80, 20), FieldText(this.sizeYText, this.size.y));
        this.size.y = ParseField(this.sizeYText, this.size.y);

        y += 30;
        return y;
    }
    public override void DrawLayout()
    {
        GUILayout.BeginHorizontal();
        {
            GUILayout.Label("碰撞体类型:立方体");
            GUI.contentColor = new Color(1f, 0f, 0f);
            GUILayout.FlexibleSpace();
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
            GUILayout.Label("X");
            this.centerXText = GUILayout.TextField(FieldText(this.centerXText, this.center.x));
            this.center.x = ParseField(this.centerXText, this.center.x);
            GUILayout.Label("Y");
            this.centerYText = GUILayout.TextField(FieldText(this.centerYText, this.center.y));
            this.center.y = ParseField(this.centerYText, this.center.y);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        {
            GUILayout.Label("大小:");
            GUILayout.Label("长");
            this.sizeXText = GUILayout.TextField(FieldText(this.sizeXText, this.size.x));
            this.size.x = ParseField(this.sizeXText, this.size.x);
            GUILayout.Label("高");
            this.sizeYText = GUILayout.TextField(FieldText(this.sizeYText, this.size.y));
            this.size.y = ParseField(this.sizeYText, this.size.y);
        }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Reads the children of the Box element that Save writes; unknown tags are skipped, and a
    /// missing Center or Size leaves the current value. Returns true whenever it completes.
    /// </summary>
    public bool Load(SecurityElement SE)
    {
        foreach (SecurityElement se in SE.Children)
        {
            if (se.Tag == "Center")
                this.center = ParseVector3(se);
            else if (se.Tag == "Size")
                this.size = ParseVector3(se);
        }

        return true;
    }
	
	  public override bool Save(SecurityElement parent)
	{
		if (parent == null)
        {
            return false;
        }

        // Each vector is written as a child element with X, Y and Z children in invariant-culture
        // text, which ParseVector3 reads back.
        SecurityElement box = new SecurityElement("Box");

        SecurityElement center = new SecurityElement("Center");
        SaveVector3(center, this.center);
        box.AddChild(center);


        SecurityElement size = new SecurityElement("Size");
        SaveVector3(size, this.size);
        box.AddChild(size);

        parent.AddChild(box);

        return true;
    
	}
}
}
