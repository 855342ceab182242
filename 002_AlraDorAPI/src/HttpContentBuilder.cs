/*
 * Wraps a JSON string as a UTF-8 body typed application/json for APICaller's string-based POST
 * overloads.
 */
using System.Net.Http;
using System.Text;

namespace AlraDor.API
{
    public static class HttpContentBuilder
    {
        public static HttpContent CreateContent(string json)
        {
            //Specify encoding and content type
            return new StringContent(json, Encoding.UTF8, "application/json");
        }
    }
}
