/*
 * Platform invoke declarations for oleacc.dll, the Active Accessibility library: role and state
 * text lookup, child enumeration and getting an accessible object for a window handle.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.Office.Core;

namespace RibbonAccessibility
{
    class NativeMethods
    {
        [DllImport("oleacc.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint GetRoleText(uint dwRole, [Out] StringBuilder lpszRole
            , uint cchRoleMax);

        [DllImport("oleacc.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint GetStateText(MSAAStateConstants dwStateBit, [Out] StringBuilder lpszStateBit, uint cchStateBitMax);

        /// <summary>
        /// SizeParamIndex 4 names the zero-based fifth parameter, pcObtained, as the count of
        /// children marshalled back into rgvarChildren.
        /// </summary>
        [DllImport("oleacc.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int AccessibleChildren(
            IAccessible paccContainer,
            int iChildStart,
            int cChildren,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)]
            object[] rgvarChildren,
            ref int pcObtained);

        /// <summary>
        /// With PreserveSig false, a failing HRESULT becomes an exception and the out interface
        /// becomes the return value.
        /// </summary>
        [DllImport("oleacc.dll", CharSet = CharSet.Auto, SetLastError = true, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public static extern object AccessibleObjectFromWindow(
            IntPtr hwnd,
            uint id,
            ref Guid iid);
    }
}
