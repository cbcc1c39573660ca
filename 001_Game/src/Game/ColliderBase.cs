using System;
using UnityEngine;
using System.Security;
using System.Globalization;

namespace Game
{
/// <summary>
/// Base for hit areas. Its GUI and Save methods do nothing, and subclasses override them.
/// </summary>
public class ColliderBase
{
    private ColliderType colliderType;//enum碰撞体类型
    public ColliderType type
    {
        set { colliderType = value; }
        get { return colliderType; }
    }
    public Vector3 center;

    /// <summary>
    /// 生成UI
    /// </summary>
    /// <param name="y">UI起始Y位置</param>
    /// <returns>返回UI下一个Y位置</returns>
    public virtual int DrawGui(int y)
    {
        return y;
    }

    /// <summary>
    /// 返回UI高度
    /// </summary>
    /// <param name="y">UI起始Y位置</param>
    /// <returns></returns>
    public virtual int GetLayoutOffset(int y)
    {
        return y;
    }

    /// <summary>
    /// 编辑器专用GUI
    /// </summary>
    public virtual void DrawLayout()
    {

    }

    /// <summary>
    /// The text a GUI field shows: what was typed, kept while it is empty or partial, until the
    /// value changes from elsewhere.
    /// </summary>
    protected static string FieldText(string text, float value)
    {
        float parsed;
        if (text == null || (float.TryParse(text, out parsed) && parsed != value))
            return value.ToString();
        return text;
    }

    /// <summary>
    /// The value changes only when the typed text parses as a number.
    /// </summary>
    protected static float ParseField(string text, float value)
    {
        float parsed;
        return float.TryParse(text, out parsed) ? parsed : value;
    }

    /// <summary>
    /// Axes that are missing stay 0. A non-numeric value throws. Null SE is not checked.
    /// </summary>
    public Vector3 ParseVector3(SecurityElement SE)
    {
        Vector3 v = Vector3.zero;
        foreach (SecurityElement se in SE.Children)
        {
            if (se.Tag == "X")
                v.x = Convert.ToSingle(se.Text, CultureInfo.InvariantCulture);
            else if (se.Tag == "Y")
                v.y = Convert.ToSingle(se.Text, CultureInfo.InvariantCulture);
            else if (se.Tag == "Z")
                v.z = Convert.ToSingle(se.Text, CultureInfo.InvariantCulture);
        }

        return v;
    }

	/// <summary>
	/// 存储到XML;
	/// </summary>
	public virtual bool Save(SecurityElement parent)
	{
		return true;
	}

	/// <summary>
	/// Writes X, Y and Z in the order ParseVector3 reads them. Nothing is written when parent is
	/// null.
	/// </summary>
	public void SaveVector3(SecurityElement parent, Vector3 v)
    {
        if (parent == null)
        {
            return;
        }

        SecurityElement sx = new SecurityElement("X", v.x.ToString(CultureInfo.InvariantCulture));
        parent.AddChild(sx);
        SecurityElement sy = new SecurityElement("Y", v.y.ToString(CultureInfo.InvariantCulture));
        parent.AddChild(sy);
        SecurityElement sz = new SecurityElement("Z", v.z.ToString(CultureInfo.InvariantCulture));
        parent.AddChild(sz);
    }
}
}
