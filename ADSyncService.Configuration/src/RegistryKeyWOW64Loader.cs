/*
 * Reaches the 64-bit registry view from a 32-bit process by calling the Win32 registry functions
 * directly with KEY_WOW64_64KEY, and holds one raw key handle that the finalizer closes. Values
 * are written as UTF-16 REG_SZ data from pinned byte arrays and read back with a size query
 * followed by a read. Write and delete failures surface as ApplicationException carrying the error
 * name.
 */
namespace ADSyncService.Configuration
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    internal class RegistryKeyWOW64Loader : RegistryKeyLoaderBase
    {
        private IntPtr HAppRegistryKey = IntPtr.Zero;

        public RegistryKeyWOW64Loader(string appRegistryKey)
        {
            RegistryEx.RegFlags flags = RegistryEx.RegFlags.KEY_ALL_ACCESS | RegistryEx.RegFlags.KEY_WOW64_64KEY;
            int disposition;
            // RegCreateKeyEx opens the key if it exists and creates it otherwise; any nonzero
            // error aborts construction.
            int error = RegistryEx.RegCreateKeyEx(RegistryEx.HKEY_LOCAL_MACHINE, appRegistryKey, 0, null, 0u, (int)flags, 0, out this.HAppRegistryKey, out disposition);
            if (error != 0)
            {
                throw new ApplicationException(String.Format("Failed to create or open registry key 'HKLM\\{0}' with error {1}.", appRegistryKey, (RegistryEx.RegErrors)error));
            }
        }

        ~RegistryKeyWOW64Loader()
        {
            // The key handle stays open until the garbage collector finalizes the loader.
            RegistryEx.RegCloseKey((UIntPtr)(ulong)this.HAppRegistryKey.ToInt64());
        }

        private static void CheckError(int error, string key)
        {
            if (error != 0)
            {
                throw new ApplicationException(String.Format("Failed to write registry value '{0}' with error {1}.", key, (RegistryEx.RegErrors)error));
            }
        }

        private static void SetRegistryKeyValue(IntPtr hResult, string key, string value)
        {
            // REG_SZ data ends with a null character.
            byte[] data = Encoding.Unicode.GetBytes(value + "\0");
            // Pinning keeps the array from moving while native code reads its address; data.Length
            // counts the terminator, so "abc" is 8 bytes.
            GCHandle hold = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                CheckError(RegistryEx.RegSetValueEx(hResult, key, 0, RegistryEx.REG_SZ, hold.AddrOfPinnedObject(), data.Length), key);
            }
            finally
            {
                hold.Free();
            }
        }

        private static string GetRegistryKeyValue(IntPtr hResult, string keyValue)
        {
            int regType;
            Int32 cSize = 0;
            // The first call passes no buffer to learn the size in bytes; a nonzero result, such
            // as for a missing name, returns null, which GetValue turns into defaultValue.
            if (RegistryEx.RegQueryValueEx(hResult, keyValue, 0, out regType, IntPtr.Zero, ref cSize) != 0)
            {
                return null;
            }

            byte[] data = new byte[cSize];
            GCHandle hold = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                RegistryEx.RegQueryValueEx(hResult, keyValue, 0, out regType, hold.AddrOfPinnedObject(), ref cSize);
                // Bounded by the size read, as a value stored without its null may lack one.
                return Marshal.PtrToStringUni(hold.AddrOfPinnedObject(), cSize / 2).TrimEnd('\0');
            }
            finally
            {
                hold.Free();
            }
        }

        public override string GetValue(string name, string defaultValue)
        {
            return RegistryKeyWOW64Loader.GetRegistryKeyValue(this.HAppRegistryKey, name) ?? defaultValue;
        }

        public override void SetValue(string name, string value)
        {
            // A null value deletes the name, and deleting a missing name does not throw.
            if (value == null)
            {
                int error = RegistryEx.RegDeleteValue(this.HAppRegistryKey, name);
                // Any other delete error throws through CheckError.
                CheckError(error == (int)RegistryEx.RegErrors.ERROR_BADKEY ? 0 : error, name);
            }
            else
            {
                RegistryKeyWOW64Loader.SetRegistryKeyValue(this.HAppRegistryKey, name, value);
            }
        }
        
        public override string[] GetValueNames()
        {
            // Value enumeration is not available from this loader, so callers must know the names
            // they need.
            throw new NotSupportedException();
        }
    }
}
