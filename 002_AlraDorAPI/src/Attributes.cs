/*
 * Declares the metadata that APICallerManagement reads by reflection to list endpoints.
 * EndpointRoute gives a class its route prefix, Endpoint gives a method its name and HTTP kind,
 * and EndpointParam describes one argument and where it travels. These attributes only feed that
 * listing; each endpoint method builds its request path separately.
 */
using System;

namespace AlraDor.API
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    class EndpointRouteAttribute : Attribute
    {
        private string _route;
        public string Route { get
            {
                return _route;
            }
        }

        public EndpointRouteAttribute(string route)
        {
            _route = route;
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    class EndpointAttribute : Attribute
    {
        private string _endpoint;
        public string EndpointName { get {
                return _endpoint;
            } 
        }
        public EndpointType EndpointType { get; set; }
        public Type Returns { get; set; }

        public EndpointAttribute(string endpoint)
        {
            _endpoint = endpoint;
        }
    }

    /// <summary>
    /// AllowMultiple lets one method carry several parameter entries, and RefreshEndpoints gathers
    /// all of them into one array.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    class EndpointParamAttribute : Attribute
    {
        public string Name { get; private set; }
        public string Description { get; set; }
        public Type Type { get; private set; }
        public EndpointParamCarrierType Carrier { get; set; }

        public EndpointParamAttribute(string name, Type t)
        {
            Name = name;
            Type = t;
        }
    }

    public enum EndpointParamCarrierType
    {
        QueryString,
        Route,
        Body,
        Header
    }

    enum EndpointType
    {
        GET,
        POST,
        UPDATE,
        DELETE
    }
}
