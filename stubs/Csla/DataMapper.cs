// CSLA .NET stand-in (not CSLA .NET): the DataMapper call that 004_WebUI makes, written from it.
using System;
using System.Collections;
using System.Reflection;

namespace Csla.Data
{
    public static class DataMapper
    {
        /// <summary>
        /// Sets each value on the target's property of that name, converted to the property's
        /// type; null or an empty string gives the type's default.
        /// </summary>
        public static void Map(IDictionary source, object target)
        {
            foreach (DictionaryEntry entry in source)
            {
                PropertyInfo property = target.GetType().GetProperty(entry.Key.ToString());
                Type type = property.PropertyType;
                object value = entry.Value;
                if (value == null || value as string == "")
                    value = type.IsValueType ? Activator.CreateInstance(type) : null;
                else
                    value = Convert.ChangeType(value, type);
                property.SetValue(target, value, null);
            }
        }
    }
}
