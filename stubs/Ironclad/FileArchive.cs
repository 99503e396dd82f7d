// Stand-in for the map-file library's archive. It keeps a map as plain text, one "Name=value"
// line a value, and each list as its count followed by its items.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ironclad.Archive
{
    [Flags]
    public enum FileArchiveParams
    {
        CREATE_NEW = 1,
        OPEN_EXISTING = 2,
        READONLY = 4
    }

    public class FileArchive : IDisposable
    {
        StreamWriter writer;
        string[] lines;
        int lineIndex;

        /// <summary>
        /// CREATE_NEW makes the file or replaces it. Otherwise the whole file is read here and no
        /// handle stays open, so the same file can be saved over while it is in use.
        /// </summary>
        public FileArchive(string fileName, FileArchiveParams archiveParams)
        {
            if ((archiveParams & FileArchiveParams.CREATE_NEW) != 0)
            {
                writer = new StreamWriter(fileName, false);
            }
            else
            {
                lines = File.ReadAllLines(fileName);
            }
        }

        public void Dispose()
        {
            if (writer != null)
            {
                writer.Dispose();
                writer = null;
            }
        }

        /// <summary>
        /// Writes every public field and property of the item, in declaration order.
        /// </summary>
        public void WriteObject(object item)
        {
            foreach (MemberInfo member in GetDataMembers(item.GetType()))
            {
                WriteValue(member.Name, GetMemberType(member), GetValue(member, item));
            }
        }

        /// <summary>
        /// Reads back into the item what WriteObject wrote of an item of its type.
        /// </summary>
        public void ReadObject(object item)
        {
            foreach (MemberInfo member in GetDataMembers(item.GetType()))
            {
                object value = ReadValue(member.Name, GetMemberType(member));
                if (member is FieldInfo)
                    ((FieldInfo)member).SetValue(item, value);
                else
                    ((PropertyInfo)member).SetValue(item, value, null);
            }
        }

        void WriteValue(string name, Type type, object value)
        {
            if (type.IsArray)
            {
                Array items = (Array)value ?? Array.CreateInstance(type.GetElementType(), 0);
                WriteLine(name, items.Length.ToString(CultureInfo.InvariantCulture));
                foreach (object element in items)
                {
                    WriteValue("Item", type.GetElementType(), element);
                }
            }
            else if (IsPlain(type))
            {
                WriteLine(name, FormatPlain(value));
            }
            else
            {
                WriteObject(value ?? Activator.CreateInstance(type));
            }
        }

        object ReadValue(string name, Type type)
        {
            if (type.IsArray)
            {
                int count = (int)ReadPlain(name, typeof(int));
                if (count < 0)
                    throw new InvalidDataException(string.Format("Line {0}: '{1}' has a negative count.", lineIndex, name));
                Array items = Array.CreateInstance(type.GetElementType(), count);
                for (int index = 0; index < count; index++)
                {
                    items.SetValue(ReadValue("Item", type.GetElementType()), index);
                }
                return items;
            }
            if (IsPlain(type))
            {
                return ReadPlain(name, type);
            }
            object item = Activator.CreateInstance(type);
            ReadObject(item);
            return item;
        }

        void WriteLine(string name, string text)
        {
            writer.WriteLine(name + "=" + text);
        }

        object ReadPlain(string name, Type type)
        {
            if (lineIndex >= lines.Length || !lines[lineIndex].StartsWith(name + "=", StringComparison.Ordinal))
                throw new InvalidDataException(string.Format("Line {0}: expected '{1}='.", lineIndex + 1, name));

            string text = lines[lineIndex].Substring(name.Length + 1);
            lineIndex++;
            try
            {
                return ParsePlain(text, type);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                throw new InvalidDataException(string.Format("Line {0}: '{1}' is not a valid {2}.", lineIndex, text, name), e);
            }
        }

        static bool IsPlain(Type type)
        {
            return type == typeof(string) || type.IsPrimitive || type.IsEnum || type == typeof(Point);
        }

        static string FormatPlain(object value)
        {
            if (value == null)
                return "";
            if (value is float)
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is Point)
                return ((Point)value).X.ToString(CultureInfo.InvariantCulture) + "," + ((Point)value).Y.ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        static object ParsePlain(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(Point))
            {
                string[] parts = text.Split(',');
                if (parts.Length != 2)
                    throw new FormatException();
                return new Point(int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture));
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static MemberInfo[] GetDataMembers(Type type)
        {
            return type.GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(member => member is FieldInfo || (member is PropertyInfo && ((PropertyInfo)member).CanWrite && ((PropertyInfo)member).CanRead))
                .OrderBy(member => member.MetadataToken)
                .ToArray();
        }

        static Type GetMemberType(MemberInfo member)
        {
            return member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
        }

        static object GetValue(MemberInfo member, object item)
        {
            return member is FieldInfo ? ((FieldInfo)member).GetValue(item) : ((PropertyInfo)member).GetValue(item, null);
        }
    }
}
