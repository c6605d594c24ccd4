// Stand-in for the JsonLite library, which no package registry serves. It holds only the
// members that TrackItem and PathItem call: entries made from [JsonItemble] properties by
// reflection, read back by name. It has no JSON text writer or reader, since nothing calls one.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace JsonLite
{
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonItembleAttribute : Attribute
    {
        public JsonItembleAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public interface IJsonEntry
    {
        JsonEntry ToJsonEntry();
        object FromJsonEntry(JsonEntry entry);
    }

    public class JsonEntry
    {
        Dictionary<string, JsonEntry> children = new Dictionary<string, JsonEntry>();

        public object Data { get; internal set; }

        public JsonEntry this[string name]
        {
            get { return children[name]; }
            internal set { children[name] = value; }
        }
    }

    public static class JsonProvider
    {
        /// <summary>
        /// One child entry for each [JsonItemble] property of the type: an enum is kept as its int,
        /// a DateTime as a round-trip string, which DateTime.Parse reads back.
        /// </summary>
        public static JsonEntry GetJsonEntry(object obj, Type type)
        {
            var entry = new JsonEntry();

            foreach (var property in type.GetProperties())
            {
                var attribute = property.GetCustomAttribute<JsonItembleAttribute>();
                if (attribute == null)
                    continue;

                var value = property.GetValue(obj);
                if (value is Enum)
                    value = Convert.ToInt32(value);
                else if (value is DateTime)
                    value = ((DateTime)value).ToString("o");

                entry[attribute.Name] = new JsonEntry() { Data = value };
            }

            return entry;
        }
    }
}
