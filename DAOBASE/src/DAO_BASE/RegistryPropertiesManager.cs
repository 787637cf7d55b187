/*
 * Maps the properties contract onto the Windows registry. Every reader and writer overload, for
 * any scope, collapses into getResourceForASL or setResourceForASL using the key path prefix +
 * subKey. The default prefix is the constant below; overloads let callers pass another. Reads log
 * a warning and return null when the key is missing; writes create the key as needed and report
 * failure as false.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using log4net;
using Millennium.Millewin.Contract;

namespace DAO_BASE
{
    /// <summary>
    /// Reads and writes values under HKLM\SOFTWARE\Millennium-Teltaza\&lt;subKey&gt;. Region and
    /// ASL never affect the key path, so every scope reads the same value.
    /// </summary>
    internal class RegistryPropertiesManager : IPropertiesManager
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(RegistryPropertiesManager));

        /// <summary>
        /// Ends in a backslash, so subKey "mw_gate" gives SOFTWARE\Millennium-Teltaza\mw_gate.
        /// </summary>
        private const string prefix = @"SOFTWARE\Millennium-Teltaza\";

        public Dictionary<string, object> getResource(string subKey, string region, string asl)
        {
            return getResource(subKey, region, asl, prefix);
        }

        /// <summary>
        /// Returns every value under the key as name mapped to the raw registry object (string,
        /// int, byte[] and so on). A missing key gives null; a key with no values gives an empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, object> getResource(string subKey, string region, string asl, string prefix)
        {
            Dictionary<string, object> valueDictionary = new Dictionary<string, object>();
            // using disposes the key handle on every return path, including the missing-key
            // branch.
            using (RegistryKey nationKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(prefix + subKey))
            {
                if (nationKey != null)
                {
                    foreach (string name in nationKey.GetValueNames())
                    {
                        valueDictionary.Add(name, nationKey.GetValue(name));
                    }
                    return valueDictionary;
                }
                else
                {
                    Logger.Warn("MasterKey not found for subKey " + subKey);
                }
                return null;
            }
        }

        public Object getResourceForASL(string subKey, string key, string region, string asl)
        {
            return getResourceForASL(subKey, key, region, asl, prefix);
        }
        /// <summary>
        /// GetValue returns null for a missing value name. Only the warning logged for a missing
        /// key tells the two cases apart.
        /// </summary>
        public Object getResourceForASL(string subKey, string key, string region, string asl, string prefix)
        {
            using (RegistryKey nationKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(prefix + subKey))
            {
                if (nationKey != null) return nationKey.GetValue(key);

                Logger.Warn("MasterKey not found for subKey " + subKey);
                return null;
            }
        }


        public Object getResourceForRegion(string subKey, string key, string region)
        {
            return getResourceForRegion(subKey, key, region, prefix);
        }

        public Object getResourceForRegion(string subKey, string key, string region, string prefix)
        {
            return getResourceForASL(subKey, key, region, null, prefix);
        }

        public Object getResourceForNation(string subKey, string key, string prefix)
        {
            return getResourceForASL(subKey, key, null, null, prefix);
        }

        public Object getResourceForNation(string subKey, string key)
        {
            return getResourceForNation(subKey, key, prefix);
        }


        public bool setResourceForNation(string subKey, string key, object value, string prefix)
        {
            return setResourceForASL(subKey, key, null, null, value, prefix);
        }
        public bool setResourceForNation(string subKey, string key, object value)
        {
            return setResourceForASL(subKey, key, null, null, value, prefix);
        }


        public bool setResourceForRegion(string subKey, string key, string region, object value, string prefix)
        {
            return setResourceForASL(subKey, key, region, null, value, prefix);
        }
        public bool setResourceForRegion(string subKey, string key, string region, object value)
        {
            return setResourceForASL(subKey, key, region, null, value, prefix);
        }


        public bool setResourceForASL(string subKey, string key, string region, string asl, object value)
        {
            return setResourceForASL(subKey, key, region, asl, value, prefix);
        }
        /// <summary>
        /// CreateSubKey opens the key, creating it and any missing parents. A failure, such as
        /// lacking rights to write under HKEY_LOCAL_MACHINE, is logged and returns false. SetValue
        /// picks the registry type from the .NET type: int becomes DWORD and string becomes String.
        /// </summary>
        public bool setResourceForASL(string subKey, string key, string region, string asl, object value, string prefix)
        {
            try
            {
                using (RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(prefix + subKey))
                {
                    regKey.SetValue(key, value);
                    regKey.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Propert " + key + " was not stored int folder " + prefix + subKey, ex);
                return false;
            }

            return true;
        }
    }
}
