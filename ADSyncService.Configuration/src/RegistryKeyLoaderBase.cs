/*
 * Shared base for registry loaders that adds bulk load and save on top of the abstract per-value
 * calls, and picks the concrete loader for the running process. GetRegistryLoader compares the
 * process bitness with the machine's processor address width, so a 32-bit process on a 64-bit
 * machine gets the native-handle loader instead of the managed one.
 */
namespace ADSyncService.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Management;

    internal abstract class RegistryKeyLoaderBase : IRegistryKeyLoader
    {
        private static bool? is64BitMachine;

        public abstract string GetValue(string name, string defaultValue);
        public abstract void SetValue(string name, string value);
        public abstract string[] GetValueNames();

        public Dictionary<string, string> LoadValues(IEnumerable<string> keys)
        {
            // Keys compare case-insensitively, so two names that differ only in case make Add
            // throw ArgumentException; a missing value maps to null.
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (string name in keys)
            {
                values.Add(name, this.GetValue(name, null));
            }

            return values;
        }

        /// <summary>
        /// Null values go to SetValue too, and both concrete loaders delete the name on null.
        /// </summary>
        public void SaveValues(Dictionary<string, string> values)
        {
            foreach (var pair in values)
            {
                this.SetValue(pair.Key, pair.Value);
            }
        }

        private static bool Is64BitMachine
        {
            get
            {
                // The WMI result is cached in the static field, and the loop stops at the first
                // 64-bit processor; a failed query returns false without caching, so the next call
                // queries again.
                if (!is64BitMachine.HasValue)
                {
                    try
                    {
                        using (ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT AddressWidth FROM Win32_Processor"))
                        {
                            using (ManagementObjectCollection cpuCollection = query.Get())
                            {
                                foreach (ManagementObject cpu in cpuCollection)
                                {
                                    is64BitMachine = ((ushort)cpu["AddressWidth"]) == 64;
                                    if (is64BitMachine.Value)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                return is64BitMachine.Value;
            }
        }

        private static bool Is64BitProcess
        {
            get
            {
                // Pointer size is 8 bytes only in a 64-bit process.
                return IntPtr.Size == 8;
            }
        }

        public static IRegistryKeyLoader GetRegistryLoader(string appRegistryKey)
        {
            if (Is64BitProcess == false && Is64BitMachine == true)
            {
                return new RegistryKeyWOW64Loader(appRegistryKey);
            }
            else
            {
                return new RegistryKeyLoader(appRegistryKey);
            }
        }
    }
}
