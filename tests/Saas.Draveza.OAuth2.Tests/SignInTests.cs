/*
 * Runs the service end to end against the OAuth2 server from StandIn.Build, hosted in this process
 * over HTTPS. One server serves the whole class, while each test boots its own container through
 * ModuleTests.Boot and frees it in Dispose. The success tests check profiles looked up by
 * authorization code. The error tests show two behaviours. Authorize, GetUserDataAsync and failed
 * connections throw an Exception with a prefixed message. A refused token or refresh request
 * instead comes back with the error field set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Microsoft.AspNetCore.Builder;
using OAuth2Server;
using Saas.Draveza.OAuth2.Services;
using Xunit;

namespace Saas.Draveza.OAuth2.Tests
{
    /// <summary>
    /// Starts the stub authorization server in this process on a free localhost port.
    /// </summary>
    public class StandInFixture : IAsyncLifetime
    {
        /// <summary>
        /// The "--Port=0" argument overrides the configured port so Kestrel picks a free one; the
        /// server is built here but only listens after InitializeAsync.
        /// </summary>
        public WebApplication Server { get; } = StandIn.Build(new[] { "--Port=0" });

        public string Endpoint => "localhost:" + new Uri(Server.Urls.First()).Port;

        public Task InitializeAsync() => Server.StartAsync();

        public Task DisposeAsync() => Server.DisposeAsync().AsTask();
    }

    public class SignInTests : IClassFixture<StandInFixture>, IDisposable
    {
        private readonly StandInFixture _server;
        /// <summary>
        /// xUnit makes a new SignInTests per test, so this holds that test's container, or null if
        /// Service was never called.
        /// </summary>
        private AbpBootstrapper _bootstrapper;

        public SignInTests(StandInFixture server)
        {
            _server = server;
        }

        private IDravezaAuthorizeService Service(string clientSecret = null, string endpoint = null)
        {
            // ClientId always comes from the server's settings; a secret or endpoint can be
            // overridden to provoke invalid_client or a connection failure.
            _bootstrapper = ModuleTests.Boot(_server.Server.Configuration["ClientId"],
                clientSecret ?? _server.Server.Configuration["ClientSecret"], endpoint ?? _server.Endpoint);
            return _bootstrapper.IocManager.Resolve<IDravezaAuthorizeService>();
        }

        public void Dispose() => _bootstrapper?.Dispose();

        [Fact]
        public async Task Authorize_returns_the_profile_of_the_code()
        {
            var user = await Service().Authorize("code-alice");

            Assert.Equal("alice", user.userAccount);
            Assert.Equal(new[] { "Finance", "Audit" }, user.groups.Select(g => g.groupName));
            Assert.Equal(new[] { "r-admin", "r-finance" }, user.roleIds);
        }

        [Fact]
        public async Task AccessTokenAsync_returns_a_token_pair()
        {
            var token = await Service().AccessTokenAsync("code-bob");

            Assert.Null(token.error);
            Assert.False(string.IsNullOrEmpty(token.access_token));
            Assert.False(string.IsNullOrEmpty(token.refresh_token));
        }

        [Fact]
        public async Task GetUserDataAsync_returns_the_profile_of_the_access_token()
        {
            var service = Service();
            // Tokens live in the server's memory, so this access token works only against the same
            // running server.
            var token = await service.AccessTokenAsync("code-bob");

            var user = await service.GetUserDataAsync(token.access_token);

            Assert.Equal("u-1002", user.userId);
            Assert.Equal("bob-corp", user.tenantDomain);
            Assert.Equal(new[] { "orders" }, user.limitResources);
        }

        [Fact]
        public async Task RefreshTokenAsync_returns_a_new_pair_that_serves_the_profile()
        {
            var service = Service();
            var token = await service.AccessTokenAsync("code-bob");

            // The server removes a refresh token when it is used, so the same token refreshed
            // twice gets invalid_grant the second time.
            var refreshed = await service.RefreshTokenAsync(token.refresh_token);

            Assert.Null(refreshed.error);
            Assert.NotEqual(token.access_token, refreshed.access_token);
            Assert.Equal("bob", (await service.GetUserDataAsync(refreshed.access_token)).userAccount);
        }

        // Error paths

        [Fact]
        public async Task Authorize_with_an_unknown_code_throws_the_server_error_code()
        {
            // The server answers an unknown code with a 200 reply carrying error invalid_grant;
            // Authorize turns that into an exception whose message ends with the error code.
            var ex = await Assert.ThrowsAsync<Exception>(() => Service().Authorize("no-such-code"));

            Assert.StartsWith("Caih登录失败,错误代码:invalid_grant", ex.Message);
        }

        [Fact]
        public async Task AccessTokenAsync_with_a_wrong_secret_returns_the_error()
        {
            // Unlike Authorize, a refused token request does not throw; the error comes back in
            // the result and access_token stays null.
            var token = await Service(clientSecret: "wrong").AccessTokenAsync("code-alice");

            Assert.Equal("invalid_client", token.error);
            Assert.Null(token.access_token);
        }

        [Fact]
        public async Task GetUserDataAsync_with_an_unknown_token_throws_the_wrapped_message()
        {
            // An unknown bearer token gets 401 from the server, and the thrown message is fixed
            // text without any server error code.
            var ex = await Assert.ThrowsAsync<Exception>(() => Service().GetUserDataAsync("no-such-token"));

            Assert.Equal("Caih认证请求 发生错误：Caih认证 获取用户信息发生错误,请重试!", ex.Message);
        }

        [Fact]
        public async Task RefreshTokenAsync_with_an_unknown_token_returns_the_error()
        {
            var token = await Service().RefreshTokenAsync("no-such-token");

            Assert.Equal("invalid_grant", token.error);
        }

        [Fact]
        public async Task Calls_to_an_endpoint_where_nothing_listens_throw_the_wrapped_message()
        {
            // Nothing listens on port 1, so both calls fail to connect and throw, each with its
            // own message prefix.
            var service = Service(endpoint: "localhost:1");

            var token = await Assert.ThrowsAsync<Exception>(() => service.AccessTokenAsync("code-alice"));
            var refresh = await Assert.ThrowsAsync<Exception>(() => service.RefreshTokenAsync("any"));

            Assert.StartsWith("Caih认证请求 获取访问令牌 发生错误：", token.Message);
            Assert.StartsWith("Caih认证请求 刷新令牌 发生错误：", refresh.Message);
        }
    }
}
