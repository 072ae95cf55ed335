using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace Alvovio.Installation.Win32Registry
{
    /// <summary>
    /// Registry objects kept as numbered subkeys ("0", "1", ...) of one key. An item is addressed
    /// by its subkey name, or, for a collection keyed by value, by the value of its member named
    /// keyValueName (such as a repository's Host), which then also decides whether AddItem adds
    /// or replaces.
    /// </summary>
    public class RegistryObjectCollection
    {
        #region Fields

        private readonly RegistryKey _baseKey;
        private readonly string _path;
        private readonly bool _keyedByValue;
        private readonly string _keyValueName;
        private readonly RegistryHelper _registry;

        #endregion

        #region Constructors

        public RegistryObjectCollection(RegistryKey baseKey, string path)
            : this(baseKey, path, false, null)
        {
        }

        public RegistryObjectCollection(RegistryKey baseKey, string path, bool keyedByValue, string keyValueName)
        {
            _baseKey = baseKey;
            _path = path;
            _keyedByValue = keyedByValue;
            _keyValueName = keyValueName;
            _registry = new RegistryHelper(baseKey);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Every item in subkey order; an entry whose object cannot be read has a null Value.
        /// </summary>
        public IList<DictionaryEntry> GetAllItems()
        {
            List<DictionaryEntry> items = new List<DictionaryEntry>();
            foreach (string subKey in SubKeyNames())
            {
                object item = _registry.ReadRegistryItem(_path, subKey);
                items.Add(new DictionaryEntry(_keyedByValue ? KeyValueOf(item) : subKey, item));
            }
            return items;
        }

        public object GetItem(string key)
        {
            string subKey = FindSubKey(key);
            return subKey == null ? null : _registry.ReadRegistryItem(_path, subKey);
        }

        /// <summary>
        /// Replaces the item stored under the key, or stores it there if there is none.
        /// </summary>
        public void SetItem(string key, object item)
        {
            string subKey = FindSubKey(key) ?? (_keyedByValue ? NextFreeSubKey() : key);
            _registry.DeleteSubKeyTree(_path + @"\" + subKey);
            _registry.WriteRegistryItem(_path, subKey, item);
        }

        /// <summary>
        /// Stores the item under the first free number and returns its key; in a collection keyed
        /// by value an item with the same key value is replaced instead.
        /// </summary>
        public string AddItem(object item)
        {
            if (_keyedByValue)
            {
                string key = KeyValueOf(item);
                SetItem(key, item);
                return key;
            }
            string subKey = NextFreeSubKey();
            _registry.WriteRegistryItem(_path, subKey, item);
            return subKey;
        }

        public void DeleteItem(string key)
        {
            string subKey = FindSubKey(key);
            if (subKey != null)
                _registry.DeleteSubKeyTree(_path + @"\" + subKey);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Subkey names, numbers in numeric order first.
        /// </summary>
        private IEnumerable<string> SubKeyNames()
        {
            using (RegistryKey key = _baseKey.OpenSubKey(_path))
            {
                if (key == null)
                    return new string[0];
                return key.GetSubKeyNames()
                    .OrderBy(name => { int n; return int.TryParse(name, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : int.MaxValue; })
                    .ThenBy(name => name, StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }
        }

        private string FindSubKey(string key)
        {
            if (!_keyedByValue)
                return SubKeyNames().FirstOrDefault(name => string.Equals(name, key, StringComparison.OrdinalIgnoreCase));
            return SubKeyNames().FirstOrDefault(name => string.Equals(KeyValueOf(_registry.ReadRegistryItem(_path, name)), key, StringComparison.OrdinalIgnoreCase));
        }

        private string NextFreeSubKey()
        {
            HashSet<string> used = new HashSet<string>(SubKeyNames(), StringComparer.OrdinalIgnoreCase);
            int index = 0;
            while (used.Contains(index.ToString(CultureInfo.InvariantCulture)))
                index++;
            return index.ToString(CultureInfo.InvariantCulture);
        }

        private string KeyValueOf(object item)
        {
            if (item == null)
                return null;
            MemberInfo member = item.GetType().GetMember(_keyValueName, BindingFlags.Public | BindingFlags.Instance).FirstOrDefault();
            FieldInfo field = member as FieldInfo;
            object value = field != null ? field.GetValue(item) : ((PropertyInfo)member).GetValue(item, null);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
