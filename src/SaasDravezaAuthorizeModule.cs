/*
 * Registers this assembly's classes by convention in Initialize, then in PostInitialize overwrites
 * the singleton options' ClientId, ClientSecret and Endpoint with IConfiguration values wherever a
 * key exists. Because the options constructor already read AppSettings, IConfiguration takes
 * precedence over AppSettings, which takes precedence over the empty-string fallback.
 */
using Abp.Dependency;
using Abp.Modules;
using Microsoft.Extensions.Configuration;
using System.Reflection;

namespace Saas.Draveza.OAuth2
{
    [DependsOn(typeof(SaasModule))]
    public class SaasDravezaAuthorizeModule : AbpModule
    {
        protected readonly IConfiguration _appConfiguration;


        public SaasDravezaAuthorizeModule(IConfiguration configuration)
        {
            _appConfiguration = configuration;
        }

        public override void Initialize()
        {
            // This must run before PostInitialize resolves SaasDravezaAuthorizeOptions, because
            // that type is registered here as a singleton.
            IocManager.RegisterAssemblyByConvention(Assembly.GetExecutingAssembly());
        }

        public override void PostInitialize()
        {
            var options = IocManager.Resolve<SaasDravezaAuthorizeOptions>();

            // Colons turn "Draveza.Oauth2.ClientId" into the section path
            // "Draveza:Oauth2:ClientId". A missing key keeps the constructor's default.
            options.ClientId = _appConfiguration[SaasDravezaAuthorizeOptions.Oauth2ClientId.Replace(".", ":")] ?? options.ClientId;
            options.ClientSecret = _appConfiguration[SaasDravezaAuthorizeOptions.Oauth2ClientSecret.Replace(".", ":")] ?? options.ClientSecret;
            options.Endpoint = _appConfiguration[SaasDravezaAuthorizeOptions.Oauth2Endpoint.Replace(".", ":")] ?? options.Endpoint;
        }
    }
}
