using Saas.Draveza.OAuth2.Share;
using System.Threading.Tasks;


namespace Saas.Draveza.OAuth2.Services
{
    /// <summary>
    /// Draveza 认证服务定义
    /// </summary>
    public interface IDravezaAuthorizeService
    {
        /// <summary>
        /// Caih认证之获取用户信息
        /// </summary>
        /// <param name="serviceKey">一级域名(需要定制在接口提供商定制),私有化部署,该参数可忽略</param>
        Task<UserMeDto> Authorize(string code, string serviceKey = null);

        /// <summary>
        /// 获取用户数据
        /// </summary>
        Task<UserMeDto> GetUserDataAsync(string accessToken);

        /// <summary>
        /// 获取访问令牌
        /// </summary>
        Task<OauthTokenDto> AccessTokenAsync(string code);


        /// <summary>
        /// 刷新令牌
        /// </summary>
        /// <param name="refToken">refresh_token</param>
        Task<OauthTokenDto> RefreshTokenAsync(string refToken);
    }
}
