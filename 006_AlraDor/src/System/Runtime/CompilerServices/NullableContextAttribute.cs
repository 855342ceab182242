/*
 * Internal attribute holding a single nullable-context flag byte. It can be applied once to
 * classes, structs, interfaces, delegates or methods, and it is not inherited.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(

            AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Delegate
                                    | AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Set once by the constructor and read-only afterwards.
        /// </summary>
        public readonly byte Flag;

        public NullableContextAttribute(byte flag)
        {
            this.Flag = flag;
        }
    }
}
