/*
 * Keeps string name/value settings for one application in Settings.xml, inside a company folder
 * and then an application folder under the machine-wide common application data directory. The
 * constructor creates any missing folders, grants the built-in Users group Modify rights on them,
 * then loads the file into a sorted dictionary. The typed GetValue overloads parse the stored
 * strings and fall back to a default. Add, SetValue and Remove change only the in-memory
 * dictionary; nothing reaches disk until Save rewrites the whole file. Folder, load and save
 * failures show an error message box and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml;

namespace AlveZo
{
    public class CommonApplicationData
    {
        string _applicationFolder;
        string _companyFolder;
        string _settingsFile;
        /// <summary>
        /// Keys double as XML element names, so Save writes them in the dictionary's sorted key
        /// order.
        /// </summary>
        readonly IDictionary<string, string> _settings = new SortedDictionary<string, string>();
        static readonly string _directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public CommonApplicationData(string companyFolder, string applicationFolder) : this(companyFolder, applicationFolder, false) { }

        public CommonApplicationData(string companyFolder, string applicationFolder, bool allUsers)
        {
            _applicationFolder = applicationFolder;
            _companyFolder = companyFolder;

            // If folder creation fails, _settingsFile stays null, so IsLoaded stays false and Save
            // always returns false.
            if (CreateFolders(allUsers))
            {
                _settingsFile = ApplicationFolderPath + @"\Settings.xml";
                // IsLoaded is false both on a first run with no file yet and when loading failed.
                IsLoaded = LoadSettingsFile();
            }
        }

        public bool IsLoaded { get; private set; }

        public string ApplicationFolderPath { get { return Path.Combine(CompanyFolderPath, _applicationFolder); } }

        public string CompanyFolderPath { get { return Path.Combine(_directory, _companyFolder); } }

        private bool LoadSettingsFile()
        {
            if (File.Exists(_settingsFile))
            {
                try
                {
                    XmlDocument settings = new XmlDocument();
                    // With no resolver, external resources such as DTDs or entities referenced by
                    // the file are not fetched.
                    settings.XmlResolver = null;
                    settings.Load(_settingsFile);

                    // If the file has no Settings element, rootNode is null and the loop throws,
                    // which the catch turns into false. Because Add keeps the first value, a
                    // repeated element name keeps its first occurrence.
                    XmlNode rootNode = settings.GetElementsByTagName("Settings")[0];
                    foreach (XmlNode node in rootNode.ChildNodes)
                        Add(node.Name, node.InnerText);

                    return true;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, "Failed to load settings file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            return false;
        }

        private bool CreateFolders(bool allUsers)
        {
            try
            {
                SecurityIdentifier builtinUsers = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                // Permissions are added only when this call creates a folder; a folder that
                // already exists keeps its current rights.
                if (!Directory.Exists(CompanyFolderPath))
                {
                    var info = Directory.CreateDirectory(CompanyFolderPath);
                    var security = info.GetAccessControl();

                    // This rule has no inheritance flags, so it covers the company folder itself,
                    // not its contents.
                    var accessRule = new FileSystemAccessRule(builtinUsers, FileSystemRights.Modify, AccessControlType.Allow);

                    bool modified;
                    security.ModifyAccessRule(AccessControlModification.Add, accessRule, out modified);
                    info.SetAccessControl(security);
                }

                if (!Directory.Exists(ApplicationFolderPath))
                {
                    var info = Directory.CreateDirectory(ApplicationFolderPath);

                    if (allUsers)
                    {
                        var security = info.GetAccessControl();

                        // InheritOnly with both inherit flags means the rule applies to files and
                        // subfolders created inside, not to the application folder itself.
                        var accessRule = new FileSystemAccessRule(builtinUsers, FileSystemRights.Modify, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                                  PropagationFlags.InheritOnly, AccessControlType.Allow);

                        bool modified;
                        security.ModifyAccessRule(AccessControlModification.Add, accessRule, out modified);
                        info.SetAccessControl(security);
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Failed to create directory for settings file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike SetValue, an existing name is not overwritten; the call returns false instead. A
        /// null value throws on ToString.
        /// </summary>
        public bool Add(string name, object value)
        {
            if (!_settings.ContainsKey(name))
            {
                _settings.Add(name, value.ToString());
                return true;
            }

            return false;
        }

        public bool GetValue(string name, out bool value, bool defaultValue = false)
        {
            string s;
            // bool.TryParse ignores case, so "TRUE" parses; a stored "yes" returns false and
            // yields defaultValue.
            if (GetValue(name, out s) && bool.TryParse(s, out value))
                return true;

            value = defaultValue;
            return false;
        }

        public bool GetValue(string name, out double value, double defaultValue = 0)
        {
            string s;
            // Parsing uses the current culture, as does the ToString in SetValue, so "1,5" and
            // "1.5" read differently on different cultures.
            if (GetValue(name, out s) && double.TryParse(s, out value))
                return true;

            value = defaultValue;
            return false;
        }

        public bool GetValue(string name, out int value, int defaultValue = 0)
        {
            string s;
            if (GetValue(name, out s) && int.TryParse(s, out value))
                return true;

            value = defaultValue;
            return false;
        }

        public bool GetValue(string name, out string value, string defaultValue = null)
        {
            if (_settings.TryGetValue(name, out value))
                return true;

            value = defaultValue;
            return false;
        }

        public void SetValue(string name, object value)
        {
            // Overwrites an existing entry or adds a new one.
            _settings[name] = value.ToString();
        }

        public bool Remove(string name)
        {
            return _settings.Remove(name);
        }

        public bool Save()
        {
            // With no settings, nothing is written, so removing every entry leaves the previous
            // file unchanged on disk.
            if (_settings.Count == 0 || string.IsNullOrEmpty(_settingsFile))
                return false;

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";
            settings.NewLineChars = "\r\n";
            settings.NewLineHandling = NewLineHandling.Replace;

            try
            {
                // The file is recreated from scratch each time. A key that is not a valid XML name
                // makes the writer throw, which is reported below.
                using (XmlWriter writer = XmlWriter.Create(_settingsFile, settings))
                {
                    writer.WriteStartElement("Settings");

                    foreach (var setting in _settings)
                        writer.WriteElementString(setting.Key, setting.Value);

                    writer.WriteEndElement();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Failed to save settings file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        public override string ToString()
        {
            // Returns the settings file path, or null when folder creation failed.
            return _settingsFile;
        }
    }
}
