// Stand-in for the Easy Save 3 type classes that generated ES3UserType files derive from.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace ES3Types
{
    public abstract class ES3Type
    {
        public Type type;
        public int priority;

        protected ES3Type(Type type)
        {
            this.type = type;
        }
    }

    public abstract class ES3ObjectType : ES3Type
    {
        protected ES3ObjectType(Type type) : base(type)
        {
        }

        protected abstract void WriteObject(object obj, ES3Writer writer);
        protected abstract void ReadObject<T>(ES3Reader reader, object obj);
        protected abstract object ReadObject<T>(ES3Reader reader);
    }

    public class ES3ArrayType : ES3Type
    {
        /// <summary>
        /// The element type is dropped here, while Easy Save 3 keeps it to read and write each
        /// element.
        /// </summary>
        public ES3ArrayType(Type type, ES3Type elementType) : base(type)
        {
        }
    }
}

namespace ES3Internal
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ES3PropertiesAttribute : Attribute
    {
        /// <summary>
        /// The member names are dropped, while Easy Save 3's attribute keeps them to choose which
        /// members to save.
        /// </summary>
        public ES3PropertiesAttribute(params string[] members)
        {
        }
    }

    internal static class ES3Members
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static FieldInfo Field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Flags | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(name);
        }

        internal static PropertyInfo Property(Type type, string name) => type.GetProperty(name, Flags) ?? throw new MissingMemberException(name);
    }
}

// Writes named members of an object into a JSON object.
public class ES3Writer
{
    internal readonly JObject data = new JObject();

    public void WritePrivateField(string name, object objectContainingField)
    {
        object value = ES3Internal.ES3Members.Field(objectContainingField.GetType(), name).GetValue(objectContainingField);
        data[name] = value == null ? JValue.CreateNull() : JToken.FromObject(value, ES3Internal.ES3IO.Serializer);
    }

    public void WritePrivateProperty(string name, object objectContainingProperty)
    {
        object value = ES3Internal.ES3Members.Property(objectContainingProperty.GetType(), name).GetValue(objectContainingProperty);
        data[name] = value == null ? JValue.CreateNull() : JToken.FromObject(value, ES3Internal.ES3IO.Serializer);
    }
}

// Reads the members of a JSON object one by one.
public class ES3Reader
{
    private readonly JObject data;
    private JToken current;

    internal ES3Reader(JObject data)
    {
        this.data = data;
    }

    public IEnumerable<string> Properties
    {
        get
        {
            foreach (JProperty property in data.Properties())
            {
                current = property.Value;
                yield return property.Name;
            }
        }
    }

    public T Read<T>() => current.ToObject<T>(ES3Internal.ES3IO.Serializer);

    public void Skip()
    {
        current = null;
    }

    public object SetPrivateField(string name, object value, object objectContainingField)
    {
        ES3Internal.ES3Members.Field(objectContainingField.GetType(), name).SetValue(objectContainingField, value);
        return objectContainingField;
    }

    public object SetPrivateProperty(string name, object value, object objectContainingProperty)
    {
        ES3Internal.ES3Members.Property(objectContainingProperty.GetType(), name).SetValue(objectContainingProperty, value);
        return objectContainingProperty;
    }
}
