/*
 * Internal attribute carrying a byte array of nullable flags. It can be applied once to classes,
 * parameters, properties, events, fields, return values or generic parameters, and it is not
 * inherited.
 */
namespace System.Runtime.CompilerServices
{
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Parameter | System.AttributeTargets.Property | System.AttributeTargets.Event | System.AttributeTargets.Field | System.AttributeTargets.ReturnValue | System.AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Wraps the single flag in a one-element array, so NullableFlags is always an array.
        /// </summary>
        public NullableAttribute(byte flag)
        {
            this.NullableFlags = new byte[] { flag };
        }

        /// <summary>
        /// Stores the caller's array as given. A null argument leaves NullableFlags null.
        /// </summary>
        public NullableAttribute(byte[] flags)
        {
            this.NullableFlags = flags;
        }
    }
}
