/*
 * Converts objects to and from YAML text with YamlDotNet's default builders, building a new
 * serializer or deserializer on every call.
 */
using System.IO;
using YamlDotNet.Serialization;
namespace FendaTec.Bizlogic
{
    public class YamlUnitiy
    {
        public string Serializer(object obj)
        {
            var serializer = new SerializerBuilder().Build();
            return serializer.Serialize(obj);
        }
        public object Deserializer(string r)
        {
            // Without a target type the result is a generic graph of dictionaries, lists and
            // strings.
            var input = new StringReader(r);
            var deserializer = new DeserializerBuilder().Build();
            return deserializer.Deserialize(input);
        }

        public T Deserializer<T>(string r)
        {
            var input = new StringReader(r);
            var deserializer = new DeserializerBuilder().Build();
            return deserializer.Deserialize<T>(input);
        }
    }
}
