using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AlraDor.API
{
    /// <summary>
    /// Validates and builds a URI that can be used for HTTP requests.
    /// </summary>
    public static class URIBuilder
    {
        /// <summary>
        /// Builds a URI from an address.
        /// </summary>
        public static System.Uri BuildURI(string address)
        {
            address = ValidateURI(address);
            return new System.Uri(address);
        }

        /// <summary>
        /// Builds a URI from a baseAddress, and applies the parameters.
        /// </summary>
        public static System.Uri BuildURI(string baseAddress, Dictionary<string, object> @params)
        {
            // With no parameters the plain address is returned, so no trailing "?" appears.
            if(@params.Count == 0)
                return BuildURI(baseAddress);
            
            baseAddress = ValidateURI(baseAddress);

            StringBuilder builder = new StringBuilder();
            builder.Append(baseAddress);

            // ElementAt on Keys follows the dictionary's enumeration order; e.g. {a=1,b=2} gives
            // "?a=1&b=2".
            string key = @params.Keys.ElementAt(0);
            // A null value throws here; keys and values are not URL encoded.
            builder.Append("?" + key + "=" + @params[key].ToString());

            for (int i = 1; i < @params.Count; i++)
            {
                key = @params.Keys.ElementAt(i);
                builder.Append("&" + key + "=" + @params[key].ToString());
            }

            return new System.Uri(builder.ToString());
        }

        private static string ValidateURI(string address)
        {
            //Validate Address
            address = address.Trim();
            if (!address.StartsWith("https://"))
                address = "https://" + address;

            return address;
        }
    }
}
