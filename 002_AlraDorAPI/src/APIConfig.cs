/*
 * Holds the base host that endpoint wrappers prefix to their paths; ChangeURL replaces it for
 * later requests.
 */
namespace AlraDor.API
{
    public static class APIConfig
    {
        public static string APIURL { get; private set; } = "api.remote-service.example";
        public static void ChangeURL(string newURL)
        {
            APIURL = newURL;
        }
    }
}
