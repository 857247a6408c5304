// Stand-in for Polenter.Serialization.SharpSerializer (the package is not served). Only the members the
// product calls: new SharpSerializer(bool binarySerialization), Serialize(object, string file) and
// Deserialize(string file). Binary mode writes the object graph with BinaryFormatter; XML mode with
// NetDataContractSerializer. Both keep the types, so Deserialize gives back the same object graph.
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Polenter.Serialization
{
    public sealed class SharpSerializer
    {
        private readonly bool binarySerialization;

        public SharpSerializer(bool binarySerialization)
        {
            this.binarySerialization = binarySerialization;
        }

        public void Serialize(object data, string filename)
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(filename));
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            using (Stream stream = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                if (binarySerialization)
                {
                    new BinaryFormatter().Serialize(stream, data);
                }
                else
                {
                    new NetDataContractSerializer().WriteObject(stream, data);
                }
            }
        }

        public object Deserialize(string filename)
        {
            using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                if (binarySerialization)
                {
                    return new BinaryFormatter().Deserialize(stream);
                }
                return new NetDataContractSerializer().ReadObject(stream);
            }
        }
    }
}
