/*
 * Tests ServiceApi against an in-memory handler that counts logins and refuses a set number of
 * requests with an empty 401. The same HttpClient is used for authentication and for calls, so
 * every login and every refusal goes through the counters.
 */
using System.Net;
using Newtonsoft.Json.Linq;
using security_gear_lib_api.src.Api;
using security_gear_lib_api.src.Services.Authentication;
using Xunit;

namespace tests;

/// <summary>
/// Put in the shared collection only so it never runs in parallel with the other tests.
/// </summary>
[Collection("program")]
public class ServiceApiTests
{
    /// <summary>A server that hands out tokens and refuses the given number of requests with an empty 401.</summary>
    private class Server : HttpMessageHandler
    {
        /// <summary>
        /// Refusals is read and then lowered on each request that is not a login. Set to 1, the
        /// first request is refused and the next one succeeds.
        /// </summary>
        public int Refusals, Logins;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Login requests always succeed with a token and are counted apart from refusals.
            if (request.RequestUri!.AbsolutePath.EndsWith("/v1/autenticacao"))
            {
                Logins++;
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"token\":\"t\"}") });
            }
            return Task.FromResult(Refusals-- > 0
                ? new HttpResponseMessage(HttpStatusCode.Unauthorized) { Content = new StringContent("") }
                : new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"ok\":1}") });
        }
    }

    [Fact]
    public async Task An_empty_401_renews_the_token_and_resends_also_after_the_retries_ran_out()
    {
        var server = new Server();
        var http = new HttpClient(server);
        var api = new ServiceApi(new AuthenticationService(http), http);

        // int.MaxValue keeps every request refused, so SendAsync must give up with an exception.
        server.Refusals = int.MaxValue;
        await Assert.ThrowsAsync<Exception>(() => api.SendAsync<JObject>(HttpMethod.Get, "/v1/equipamentos"));
        // More than 4 logins shows the token was renewed between attempts.
        Assert.True(server.Logins > 4, $"{server.Logins} logins");

        // The same api instance, after running out of retries, must still recover: one refusal, a
        // renewal, then success.
        server.Refusals = 1;
        var answer = await api.SendAsync<JObject>(HttpMethod.Get, "/v1/equipamentos");
        Assert.Equal(1, (int)answer["ok"]!);
    }
}
