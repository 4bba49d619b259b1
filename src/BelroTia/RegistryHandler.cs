using System;
using Microsoft.Win32;

namespace BelroTia
{
    /// <summary>
    /// Reads the settings of one section, kept under HKEY_CURRENT_USER\Software\BelroTia\&lt;section&gt;.
    /// </summary>
    public class RegistryHandler
    {
        private const String ROOT_KEY = @"Software\BelroTia\";
        private String section;

        public RegistryHandler(String section)
        {
            this.section = section;
        }

        /// <summary>
        /// Get the string value of a setting, or defaultValue where the section or the value is absent.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public String GetValue(String name, String defaultValue)
        {
            // The key is opened read-only. A missing section key gives defaultValue.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ROOT_KEY + section))
            {
                if (key == null)
                {
                    return defaultValue;
                }
                // A value stored with another registry type comes back as its ToString text. If
                // the value is absent and defaultValue is null, the result is null.
                return key.GetValue(name, defaultValue)?.ToString();
            }
        }
    }
}
