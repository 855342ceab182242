using AlraDor.API;
using Xunit;

namespace AlraDor.Tests
{
    public class ApiTests
    {
        [Fact]
        public void EndpointListNamesTheRoutes()
        {
            string list = APICallerManagement.GetEndpointList();
            Assert.Contains("checkVersion", list);
        }
    }
}
