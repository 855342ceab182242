/*
 * Holds one named analytics event and a key-to-value parameter dictionary, which can be passed in
 * at construction or filled later; readers see only the name and the parameter count.
 */
using System.Collections.Generic;

namespace AlraDor.Independent
{
    public class AnalyticsEventActivationObject
    {
        public string EventName => _eventName;
        public int NumberOfParams => parameters.Count;
        
        //Private members:
        private string _eventName = string.Empty;
        private Dictionary<string, object> parameters = new Dictionary<string, object>();
        
        public AnalyticsEventActivationObject(string eventName, Dictionary<string, object> @params = null)
        {
            this._eventName = eventName;
            if (@params != null)
            {
                // The caller's dictionary is stored by reference, so later AddParameter calls also
                // add to the dictionary the caller holds.
                this.parameters = @params;
            }
        }

        public void AddParameter(string key, object value)
        {
            // Dictionary.Add throws if the key is already present.
            parameters.Add(key, value);
        }
    }
}
