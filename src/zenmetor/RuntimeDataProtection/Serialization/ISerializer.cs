/*
 * Stream-based serializer: writes an object to a stream, and reads one back given its Type.
 */
using System;
using System.IO;
namespace Zenmetor.RuntimeDataProtection.Serialization {
    public interface ISerializer
    {
        void Serialize(Stream stream, object obj);
        
        object Deserialize(Stream stream, Type type);
    }
}
