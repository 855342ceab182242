// Stand-in for Sirenix.Utilities.TypeExtensions (Odin Inspector): member get/set through reflection.
using System;
using System.Reflection;

namespace Sirenix.Utilities
{
    public static class TypeExtensions
    {
        public static object GetMemberValue(this MemberInfo member, object obj)
        {
            if (member is FieldInfo field)
            {
                return field.GetValue(obj);
            }
            if (member is PropertyInfo property)
            {
                return property.GetValue(obj, null);
            }
            throw new ArgumentException("Can't get the value of a " + member.GetType().Name);
        }

        public static void SetMemberValue(this MemberInfo member, object obj, object value)
        {
            if (member is FieldInfo field)
            {
                field.SetValue(obj, value);
            }
            else if (member is PropertyInfo property)
            {
                property.SetValue(obj, value, null);
            }
            else
            {
                throw new ArgumentException("Can't set the value of a " + member.GetType().Name);
            }
        }
    }
}
