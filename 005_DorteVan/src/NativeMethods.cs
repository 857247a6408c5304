using System;
using System.Runtime.InteropServices;
using System.Security;
using System.ComponentModel;


namespace DorteVan
{
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {

        #region P/Invoke Imports
        /// <summary>
        /// Parses a Unicode command line string and returns an array of pointers to the individual arguments.
        /// </summary>
        /// <param name="cmdLine">A pointer to a null-terminated Unicode string that contains the full command line. If this parameter is an empty string the function returns the path to the current executable file.</param>
        /// <param name="numArgs">A pointer to an integer variable that receives the number of array elements returned, similar to argc. </param>
        [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
        private static extern IntPtr _CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string cmdLine, out int numArgs);

        /// <summary>
        /// Frees the memory allocated for the specified local object.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern IntPtr _LocalFree(IntPtr hMem);
        #endregion P/Invoke Imports
        /// <summary>
        /// Splits a command line by the shell's rules and returns the arguments as managed strings.
        /// </summary>
        public static string[] CommandLineToArgvW(string cmdLine)
        {
            // Starts as IntPtr.Zero, so the finally block frees nothing if no block was returned.
            IntPtr argv = IntPtr.Zero;
            try
            {
                Int32 numArgs = 0;
                argv = _CommandLineToArgvW(cmdLine, out numArgs);
                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }
                var result = new string[numArgs];
                for (int i = 0; i < numArgs; i++)
                {
                    // argv is an array of pointers. Entry i sits at i times the pointer size,
                    // which is 4 bytes in a 32-bit process and 8 in a 64-bit one.
                    IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    // Each string is copied before the finally block frees the single block that
                    // holds both the pointers and the text.
                    result[i] = Marshal.PtrToStringUni(currArg);
                }
                return result;
            }
            finally
            {
                // Free memory obtained by CommandLineToArgW.
                _LocalFree(argv);
            }
        }
        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);
    }
}
