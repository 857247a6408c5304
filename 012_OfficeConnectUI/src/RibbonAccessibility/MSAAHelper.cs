/*
 * Finds elements in a window's accessibility tree through native calls wrapped by NativeMethods.
 * GetAccessibleObjectFromHandle gets the window's root object, and GetAccessibleChildren expands a
 * single level. GetAccessibleObjectByNameAndRole recurses over those levels, matching each child's
 * name against a Regex and its role text against a string. State and role numbers are turned into
 * system-supplied text, and the invisible filter and the role match compare that text rather than
 * the numbers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace RibbonAccessibility
{
    /// <summary>
    /// State bits of an accessible object, as the oleacc functions report them.
    /// </summary>
    [Flags]
    public enum MSAAStateConstants : uint
    {
        /// <summary>
        /// Zero cannot be tested as a mask bit, so GetStateText skips it in its loop and uses it
        /// only when no other bit is set.
        /// </summary>
        STATE_SYSTEM_NORMAL = 0x0,
        STATE_SYSTEM_UNAVAILABLE = 0x1,
        STATE_SYSTEM_SELECTED = 0x2,
        STATE_SYSTEM_FOCUSED = 0x4,
        STATE_SYSTEM_PRESSED = 0x8,
        STATE_SYSTEM_CHECKED = 0x10,
        STATE_SYSTEM_MIXED = 0x20,
        STATE_SYSTEM_READONLY = 0x40,
        STATE_SYSTEM_HOTTRACKED = 0x80,
        STATE_SYSTEM_DEFAULT = 0x100,
        STATE_SYSTEM_EXPANDED = 0x200,
        STATE_SYSTEM_COLLAPSED = 0x400,
        STATE_SYSTEM_BUSY = 0x800,
        STATE_SYSTEM_FLOATING = 0x1000,
        STATE_SYSTEM_MARQUEED = 0x2000,
        STATE_SYSTEM_ANIMATED = 0x4000,
        STATE_SYSTEM_INVISIBLE = 0x8000,
        STATE_SYSTEM_OFFSCREEN = 0x10000,
        STATE_SYSTEM_SIZEABLE = 0x20000,
        STATE_SYSTEM_MOVEABLE = 0x40000,
        STATE_SYSTEM_SELFVOICING = 0x80000,
        STATE_SYSTEM_FOCUSABLE = 0x100000,
        STATE_SYSTEM_SELECTABLE = 0x200000,
        STATE_SYSTEM_LINKED = 0x400000,
        STATE_SYSTEM_TRAVERSED = 0x800000,
        STATE_SYSTEM_MULTISELECTABLE = 0x1000000,
        STATE_SYSTEM_EXTSELECTABLE = 0x2000000,
        STATE_SYSTEM_ALERT_LOW = 0x4000000,
        STATE_SYSTEM_ALERT_MEDIUM = 0x8000000,
        STATE_SYSTEM_ALERT_HIGH = 0x10000000,
        STATE_SYSTEM_PROTECTED = 0x20000000,
        STATE_SYSTEM_HASPOPUP = 0x40000000
    }

    /// <summary>
    /// Walks the accessibility tree of the host's main window, which is how the ribbon tabs are
    /// found and selected.
    /// </summary>
    public static class MSAAHelper
    {
        /// <summary>
        /// Object ID 0 asks for the window object itself.
        /// </summary>
        private const uint OBJID_WINDOW = 0x00000000;
        private static Guid IID_IAccessible = new Guid("618736E0-3C3D-11CF-810C-00AA00389B71");

        public static IAccessible GetAccessibleObjectFromHandle(IntPtr hwnd)
        {
            // A zero handle returns null without a native call; GetAccessibleChildren then turns
            // that null into an empty array.
            if (hwnd == IntPtr.Zero)
            {
                return null;
            }
            // The as-cast yields null when the returned object does not implement IAccessible.
            return NativeMethods.AccessibleObjectFromWindow(hwnd, OBJID_WINDOW, ref IID_IAccessible) as IAccessible;
        }

        public static IAccessible[] GetAccessibleChildren(IAccessible objAccessible)
        {
            if (objAccessible == null)
            {
                return new IAccessible[0];
            }
            // childCount only sizes the buffer; obtained reports how many slots were actually
            // filled, and the loop below stops there.
            int childCount = objAccessible.accChildCount;
            object[] children = new object[childCount];
            int obtained = 0;
            // The native call is skipped for childless objects.
            if (childCount > 0)
            {
                NativeMethods.AccessibleChildren(objAccessible, 0, childCount, children, ref obtained);
            }
            List<IAccessible> result = new List<IAccessible>();
            for (int i = 0; i < obtained; i++)
            {
                // Simple elements come back as child IDs instead of objects; the as-cast drops
                // them, so only full accessible objects are returned.
                IAccessible child = children[i] as IAccessible;
                if (child != null)
                {
                    result.Add(child);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Depth-first search for the first descendant whose name matches and whose role text equals
        /// the given role. With pblnIgnoreInvisible, invisible elements and their subtrees are skipped.
        /// </summary>
        public static IAccessible GetAccessibleObjectByNameAndRole(IAccessible objParent, Regex objName, string strRole, bool pblnIgnoreInvisible)
        {
            // Pre-order search: each child is tested before its own subtree, and earlier siblings
            // with their subtrees come before later siblings.
            foreach (IAccessible child in GetAccessibleChildren(objParent))
            {
                // Invisibility is decided by finding "invisible" in the state text, so it depends
                // on the text the system returns; a skipped element's subtree is not searched
                // either.
                if (pblnIgnoreInvisible && GetStateText((MSAAStateConstants)Convert.ToUInt32(child.get_accState(0))).Contains("invisible"))
                {
                    continue;
                }
                // A null name is treated as empty so the Regex can still run; a pattern such as ^$
                // matches unnamed elements.
                string name = child[0] ?? string.Empty;
                // The role text must equal strRole exactly, including case.
                if (objName.IsMatch(name) && GetRoleText(child) == strRole)
                {
                    return child;
                }
                IAccessible found = GetAccessibleObjectByNameAndRole(child, objName, strRole, pblnIgnoreInvisible);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The texts of all set state bits, comma separated (for example "focusable,invisible").</summary>
        public static string GetStateText(MSAAStateConstants objState)
        {
            List<string> texts = new List<string>();
            foreach (MSAAStateConstants bit in Enum.GetValues(typeof(MSAAStateConstants)))
            {
                // For example, state 0x100004 yields the FOCUSED text and then the FOCUSABLE text,
                // because values are visited in ascending order.
                if (bit != MSAAStateConstants.STATE_SYSTEM_NORMAL && (objState & bit) == bit)
                {
                    StringBuilder text = new StringBuilder(255);
                    NativeMethods.GetStateText(bit, text, (uint)text.Capacity);
                    texts.Add(text.ToString());
                }
            }
            // When no bit is set, the result is the NORMAL text alone.
            if (texts.Count == 0)
            {
                StringBuilder text = new StringBuilder(255);
                NativeMethods.GetStateText(MSAAStateConstants.STATE_SYSTEM_NORMAL, text, (uint)text.Capacity);
                texts.Add(text.ToString());
            }
            return string.Join(",", texts.ToArray());
        }

        private static string GetRoleText(IAccessible objAccessible)
        {
            StringBuilder text = new StringBuilder(255);
            // Role 0 passed to get_accRole means the object itself; the result is converted to an
            // unsigned role number for the lookup.
            NativeMethods.GetRoleText(Convert.ToUInt32(objAccessible.get_accRole(0)), text, (uint)text.Capacity);
            return text.ToString();
        }
    }
}
