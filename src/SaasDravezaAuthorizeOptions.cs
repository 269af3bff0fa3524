/*
 * Holds one shared set of client credentials and endpoint host for the authorize service. The
 * constructor seeds them from AppSettings keys named by the internal constants, using an empty
 * string when a key is absent, and the module's PostInitialize may later overwrite them from
 * IConfiguration. The default getters are virtual, so a subclass can supply other defaults.
 */
using Abp.Configuration.Startup;
using Abp.Dependency;
using System.Configuration;


namespace Saas.Draveza.OAuth2
{
    public class SaasDravezaAuthorizeOptions : ISingletonDependency
    {
        public const string Provider = "Draveza";
        /// <summary>
        /// AppSettings reads these dotted keys exactly as written; the module converts the dots to
        /// colons only for IConfiguration.
        /// </summary>
        internal const string Oauth2ClientId = "Draveza.Oauth2.ClientId";
        internal const string Oauth2ClientSecret = "Draveza.Oauth2.ClientSecret";
        internal const string Oauth2Endpoint = "Draveza.Oauth2.Endpoint";

        /// <summary>
        /// Reference to the <see cref="IAbpStartupConfiguration"/>.
        /// </summary>
        public IAbpStartupConfiguration AbpStartupConfiguration { get; }
        public SaasDravezaAuthorizeOptions(IAbpStartupConfiguration abpStartupConfiguration)
        {
            AbpStartupConfiguration = abpStartupConfiguration;
            // Each getter falls back to an empty string, so none of the three properties is null
            // once construction finishes.
            ClientId = GetDefaultAccessKeyId();
            ClientSecret = GetDefaultAccessKeySecret();
            Endpoint = GetDefaultEndpoint();
        }


        /// <summary>
        /// 默认 Endpoint 服务地址参数
        /// </summary>
        protected virtual string GetDefaultEndpoint()
        {
            return ConfigurationManager.AppSettings[Oauth2Endpoint] ?? "";
        }

        /// <summary>
        /// 默认 ClientSecret 密钥参数
        /// </summary>
        protected virtual string GetDefaultAccessKeySecret()
        {
            return ConfigurationManager.AppSettings[Oauth2ClientSecret] ?? "";
        }

        /// <summary>
        /// 默认 ClientId 授权客户端
        /// </summary>
        protected virtual string GetDefaultAccessKeyId()
        {
            return ConfigurationManager.AppSettings[Oauth2ClientId] ?? "";
        }

        public virtual string ClientId { get; set; }
        public virtual string ClientSecret { get; set; }
        public virtual string Endpoint { get; set; }
    }
}
