/*
 * Body object for version changes; its password field becomes the POST's serialized JSON.
 */
using System;

namespace AlraDor.API.Endpoints
{
    [Serializable]
    public class NORMETIXSetVersionCarrier
    {
        public string password;

        public NORMETIXSetVersionCarrier(string password)
        {
            this.password = password;
        }
    }
}
