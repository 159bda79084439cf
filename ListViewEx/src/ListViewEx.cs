/*
 * Shows a tree of caller-supplied objects as rows of an owner-drawn details ListView, painting
 * indentation, a disclosure glyph, a tri-state checkbox, an icon and texts for each row. Callers
 * first set the getter delegates, the ImageList, ColumnHeaderCheckBox and the column collection,
 * and only then assign the root collection. Each row's ListViewItem.Tag holds a ListViewExGroup
 * with the caller's object, its depth, its open state and its parent row. Expanding inserts child
 * rows directly below their parent in preorder, and collapsing removes the parent's whole block,
 * whose size WholeChildNodes works out from the NumberOfChilds counts. Checkbox clicks and the
 * header select-all checkbox push the new state down to visible descendants and report each change
 * through checkBoxStateSetterDelegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ListViewEx
{
    public partial class ListViewEx : UserControl
    {
        #region Public Delegates
        /// <summary>
        /// 从数据对象中取得节点显示的文本
        /// </summary>
        /// <param name="NodeObj"></param>
        /// <returns></returns>
        public delegate string NodeTextGetterDelegate(Object NodeObj);
        /// <summary>
        ///  从数据对象中取得对应列中的文本
        /// </summary>
        /// <param name="NodeObj"></param>
        /// <param name="nColumnIndex"></param>
        /// <returns></returns>
        public delegate string NodeTextSubItemGetterDelegate(Object NodeObj, int nColumnIndex);
        /// <summary>
        /// 从数据对象中取得节点的默认的图标号
        /// </summary>
        /// <param name="NodeObj"></param>
        /// <returns></returns>
        public delegate int NodeIconGetterDelegate(Object NodeObj);
        /// <summary>
        /// 返回复选选框是否可见
        /// </summary>
        /// <param name="NodeObj"></param>
        /// <returns></returns>
        public delegate bool NodeCheckBoxDisplayGetterDelegate(Object NodeObj);
        /// <summary>
        /// 返回复选选框是否打勾
        /// </summary>
        /// <param name="NodeObj"></param>
        /// <returns></returns>
        public delegate int NodeCheckBoxStateGetterDelegate(Object NodeObj);
        /// <summary>
        /// 设置复选选框是否打勾
        /// </summary>
        /// <param name="NodeObj"></param>
        /// <param name="iChecked"></param>
        public delegate void NodeCheckBoxStateSetterDelegate(ListViewEx ListObj, Object NodeObj, int iChecked, ListViewItem listItem);
        /// <summary>
        /// 该节点是否有子节点
        /// </summary>
        /// <param name="NodeObj"></param>
        /// <returns></returns>
        public delegate bool NodeHaveChildGetterDelegate(Object NodeObj);
        /// <summary>
        /// 当用户需要展开一个树节点时，返回该节点的子节点数组
        /// </summary>
        /// <param name="NodeObj"></param>
        /// <returns></returns>
        public delegate ArrayList NodeChildGetterDelegate(Object NodeObj);
        #endregion

        #region Public Member Variables
        /// <summary>
        /// 从数据对象中取得节点显示的文本
        /// </summary>
        public NodeTextGetterDelegate textGetterDelegate;
        /// <summary>
        ///  从数据对象中取得对应列中的文本
        /// </summary>
        public NodeTextSubItemGetterDelegate textSubItemGetterDelegate;
        /// <summary>
        /// 从数据对象中取得节点的默认的图标号
        /// </summary>
        public NodeIconGetterDelegate iconGetterDelegate;
        /// <summary>
        /// 返回复选选框是否可见
        /// </summary>
        public NodeCheckBoxDisplayGetterDelegate checkBoxDisplayGetterDelegate;
        /// <summary>
        /// 返回复选选框是否打勾
        /// </summary>
        public NodeCheckBoxStateGetterDelegate checkBoxStateGetterDelegate;
        /// <summary>
        /// 设置复选选框是否打勾
        /// </summary>
        public NodeCheckBoxStateSetterDelegate checkBoxStateSetterDelegate;
        /// <summary>
        /// 该节点是否有子节点
        /// </summary>
        public NodeHaveChildGetterDelegate haveChildGetterDelegate;
        /// <summary>
        /// 当用户需要展开一个树节点时，返回该节点的子节点数组
        /// </summary>
        public NodeChildGetterDelegate childGetterDelegate;
        #endregion

        #region Private Variables
        // 用于子类化ListView控件的列头指针
        private delegate long WindowProcDelegate(IntPtr hwnd, uint uMsg, int wParam, IntPtr lParam);

        // 原列头指针
        private WindowProcDelegate oldWindowProc;
        // 新列头指针
        private WindowProcDelegate newWindowProc;

        /// <summary>
        /// Icons are looked up here by each group's GroupIconIndex while rows are painted.
        /// </summary>
        private ImageList listViewExImageList;

        /// <summary>
        /// Indent in pixels per tree level. Every drawn element and every click rectangle is
        /// shifted right by this value times TreeColumnOrder.
        /// </summary>
        private int SHIFT_LEFT_FACTOR = 10;
        /// <summary>
        /// Horizontal space reserved after a visible checkbox, before the icon.
        /// </summary>
        private int CHECKBOX_WIDTH = 20;

        /// <summary>
        /// The caller's root objects as last assigned through ListViewExRootCollection. Rows are
        /// built from this list only inside that setter.
        /// </summary>
        private ArrayList listViewExRootNodes;
        /// <summary>
        /// Columns in order. Index 0 is the tree column, and indexes 1 onward are passed to
        /// textSubItemGetterDelegate as the column number.
        /// </summary>
        private List<ColumnHeader> listViewExColumnCollection;

        /// <summary>
        /// Raw value of the header's original window procedure, read once when the header is
        /// subclassed.
        /// </summary>
        private long defWndProc = 0;

        /// <summary>
        /// The column setter reads this when it decides whether column 0 gets a header checkbox,
        /// and WindowProc reads it on every header click, so changing it does not alter an existing
        /// header until columns are assigned again.
        /// </summary>
        private bool columnHeaderCheckBox = false;
        /// <summary>
        /// Index of the row whose label is being edited, or -1 for none. listView_DrawItem skips
        /// that row's icon and text so they are not painted under the edit box.
        /// </summary>
        private int indexOfEditingItem = -1;
        /// <summary>
        /// Row and sub-item text is drawn with this one font, kept for the control's lifetime.
        /// </summary>
        private Font textFont = new Font("Arial", 10f);
        #endregion

        public ListViewEx()
        {
            // Designer setup runs first so that listView exists. Both collections start empty, so
            // painting and clicks before any assignment find no columns and no roots.
            InitializeComponent();
            listViewExColumnCollection = new List<ColumnHeader>();
            listViewExRootNodes = new ArrayList();
        }

        /// <summary>
        /// 取消进行编辑
        /// </summary>
        public void CancelEdit()
        {
            // Only clears the marker, so the next paint draws that row's icon and text again. It
            // makes no call on the ListView itself.
            this.indexOfEditingItem = -1;
        }

        /// <summary>
        /// 展开节点
        /// </summary>
        /// <param name="currentItem"></param>
        private void Expand(ListViewItem currentItem, ref int nItemInsertIndex)
        {
            // Rows built by this control always carry a ListViewExGroup in Tag. Open rows are
            // skipped because their child rows already exist.
            ListViewExGroup currentGroup = (ListViewExGroup)currentItem.Tag;
            if (currentGroup != null )
            {
                if (currentGroup.Collapsed && haveChildGetterDelegate != null)
                {
                    // A node whose haveChildGetterDelegate answers false stays collapsed, which
                    // ends the recursion at leaves. childGetterDelegate is asked only when the
                    // answer is true.
                    currentGroup.Collapsed = !haveChildGetterDelegate(currentGroup.UserData);
                    if (childGetterDelegate != null && !currentGroup.Collapsed)
                    {
                        ArrayList childs = childGetterDelegate(currentGroup.UserData);
                        if (childs == null)
                        {
                            // A null child list leaves the node marked open but with
                            // NumberOfChilds still 0, so WholeChildNodes counts no rows below it.
                            return;
                        }
                        // Must equal the number of rows inserted directly under this node, because
                        // WholeChildNodes and collapse removal both rely on it.
                        currentGroup.NumberOfChilds = childs.Count;
                        
                        foreach (Object o in childs)
                        {
                            ListViewExGroup g = new ListViewExGroup();
                            g.UserData = o;
                            g.Collapsed = true;
                            // The depth sets the indent used for drawing and for the click
                            // rectangles.
                            g.TreeColumnOrder = currentGroup.TreeColumnOrder + 1;
                            g.NumberOfChilds = 0;
                            // Keeps the parent's ListViewItem, which
                            // UpdateParentCheckStatusForItem climbs.
                            g.Parent = currentItem;
                            if (textGetterDelegate != null)
                            {
                                g.GroupText = textGetterDelegate(o);
                            }
                            if (iconGetterDelegate != null)
                            {
                                g.GroupIconIndex = iconGetterDelegate(o);
                            }
                            if (checkBoxDisplayGetterDelegate != null)
                            {
                                g.GroupDisplayCheckBox = checkBoxDisplayGetterDelegate(o);
                                if (g.GroupDisplayCheckBox && checkBoxStateGetterDelegate != null)
                                {
                                    g.Checked = checkBoxStateGetterDelegate(o);
                                }
                            }

                            // Inserts at the running index and advances it through ref, so this
                            // child's own subtree, added by the recursive call below, lands
                            // between it and its next sibling. Example: a root at 0 with children
                            // A and B, where A has child A1, puts A at 1, A1 at 2 and B at 3.
                            ListViewItem li = listView.Items.Insert(nItemInsertIndex++, new ListViewItem(g.GroupText));
                            li.Tag = g;
                            if (textSubItemGetterDelegate != null)
                            {
                                // Subitem i takes column i's text. Column 0 is skipped because the
                                // item text fills it, which leaves exactly one subitem per column;
                                // listView_DrawItem checks for that count before drawing subitems.
                                int i=0;
                                foreach (ColumnHeader ch in listViewExColumnCollection)
                                {
                                    if (i != 0)
                                    {
                                        li.SubItems.Add(new ListViewItem.ListViewSubItem(li, textSubItemGetterDelegate(o, i)));
                                    }
                                    i++;
                                }
                            }
                            // The recursion opens the whole subtree, so one call on a row expands
                            // every descendant that has children.
                            Expand(li, ref nItemInsertIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 展开全部节点
        /// </summary>
        public void ExpandAll()
        {
            // BeginUpdate holds painting until every insert is done.
            listView.BeginUpdate();
            // Each pass expands the row and its whole subtree directly after the row, wherever it
            // stands now; items inserted during the loop, if the enumerator visits them, are
            // already open, so Expand skips them.
            foreach (ListViewItem li in listView.Items)
            {
                // The insert point is just after the row's current position, which moves as
                // earlier rows gain children.
                int nIndex = listView.Items.IndexOf(li) + 1;
                Expand(li, ref nIndex);
            }
            listView.EndUpdate();
        }

        /// <summary>
        /// 定位该项
        /// </summary>
        /// <param name="itemIndex"></param>
        public void SelectItemAtIndex(int itemIndex)
        {
            // Indexes count visible rows, expanded children included, not root objects. An index
            // outside the list throws from the Items indexer.
            ListViewItem li = listView.Items[itemIndex];
            li.Selected = true;
            // Scrolls the row into view. With MultiSelect off, selecting it replaces any earlier
            // selection.
            listView.EnsureVisible(itemIndex);
        }

        /// <summary>
        /// 数据更新后重绘列表
        /// </summary>
        public void ReloadData()
        {
            // Only repaints. Item text and subitems keep what the getters returned when the rows
            // were created, while listView_DrawItem asks childGetterDelegate again for the
            // disclosure glyph and redraws each checkbox from its group's Checked value.
            listView.BeginUpdate();
            listView.Refresh();
            listView.EndUpdate();
        }

        /// <summary>
        /// Sets every ancestor row that shows a checkbox to checkValue, climbing the Parent links
        /// until it reaches a root, whose Parent is null. The row itself and
        /// checkBoxStateSetterDelegate are left untouched, and each ancestor's item.Checked catches
        /// up the next time that row is painted.
        /// </summary>
        public void UpdateParentCheckStatusForItem(ListViewItem listItem, int checkValue)
        {
            listView.BeginUpdate();
            ListViewExGroup currentGroup = (ListViewExGroup)listItem.Tag;
            Object parentItem = currentGroup.Parent;
            while (parentItem != null)
            {
                ListViewItem pi = (ListViewItem)parentItem;
                ListViewExGroup parentGroup = (ListViewExGroup)pi.Tag;
                if (parentGroup.GroupDisplayCheckBox)
                {
                    parentGroup.Checked = checkValue;
                    
                }
                parentItem = parentGroup.Parent;
            }
            listView.EndUpdate();
            // Repaints the ancestors with their new checkbox state once updating has ended.
            listView.Refresh();
        }

        /// <summary>
        /// 图标列集合
        /// </summary>
        public ImageList ListViewExImageList
        {
            // Must hold an image for every GroupIconIndex before rows are painted, since
            // listView_DrawItem indexes into it directly.
            get { return listViewExImageList; }
            set { listViewExImageList = value; }
        }
        /// <summary>
        /// 根节点集合
        /// </summary>
        public ArrayList ListViewExRootCollection
        {
            // Returns the stored list itself. Adding to it afterwards adds no rows until it is
            // assigned again.
            get { return listViewExRootNodes; }
            set
            {
                // Assigning rebuilds the list. All rows, expanded children included, are dropped
                // and one collapsed depth-0 row is added per root object. The delegates and
                // columns are read only at this moment, so they must already be set.
                listView.Items.Clear();
                listViewExRootNodes = value;
                foreach (Object o in listViewExRootNodes)
                {
                    ListViewExGroup g = new ListViewExGroup();
                    g.UserData = o;
                    g.Collapsed = true;
                    g.TreeColumnOrder = 0;
                    // No child rows exist yet, so WholeChildNodes counts nothing below a root
                    // until it is expanded.
                    g.NumberOfChilds = 0;
                    if (textGetterDelegate != null)
                    {
                        g.GroupText = textGetterDelegate(o);
                    }
                    if (iconGetterDelegate != null)
                    {
                        g.GroupIconIndex = iconGetterDelegate(o);
                    }
                    if (checkBoxDisplayGetterDelegate != null)
                    {
                        g.GroupDisplayCheckBox = checkBoxDisplayGetterDelegate(o);
                        if (g.GroupDisplayCheckBox && checkBoxStateGetterDelegate != null)
                        {
                            g.Checked = checkBoxStateGetterDelegate(o);
                        }
                    }

                    // Roots are appended in list order. Parent stays null, which is what stops the
                    // climb in UpdateParentCheckStatusForItem.
                    ListViewItem li = listView.Items.Add(new ListViewItem(g.GroupText));
                    li.Tag = g;
                    if (textSubItemGetterDelegate != null)
                    {
                        int i=0;
                        foreach (ColumnHeader ch in listViewExColumnCollection)
                        {
                            if (i != 0)
                            {
                                li.SubItems.Add(new ListViewItem.ListViewSubItem(li, textSubItemGetterDelegate(o, i)));
                            }
                            i++;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// 是否在表头中启用全选框
        /// </summary>
        public bool ColumnHeaderCheckBox
        {
            // Set this before assigning the column collection, since that setter is the only place
            // the checkbox is added to column 0's header.
            get { return columnHeaderCheckBox; }
            set { columnHeaderCheckBox = value; }
        }
        /// <summary>
        /// 列集合
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<ColumnHeader> ListViewExColumnCollection
        {
            get { return listViewExColumnCollection; }
            set 
            {
                // Columns are added to the ListView in list order. Assigning null only clears
                // them.
                listViewExColumnCollection = value;
                listView.Columns.Clear();
                // 将列添加入列表
                if (listViewExColumnCollection != null)
                {
                    foreach (ColumnHeader ch in listViewExColumnCollection)
                    {
                        // The same ColumnHeader objects are added, so later changes to their width
                        // or text show in the list.
                        listView.Columns.Add(ch);
                    }

                    //获取列头的句柄
                    IntPtr hHeader = Win32.SendMessage(listView.Handle, Win32.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
                    //获取列头风格  
                    int dw = 0;
                    // Reading listView.Handle above creates the window if needed. The header style
                    // gains HDS_CHECKBOXES on every assignment, whatever ColumnHeaderCheckBox
                    // says; only the per-column format below puts a checkbox on column 0.
                    int dwStyle = Win32.GetWindowLong(hHeader, Win32.GWL_STYLE);
                    //设置列头风格，添加复选checkbox控件风格  
                    dwStyle = dwStyle | Win32.HDS_CHECKBOXES;
                    Win32.SetWindowLong(hHeader, Win32.GWL_STYLE, dwStyle);
                    //设置第0列选择框初始为未勾选  
                    if (IntPtr.Zero != hHeader&&columnHeaderCheckBox)
                    {
                        // HDM_GETITEMW fills only the fields named in mask, so fmt is read,
                        // extended with the checkbox and fixed-width flags, and written back. This
                        // keeps column 0's other format bits.
                        Win32.HDITEM hdi = new Win32.HDITEM();

                        hdi.mask = Win32.HDI_FORMAT;

                        Win32.SendMessage(hHeader, Win32.HDM_GETITEMW, dw, ref hdi);

                        hdi.fmt = hdi.fmt | Win32.HDF_FIXEDWIDTH | Win32.HDF_CHECKBOX;

                        Win32.SendMessage(hHeader, Win32.HDM_SETITEMW, dw, ref hdi);
                    }


                    // The header is subclassed once: on a later assignment its procedure is
                    // already WindowProc, which must not become its own previous procedure.
                    if (newWindowProc == null)
                    {
                        // The old procedure is wrapped as a delegate so that WindowProc can
                        // forward every message to it.
                        defWndProc = Win32.GetWindowLong(hHeader, Win32.GWL_WNDPROC);
                        oldWindowProc = Marshal.GetDelegateForFunctionPointer((IntPtr)defWndProc, typeof(WindowProcDelegate)) as WindowProcDelegate;
                        // Holding the delegate in a field keeps it reachable while the native
                        // header calls through the function pointer made from it.
                        newWindowProc = new WindowProcDelegate(WindowProc);

                        IntPtr newWndProcPtr = Marshal.GetFunctionPointerForDelegate(newWindowProc);
                        Win32.SetWindowLong(hHeader, Win32.GWL_WNDPROC, newWndProcPtr);
                    }
                }
            }
        }
        /// <summary>
        /// 在表头中全选项目
        /// </summary>
        /// <param name="iSelect"></param>
        private void SelectAllItems(int iSelect)
        {
            // Expanding everything first turns every descendant into a row, so the loop below
            // reaches the whole tree.
            ExpandAll();
            foreach (ListViewItem li in listView.Items)
            {
                ListViewExGroup group = (ListViewExGroup)li.Tag;
                // Rows without a visible checkbox keep their state and are not reported to the
                // setter.
                if (group.GroupDisplayCheckBox)
                {
                    group.Checked = iSelect;
                    if (iSelect == 0)
                    {
                        li.Checked = false;
                    }
                    else
                    {
                        li.Checked = true;
                    }
                    if (checkBoxStateSetterDelegate != null)
                    {
                        // The setter is called once per checkable row, after the group and item
                        // already hold the new state.
                        checkBoxStateSetterDelegate(this, group.UserData, group.Checked, li);
                    }
                }
            }
        }
        /// <summary>
        /// 截获表头的消息响应函数
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="uMsg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private long WindowProc(IntPtr hwnd, uint uMsg, int wParam, IntPtr lParam)
        {
            if (uMsg == Win32.WM_LBUTTONDOWN)
            {
                // lParam packs the click point in header client coordinates, with x in the low 16
                // bits and y in the high 16 bits.
                int iX = ExtensionMethods.LowWord(lParam.ToInt32());
                int iY = ExtensionMethods.HighWord(lParam.ToInt32());
                int xOffset = 0;
                int nIndex = 0;
                // Column widths are summed from left to right to find the column under x. Only
                // column 0 can match, and only while ColumnHeaderCheckBox is on.
                foreach (ColumnHeader ch in listView.Columns)
                {
                    xOffset = xOffset + ch.Width;
                    if (iX < xOffset && nIndex == 0 && columnHeaderCheckBox)
                    {
                        // Example: column 0 is 120 wide and the click is at (10, 8). xOffset
                        // becomes 120, 10 is less than 120, and the 16 by 20 box at (2, 1)
                        // contains the point, so all rows are toggled. A click at x 150 passes
                        // column 0, and no other column can match.
                        int createX = xOffset - ch.Width + 2;
                        int createY = 1;
                        Rectangle selectRec = new Rectangle(createX, createY, 16, 20);
                        if (true == selectRec.Contains(iX, iY))
                        {
                            IntPtr hHeader = Win32.SendMessage(listView.Handle, Win32.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
                            if (IntPtr.Zero == hHeader)
                            {
                                break;
                            }
                            Win32.HDITEM hdi = new Win32.HDITEM();
                            hdi.mask = Win32.HDI_FORMAT;
                            Win32.SendMessage(hHeader, Win32.HDM_GETITEMW, nIndex, ref hdi);
                            // The flag is read before the message reaches the original procedure,
                            // so it shows the state before this click. Checked means clear all
                            // rows; unchecked means check all rows.
                            if ((hdi.fmt & Win32.HDF_CHECKED) == Win32.HDF_CHECKED)
                            {
                                SelectAllItems(0);
                            }
                            else
                            {
                                SelectAllItems(1);
                            }
                            break;
                        }

                    }
                    nIndex = nIndex + 1;
                }
            }
            // Every message, the handled click included, still goes to the original procedure,
            // which toggles and draws the header checkbox itself.
            return oldWindowProc(hwnd, uMsg, wParam, lParam);
        }

        private void listView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // The system draws the header, so the header checkbox stays visible while the rows are
            // owner drawn.
            e.DrawDefault = true;
        }

        /// <summary>
        /// Paints the whole row. At an indent of SHIFT_LEFT_FACTOR per level it draws the
        /// disclosure glyph, checkbox, icon, text and subitem texts. Example with row height 20 at
        /// depth 2: the glyph goes at X+20, the checkbox at X+40, the 15-pixel icon at X+60 and the
        /// text at X+80.
        /// </summary>
        private void listView_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            // Draw the background for the item.
            if (e.ItemIndex % 2 == 0)
            {
                // Even rows use the default background and odd rows use GhostWhite.
                e.DrawBackground();
            }
            else
            {
                e.Graphics.FillRectangle(Brushes.GhostWhite, e.Bounds);
            }
            // If the item is selected, draw the highlighted background.
            if ((e.State & ListViewItemStates.Selected) == ListViewItemStates.Selected)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
            }

            // Retrieve the item.
            ListViewItem item = e.Item;
            ListViewExGroup group = (ListViewExGroup)item.Tag;
            int nNumOfChild = 0;
            if (haveChildGetterDelegate != null && childGetterDelegate != null)
            {
                // The child list is fetched on every paint to decide whether to draw a glyph, so a
                // node with no children shows none whether it is open or not.
                ArrayList childs = childGetterDelegate(group.UserData);
                if (childs != null)
                {
                    nNumOfChild = childs.Count;
                }
            }

            if (group != null)
            {
                #region 画出"+""-"

                if (group.Collapsed)
                {
                    // The glyph square is one row height wide, matching the click rectangle in
                    // listView_MouseClick. Image 2 is keyed as the closed disclosure image and
                    // image 3 as the open one.
                    Rectangle ButtonRect = new Rectangle(e.Bounds.X + SHIFT_LEFT_FACTOR * group.TreeColumnOrder, e.Bounds.Y, e.Bounds.Height, e.Bounds.Height);
                    if (nNumOfChild > 0)
                    {
                        e.Graphics.DrawImage(imageList1.Images[2], ButtonRect);
                    }
                }
                else
                {
                    Rectangle ButtonRect = new Rectangle(e.Bounds.X + SHIFT_LEFT_FACTOR * group.TreeColumnOrder, e.Bounds.Y, e.Bounds.Height, e.Bounds.Height);
                    if (nNumOfChild > 0)
                    {
                        e.Graphics.DrawImage(imageList1.Images[3], ButtonRect);
                    }
                }
                // Space for the glyph is reserved even when none is drawn, so leaves line up with
                // siblings that have glyphs.
                int nXOffset = e.Bounds.Height;
                #endregion

                #region 画出CheckBox
                if (group.GroupDisplayCheckBox)
                {
                    Rectangle CheckBoxRec = new Rectangle(e.Bounds.X + nXOffset + SHIFT_LEFT_FACTOR * group.TreeColumnOrder, e.Bounds.Y, e.Bounds.Height, e.Bounds.Height);
                    // A value of 1 draws checked, -1 draws the mixed state and any other value
                    // draws unchecked. item.Checked is kept in step: true for both 1 and -1.
                    if (group.Checked == 1)
                    {
                        CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(CheckBoxRec.X, CheckBoxRec.Y+10), System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
                        item.Checked = true;
                    }
                    else if (group.Checked == -1)
                    {
                        CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(CheckBoxRec.X, CheckBoxRec.Y+10), System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal);
                        item.Checked = true;
                    }
                    else
                    {
                        CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(CheckBoxRec.X, CheckBoxRec.Y+10), System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                        item.Checked = false;
                    }
                    // Later elements move right past the checkbox only when one is shown.
                    nXOffset = nXOffset + CHECKBOX_WIDTH;
                }
                #endregion

                #region 画出图标

                Rectangle IconRec = new Rectangle(e.Bounds.X + nXOffset + SHIFT_LEFT_FACTOR * group.TreeColumnOrder, e.Bounds.Y + 2, e.Bounds.Height-5, e.Bounds.Height-5);
                // Both the icon and the text are left out on the row under label edit.
                if(indexOfEditingItem != item.Index)
                {
                    // GroupIconIndex must be a valid index into ListViewExImageList.
                    e.Graphics.DrawImage(listViewExImageList.Images[group.GroupIconIndex], IconRec);
                }
                nXOffset = nXOffset + IconRec.Width;

                #endregion

                #region 画出文本

                Rectangle TextRectangle = new Rectangle(e.Bounds.X + nXOffset + 5 + SHIFT_LEFT_FACTOR * group.TreeColumnOrder, e.Bounds.Y+5, e.Bounds.Width, e.Bounds.Height);
                Brush TextBrush = Brushes.Black;
                // Draw the text if the item is not in edit mode.
                // Draw the background and focus rectangle for a selected item.
                // selected

                if ((e.State & ListViewItemStates.Selected) == ListViewItemStates.Selected)
                {
                    // Text on a selected row is drawn in white to stand out against the highlight.
                    TextBrush = Brushes.White;
                }
                

                if (indexOfEditingItem != item.Index)
                {
                    e.Graphics.DrawString(e.Item.Text, textFont, TextBrush, TextRectangle);
                }

                // 先获得本节点的样式，然后在按照该样式来绘制子项
                if (item.SubItems.Count == listViewExColumnCollection.Count)
                {
                    // Subitems are drawn only when the row has one per column, which holds for
                    // rows built while textSubItemGetterDelegate was set. Each one is drawn
                    // unindented in its own bounds.
                    int nIndex = 0;
                    foreach (ColumnHeader ch in listViewExColumnCollection)
                    {
                        if (nIndex != 0)
                        {
                            e.Graphics.DrawString(e.Item.SubItems[nIndex].Text, textFont, TextBrush, e.Item.SubItems[nIndex].Bounds);
                        }
                        nIndex++;
                    }
                }
                #endregion
            }
        }



        /// <summary>
        /// Left empty because listView_DrawItem already paints the subitem texts for the whole row.
        /// </summary>
        private void listView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 列表中的鼠标点击事件响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listView_MouseClick(object sender, MouseEventArgs e)
        {
            // The click is tested against the same rectangles listView_DrawItem uses. A checkbox
            // hit toggles the check state and returns; a glyph hit selects the row and then opens
            // or closes it.
            ListViewHitTestInfo info = listView.HitTest(e.X, e.Y);
            bool detailSelection = false;
            if (info.Item != null)
            {
                ListViewItem item = info.Item;
                ListViewExGroup group = (ListViewExGroup)item.Tag;
                // 设置复选框
                if (group.GroupDisplayCheckBox)
                {
                    // The click box starts one row height in, where drawing puts the checkbox.
                    Rectangle CheckBoxRec = new Rectangle(info.Item.Bounds.X + info.Item.Bounds.Height + SHIFT_LEFT_FACTOR * group.TreeColumnOrder, info.Item.Bounds.Y, info.Item.Bounds.Height, info.Item.Bounds.Height);
                    if (CheckBoxRec.Contains(e.Location))
                    {
                        // Toggles so that 1 becomes 0, while 0 or the mixed -1 becomes 1.
                        if (group.Checked == 1)
                        {
                            item.Checked = false;
                            group.Checked = 0;
                        }
                        else
                        {
                            item.Checked = true;
                            group.Checked = 1;
                        }
                        // Descendants are updated only when a setter exists and the node is open,
                        // because a closed node has no child rows to reach.
                        if (checkBoxStateSetterDelegate != null)
                        {
                            checkBoxStateSetterDelegate(this, group.UserData, group.Checked, item);
                            if (!group.Collapsed)
                            {
                                // The range covers every row below this one, open grandchildren
                                // included; propagateSelectionForChild steps from child to child.
                                propagateSelectionForChild(item.Index + 1, item.Index + WholeChildNodes(item.Index), group.Checked);
                            }
                        }
                        // Returning here keeps a checkbox click from also opening or closing the
                        // node.
                        return;
                    }
                }

                // 如果是点击树结构中的"+""-"图标，则展开或收缩本节点，下面为该节点设置选中标志
                Rectangle ButtonRect = new Rectangle(info.Item.Bounds.X + SHIFT_LEFT_FACTOR * group.TreeColumnOrder, info.Item.Bounds.Y, info.Item.Bounds.Height, info.Item.Bounds.Height);
                if (ButtonRect.Contains(e.Location))
                {
                    // With MultiSelect off, selecting the row makes it SelectedItems[0] below.
                    item.Selected = true;
                    detailSelection = true;
                }
            }

            // Only a glyph click opens or closes a node. Clicks elsewhere on a row leave only the
            // ListView's own selection change.
            if (detailSelection && listView.SelectedItems.Count > 0)
            {
                ListViewItem selectedLi = listView.SelectedItems[0];
                ListViewExGroup selectedGroup = (ListViewExGroup)selectedLi.Tag;
                if (selectedGroup != null)
                {
                    if (selectedGroup.Collapsed)
                    {
                        if (haveChildGetterDelegate != null)
                        {
                            // Opens one level only. Children are inserted collapsed, unlike
                            // Expand, which opens the whole subtree.
                            selectedGroup.Collapsed = !haveChildGetterDelegate(selectedGroup.UserData);
                            if (childGetterDelegate != null && !selectedGroup.Collapsed)
                            {
                                ArrayList childs = childGetterDelegate(selectedGroup.UserData);
                                if (childs == null)
                                {
                                    return;
                                }
                                selectedGroup.NumberOfChilds = childs.Count;
                                // Children go directly below the parent, in the order of the
                                // returned list.
                                int nItemPosition = listView.SelectedIndices[0]+1;
                                foreach (Object o in childs)
                                {
                                    ListViewExGroup g = new ListViewExGroup();
                                    g.UserData = o;
                                    g.Collapsed = true;
                                    g.TreeColumnOrder = selectedGroup.TreeColumnOrder + 1;
                                    g.NumberOfChilds = 0;
                                    g.Parent = selectedLi;
                                    if (textGetterDelegate != null)
                                    {
                                        g.GroupText = textGetterDelegate(o);
                                    }
                                    if (iconGetterDelegate != null)
                                    {
                                        g.GroupIconIndex = iconGetterDelegate(o);
                                    }
                                    if (checkBoxDisplayGetterDelegate != null)
                                    {
                                        g.GroupDisplayCheckBox = checkBoxDisplayGetterDelegate(o);
                                        if (g.GroupDisplayCheckBox && checkBoxStateGetterDelegate != null)
                                        {
                                            g.Checked = checkBoxStateGetterDelegate(o);
                                        }
                                    }

                                    ListViewItem li = listView.Items.Insert(nItemPosition++, new ListViewItem(g.GroupText));
                                    li.Tag = g;
                                    if (textSubItemGetterDelegate != null)
                                    {
                                        int i = 0;
                                        foreach (ColumnHeader ch in listViewExColumnCollection)
                                        {
                                            if (i != 0)
                                            {
                                                li.SubItems.Add(new ListViewItem.ListViewSubItem(li, textSubItemGetterDelegate(o, i)));
                                            }
                                            i++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Collapsing removes the entire visible block under the node, including
                        // grandchildren of open children. Its size is taken from WholeChildNodes
                        // before anything changes.
                        int nItemCount = WholeChildNodes(listView.SelectedIndices[0]);
                        listView.BeginUpdate();
                        selectedGroup.Collapsed = true;
                        int nItemPosition = listView.SelectedIndices[0] + 1;
                        for (int i = 0; i < nItemCount; i++)
                        {
                            // Removing at the same index again and again pulls each following row
                            // up into that slot. Example: a node at 3 with 4 rows below it removes
                            // index 4 four times, which drops rows 4 through 7.
                            listView.Items.RemoveAt(nItemPosition);
                        }
                        // Reset to 0 so WholeChildNodes again counts no rows under this node. The
                        // removed children's groups go away with their rows.
                        selectedGroup.NumberOfChilds = 0;

                        listView.EndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Start and end are inclusive list indexes covering a node's whole block of rows. A child
        /// without a visible checkbox, or with no setter, is skipped along with its own children.
        /// </summary>
        private void propagateSelectionForChild(int start, int end, int Checked)
        {
            // Each pass handles one direct child and then steps past that child's own rows, which
            // the recursion below has handled or skipped.
            for (int i = start; i <= end; i += 1 + WholeChildNodes(i))
            {
                // Example: a parent at row 4 whose children sit at rows 5 and 8, with two rows
                // under the child at 5, gives start 5 and end 8. i visits 5, then 5 + 1 + 2 = 8,
                // then stops at 9.
                ListViewItem childItem = listView.Items[i];
                ListViewExGroup childGroup = (ListViewExGroup)childItem.Tag;
                if (childGroup.GroupDisplayCheckBox && checkBoxStateSetterDelegate != null)
                {
                    // The setter hears the new value first, and then the item and group are
                    // updated. The same value goes to every level, so no mixed state is produced
                    // here.
                    checkBoxStateSetterDelegate(this, childGroup.UserData, Checked, childItem);
                    if (Checked == 0)
                    {
                        childItem.Checked = false;
                    }
                    else
                    {
                        childItem.Checked = true;
                    }
                    childGroup.Checked = Checked;

                    // The recursion runs only for open children with rows. A closed child is still
                    // stepped over by the loop's increment, where WholeChildNodes gives 0 for it.
                    if (childGroup.NumberOfChilds > 0 && !childGroup.Collapsed)
                    {
                        propagateSelectionForChild(childItem.Index + 1, childItem.Index + WholeChildNodes(childItem.Index), Checked);
                    }
                }
            }
        }

        /// <summary>
        /// 计算该节点的所有子节点数
        /// </summary>
        /// <param name="nRootIndex"></param>
        /// <returns></returns>
        private int WholeChildNodes(int nRootIndex)
        {
            // Counts every row below this node that belongs to its open subtree, using
            // NumberOfChilds at each level. A collapsed node counts 0.
            ListViewItem li = listView.Items[nRootIndex];
            ListViewExGroup group = (ListViewExGroup)li.Tag;
            int nChildCounts = 0;
            for (int i = 1; i <= group.NumberOfChilds; i++)
            {
                // The i-th direct child sits after the i-1 earlier children and all their
                // descendants counted so far, at nRootIndex + nChildCounts + i. Example: a node at
                // r with two children, the first having 3 rows below it: child 1 at r+1 gives 3,
                // child 2 at r+3+2 = r+5 gives 0, for a total of 3 + 2 = 5.
                nChildCounts = nChildCounts + WholeChildNodes(nRootIndex + nChildCounts + i);
            }
            // Adds the direct children themselves to the count of their descendants.
            nChildCounts = nChildCounts + group.NumberOfChilds;
            return nChildCounts;
        }
        /// <summary>
        /// 开始进行编辑
        /// </summary>
        /// <returns></returns>
        private void listView_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
            // begin to edit
            if (!e.CancelEdit)
            {
                // Records the row so that painting hides its icon and text behind the edit box.
                this.indexOfEditingItem = e.Item;
            }
        }
        /// <summary>
        /// 编辑结束
        /// </summary>
        /// <returns></returns>
        private void listView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // Cleared when editing ends, whether the edit was accepted or not, so the row is drawn
            // normally again.
            this.indexOfEditingItem = -1;

        }
    }
}
