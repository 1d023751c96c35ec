/*
 * Declares native registry entry points from AdvApi32 with the handle, flag and error constants
 * they take. A key is opened or created with RegCreateKeyEx, its values are read, written or
 * deleted through that handle, and the handle is then released with RegCloseKey.
 */
namespace ADSyncService.Configuration
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Класс, поддерживающий доступ к функциям ОС
    /// </summary>
    class RegistryEx
    {
        /// <summary>
        /// Predefined root handle, passed as hKey to RegCreateKeyEx.
        /// </summary>
        public static UIntPtr HKEY_LOCAL_MACHINE = (UIntPtr)0x80000002u;
        /// <summary>
        /// Type code for string values, passed as lpType to RegSetValueEx.
        /// </summary>
        public const int REG_SZ = 1;

        /// <summary>
        /// Флаги доступа к ключам реестра
        /// </summary>
        [Flags]
        public enum RegFlags
        {
            NONE = 0x0,
            KEY_QUERY_VALUE = 0x1,
            KEY_SET_VALUE = 0x2,
            KEY_CREATE_SUB_KEY = 0x4,
            KEY_ENUMERATE_SUB_KEYS = 0x8,
            KEY_NOTIFY = 0x10,
            KEY_CREATE_LINK = 0x20,
            /// <summary>
            /// Selects the 32-bit or 64-bit registry view; the combined value 0x300 has both bits
            /// set.
            /// </summary>
            KEY_WOW64_32KEY = 0x0200,
            KEY_WOW64_64KEY = 0x0100,
            KEY_WOW64_RES = 0x0300,
            KEY_ALL_ACCESS = 0xF003F,
        }
        /// <summary>
        /// Error codes returned by the Registry API.
        /// </summary>
        public enum RegErrors
        {
            /// <summary>
            /// The registry functions return these codes as int, and zero means success.
            /// </summary>
            ERROR_NONE = 0,
            ERROR_BADDB = 1,
            ERROR_BADKEY = 2,
            ERROR_CANTOPEN = 3,
            ERROR_CANTREAD = 4,
            ERROR_CANTWRITE = 5,
            ERROR_OUTOFMEMORY = 6,
            ERROR_ARENA_TRASHED = 7,
            ERROR_ACCESS_DENIED = 8,
            ERROR_INVALID_PARAMETERS = 87,
            ERROR_NO_MORE_ITEMS = 259
        };

        /// <summary>
        /// Opens the key if it exists, otherwise creates it; lpdwDisposition reports which
        /// happened. lpSecurityAttributes is an Int32, so only 0 can be passed.
        /// </summary>
        [DllImport("AdvApi32.dll", EntryPoint = "RegCreateKeyEx", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int RegCreateKeyEx(UIntPtr hKey, String lpSubKey, Int32 Reserved, String lpClass, UInt32 dwOptions, Int32 samDesired, Int32 lpSecurityAttributes, out IntPtr phkResult, out Int32 lpdwDisposition);

        /// <summary>
        /// lpcbData is the buffer size in bytes on input and the data size on output.
        /// </summary>
        [DllImport("AdvApi32.dll", EntryPoint = "RegQueryValueEx", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int RegQueryValueEx(IntPtr hKey, String lpValueName, int lpReserved, out int lpType, IntPtr lpData, ref int lpcbData);

        /// <summary>
        /// For REG_SZ, lpcbData counts UTF-16 bytes including the terminator, so "abc" is (3+1)*2 =
        /// 8.
        /// </summary>
        [DllImport("AdvApi32.dll", EntryPoint = "RegSetValueEx", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int RegSetValueEx(IntPtr hKey, String lpValueName, Int32 lpReserved, Int32 lpType, IntPtr lpData, Int32 lpcbData);

        [DllImport("AdvApi32.dll", EntryPoint = "RegDeleteValue", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int RegDeleteValue(IntPtr hKey, String lpValueName);

        [DllImport("AdvApi32.dll", EntryPoint = "RegCloseKey", CharSet = CharSet.Unicode)]
        public static extern void RegCloseKey(UIntPtr hKey);
    }
}
