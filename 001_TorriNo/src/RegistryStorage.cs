/*
 * Stores string settings for one program in the registry under a fixed vendor path beneath
 * Software, in the current-user or local-machine hive chosen at construction. Subclasses read and
 * write through getValue and setValue, while startup registration uses the Windows Run key of the
 * same hive with the program name as the value name. Each call opens and closes its own key, so no
 * handle is kept between calls.
 */
using System;
using Microsoft.Win32;

namespace TorriNo
{
    public class RegistryStorage
    {
        private RegistryKey root;
        private string appNameForRegistry;

        public RegistryStorage(string appNameforRegistry, RegistryStorageType type)
        {
            // Any value other than CURRENT_USER selects the local-machine hive.
            if (type == RegistryStorageType.CURRENT_USER)
            {
                this.root = Registry.CurrentUser;
            }
            else
            {
                this.root = Registry.LocalMachine;
            }
            appNameForRegistry = appNameforRegistry;
        }

        private string getPath
        {
            get
            {
                return "Software\\Dralavia\\" + this.appNameForRegistry;
            }
        }

        protected string getValue(string name, string defaultValue)
        {
            RegistryKey key = root.OpenSubKey(getPath);
            if (key != null)
            {
                // GetValue returns defaultValue when the name is missing; a stored value of any
                // type is turned into text with ToString.
                string value = key.GetValue(name, defaultValue).ToString();
                key.Close();
                return value;
            }
            else
            {
                return defaultValue;
            }
        }

        protected void setValue(string name, string value)
        {
            RegistryKey key = root.OpenSubKey(getPath, true);
            if (key == null)
            {
                key = root.CreateSubKey(getPath);
            }
            key.SetValue(name, value, RegistryValueKind.String);
            key.Close();
        }

        public void SetOnStartup(bool on, string executionString)
        {
            // Setting to startup
            RegistryKey rk = root.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            // If the Run key can't be opened, the call changes nothing.
            if (rk != null)
            {
                if (on)
                {
                    rk.SetValue(appNameForRegistry, executionString, RegistryValueKind.String);
                }
                else
                {
                    // false makes deleting an absent value a no-op instead of an error.
                    rk.DeleteValue(appNameForRegistry, false);
                }
                rk.Close();
            }
        }

        public bool GetOnStartup()
        {
            RegistryKey rk = root.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
            if (rk != null)
            {
                string value = (string)rk.GetValue(this.appNameForRegistry, "");
                rk.Close();
                // Any non-empty entry counts as registered, whatever command it holds.
                return (value != "");
            }
            else
            {
                return false;
            }
        }

        public bool IsFirstRun
        {
            get
            {
                // Only a stored "yes" or a missing value counts as first run; the read then stores
                // "no", so later reads return false.
                var isFirstRun = getValue("FirstRun", "yes") == "yes";
                setValue("FirstRun", "no");
                return isFirstRun;
            }
        }
    }

    public enum RegistryStorageType
    {
        CURRENT_USER, LOCAL_MACHINE
    }
}
