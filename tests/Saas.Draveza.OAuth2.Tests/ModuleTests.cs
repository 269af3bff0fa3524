/*
 * Checks that SaasDravezaAuthorizeModule, booted under a host module, copies configuration into
 * SaasDravezaAuthorizeOptions and registers DravezaAuthorizeService for IDravezaAuthorizeService.
 * Boot is shared with SignInTests, which use it to get a service aimed at a chosen server.
 */
using System.Collections.Generic;
using Abp;
using Abp.Dependency;
using Abp.Modules;
using Castle.MicroKernel.Registration;
using Microsoft.Extensions.Configuration;
using Saas.Draveza.OAuth2.Services;
using Xunit;

namespace Saas.Draveza.OAuth2.Tests
{
    /// <summary>
    /// Empty on purpose: its DependsOn is what makes Create&lt;TestHostModule&gt; initialize
    /// SaasDravezaAuthorizeModule.
    /// </summary>
    [DependsOn(typeof(SaasDravezaAuthorizeModule))]
    public class TestHostModule : AbpModule
    {
    }

    public class ModuleTests
    {
        /// <summary>
        /// Boots the module as a host application does: its IConfiguration goes into the
        /// bootstrapper's IocManager before Initialize. Each boot gets its own container.
        /// </summary>
        public static AbpBootstrapper Boot(string clientId, string clientSecret, string endpoint)
        {
            // Keys live under Draveza:Oauth2; the endpoint is host:port without a scheme, as in
            // "auth.example:8443".
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Draveza:Oauth2:ClientId"] = clientId,
                ["Draveza:Oauth2:ClientSecret"] = clientSecret,
                ["Draveza:Oauth2:Endpoint"] = endpoint
            }).Build();
            // A fresh IocManager keeps each test's IConfiguration registration from meeting
            // another's in a shared container.
            var bootstrapper = AbpBootstrapper.Create<TestHostModule>(o => o.IocManager = new IocManager());
            bootstrapper.IocManager.IocContainer.Register(Component.For<IConfiguration>().Instance(configuration));
            bootstrapper.Initialize();
            return bootstrapper;
        }

        [Fact]
        public void Startup_copies_settings_into_options_and_registers_service()
        {
            using var bootstrapper = Boot("client-1", "secret-1", "auth.example:8443");

            var options = bootstrapper.IocManager.Resolve<SaasDravezaAuthorizeOptions>();
            Assert.Equal("client-1", options.ClientId);
            Assert.Equal("secret-1", options.ClientSecret);
            Assert.Equal("auth.example:8443", options.Endpoint);
            Assert.IsType<DravezaAuthorizeService>(bootstrapper.IocManager.Resolve<IDravezaAuthorizeService>());
        }

        [Fact]
        public void Startup_keeps_the_AppSettings_values_for_keys_missing_from_configuration()
        {
            // All three values are null here, and the test expects options to hold app-client,
            // app-secret and app.example:8443 instead.
            using var bootstrapper = Boot(null, null, null);

            var options = bootstrapper.IocManager.Resolve<SaasDravezaAuthorizeOptions>();
            Assert.Equal("app-client", options.ClientId);
            Assert.Equal("app-secret", options.ClientSecret);
            Assert.Equal("app.example:8443", options.Endpoint);
        }
    }
}
