using Abp.Modules;

namespace Saas
{
    /// <summary>
    /// The Saas base module that Saas.Draveza.OAuth2's module depends on.
    /// </summary>
    public class SaasModule : AbpModule
    {
    }
}
