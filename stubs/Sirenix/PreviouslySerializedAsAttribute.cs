// Stand-in for Sirenix.Serialization.PreviouslySerializedAsAttribute (Odin Serializer).
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
    public class PreviouslySerializedAsAttribute : Attribute
    {
        public string Name { get; private set; }

        public PreviouslySerializedAsAttribute(string name)
        {
            Name = name;
        }
    }
}
