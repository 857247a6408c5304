/*
 * Reads values from the Windows registry through direct Advapi32 calls, here to find where
 * Outlook's COM local server is registered. GetOutlookLocation opens two HKEY_LOCAL_MACHINE keys
 * in turn, in the 64-bit view. RegQueryValue reads each key's default value, growing its buffer
 * until the data fits, then turns the raw bytes into a .NET value according to the registry type.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace DorteVan
{
    public class RegistryReader
    {

        /// <summary>
        /// Predefined root handles. The unchecked int cast makes IntPtr sign-extend them in 64-bit
        /// processes, matching how Windows defines these handles.
        /// </summary>
        public static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
        public static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        public static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
        public static readonly IntPtr HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
        public static readonly IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
        public static readonly IntPtr HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));

        public const int KEY_READ = 0x20019;
        public const int KEY_WRITE = 0x20006;
        public const int KEY_QUERY_VALUE = 0x0001;
        public const int KEY_SET_VALUE = 0x0002;
        /// <summary>
        /// OR'd into the access mask so that a 32-bit process reads the 64-bit registry view
        /// instead of being redirected.
        /// </summary>
        public const int KEY_WOW64_64KEY = 0x0100;
        public const int KEY_WOW64_32KEY = 0x0200;

        public const int REG_NONE = 0; // No value type
        public const int REG_SZ = 1; // Unicode nul terminated string
        public const int REG_EXPAND_SZ = 2; // Unicode nul terminated string
        public const int REG_BINARY = 3; // Free form binary
        public const int REG_DWORD = 4; // 32-bit number
        public const int REG_DWORD_BIG_ENDIAN = 5; // 32-bit number
        public const int REG_LINK = 6; // Symbolic Link (unicode)
        public const int REG_MULTI_SZ = 7; // Multiple Unicode strings
        public const int REG_RESOURCE_LIST = 8; // Resource list in the resource map
        public const int REG_FULL_RESOURCE_DESCRIPTOR = 9; // Resource list in the hardware description
        public const int REG_RESOURCE_REQUIREMENTS_LIST = 10;
        public const int REG_QWORD = 11; // 64-bit number

        /// <summary>
        /// Returns 0 on success and a Win32 error code otherwise; callers test that number rather
        /// than catching an exception.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "RegOpenKeyExW", 
            CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private static extern int RegOpenKeyEx(
            IntPtr hKey,
            [In]string lpSubKey,
            int ulOptions,
            int samDesired,
            out IntPtr phkResult);

        /// <summary>
        /// lpcbData is in and out: the buffer size goes in, and the count of bytes written or
        /// needed comes back.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "RegQueryValueExW", 
            CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private static extern int RegQueryValueEx(
            IntPtr hKey,
            [In]string lpValueName,
            IntPtr lpReserved,
            out int lpType,
            [Out]byte[] lpData,
            ref int lpcbData);

        [DllImport("advapi32.dll")]
        static extern int RegCloseKey(
            IntPtr hKey);

        /// <summary>
        /// Resolves Outlook.Application to its CLSID, then reads the default value under that
        /// CLSID's LocalServer32 key. Returns an empty string when either key cannot be opened. The
        /// catch swallows any error during the reads and returns whatever testKeypath holds at that
        /// point.
        /// </summary>
        public static string GetOutlookLocation()
        {
            IntPtr hktestKey;
            string testKeypath = string.Empty;


            if (RegistryReader.RegOpenKeyEx(RegistryReader.HKEY_LOCAL_MACHINE, @"Software\Classes\Outlook.Application\CLSID", 0, KEY_READ | KEY_WOW64_64KEY, out hktestKey) != 0) return string.Empty;


            try
            {
                string workingKeyPath = RegistryReader.RegQueryValue(hktestKey, @"").ToString();
                RegistryReader.RegCloseKey(hktestKey);

                string registryPath = @"Software\Classes\CLSID\" + workingKeyPath + @"\LocalServer32";

                if (RegistryReader.RegOpenKeyEx(RegistryReader.HKEY_LOCAL_MACHINE, registryPath, 0, KEY_READ | KEY_WOW64_64KEY, out hktestKey) != 0) return string.Empty;

                testKeypath = RegistryReader.RegQueryValue(hktestKey, @"").ToString();
                RegistryReader.RegCloseKey(hktestKey);

            }
            catch { }
            finally
            {
                RegistryReader.RegCloseKey(hktestKey);
            }
            

           return testKeypath;
        }

        /// <summary>
        /// A value that does not exist comes back as the boxed -1.
        /// </summary>
        private static object RegQueryValue(IntPtr key, string value)
        {
            return RegQueryValue(key, value, -1);
        }

        private static object RegQueryValue(IntPtr key, string value, object defaultValue)
        {
            int retval, type = 0;
            // Starts at 65000 bytes and doubles after each Win32 ERROR_MORE_DATA (234) result:
            // 65000, 130000, 260000 and so on.
            int lutf8Value = 65000;
            int lBuffSize = lutf8Value;
            byte[] lBuff = new byte[lBuffSize];

            while ((retval = RegQueryValueEx(key, value, IntPtr.Zero, out type, lBuff, ref lBuffSize)) == 234)
            {
                lutf8Value *= 2;
                lBuffSize = lutf8Value;
                lBuff = new byte[lBuffSize];
            }

            if (retval == /*ERROR_FILE_NOT_FOUND*/2) return defaultValue;
            if (retval != 0) throw new Win32Exception(retval);

            switch (type)
            {
                case /*REG_NONE*/0:
                case /*REG_BINARY*/3:
                    // Returns the whole allocated array; only its first lBuffSize bytes came from
                    // the registry.
                    return lBuff;
                // Bytes 01 02 00 00 give 0x0201, that is 513.
                case /*REG_DWORD*/4: // Windows is little-endian
                    return (((int)lBuff[0])
                        | ((int)lBuff[1]) << 8
                        | ((int)lBuff[2]) << 16
                        | ((int)lBuff[3]) << 24);
                case /*REG_DWORD_BIG_ENDIAN*/5:
                    return (((int)lBuff[3])
                        | ((int)lBuff[2]) << 8
                        | ((int)lBuff[1]) << 16
                        | ((int)lBuff[0]) << 24);
                case /*REG_QWORD*/11: // 64-bit, little-endian
                    uint lowest = ((uint)lBuff[0]
                        | ((uint)lBuff[1]) << 8
                        | ((uint)lBuff[2]) << 16
                        | ((uint)lBuff[3]) << 24);
                    uint highest = ((uint)lBuff[4]
                        | ((uint)lBuff[5]) << 8
                        | ((uint)lBuff[6]) << 16
                        | ((uint)lBuff[7]) << 24);
                    // The low half is a uint, so OR-ing it into the long adds no sign bits.
                    return (((long)highest) << 32) | lowest;
                case /*REG_SZ*/1:
                    // lBuffSize - 2 drops the two-byte UTF-16 nul, e.g. "ab" stored as 6 bytes
                    // decodes 4 bytes. A value shorter than 2 bytes gives a negative count, which
                    // GetString rejects.
                    return System.Text.Encoding.Unicode.GetString(lBuff, 0, lBuffSize - 2); // Remove nul)
                case /*REG_EXPAND_SZ*/2:
                    return Environment.ExpandEnvironmentVariables(System.Text.Encoding.Unicode.GetString(lBuff, 0, lBuffSize - 2)); // Remove nul
                case /*REG_MULTI_SZ*/7:
                    var lResult = new List<string>();
                    var lString = System.Text.Encoding.Unicode.GetString(lBuff, 0, lBuffSize);
                    int lStart = 0;
                    int lNext = lString.IndexOf('\0', lStart);
                    // Stops at the first empty string, which marks the double nul that ends the
                    // list: "a\0b\0\0" yields ["a","b"]. Data with no nul at all gives an empty
                    // array.
                    while (lNext > lStart)
                    {
                        lResult.Add(lString.Substring(lStart, lNext - lStart));
                        lStart = lNext + 1;
                        lNext = lString.IndexOf('\0', lStart);
                    }
                    return lResult.ToArray();
                default:
                    throw new NotSupportedException();
            }
        }

    }
}
