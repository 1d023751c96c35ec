/*
 * Reads and writes string values under one HKLM subkey through the managed registry API, opening
 * the key writable once and keeping it for the loader's lifetime.
 */
namespace ADSyncService.Configuration
{
    using System;
    using Microsoft.Win32;

    internal class RegistryKeyLoader : RegistryKeyLoaderBase
    {
        private RegistryKey AppRegistryKey = null;

        public RegistryKeyLoader(string appRegistryKey)
        {   
            // Opens the key writable; if the subkey is missing, it is created, the handle
            // CreateSubKey returns is closed, and the key is reopened writable.
            this.AppRegistryKey = Registry.LocalMachine.OpenSubKey(appRegistryKey, true);
            if (this.AppRegistryKey == null)
            {
                Registry.LocalMachine.CreateSubKey(appRegistryKey).Close();
                this.AppRegistryKey = Registry.LocalMachine.OpenSubKey(appRegistryKey, true);
            }
        }

        public override string GetValue(string name, string defaultValue)
        {
            // Environment references such as %TEMP% come back unexpanded, and a missing name
            // yields defaultValue.
            object value = this.AppRegistryKey.GetValue(name, defaultValue, RegistryValueOptions.DoNotExpandEnvironmentNames);
            if (value == null)
            {
                return null;
            }

            return value.ToString();
        }

        public override void SetValue(string name, string value)
        {
            if (value == null)
            {
                this.AppRegistryKey.DeleteValue(name, false);
            }
            else
            {
                this.AppRegistryKey.SetValue(name, value, RegistryValueKind.String);
            }
        }

        public override string[] GetValueNames()
        {
            return this.AppRegistryKey.GetValueNames();
        }
    }
}
