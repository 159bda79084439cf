/*
 * Holds the per-row tree state kept in each ListViewItem's Tag: the caller's object, display text,
 * icon, checkbox visibility and tri-state value, open flag, depth, direct child count and parent
 * row. The control reads and updates these fields while it draws, handles clicks and expands or
 * collapses nodes.
 */
using System;
using System.Windows.Forms;

namespace ListViewEx
{
    // 包装标签
    public class ListViewExGroup
    {
        private string sGroupText = "";
        private int nGroupIconIndex = 0;
        /// <summary>
        /// Defaults to a visible checkbox, which rows keep when checkBoxDisplayGetterDelegate is
        /// null.
        /// </summary>
        private bool bGroupDisplayCheckBox = true;
        // 选中标志，0表示未选中，1表示选中，-1表示-，是一种中间状态。
        private int iChecked = 0;
        private bool bCollapsed = true;
        private object userDataObj = null;
        /// <summary>
        /// Tree depth, 0 for roots, multiplied by the indent step when drawing and hit-testing.
        /// </summary>
        private int nTreeColumnOrder = 0;
        /// <summary>
        /// The number of direct children currently present as rows. It stays 0 while the node is
        /// collapsed and is the basis for WholeChildNodes.
        /// </summary>
        private int nNumberOfChilds = 0;
        // parent in listitem
        private object oParent = null;

        public ListViewExGroup()
        {

        }

        public string GroupText
        {
            get { return sGroupText; }
            set { sGroupText = value; }
        }

        public int GroupIconIndex
        {
            get { return nGroupIconIndex; }
            set { nGroupIconIndex = value; }
        }

        public bool GroupDisplayCheckBox
        {
            get { return bGroupDisplayCheckBox; }
            set { bGroupDisplayCheckBox = value; }
        }

        public int Checked
        {
            get { return iChecked; }
            set { iChecked = value; }
        }

        public bool Collapsed
        {
            get { return bCollapsed; }
            set { bCollapsed = value; }
        }

        public Object UserData
        {
            get { return userDataObj; }
            set { userDataObj = value; }
        }

        public int TreeColumnOrder
        {
            get { return nTreeColumnOrder; }
            set { nTreeColumnOrder = value; }
        }

        public int NumberOfChilds
        {
            get { return nNumberOfChilds; }
            set { nNumberOfChilds = value; }
        }

        public Object Parent
        {
            get { return oParent; }
            set { oParent = value; }
        }
    }


}
