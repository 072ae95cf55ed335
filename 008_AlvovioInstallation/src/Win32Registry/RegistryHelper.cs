/*
 * Wraps one RegistryKey and offers plain value access, writing of defaults, export of a subtree as
 * a .reg file, and a reflection-based store for objects. A class carrying RegistryObject is saved
 * as a subkey. That subkey holds an ObjectType value with the full type name and one value per
 * member marked RegistryValue, optionally encrypted with DPAPI. ReadRegistryItem recreates the
 * type from that name and converts each stored value back. KindOf, ConvertForKind and FromRegistry
 * keep the written kind and the read type consistent. For example, an enum is written as a DWORD
 * number and read back through Enum.ToObject.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Alvovio.Installation.Win32Registry
{
    /// <summary>
    /// Reads and writes values and registry objects (classes marked RegistryObject) below one
    /// base key. Paths are relative to the base key.
    /// </summary>
    public class RegistryHelper
    {
        #region Constants

        /// <summary>
        /// The value that names the class of a registry object in its key.
        /// </summary>
        public const string ObjectTypeValueName = "ObjectType";

        #endregion

        #region Fields

        /// <summary>
        /// The caller owns this key, and no method here closes it. Subkeys opened here are closed
        /// by their using blocks.
        /// </summary>
        private readonly RegistryKey _baseKey;

        #endregion

        #region Constructor

        public RegistryHelper(RegistryKey baseKey)
        {
            _baseKey = baseKey;
        }

        #endregion

        #region Values

        /// <summary>
        /// The value, or null when the key or the value is missing.
        /// </summary>
        public object ReadValue(string path, string name)
        {
            // The key is opened read-only. A missing path gives null here instead of an exception.
            using (RegistryKey key = _baseKey.OpenSubKey(path))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        public void WriteValue(string path, string name, object value)
        {
            using (RegistryKey key = _baseKey.CreateSubKey(path))
            {
                // The kind is left to RegistryKey.SetValue, which chooses it from the value's
                // type. WriteRegistryItem instead chooses the kind with KindOf.
                key.SetValue(name, value);
            }
        }

        public bool ValueExists(string path, string name)
        {
            return ReadValue(path, name) != null;
        }

        public void DeleteValue(string path, string name)
        {
            // The key is opened writable because DeleteValue needs write access. Passing false
            // makes a missing value be ignored, and a missing key skips the call.
            using (RegistryKey key = _baseKey.OpenSubKey(path, true))
            {
                if (key != null)
                    key.DeleteValue(name, false);
            }
        }

        public void DeleteSubKeyTree(string path)
        {
            // The existence check comes first because RegistryKey.DeleteSubKeyTree(string) throws
            // when the subkey is missing. The probe key is closed before the tree is deleted.
            using (RegistryKey key = _baseKey.OpenSubKey(path))
            {
                if (key == null)
                    return;
            }
            _baseKey.DeleteSubKeyTree(path);
        }

        public void EnsureDefaultKey(string path)
        {
            // CreateSubKey opens the key or creates every missing level of the path. The handle is
            // closed at once because only the key's existence matters.
            _baseKey.CreateSubKey(path).Close();
        }

        /// <summary>
        /// Writes the value only when it is missing, so a stored setting is kept.
        /// </summary>
        public void EnsureDefaultValue(string path, string name, object value, RegistryValueKind kind)
        {
            EnsureUpdateableDefaultValue(path, name, value, kind, false);
        }

        /// <summary>
        /// Writes the value when it is missing, or in any case when update is true.
        /// </summary>
        public void EnsureUpdateableDefaultValue(string path, string name, object value, RegistryValueKind kind, bool update)
        {
            using (RegistryKey key = _baseKey.CreateSubKey(path))
            {
                // A stored value of any kind counts as present, so EnsureDefaultValue leaves it
                // alone even when its kind differs from the one asked for.
                if (update || key.GetValue(name) == null)
                {
                    // ConvertForKind fits the value to the kind. For example, true with DWord
                    // becomes 1 and "5" with DWord becomes 5, while text that is not a number
                    // throws FormatException.
                    key.SetValue(name, ConvertForKind(value, kind), kind);
                }
            }
        }

        #endregion

        #region Registry Items

        /// <summary>
        /// A plain value, or the registry object stored in the subkey of that name, or null.
        /// </summary>
        public object ReadRegistryItem(string path, string name)
        {
            // A plain value takes precedence over a subkey of the same name.
            object value = ReadValue(path, name);
            if (value != null)
                return value;

            using (RegistryKey key = _baseKey.OpenSubKey(path + @"\" + name))
            {
                if (key == null)
                    return null;
                string typeName = key.GetValue(ObjectTypeValueName) as string;
                // An ObjectType that is missing, or that Type.GetType cannot resolve, gives null
                // rather than an exception.
                Type type = typeName == null ? null : Type.GetType(typeName);
                if (type == null)
                    return null;
                return ReadObject(key, type);
            }
        }

        /// <summary>
        /// A registry object goes to the subkey of that name, anything else into a value.
        /// </summary>
        public void WriteRegistryItem(string path, string name, object value)
        {
            // The attribute is looked up on the runtime type. A null value therefore never counts
            // as an object and falls through to deleting the plain value.
            if (value != null && GetObjectAttribute(value.GetType()) != null)
            {
                using (RegistryKey key = _baseKey.CreateSubKey(path + @"\" + name))
                {
                    WriteObject(key, value);
                }
                return;
            }
            using (RegistryKey key = _baseKey.CreateSubKey(path))
            {
                if (value == null)
                {
                    // A null deletes only the value, and a subkey of the same name stays.
                    key.DeleteValue(name, false);
                    return;
                }
                RegistryValueKind kind = KindOf(value.GetType());
                key.SetValue(name, ConvertForKind(value, kind), kind);
            }
        }

        #endregion

        #region Export

        /// <summary>
        /// Writes the key and everything below it to a .reg file.
        /// </summary>
        public void ExportKey(string path, string file)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Windows Registry Editor Version 5.00");
            using (RegistryKey key = _baseKey.OpenSubKey(path))
            {
                if (key != null)
                    ExportKey(key, _baseKey.Name + @"\" + path, text);
            }
            // Encoding.Unicode writes UTF-16 with a byte order mark, which is the encoding version
            // 5 .reg files use.
            File.WriteAllText(file, text.ToString(), Encoding.Unicode);
        }

        private static void ExportKey(RegistryKey key, string fullName, StringBuilder text)
        {
            text.AppendLine();
            text.AppendLine("[" + fullName + "]");
            foreach (string name in key.GetValueNames())
            {
                // The unnamed default value is written as @, as the .reg format requires.
                string quotedName = name.Length == 0 ? "@" : Quote(name);
                // DoNotExpandEnvironmentNames keeps %NAME% references in ExpandString values
                // exactly as stored.
                object value = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                switch (key.GetValueKind(name))
                {
                    case RegistryValueKind.DWord:
                        // The int is reinterpreted as unsigned so negative values print as eight
                        // hex digits. For example, -1 becomes dword:ffffffff.
                        text.AppendLine(quotedName + "=dword:" + ((uint)(int)value).ToString("x8", CultureInfo.InvariantCulture));
                        break;
                    case RegistryValueKind.Binary:
                        // BitConverter gives "0A-FF", and replacing the dashes and lowering the
                        // case yields 0a,ff.
                        text.AppendLine(quotedName + "=hex:" + BitConverter.ToString((byte[])value).Replace('-', ',').ToLowerInvariant());
                        break;
                    case RegistryValueKind.MultiString:
                        // The strings are joined with NUL, closed with two NULs and written as
                        // UTF-16 bytes. For example, {"a"} becomes 61,00,00,00,00,00.
                        text.AppendLine(quotedName + "=hex(7):" + BitConverter.ToString(Encoding.Unicode.GetBytes(string.Join("\0", (string[])value) + "\0\0")).Replace('-', ',').ToLowerInvariant());
                        break;
                    case RegistryValueKind.QWord:
                        // The bytes come in the machine's byte order, which is little-endian on
                        // Windows, as hex(b) expects.
                        text.AppendLine(quotedName + "=hex(b):" + BitConverter.ToString(BitConverter.GetBytes((long)value)).Replace('-', ',').ToLowerInvariant());
                        break;
                    default:
                        text.AppendLine(quotedName + "=" + Quote(Convert.ToString(value, CultureInfo.InvariantCulture)));
                        break;
                }
            }
            foreach (string subKeyName in key.GetSubKeyNames())
            {
                using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                {
                    // Subkeys are written depth-first after the key's own values. A subkey that
                    // has vanished since GetSubKeyNames is skipped.
                    if (subKey != null)
                        ExportKey(subKey, fullName + @"\" + subKeyName, text);
                }
            }
        }

        private static string Quote(string text)
        {
            // Backslashes are doubled before quotes are escaped, because the other order would
            // double the backslash added before each quote. For example, a"b becomes "a\"b".
            return "\"" + text.Replace(@"\", @"\\").Replace("\"", "\\\"") + "\"";
        }

        #endregion

        #region Registry Objects

        private static RegistryObjectAttribute GetObjectAttribute(Type type)
        {
            return (RegistryObjectAttribute)Attribute.GetCustomAttribute(type, typeof(RegistryObjectAttribute));
        }

        private static object ReadObject(RegistryKey key, Type type)
        {
            // The type needs a public parameterless constructor. Members whose values are missing
            // keep what that constructor gives them.
            object item = Activator.CreateInstance(type);
            DataProtectionScope scope = GetObjectAttribute(type).EncryptionScope;
            // Public instance members of every sort are listed, but only those carrying
            // RegistryValue are used. MemberType expects each of those to be a field or a
            // property.
            foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                RegistryValueAttribute attribute = (RegistryValueAttribute)Attribute.GetCustomAttribute(member, typeof(RegistryValueAttribute));
                if (attribute == null)
                    continue;
                object stored = key.GetValue(attribute.Name);
                if (stored == null)
                    continue;
                if (attribute.Encrypt)
                    stored = Unprotect(stored, scope);
                SetMember(item, member, FromRegistry(stored, MemberType(member)));
            }
            return item;
        }

        private static void WriteObject(RegistryKey key, object item)
        {
            Type type = item.GetType();
            DataProtectionScope scope = GetObjectAttribute(type).EncryptionScope;
            key.SetValue(ObjectTypeValueName, type.FullName, RegistryValueKind.String);
            foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                RegistryValueAttribute attribute = (RegistryValueAttribute)Attribute.GetCustomAttribute(member, typeof(RegistryValueAttribute));
                if (attribute == null)
                    continue;
                object value = GetMember(item, member);
                if (value == null)
                {
                    // Deleting the value keeps an earlier save from coming back when the member is
                    // now null.
                    key.DeleteValue(attribute.Name, false);
                }
                else if (attribute.Encrypt)
                {
                    // Encrypted members are stored as the DPAPI-protected UTF-8 bytes of their
                    // text, whatever their type.
                    key.SetValue(attribute.Name, Protect(PlainText(value), scope), RegistryValueKind.Binary);
                }
                else
                {
                    RegistryValueKind kind = attribute.Kind == RegistryValueKind.Unknown ? KindOf(value.GetType()) : attribute.Kind;
                    key.SetValue(attribute.Name, ConvertForKind(value, kind), kind);
                }
            }
        }

        private static Type MemberType(MemberInfo member)
        {
            FieldInfo field = member as FieldInfo;
            return field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        private static object GetMember(object item, MemberInfo member)
        {
            FieldInfo field = member as FieldInfo;
            return field != null ? field.GetValue(item) : ((PropertyInfo)member).GetValue(item, null);
        }

        private static void SetMember(object item, MemberInfo member, object value)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
                field.SetValue(item, value);
            else
                ((PropertyInfo)member).SetValue(item, value, null);
        }

        #endregion

        #region Conversions

        private static RegistryValueKind KindOf(Type type)
        {
            // Enums are written as their number. Bool and every type not listed fall to String and
            // are written as text, so true becomes "True".
            if (type == typeof(int) || type.IsEnum)
                return RegistryValueKind.DWord;
            if (type == typeof(long))
                return RegistryValueKind.QWord;
            if (type == typeof(byte[]))
                return RegistryValueKind.Binary;
            if (type == typeof(string[]))
                return RegistryValueKind.MultiString;
            return RegistryValueKind.String;
        }

        /// <summary>
        /// Brings a value into the form the kind needs: numbers for DWORD/QWORD (from numbers,
        /// enums, booleans or numeric text), text for strings (booleans as True/False).
        /// </summary>
        private static object ConvertForKind(object value, RegistryValueKind kind)
        {
            switch (kind)
            {
                case RegistryValueKind.DWord:
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case RegistryValueKind.QWord:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                    SecureString secure = value as SecureString;
                    // SecureString is turned into plain text first, because Convert.ToString would
                    // give only its type name.
                    return secure != null ? PlainText(secure) : Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    // Binary and MultiString values pass through unchanged, so they must already
                    // be byte[] and string[].
                    return value;
            }
        }

        private static object FromRegistry(object stored, Type type)
        {
            if (type == typeof(string))
                return Convert.ToString(stored, CultureInfo.InvariantCulture);
            if (type == typeof(bool))
            {
                string text = stored as string;
                // Text is parsed as True or False in any case, and a number counts as true when it
                // is not 0.
                return text != null ? bool.Parse(text) : Convert.ToInt32(stored, CultureInfo.InvariantCulture) != 0;
            }
            if (type == typeof(SecureString))
                return ToSecureString(Convert.ToString(stored, CultureInfo.InvariantCulture));
            if (type.IsEnum)
            {
                string text = stored as string;
                // Enum.Parse takes a member name stored as text, and a stored number goes through
                // Enum.ToObject.
                return text != null ? Enum.Parse(type, text) : Enum.ToObject(type, stored);
            }
            // Everything else uses Convert.ChangeType, such as a DWORD int into a long or the text
            // "8080" into an int.
            return Convert.ChangeType(stored, type, CultureInfo.InvariantCulture);
        }

        private static string PlainText(object value)
        {
            SecureString secure = value as SecureString;
            return secure == null ? Convert.ToString(value, CultureInfo.InvariantCulture) : InstallClasses.Utils.Utils.GetPassword(secure);
        }

        private static SecureString ToSecureString(string text)
        {
            SecureString secure = new SecureString();
            foreach (char c in text)
                secure.AppendChar(c);
            return secure;
        }

        private static byte[] Protect(string text, DataProtectionScope scope)
        {
            // No extra entropy is used. CurrentUser scope can be undone only by the same Windows
            // user, and LocalMachine by any user on that machine.
            return ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, scope);
        }

        /// <summary>
        /// Protected binary data is decrypted; a value written as text by hand is taken as it is.
        /// </summary>
        private static object Unprotect(object stored, DataProtectionScope scope)
        {
            byte[] data = stored as byte[];
            if (data == null)
                return stored;
            // Data protected under another user or machine makes ProtectedData.Unprotect throw
            // CryptographicException.
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(data, null, scope));
        }

        #endregion
    }
}
