/*
 * Checks the client API calls against an in-process BackendServer: each test starts the server at
 * its shared address, points APIConfig there, calls the endpoint helpers and inspects their typed
 * results. Tests set the static BackendServer.Version themselves, so none depends on what another
 * left behind, and the Engine collection keeps them from running alongside the other classes in
 * it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AlraDor.API;
using AlraDor.API.Endpoints;
using Backend;
using Xunit;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class ApiTests
    {
        static readonly string Url = BackendServer.Address;

        public ApiTests()
        {
            // Runs before every test, since xUnit builds a new instance for each one.
            BackendServer.Start(Url);
            APIConfig.ChangeURL(Url);
        }

        [Fact]
        public async Task StatusIsFunctional()
        {
            VelmelioStatusResult status = await StatusEndpoints.CheckStatus();
            Assert.True(status.functional);
        }

        [Fact]
        public async Task CheckVersionComparesClientWithServer()
        {
            BackendServer.Version = "2.0.0";
            NORMETIXCheckVersionResult current = await NORMETIXEndpoints.CheckVersion("2.0.0");
            // With the server at 2.0.0, a 1.9.0 client is not up to date, and the result echoes
            // both versions.
            NORMETIXCheckVersionResult old = await NORMETIXEndpoints.CheckVersion("1.9.0");
            Assert.True(current.isUpToDate);
            Assert.False(old.isUpToDate);
            Assert.Equal("2.0.0", old.serverVersion);
            Assert.Equal("1.9.0", old.clientVersion);
        }

        [Fact]
        public async Task SetVersionNeedsThePassword()
        {
            BackendServer.Version = "1.0.0";
            // Prefixing the real password guarantees a mismatch; the version must then still read
            // 1.0.0.
            NORMETIXSetVersionResult refused = await NORMETIXEndpoints.SetVersion("9.9.9", "wrong" + BackendServer.Password);
            Assert.False(refused.successful);
            Assert.Equal("1.0.0", (await NORMETIXEndpoints.GetVersion()).serverVersion);

            NORMETIXSetVersionResult set = await NORMETIXEndpoints.SetVersion("1.1.0", BackendServer.Password);
            Assert.True(set.successful);
            Assert.Equal("1.0.0", set.oldVersion);
            Assert.Equal("1.1.0", (await NORMETIXEndpoints.GetVersion()).serverVersion);
        }

        [Fact]
        public void EndpointListNamesRoutesAndParams()
        {
            string list = APICallerManagement.GetEndpointList();
            Assert.Contains("status/", list);
            Assert.Contains("checkStatus [GET]", list);
            Assert.Contains("setVersion [POST]", list);
            Assert.Contains("password System.String [Body]", list);
            // With false the list leaves out the parameter sections.
            Assert.DoesNotContain("Params:", APICallerManagement.GetEndpointList(false));
        }

        [Fact]
        public async Task UnreachableServerThrowsWithTheUrl()
        {
            // Binding to port 0 on the host part of Url lets the OS pick a free port, which is
            // expected to refuse connections once the listener stops; Url is taken as host:port
            // with no scheme, since IPAddress.Parse gets that text.
            var probe = new TcpListener(IPAddress.Parse(Url.Substring(0, Url.LastIndexOf(':'))), 0);
            probe.Start();
            string closed = Url.Substring(0, Url.LastIndexOf(':') + 1) + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Exception e = await Assert.ThrowsAsync<Exception>(() => APICaller.RequestDataGet<VelmelioStatusResult>(closed + "/status/checkstatus"));
            Assert.Contains("Request URL: https://" + closed + "/status/checkstatus", e.Message);
        }
    }
}
