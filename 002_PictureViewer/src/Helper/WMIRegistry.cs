using System;
using System.Collections.Generic;
using System.Management;

namespace PictureViewer.Helper
{
    /// <summary>
    /// Provides an API for registry access via WMI (Windows Management Instrumentation)
    /// </summary>
    public class WMIRegistry : IDisposable
    {
        /// <summary>
        /// SUCCESS and KEY_NOT_FOUND are StdRegProv return codes.
        /// </summary>
        private const uint SUCCESS = 0;
        private const uint KEY_NOT_FOUND = 2;

        private ManagementScope scope;
        private ManagementClass registry;

        /// <summary>
        /// Create an instance of the registry object
        /// </summary>
        public WMIRegistry()
        {
            // "\\." is the local machine. Connect throws if the namespace can't be reached, so a
            // failure shows up here in the constructor rather than on the first registry call.
            scope = new ManagementScope(@"\\.\root\default");
            scope.Connect();

            // A class object is enough because StdRegProv's methods are static, and every call
            // below goes through this one object.
            registry = new ManagementClass(scope, new ManagementPath("StdRegProv"), null);
        }

        /// <summary>
        /// Creates the specified subkey
        /// </summary>
        /// <param name="hive">The registry hive</param>
        /// <param name="subKey">Name of the key to create</param>
        public bool CreateSubKey(WMIRegistryHive hive, string subKey)
        {
            using (var inputArgs = registry.GetMethodParameters("CreateKey"))
            {
                // hDefKey takes the hive as a number, so each WMIRegistryHive member's value is
                // exactly what StdRegProv receives.
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;

                using (var result = registry.InvokeMethod("CreateKey", inputArgs, null))
                {
                    // Any nonzero return code, whatever its cause, is reported only as false.
                    return ((uint)result.Properties["ReturnValue"].Value == SUCCESS);
                }
            }
        }

        /// <summary>
        /// Deletes the specified subkey
        /// </summary>
        /// <param name="hive">The registry hive</param>
        /// <param name="subKey">Name of the key to delete</param>
        public bool DeleteSubKey(WMIRegistryHive hive, string subKey)
        {
            using (var inputArgs = registry.GetMethodParameters("DeleteKey"))
            {
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;

                using (var result = registry.InvokeMethod("DeleteKey", inputArgs, null))
                {
                    return ((uint)result.Properties["ReturnValue"].Value == SUCCESS);
                }
            }
        }

        /// <summary>
        /// Sets the value of a registry key
        /// </summary>
        /// <param name="hive">The registry hive</param>
        /// <param name="subKey">Name of the parent subkey</param>
        /// <param name="valueName">Name of the value to store</param>
        /// <param name="value">The value to store</param>
        /// <remarks>
        /// Supports storing values of the following types:
        /// string, string array, uint, ulong, long, int, and byte[].
        /// An ArgumentException will be thrown if you supply an unsupported value type.
        /// </remarks>
        /// <returns>True if successful, else false</returns>
        public bool SetValue(WMIRegistryHive hive, string subKey, string valueName, object value)
        {
            // The runtime type of value picks both the StdRegProv setter and the name of its
            // argument. A null value matches no branch and ends in the ArgumentException.
            string methodName = "";
            string parameterName = "";

            if (value is string)
            {
                methodName = "SetStringValue";
                parameterName = "sValue";
            }
            else if (value is string[])
            {
                methodName = "SetMultiStringValue";
                parameterName = "sValue";
            }
            else if (value is uint || value is int)
            {
                // int goes through the same 32-bit DWORD setter as uint.
                methodName = "SetDWORDValue";
                parameterName = "uValue";
            }
            else if (value is ulong || value is long)
            {
                // long goes through the same 64-bit QWORD setter as ulong.
                methodName = "SetQWORDValue";
                parameterName = "uValue";
            }
            else if (value is byte[])
            {
                // StdRegProv names the byte-array argument uValue, the same name the numeric
                // setters use.
                methodName = "SetBinaryValue";
                parameterName = "uValue";
            }
            else
            {
                throw new ArgumentException("Unsupported value type");
            }

            using (var inputArgs = registry.GetMethodParameters(methodName))
            {
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;
                inputArgs["sValueName"] = valueName;
                // A negative int or long is stored by its bits, as the unsigned DWORD or QWORD.
                inputArgs[parameterName] = value is int i ? unchecked((uint)i) : value is long l ? unchecked((ulong)l) : value;

                using (var result = registry.InvokeMethod(methodName, inputArgs, null))
                {
                    return ((uint)result.Properties["ReturnValue"].Value == SUCCESS);
                }
            }
        }

        /// <summary>
        /// Retrieves the value of a registry key
        /// </summary>
        /// <param name="hive">The registry hive</param>
        /// <param name="subKey">Name of the parent subkey</param>
        /// <param name="valueName">Name of the value to retrieve</param>
        /// <returns>The data associated with the value, or null of not found</returns>
        public object GetValue(WMIRegistryHive hive, string subKey, string valueName)
        {
            //String
            using (var inputArgs = registry.GetMethodParameters("GetStringValue"))
            {
                // The typed getters are tried in a fixed order: string, DWORD, QWORD, binary,
                // expanded string, multi-string. Only the getter that matches the stored type
                // reports success, so the first success decides the returned type. A multi-string
                // value therefore costs six WMI calls.
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;
                inputArgs["sValueName"] = valueName;

                using (var result = registry.InvokeMethod("GetStringValue", inputArgs, null))
                {
                    if (((uint)result.Properties["ReturnValue"].Value == SUCCESS) && (result.Properties["sValue"].Value != null))
                    {
                        return (string)result.Properties["sValue"].Value;
                    }
                }
            }

            //DWORD
            using (var inputArgs = registry.GetMethodParameters("GetDWORDValue"))
            {
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;
                inputArgs["sValueName"] = valueName;

                using (var result = registry.InvokeMethod("GetDWORDValue", inputArgs, null))
                {
                    if (((uint)result.Properties["ReturnValue"].Value == SUCCESS) && (result.Properties["uValue"].Value != null))
                    {
                        // A DWORD always comes back as uint and a QWORD as ulong, whatever type
                        // stored it. An int 5 written through SetValue reads back as uint 5.
                        return (uint)result.Properties["uValue"].Value;
                    }
                }
            }

            //QWORD
            using (var inputArgs = registry.GetMethodParameters("GetQWORDValue"))
            {
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;
                inputArgs["sValueName"] = valueName;

                using (var result = registry.InvokeMethod("GetQWORDValue", inputArgs, null))
                {
                    if (((uint)result.Properties["ReturnValue"].Value == SUCCESS) && (result.Properties["uValue"].Value != null))
                    {
                        return (ulong)result.Properties["uValue"].Value;
                    }
                }
            }

            //Binary
            using (var inputArgs = registry.GetMethodParameters("GetBinaryValue"))
            {
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;
                inputArgs["sValueName"] = valueName;

                using (var result = registry.InvokeMethod("GetBinaryValue", inputArgs, null))
                {
                    if (((uint)result.Properties["ReturnValue"].Value == SUCCESS) && (result.Properties["uValue"].Value != null))
                    {
                        return (byte[])result.Properties["uValue"].Value;
                    }
                }
            }

            //Expanded string
            using (var inputArgs = registry.GetMethodParameters("GetExpandedStringValue"))
            {
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;
                inputArgs["sValueName"] = valueName;

                using (var result = registry.InvokeMethod("GetExpandedStringValue", inputArgs, null))
                {
                    if (((uint)result.Properties["ReturnValue"].Value == SUCCESS) && (result.Properties["sValue"].Value != null))
                    {
                        return (string)result.Properties["sValue"].Value;
                    }
                }
            }

            //Multi-string array
            using (var inputArgs = registry.GetMethodParameters("GetMultiStringValue"))
            {
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;
                inputArgs["sValueName"] = valueName;

                using (var result = registry.InvokeMethod("GetMultiStringValue", inputArgs, null))
                {
                    if (((uint)result.Properties["ReturnValue"].Value == SUCCESS) && (result.Properties["sValue"].Value != null))
                    {
                        return (string[])result.Properties["sValue"].Value;
                    }
                }
            }

            // null covers a missing key, a missing value, and a value of a type none of the six
            // getters accepts.
            return null;
        }

        /// <summary>
        /// Deletes the specified value from the specified registry key
        /// </summary>
        /// <param name="hive">The registry hive</param>
        /// <param name="subKey">Name of the parent subkey</param>
        /// <param name="valueName">Name of the value to delete</param>
        public bool DeleteValue(WMIRegistryHive hive, string subKey, string valueName)
        {
            using (var inputArgs = registry.GetMethodParameters("DeleteValue"))
            {
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;
                inputArgs["sValueName"] = valueName;

                using (var result = registry.InvokeMethod("DeleteValue", inputArgs, null))
                {
                    return ((uint)result.Properties["ReturnValue"].Value == SUCCESS);
                }
            }
        }

        /// <summary>
        /// Determines is a subkey is present
        /// </summary>
        /// <returns>True if subkey exists, false if not</returns>
        public bool OpenSubKey(WMIRegistryHive hive, string subKey)
        {
            // EnumKey serves only as an existence probe here; no handle is opened or kept. Any
            // failure code, not just key-not-found, gives false.
            using (var inputArgs = registry.GetMethodParameters("EnumKey"))
            {
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;

                using (var result = registry.InvokeMethod("EnumKey", inputArgs, null))
                {
                    return ((uint)result.Properties["ReturnValue"].Value == SUCCESS);
                }
            }
        }

        /// <summary>
        /// Retrieves an array of strings containing all the subkey names
        /// </summary>
        /// <returns>All subkey names.  An empty array if not found or no subkey names exist.</returns>
        public string[] GetSubKeyNames(WMIRegistryHive hive, string subKey)
        {
            List<string> list = new List<string>();

            using (var inputArgs = registry.GetMethodParameters("EnumKey"))
            {
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;

                using (var result = registry.InvokeMethod("EnumKey", inputArgs, null))
                {
                    uint returnValue = (uint)result.Properties["ReturnValue"].Value;

                    if (returnValue == SUCCESS)
                    {
                        // On success sNames can be null when the key has no subkeys, and that case
                        // also yields an empty array.
                        string[] subKeys = result["sNames"] as string[];

                        if (subKeys != null)
                            list.AddRange(subKeys);
                    }
                    else if (returnValue != KEY_NOT_FOUND)
                    {
                        // A missing key gives the same empty array as a key with no subkeys. Every
                        // other code throws, so callers can't tell missing from empty, but they do
                        // see access and other failures.
                        throw new Exception(string.Format("EnumKey failed with return code: {0}", returnValue));
                    }

                    return list.ToArray();
                }
            }
        }

        /// <summary>
        /// Retrieves an array of strings containing all the value names
        /// </summary>
        /// <returns>All value names.  An empty array if not found or no subkey names exist.</returns>
        public string[] GetValueNames(WMIRegistryHive hive, string subKey)
        {
            List<string> list = new List<string>();

            using (var inputArgs = registry.GetMethodParameters("EnumValues"))
            {
                inputArgs["hDefKey"] = (uint)hive;
                inputArgs["sSubKeyName"] = subKey;

                using (var result = registry.InvokeMethod("EnumValues", inputArgs, null))
                {
                    uint returnValue = (uint)result.Properties["ReturnValue"].Value;

                    if (returnValue == SUCCESS)
                    {
                        // A key with no values can report success with a null sNames, and that
                        // case gives an empty array.
                        string[] valueNames = result["sNames"] as string[];

                        if (valueNames != null)
                            list.AddRange(valueNames);
                    }
                    else if (returnValue != KEY_NOT_FOUND)
                    {
                        // As in GetSubKeyNames, only key-not-found is folded into an empty result.
                        throw new Exception(string.Format("EnumValues failed with return code: {0}", returnValue));
                    }

                    return list.ToArray();
                }
            }
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only the StdRegProv class object is released here.
                    registry?.Dispose();
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
