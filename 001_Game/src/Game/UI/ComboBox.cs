/*
 * Draws an immediate-mode drop-down box each time Unity raises OnGUI. Init supplies the skin, the
 * entries, a button rect relative to a parent, and the number of visible rows, and SetParentRect
 * must then turn that rect into screen space before anything is drawn. DrawCombo picks a default
 * entry and toggles the list when the button is pressed. DrawDropdownList then lays out one
 * CreateButton row per entry, inside a scroll view when the rows exceed the visible count or a
 * clipping group when they fit. A row click stores the pick, raises SelectionChanged only if the
 * index changed, and closes the list.
 */
using System;
using UnityEngine;

namespace Game.UI
{
    public class ComboBox : MonoBehaviour
    {
        /// <summary>
        /// Keys are what SelectedKey reports and values are the labels shown through ToString; rows
        /// follow the dictionary's enumeration order, and a row's key and value are read at the
        /// same index.
        /// </summary>
        private System.Collections.Generic.Dictionary<object, object> m_Items;
        private object m_SelectValue;
        private object m_SelectItem;
        /// <summary>
        /// A value of -1 means nothing is picked; CreateButton compares against it so that
        /// re-clicking the current row raises no event.
        /// </summary>
        private int m_SelectIndex;
        private UnityEngine.GUISkin skin;
        private UnityEngine.Rect rect;
        /// <summary>
        /// mRect is an offset inside the parent rect pRect, and rect is the resulting screen rect
        /// used for the button and the list.
        /// </summary>
        private UnityEngine.Rect mRect;
        private UnityEngine.Rect pRect;
        private UnityEngine.Rect rectBottom;
        private UnityEngine.Rect rectBottomHolder;
        private UnityEngine.Rect rect2;
        private UnityEngine.Rect rect3;
        private bool isDrag = false;
        /// <summary>
        /// The number of rows visible before the list scrolls; 0 means UserDownPopRect derives it
        /// from the room below the button.
        /// </summary>
        private int FixNum;
        private UnityEngine.Vector2 _DragPos;
        private UnityEngine.Texture2D comboboxlistnode;
        private UnityEngine.Texture2D comboBoxList;
        /// <summary>
        /// Holds Time.time from when the list was last opened and 0 while it is closed, so
        /// OpenedTimeComparer can order boxes.
        /// </summary>
        private float drag_begin_time;
        private int dep;
        bool init = false;
        
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public object SelectedKey
        {
            get
            {
                return m_SelectItem;
            }
        }

        public object SelectedValue
        {
            get
            {
                return m_SelectValue;
            }
        }

        public float OpenedTime
        {
            get
            {
                return drag_begin_time;
            }
        }

        public System.Collections.Generic.Dictionary<object, object> Items
        {
            get
            {
                return m_Items;
            }
            set
            {
                // Clearing the pick makes the next DrawCombo fall back to the first entry, while
                // m_SelectIndex keeps its old value until then.
                m_Items = value;
                m_SelectValue = null;
                m_SelectItem = null;
            }
        }

        public void Init(UnityEngine.GUISkin s, System.Collections.Generic.Dictionary<object, object> data, UnityEngine.Rect r, int vnum, UnityEngine.Texture2D scrollbarTexture, UnityEngine.Texture2D thumbTexture, int depth)
        {
            skin = s; 
            m_Items = data;
            mRect = r;
            FixNum = vnum;
            comboboxlistnode = scrollbarTexture;
            comboBoxList = thumbTexture;
            m_SelectIndex = -1;
            
            // The depth is captured only on the first Init, one below the current GUI.depth, so
            // the box draws over GUI laid out at that depth.
            if(!init)
            {
                dep = UnityEngine.GUI.depth-1;
                init = true;
            }
            m_SelectValue = null;
            m_SelectItem = null;
            
            // These lines change the shared current GUI skin, not the skin passed in, so every
            // vertical scrollbar drawn with it takes these textures.
            UnityEngine.GUI.skin.verticalScrollbar.normal.background = comboboxlistnode;
            UnityEngine.GUI.skin.verticalScrollbar.margin = new UnityEngine.RectOffset(0, 0, 0, 0);
            UnityEngine.GUI.skin.verticalScrollbarThumb.normal.background = comboBoxList;
        }

        public void SetParentRect(UnityEngine.Rect rectTmp)
        {
            pRect = rectTmp;
            // For example, parent (100,50) and offset (10,20,120,30) give a screen rect of
            // (110,70,120,30).
            rect = new UnityEngine.Rect(pRect.x + mRect.x, pRect.y + mRect.y, mRect.width, mRect.height);
        }

        public void UpdateOpenState(bool wheter)
        {
            // This can only close an open list or keep it open; it never opens a closed one.
            if (isDrag)
            {
                isDrag = wheter;
                if (!isDrag)
                    drag_begin_time = 0.0f;
            }
        }

        void UserDownPopRect()
        {
            if (FixNum == 0)
            {
                // The result counts the whole rows that fit between the button's bottom edge and
                // the parent's bottom edge. For example, a parent height of 300 with y 20 and
                // height 30 gives 249, and 249 divided by 30 is 8. A nonzero result is kept, while
                // a result of 0 is computed again on every draw.
                int verticalNum = (int)(pRect.height - mRect.y - mRect.height - 1f);
                FixNum = verticalNum / (int)mRect.height;
            }
        }

        public void DrawCombo()
        {
            if (skin == null || m_Items == null)
            {
                return;
            }
            // The default pick is set silently with index 0, so no SelectionChanged is raised for
            // it. An empty dictionary gets a fixed placeholder label with key -1.
            if (m_SelectValue == null || m_SelectItem == null)
            {
                if (m_Items.Count > 0)
                {
                    m_SelectValue = System.Linq.Enumerable.First<object>(m_Items.Values);
                    m_SelectItem = System.Linq.Enumerable.First<object>(m_Items.Keys);
                    m_SelectIndex = 0;
                }
                else
                {
                    m_SelectValue = "无";
                    m_SelectItem = -1;
                    m_SelectIndex = -1;
                }
            }
            if (UnityEngine.GUI.Button(rect, m_SelectValue == null ? "" : m_SelectValue.ToString(), skin.GetStyle("combobox")))
            {
                // The button toggles the list, and the time stamp records each opening.
                isDrag = !isDrag;
                if (isDrag == true)
                {
                    drag_begin_time = UnityEngine.Time.time;
                }
                else
                {
                    drag_begin_time = 0.0f;
                }
            }

            DrawDropdownList();
        }

        public void DrawDropdownList()
        {
            if (isDrag)
            {
                UserDownPopRect();
                float v1;
                int v2;

                // The list scrolls only when there are more entries than visible rows, and an
                // empty list draws nothing.
                if (FixNum < m_Items.Count)
                {
                    // For example, FixNum 4 with a row height of 30 gives a 119-high view, where
                    // rect2 takes the top 90 and rect3 takes the last 30 with the bottom style.
                    // The content rect is as tall as all the rows and narrower by the scrollbar
                    // width.
                    rectBottom = new UnityEngine.Rect(rect.x, rect.y + rect.height, rect.width, rect.height * FixNum - 1f);
                    rectBottomHolder = new UnityEngine.Rect(rect.x, rect.y + rect.height, rect.width - UnityEngine.GUI.skin.verticalScrollbar.fixedWidth, rect.height * m_Items.Count);
                    rect2 = new UnityEngine.Rect(rectBottom.x, rectBottom.y, rectBottom.width, rectBottom.height + 1f - rect.height);
                    rect3 = new UnityEngine.Rect(rectBottom.x, rectBottom.y + rect2.height, rectBottom.width, rect.height);

                    UnityEngine.GUI.Box(rect2, "", skin.GetStyle("comboxlist"));

                    UnityEngine.GUI.Box(rect3, "", skin.GetStyle("comboxlistbottom"));
                    // The scroll offset moves halfway toward the new position on each call, which
                    // eases the scrolling.
                    _DragPos = UnityEngine.Vector2.Lerp(_DragPos, UnityEngine.GUI.BeginScrollView(rectBottom, _DragPos, rectBottomHolder, false, true), 0.5f);
                    v1 = rectBottom.y;
                    v2 = 0;
                    // Rows start at the content rect's own origin, which equals rectBottom's
                    // position, so they line up with the scrollable content.
                    for (; v2 < m_Items.Count; v2++)
                    {
                        CreateButton(new UnityEngine.Rect(rectBottom.x, v1, rect.width, rect.height), v2);
                        v1 += rect.height;
                    }
                    UnityEngine.GUI.EndScrollView();
                }
                else
                {
                    if (m_Items.Count > 0)
                    {
                        rectBottom = new UnityEngine.Rect(rect.x, rect.y + rect.height, rect.width, rect.height * m_Items.Count - 1f);
                        rect2 = new UnityEngine.Rect(rectBottom.x, rectBottom.y, rectBottom.width, rectBottom.height + 1f - rect.height);
                        rect3 = new UnityEngine.Rect(rectBottom.x, rectBottom.y + rect2.height, rectBottom.width, rect.height);

                        UnityEngine.GUI.Box(rect2, "", skin.GetStyle("comboxlist"));
                        UnityEngine.GUI.Box(rect3, "", skin.GetStyle("comboxlistbottom"));

                        // The group clips to the list area, and its rows use local coordinates
                        // starting at 0.
                        UnityEngine.GUI.BeginGroup(rectBottom);
                        v1 = 0f;
                        v2 = 0;
                        for (; v2 < m_Items.Count; v2++)
                        {
                            CreateButton(new UnityEngine.Rect(0f, v1, rect.width, rect.height), v2);
                            v1 += rect.height;
                        }
                        UnityEngine.GUI.EndGroup();
                    }
                }
            }
        }

        void CreateButton(UnityEngine.Rect rect, int index)
        {
            // ElementAt walks the dictionary at each call, so every row costs time that grows with
            // its index.
            if (UnityEngine.GUI.Button(rect, System.Linq.Enumerable.ElementAt<object>(m_Items.Values, index).ToString(), skin.GetStyle("comboxitem")))
            {
                m_SelectValue = System.Linq.Enumerable.ElementAt<object>(m_Items.Values, index);
                m_SelectItem = System.Linq.Enumerable.ElementAt<object>(m_Items.Keys, index);
                // The event fires only when a different row is chosen, but any click closes the
                // list.
                if (m_SelectIndex != index)
                {
                    m_SelectIndex = index;
                    if(SelectionChanged != null)
                    {
                        SelectionChanged(this,new SelectionChangedEventArgs(m_SelectItem, m_SelectValue));
                    }
                }
                isDrag = false;
                drag_begin_time = 0.0f;
            }   
        }

        private void OnGUI()
        {
            // Setting the depth before drawing applies it on every OnGUI pass.
            UnityEngine.GUI.depth = dep;
            DrawCombo();
        }

        public class SelectionChangedEventArgs : EventArgs
        {
            public object Key
            {
                get;
                private set;
            }
            public object Value
            {
                get;
                private set;
            }

            public SelectionChangedEventArgs(object key, object value)
            {
                this.Key = key;
                this.Value = value;
            }
        }

        public class OpenedTimeComparer : System.Collections.Generic.IComparer<ComboBox>
        {
            int System.Collections.Generic.IComparer<ComboBox>.Compare(ComboBox x, ComboBox y)
            {
                // Negating the comparison sorts boxes so that the most recently opened one comes
                // first and closed boxes, which hold 0, come last.
                return x.OpenedTime.CompareTo(y.OpenedTime) * -1;
            }
        }
    }
}
