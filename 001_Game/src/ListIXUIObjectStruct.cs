/*
 * Holds a list of UI objects, starting empty rather than null.
 */
using System.Collections.Generic;
using Game.UI.UICommon;

public class ListIXUIObjectStruct
{
    public List<IXUIObject> Data = new List<IXUIObject>();
}
