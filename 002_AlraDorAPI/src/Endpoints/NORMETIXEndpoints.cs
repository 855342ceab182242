using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlraDor.API.Endpoints
{
    [EndpointRoute("normetix")]
    public static class NORMETIXEndpoints
    {
        /// <summary>
        /// Gets the current version of NORMETIX from the Velmelio API.
        /// </summary>
        [Endpoint("getVersion", Returns = typeof(NORMETIXGetVersionResult), EndpointType = EndpointType.GET)]
        [EndpointDescription("Returns current version of NORMETIX.")]
        public static async Task<NORMETIXGetVersionResult> GetVersion()
        {
            // There are no parameters, so URIBuilder adds only the scheme before the GET.
            return await APICaller.RequestDataGet<NORMETIXGetVersionResult>(APIConfig.APIURL + "/normetix/getversion");
        }

        /// <summary>
        /// Returns is if the given version is up to date, and other version information.
        /// </summary>
        [Endpoint("checkVersion", Returns = typeof(NORMETIXCheckVersionResult), EndpointType = EndpointType.GET)]
        [EndpointDescription("Compares version provided by client. Server will return if they match.")]
        [EndpointParam("clientVersion", typeof(string), Carrier = EndpointParamCarrierType.QueryString, Description = "Version which will be compared against server version.")]
        public static async Task<NORMETIXCheckVersionResult> CheckVersion(string clientVersion)
        {
            // The value is appended through ToString as the only query pair, so for "1.0" the
            // request ends in "/normetix/checkVersion?clientVersion=1.0".
            var @params = new Dictionary<string, object>();
            @params.Add("clientVersion", clientVersion);
            return await APICaller.RequestDataGet<NORMETIXCheckVersionResult>(APIConfig.APIURL + "/normetix/checkVersion", @params);
        }

        /// <summary>
        /// Sets the current version of NORMETIX on the server, and returns the new and old version.
        /// </summary>
        [Endpoint("setVersion", Returns = typeof(NORMETIXSetVersionResult), EndpointType = EndpointType.POST)]
        [EndpointDescription("Client can change current version of NORMETIX. This version will be considered as latest one.")]
        [EndpointParam("newVersion", typeof(string), Carrier = EndpointParamCarrierType.QueryString, Description = "New server version.")]
        [EndpointParam("password", typeof(string), Carrier = EndpointParamCarrierType.Body, Description = "Authorization password.")]
        public static async Task<NORMETIXSetVersionResult> SetVersion(string newVersion, string password)
        {
            var @params = new Dictionary<string, object>();

            // The new version travels in the query string and the password in the JSON body, which
            // matches the EndpointParam carriers declared above.
            @params.Add("newVersion", newVersion);

            NORMETIXSetVersionCarrier carrier = new NORMETIXSetVersionCarrier(password);
            // RequestDataPost serializes the carrier, builds the URI with the query and posts it
            // as UTF-8 JSON. Any failure surfaces as an exception that carries the request URL.
            return await APICaller.RequestDataPost<NORMETIXSetVersionResult, NORMETIXSetVersionCarrier>($"{ APIConfig.APIURL }/normetix/setversion", carrier, @params);
        }
    }
}
