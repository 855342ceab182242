using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlraDor.Serialization;

namespace AlraDor.API
{
    /// <summary>
    /// Static entry point for all requests; every call shares one lazily created HttpClient, so
    /// nothing here is disposed per request.
    /// </summary>
    public static class APICaller
    {
        /// <summary>
        /// A task that executes a GET request to a full specified address.
        /// <returns>A Task with the requested data.</returns>
        /// </summary>
        public static async Task<T> RequestDataGet<T>(string address, Dictionary<string, object> @params) where T : class
        {
            T data = default;
            try
            {
                Uri adressURI = URIBuilder.BuildURI(address, @params);
                data = await RequestDataGet<T>(adressURI);
            }
            catch (Exception e)
            {
                // Rethrowing with "throw e" resets the stack trace to this method, so the original
                // throw site is lost from the trace.
                throw e;
            }
            
            return data;
        }

        /// <summary>
        /// A task that executes a GET request to a full specified address.
        /// <returns>A Task with the requested data.</returns>
        /// </summary>
        public static async Task<T> RequestDataGet<T>(string address) where T : class
        {
            return await RequestDataGet<T>(URIBuilder.BuildURI(address));
        }

        /// <summary>
        /// A task that executes a GET request to a full specified address.
        /// <returns>A Task with the requested data.</returns>
        /// </summary>
        public static async Task<T> RequestDataGet<T>(Uri address) where T : class
        {
            T data = default;
            try
            {
                // Any transport failure arrives here already wrapped by GetJsonAsync, carrying the
                // request URL in its message.
                data = Serialization.Serialization.Deserialize<T>(await GetJsonAsync(address));
            }
            catch (Exception e)
            {
                throw e;
            }
            
            return data;
        }

        /// <summary>
        /// A task that executes a POST request to a full specified address.
        /// <returns>A Task with the requested data.</returns>
        /// </summary>
        public static async Task<T> RequestDataPost<T>(Uri address, string jsonContent) where T : class
        {
            T data = default;
            try
            {
                // The body is sent as UTF-8 "application/json"; a non-success status code fails
                // inside PostJsonAsync before anything is deserialized.
                data = Serialization.Serialization.Deserialize<T>(await PostJsonAsync(address, jsonContent));
            }
            catch (Exception e)
            {
                throw e;
            }
            return data;
        }

        /// <summary>
        /// A task that executes a POST request to a full specified address.
        /// <returns>A Task with the requested data.</returns>
        /// </summary>
        public static async Task<T> RequestDataPost<T, T1>(Uri address, T1 carrier) where T : class where T1 : class
        {
            T data = default;
            try
            {
                // The carrier is serialized first, so a serialization failure surfaces before any
                // network call is made.
                string jsonContent = Serialization.Serialization.Serialize<T1>(carrier);
                data = await RequestDataPost<T>(address, jsonContent);
            }
            catch(Exception e)
            {
                throw e;
            }
            
            return data;
        }

        /// <summary>
        /// A task that executes a POST request to a full specified address.
        /// <returns>A Task with the requested data.</returns>
        /// </summary>
        public static async Task<T> RequestDataPost<T>(string address, string jsonContent, Dictionary<string, object> @params) where T : class
        {
            T data = default;
            try
            {
                // Query parameters go into the address while jsonContent stays the body, so one
                // call can carry both.
                data = await RequestDataPost<T>(URIBuilder.BuildURI(address, @params), jsonContent);
            }
            catch (Exception e)
            {
                throw e;
            }
            return data;
        }

        /// <summary>
        /// A task that executes a POST request to a full specified address.
        /// <returns>A Task with the requested data.</returns>
        /// </summary>
        public static async Task<T> RequestDataPost<T, T1>(string address, T1 carrier, Dictionary<string, object> @params) where T : class
        {
            T data = default;
            try
            {
                // T1 has no class constraint here, unlike the Uri overload, yet it is passed on as
                // the Serialize type argument.
                string jsonContent = Serialization.Serialization.Serialize<T1>(carrier);
                data = await RequestDataPost<T>(address, jsonContent, @params);
            }
            catch (Exception e)
            {
                throw e;
            }

            return data;
        }

        /// <summary>
        /// A task that executes a POST request to a full specified address.
        /// <returns>A Task with the requested data.</returns>
        /// </summary>
        public static async Task<T> RequestDataPost<T, T1>(string address, T1 carrier) where T : class
        {
            // An empty dictionary makes BuildURI skip the query string entirely, giving the plain
            // validated address.
            return await RequestDataPost<T, T1>(address, carrier, new Dictionary<string, object>());
        }

        /// <summary>
        /// A task that executes a GET request to a full specified address.
        /// <returns>A Task with the raw JSON data as string.</returns>
        /// </summary>
        public static async Task<string> GetJsonAsync(Uri address)
        {
            string json = string.Empty;
            try
            {
                // The shared client must exist before use; the first request on any path creates
                // it.
                WakeClient();
                // GetStringAsync throws on a non-success status, so error replies never reach the
                // deserializer.
                json = await client.GetStringAsync(address);
            }
            catch (Exception e)
            {
                // The wrapper keeps only the inner message, not the inner exception, so the
                // original exception type and trace are dropped.
                throw new Exception($"Data request exception. {e.Message} - Request URL: {address}");
            }

            return json;
        }

        /// <summary>
        /// A task that executes a GET request to a full specified address.
        /// <returns>A Task with the raw JSON data as string.</returns>
        /// </summary>
        public static async Task<string> GetJsonAsync(string address)
        {
            return await GetJsonAsync(URIBuilder.BuildURI(address));
        }

        /// <summary>
        /// A task that executes a POST request to a full specified address, with a content classes as body.
        /// <returns>A Task with the raw JSON data as string.</returns>
        /// </summary>
        public static async Task<string> PostJsonAsync(Uri uri, HttpContent content)
        {
            string json = string.Empty;
            try
            {
                WakeClient();
                HttpResponseMessage response = await client.PostAsync(uri, content);
                // Without this check an error reply body would be returned as if it were data.
                response.EnsureSuccessStatusCode();

                json = await response.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                // AbsoluteUri shows the query string too, so query parameter values appear in the
                // exception message.
                throw new Exception($"Data request exception. {e.Message} - Request URL: {uri.AbsoluteUri}");
            }
            return json;
        }

        /// <summary>
        /// A task that executes a POST request to a full specified address, with a content classes as body.
        /// <returns>A Task with the raw JSON data as string.</returns>
        /// </summary>
        public static async Task<string> PostJsonAsync(string address, HttpContent content)
        {
            return await PostJsonAsync(URIBuilder.BuildURI(address), content);
        }

        /// <summary>
        /// A task that executes a POST request to a full specified address, with a string as JSON body.
        /// <returns>A Task with the raw JSON data as string.</returns>
        /// </summary>
        public static async Task<string> PostJsonAsync(string address, string jsonContent)
        {
            HttpContent content = HttpContentBuilder.CreateContent(jsonContent);
            return await PostJsonAsync(address, content);
        }

        /// <summary>
        /// A task that executes a POST request to a full specified address, with a string as JSON body.
        /// <returns>A Task with the raw JSON data as string.</returns>
        /// </summary>
        public static async Task<string> PostJsonAsync(Uri address, string jsonContent)
        {
            HttpContent content = HttpContentBuilder.CreateContent(jsonContent);
            return await PostJsonAsync(address, content);
        }

        private static HttpClient client;
        /// <summary>
        /// Lazy creation with a null check only; two first calls at the same moment can each create
        /// a client.
        /// </summary>
        private static void WakeClient()
        {
            if (client == null)
            {
                client = new HttpClient();
            }
        }
    }

    /// <summary>
    /// Builds a readable list of the endpoints declared by attributes in this assembly.
    /// </summary>
    public static class APICallerManagement
    {
        /// <summary>
        /// Rebuilt from scratch by RefreshEndpoints; it holds nothing between refreshes besides the
        /// last scan.
        /// </summary>
        private static List<RouteRecord> endpoints = new List<RouteRecord>();

        private class RouteRecord
        {
            public string Identifier { get
                {
                    return _identifier;
                } }
            public string RoutePath
            {
                get
                {
                    return _routePath;
                }
            }

            /// <summary>
            /// Never assigned after construction, so Identifier always returns an empty string.
            /// </summary>
            private string _identifier = "";
            public List<EndpointRecord> endpoints = new List<EndpointRecord>();
            public Type type = null;

            private string _routePath;

            public RouteRecord(string routePath, Type type)
            {
                _routePath = routePath;
                this.type = type;
            }
        }

        private class EndpointRecord
        {
            public EndpointAttribute Endpoint { get; private set; } = null;
            public EndpointDescriptionAttribute Description { get; private set; } = null;
            public EndpointParamAttribute[] EndpointParams { get; private set; } = null;

            public EndpointRecord(EndpointAttribute endpoint, EndpointDescriptionAttribute description, EndpointParamAttribute[] @params)
            {
                Endpoint = endpoint;
                Description = description;
                EndpointParams = @params;
            }
        }

        public static void RefreshEndpoints()
        {
            // Clearing first keeps repeated refreshes from listing each route twice.
            endpoints.Clear();
            //Find classes with EndpointRoute
            var routes = typeof(APICallerManagement).Assembly.GetTypes().Where(x => x.GetCustomAttributes<EndpointRouteAttribute>().Count() > 0).ToList();
            foreach(Type route in routes)
            {
                // EndpointRouteAttribute allows one per class, so the single lookup sees every
                // route the filter matched.
                EndpointRouteAttribute routeAttribute = route.GetCustomAttribute<EndpointRouteAttribute>();
                RouteRecord routeRecord = new RouteRecord(routeAttribute.Route, route);

                // GetMethods returns public methods only, so a non-public method with an Endpoint
                // attribute is not listed.
                var methods = route.GetMethods().Where(x => x.GetCustomAttributes<EndpointAttribute>().Count() > 0).ToList();
                foreach(var method in methods)
                {
                    EndpointAttribute endpoint = method.GetCustomAttribute<EndpointAttribute>();
                    // Null when a method has no description; GetEndpointList prints a fallback
                    // text for that case.
                    EndpointDescriptionAttribute description = method.GetCustomAttribute<EndpointDescriptionAttribute>();
                    // Never null: a method without parameter attributes yields an empty array,
                    // which keeps the Length check below safe.
                    EndpointParamAttribute[] endpointParams = method.GetCustomAttributes<EndpointParamAttribute>().ToArray();

                    EndpointRecord endpointRecord = new EndpointRecord(endpoint, description, endpointParams);
                    routeRecord.endpoints.Add(endpointRecord);
                }

                endpoints.Add(routeRecord);
            }
            
        }

        public static string GetEndpointList(bool all = true)
        {
            // Each call rescans the assembly by reflection, so the list always reflects the
            // current types.
            RefreshEndpoints();
            var record = new System.Text.StringBuilder();
            foreach (RouteRecord route in endpoints)
            {
                record.AppendLine(route.RoutePath + "/");
                foreach (EndpointRecord endpoint in route.endpoints)
                {
                    record.AppendLine($"\t{endpoint.Endpoint.EndpointName} [{endpoint.Endpoint.EndpointType}]");

                    // With all set to false only route paths and endpoint names with their type
                    // are printed.
                    if (all)
                    {
                        if (endpoint.Description != null)
                            record.AppendLine($"\t\t{endpoint.Description.Description}");
                        else
                            record.AppendLine($"\t\t{"No description available"}");

                        if (endpoint.EndpointParams.Length > 0)
                        {
                            record.AppendLine($"\t\tParams:");

                            foreach (EndpointParamAttribute param in endpoint.EndpointParams)
                            {
                                record.AppendLine($"\t\t{param.Name} {param.Type} [{param.Carrier}]");
                                record.AppendLine($"\t\t\t{param.Description}");
                            }
                        }
                    }

                    record.AppendLine();
                }
            }

            return record.ToString();
        }

        /// <summary>
        /// Client library version, separate from the version the service reports.
        /// </summary>
        public const string API_Version = "0.1.0";
    }
}
