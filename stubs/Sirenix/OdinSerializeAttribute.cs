// Stand-in for Sirenix.Serialization.OdinSerializeAttribute (Odin Serializer).
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class OdinSerializeAttribute : Attribute
    {
    }
}
