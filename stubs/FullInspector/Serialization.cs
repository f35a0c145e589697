// Stand-in for FullInspector's serialization helpers and FullSerializerSerializer: turn a value
// of a given type into text and back. Here the text is JSON written and read by Newtonsoft.Json:
// public fields and properties, enums as names (names and numbers are both read back), lists and
// dictionaries as JSON arrays and objects.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FullInspector
{
    /// <summary>
    /// A serializer usable with SerializationHelpers.
    /// </summary>
    public abstract class BaseSerializer
    {
        public abstract string Serialize(Type storageType, object value);

        public abstract object Deserialize(Type storageType, string content);
    }

    /// <summary>
    /// FullInspector's default serializer, backed by Newtonsoft.Json.
    /// </summary>
    public class FullSerializerSerializer : BaseSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
            // Collections that a constructor already filled are replaced, not appended to.
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public override string Serialize(Type storageType, object value)
        {
            return JsonConvert.SerializeObject(value, storageType, Settings);
        }

        public override object Deserialize(Type storageType, string content)
        {
            return JsonConvert.DeserializeObject(content, storageType, Settings);
        }
    }

    public static class SerializationHelpers
    {
        /// <summary>
        /// The value, stored as storageType, as text.
        /// </summary>
        public static string SerializeToContent<TSerializer>(Type storageType, object value)
            where TSerializer : BaseSerializer, new()
        {
            return new TSerializer().Serialize(storageType, value);
        }

        /// <summary>
        /// A new value of storageType read from text made by SerializeToContent.
        /// </summary>
        public static object DeserializeFromContent<TSerializer>(Type storageType, string content)
            where TSerializer : BaseSerializer, new()
        {
            return new TSerializer().Deserialize(storageType, content);
        }
    }
}
