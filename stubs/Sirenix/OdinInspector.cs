// Stand-in for Sirenix.OdinInspector (Odin Inspector): the attributes the code uses.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class RequiredListLengthAttribute : Attribute
    {
        public int MinLength { get; set; }
        public string MinLengthGetter { get; set; }
        public string MaxLengthGetter { get; set; }

        public RequiredListLengthAttribute()
        {
        }

        /// <summary>
        /// Ignores both arguments, leaving MinLength at 0; Odin records the limits.
        /// </summary>
        public RequiredListLengthAttribute(int minLength, int maxLength)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ShowInInspectorAttribute : Attribute
    {
    }
}
