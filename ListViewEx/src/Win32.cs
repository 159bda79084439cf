/*
 * Declares the User32 messages, style flags and entry points the control uses on the ListView's
 * header. These are used to fetch the header handle, turn on header checkboxes, read and write a
 * column's format, and swap in a new window procedure. HDITEM mirrors the native header item
 * passed by reference with HDM_GETITEMW and HDM_SETITEMW; the control fills only mask and fmt.
 */
using System;
using System.Runtime.InteropServices;

namespace ListViewEx
{
    public class Win32
    {
        #region Constants
        public const int LVM_FIRST = 0x1000;
        /// <summary>
        /// Sent to the ListView, this returns the handle of its header control.
        /// </summary>
        public const int LVM_GETHEADER = (LVM_FIRST + 31);

        //ListView 列头风格常量定义  
        public const int HDS_CHECKBOXES = 0x0400;

        //列头checkbox控件显示属性风格  
        public const int HDF_CHECKBOX = 0x0040;

        public const int GWL_STYLE = -16;
        public const int HDM_FIRST = 0x1200;

        /// <summary>
        /// The wide-character item messages match the Unicode marshalling that CharSet.Auto selects
        /// on current Windows.
        /// </summary>
        public const int HDM_GETITEMW = (HDM_FIRST + 11);
        public const int HDM_SETITEMW = (HDM_FIRST + 12);
        public const int HDI_FORMAT = 0x0004;  //修改格式属性  
        public const int HDF_FIXEDWIDTH = 0x0100;  //固定宽度  
        public const int GWL_WNDPROC = -4;
        public const int WM_NOTIFY = 0x004E;
        public const int WM_LBUTTONDOWN = 0x0201;
        /// <summary>
        /// 选中标志
        /// </summary>
        public const int HDF_CHECKED = 0x0080;
        #endregion

        #region Win32Functions
        //列头操作 
        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// This overload passes HDITEM by reference, so the header can fill fields in and changes
        /// made to fields can be written back.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref HDITEM hdi);

        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern Int64 SetWindowLong(IntPtr header, int nIndex, int dwNewLong);

        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern Int64 SetWindowLong(IntPtr header, int nIndex, IntPtr dwNewLong);

        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern Int64 DefWindowProc(IntPtr hWnd, uint Msg, int wParam, IntPtr lParam);
        #endregion

        #region Win32Structures
        // 获得HDITEM的数据结构
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct HDITEM
        {
            /// <summary>
            /// The field order must follow the native layout, because the struct is marshalled
            /// sequentially. mask names which fields are valid in each call.
            /// </summary>
            public int mask;
            public int cxy;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pszText;

            public IntPtr hbm;
            public int cchTextMax;
            public int fmt;
            public int lParam;
            public int iImage;
            public int iOrder;

            public uint type;
            public IntPtr pvFilter;
        };
        #endregion
    }
}
