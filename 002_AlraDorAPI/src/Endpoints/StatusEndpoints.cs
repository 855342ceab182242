/*
 * Exposes a single status check: a GET to the status path under APIConfig.APIURL. APICaller adds
 * the scheme and deserializes the reply into a VelmelioStatusResult.
 */
using System.Threading.Tasks;

namespace AlraDor.API.Endpoints
{
    [EndpointRoute("status")]
    public static class StatusEndpoints
    {
        /// <summary>
        /// Checks the status of the Velmelio API.
        /// </summary>
        [Endpoint("checkStatus", Returns = typeof(VelmelioStatusResult), EndpointType = EndpointType.GET)]
        [EndpointDescription("Check the status of the Velmelio API")]
        public static async Task<VelmelioStatusResult> CheckStatus()
        {
            return await APICaller.RequestDataGet<VelmelioStatusResult>(APIConfig.APIURL + "/status/checkstatus");
        }
    }
}
