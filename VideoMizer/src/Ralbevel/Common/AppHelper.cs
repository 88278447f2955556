using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Ralbevel.Common
{
    /// <summary>
    /// Per-user settings live under HKCU\Software\&lt;company&gt;\&lt;title&gt;, and folders are
    /// built from the same two names, both taken from the executing assembly's attributes.
    /// </summary>
    class AppHelper
    {
        /// <summary>
        /// Singleton
        /// </summary>
        public static readonly AppHelper Instance = new AppHelper();

        string company;
        string title;
        string productID;
        string registryPath;
        string installerVersion;
        Microsoft.Win32.RegistryKey currentUserRegistryKey;

        AppHelper()
        {
            // Each name stays null when its attribute is missing.
            AssemblyCompanyAttribute assemblyCompanyAttribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyCompanyAttribute));
            if (assemblyCompanyAttribute != null)
            {
                this.company = assemblyCompanyAttribute.Company;
            }
            AssemblyTitleAttribute assemblyTitleAttribute = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyTitleAttribute));
            if (assemblyTitleAttribute != null)
            {
                this.title = assemblyTitleAttribute.Title;
            }
            AssemblyDescriptionAttribute assemblyDescriptionAttribute = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyDescriptionAttribute));
            if (assemblyDescriptionAttribute != null)
            {
                this.productID = assemblyDescriptionAttribute.Description;
            }
            // The installer version is optional. A missing file, unreadable XML or an absent
            // Version/@Value node all leave installerVersion null.
            string installerVersionFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "install.xml");
            if (File.Exists(installerVersionFile))
            {
                try
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(installerVersionFile);
                    XmlElement documentElement = xmlDocument.DocumentElement;
                    if (documentElement != null)
                    {
                        try
                        {
                            this.installerVersion = documentElement.SelectSingleNode("/InstallData/Version/@Value").Value;
                        }
                        catch (Exception) { }          
                    }
                }
                catch (Exception) { }
            }
            registryPath = string.Format(@"Software\{0}\{1}", company, title);
            // CreateSubKey opens the key with write access, creating it on a first run.
            currentUserRegistryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(registryPath);
        }

        ~AppHelper()
        {
            if (currentUserRegistryKey != null)
            {
                currentUserRegistryKey.Close();
            }
        }

        public string GetUserProgramDataFolder(string subfolder = null, bool create = false)
        {
            return GetFolderPath(Environment.SpecialFolder.ApplicationData, subfolder, create);
        }

        public string GetCommonProgramDataFolder(string subfolder = null, bool create = false)
        {
            return GetFolderPath(Environment.SpecialFolder.CommonApplicationData, subfolder, create);
        }

        /// <summary>
        /// Path.Combine throws on a null company or title, so both attributes must be present.
        /// ApplicationData with subfolder "Logs" gives
        /// &lt;AppData&gt;\&lt;company&gt;\&lt;title&gt;\Logs, and the directory is created only
        /// when create is true.
        /// </summary>
        string GetFolderPath(Environment.SpecialFolder folder, string subfolder = null, bool create = false)
        {
            var folderPath = Environment.GetFolderPath(folder);
            folderPath = Path.Combine(folderPath, company);
            folderPath = Path.Combine(folderPath, title);
            if (!String.IsNullOrEmpty(subfolder))
            {
                folderPath = Path.Combine(folderPath, subfolder);
            }
            if (create && !Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return folderPath;
        }

        /// <summary>
        /// Returns the stored value only when its kind matches registryValueKind; a missing value,
        /// another kind or any registry error yields defaultValue. A non-null section is opened or
        /// created under the root key and closed after use.
        /// </summary>
        object GetRegistyValue(string section, string key, Microsoft.Win32.RegistryValueKind registryValueKind, object defaultValue = null)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey sectionKey = section == null ? null : currentUserRegistryKey.CreateSubKey(section))
                {
                    Microsoft.Win32.RegistryKey registryKey = sectionKey ?? currentUserRegistryKey;
                    Microsoft.Win32.RegistryValueKind valueKind = registryKey.GetValueKind(key);
                    if (valueKind == registryValueKind)
                    {
                        return registryKey.GetValue(key, defaultValue);
                    }
                }
            }
            catch (Exception) { }
            return defaultValue;
        }

        void SetRegistyValue(string section, string key, Microsoft.Win32.RegistryValueKind registryValueKind, object value)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey sectionKey = section == null ? null : currentUserRegistryKey.CreateSubKey(section))
                {
                    Microsoft.Win32.RegistryKey registryKey = sectionKey ?? currentUserRegistryKey;
                    registryKey.SetValue(key, value, registryValueKind);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns null whenever the value is absent or not a multi-string, because a string
        /// default does not cast to string[].
        /// </summary>
        public string[] GetRegistyMultiString(string section, string key, string defaultValue = null)
        {
            return GetRegistyValue(section, key, Microsoft.Win32.RegistryValueKind.MultiString, defaultValue) as string[];
        }

        public bool ExistsInRegistyMultiString(string section, string key, string value)
        {
            string[] multiStringValue = GetRegistyMultiString(section, key, null);
            if (multiStringValue == null)
            {
                return false;
            }
            // BinarySearch needs a sorted array, and the stored order is not kept sorted, so the
            // copy is sorted before every search.
            Array.Sort(multiStringValue);
            int valueIndex = Array.BinarySearch(multiStringValue, value);
            if (valueIndex >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds value only once, and a duplicate leaves the stored list unchanged. The new entry is
        /// appended after the sorted copy, so the list is written sorted except for its last entry.
        /// </summary>
        public void AddRegistyMultiString(string section, string key, string value)
        {
            string[] multiStringValue = GetRegistyMultiString(section, key, null);
            if (multiStringValue != null)
            {
                Array.Sort(multiStringValue);
                int valueIndex = Array.BinarySearch(multiStringValue, value);
                if (valueIndex >= 0)
                {
                    return;
                }
                Array.Resize(ref multiStringValue, multiStringValue.Length + 1);
                multiStringValue[multiStringValue.Length - 1] = value;
            }
            else
            {
                multiStringValue = new string[1];
                multiStringValue[0] = value;
            }
            SetRegistyValue(section, key, Microsoft.Win32.RegistryValueKind.MultiString, multiStringValue);
        }

        public string GetRegistyString(string section, string key, string defaultValue = null)
        {
            return GetRegistyValue(section, key, Microsoft.Win32.RegistryValueKind.String, defaultValue) as string;
        }

        /// <summary>
        /// section is not used here. The value is written directly under the root key, when it
        /// is new or already exists as a String.
        /// </summary>
        public void SetRegistyString(string section, string key, string value)
        {
            if (currentUserRegistryKey.GetValue(key) == null || currentUserRegistryKey.GetValueKind(key) == Microsoft.Win32.RegistryValueKind.String)
            {
                currentUserRegistryKey.SetValue(key, value, Microsoft.Win32.RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Reads from the root key regardless of section, and a missing value or one stored with
        /// another kind returns defaultValue.
        /// </summary>
        public int GetRegistyInt(string section, string key, int defaultValue = 0)
        {
            if (currentUserRegistryKey.GetValue(key) != null && currentUserRegistryKey.GetValueKind(key) == Microsoft.Win32.RegistryValueKind.DWord)
            {
                return (int)currentUserRegistryKey.GetValue(key, defaultValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes to the root key only: a new value, or over one that already exists as a DWord.
        /// </summary>
        public void SetRegistyInt(string section, string key, int value)
        {
            if (currentUserRegistryKey.GetValue(key) == null || currentUserRegistryKey.GetValueKind(key) == Microsoft.Win32.RegistryValueKind.DWord)
            {
                currentUserRegistryKey.SetValue(key, value, Microsoft.Win32.RegistryValueKind.DWord);
            }
        }
    }
}
