// Stands in for Sirenix.Serialization (Odin Serializer): SerializationUtility's value (de)serialization.
// The binary format is handed on to Newtonsoft.Json's BSON over the value's public fields.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace Sirenix.Serialization
{
    public enum DataFormat { Binary }

    public static class SerializationUtility
    {
        // BSON's root is a document, so the value is kept in one field.
        class Root<T> { public T value; }

        public static byte[] SerializeValue<T>(T value, DataFormat format)
        {
            var stream = new MemoryStream();
            using (var writer = new BsonWriter(stream))
                JsonSerializer.CreateDefault().Serialize(writer, new Root<T> { value = value });
            return stream.ToArray();
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format)
        {
            using (var reader = new BsonReader(new MemoryStream(bytes)))
                return JsonSerializer.CreateDefault().Deserialize<Root<T>>(reader).value;
        }
    }
}
