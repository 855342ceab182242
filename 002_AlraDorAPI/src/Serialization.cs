using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace AlraDor.Serialization
{
    /// <summary>
    /// JSON for the API's data classes: public fields by name; results are filled without running
    /// their constructors.
    /// </summary>
    public static class Serialization
    {
        public static string Serialize<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T Deserialize<T>(string json) where T : class
        {
            T data = (T)FormatterServices.GetUninitializedObject(typeof(T));
            JsonConvert.PopulateObject(json, data);
            return data;
        }
    }
}
