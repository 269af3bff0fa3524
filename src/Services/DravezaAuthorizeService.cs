/*
 * Runs an authorization-code exchange against the host in SaasDravezaAuthorizeOptions.Endpoint.
 * Authorize trades a code for a token through AccessTokenAsync, then fetches the user profile
 * through GetUserDataAsync with that token as a bearer header. RefreshTokenAsync posts a refresh
 * token to get a new token set. Every request goes over https through one shared HttpClient, and
 * each failure surfaces as a plain Exception whose message names the step.
 */
using Abp.Dependency;
using Newtonsoft.Json;
using Saas.Draveza.OAuth2.Share;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;


namespace Saas.Draveza.OAuth2.Services
{
    /// <summary>
    /// Caih认证
    /// </summary>
    public class DravezaAuthorizeService : IDravezaAuthorizeService, ISingletonDependency
    {
        /// <summary>
        /// A single instance lives as long as the singleton, so all calls share its connections and
        /// its ten-second timeout.
        /// </summary>
        private readonly HttpClient _httpClient;
        protected readonly SaasDravezaAuthorizeOptions _authorizeOptions;

        //请求接口地址参数与返回模型

        protected const string get_user_data = "oauth2/user/me";
        protected const string access_token = "oauth2/token";
        protected const string refresh_token = "oauth2/refreshToken";

        /// <summary>
        /// These are read on every call rather than cached, so changes made to the options
        /// singleton later still reach subsequent requests.
        /// </summary>
        protected virtual string ClientId => _authorizeOptions.ClientId;
        protected virtual string ClientSecret => _authorizeOptions.ClientSecret;
        protected virtual string Endpoint => _authorizeOptions.Endpoint;

        public DravezaAuthorizeService(SaasDravezaAuthorizeOptions authorizeOptions)
        {
            _httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _authorizeOptions = authorizeOptions;
        }

        /// <summary>
        /// A token response with a non-blank error field counts as a failure even though its HTTP
        /// status was success. Otherwise its access_token goes straight into the profile request.
        /// </summary>
        public async Task<UserMeDto> Authorize(string code, string serviceKey = null)
        {
            var tokenData = await AccessTokenAsync(code);

            if (!string.IsNullOrWhiteSpace(tokenData.error))
            {
                throw new Exception($"Caih登录失败,错误代码:{tokenData.error}\n\t详情:{tokenData.error_description}");
            }
            return await GetUserDataAsync(tokenData.access_token);
        }

        public async Task<UserMeDto> GetUserDataAsync(string accessToken)
        {
            string url = $"https://{Endpoint}/{get_user_data}";
            var httpRequest = new HttpRequestMessage(HttpMethod.Get, url);
            httpRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

            try
            {
                // HttpClient reports its own timeout as a TaskCanceledException whose inner
                // exception can be a TimeoutException. The two filters below use that inner
                // exception to separate a timeout from other cancellation.
                var response = await _httpClient.SendAsync(httpRequest);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<UserMeDto>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    // The general handler below catches this too, so the caller receives it
                    // rewrapped under the generic prefix.
                    throw new Exception("Caih认证 获取用户信息发生错误,请重试!");
                }

            }
            catch (TaskCanceledException ex) when (!(ex.InnerException is TimeoutException))
            {
                throw new Exception("Caih认证 获取用户信息 请求被取消。");
            }
            catch (TaskCanceledException) 
            {
                throw new Exception("Caih认证 获取用户信息 请求超时。");
            }
            catch (Exception ex)
            {
                throw new Exception($"Caih认证请求 发生错误：{ex.Message}");
            }
        }

        /// <summary>
        /// Posts the code as form-urlencoded fields together with the client credentials and
        /// grant_type authorization_code. A success-status body is deserialized as is, so a
        /// provider error inside it reaches Authorize through the error fields.
        /// </summary>
        public async Task<OauthTokenDto> AccessTokenAsync(string code)
        {
            var formFields = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("client_id",ClientId),
                new KeyValuePair<string, string>("client_secret",ClientSecret),
                new KeyValuePair<string, string>("grant_type","authorization_code"),
                new KeyValuePair<string, string>("code",code)
            };
            try
            {
                var content = new FormUrlEncodedContent(formFields);

                var response = await _httpClient.PostAsync($"https://{Endpoint}/{access_token}", content);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<OauthTokenDto>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    throw new Exception("Caih认证获取访问令牌请求发生错误,请重试!");
                }

            }
            catch (TaskCanceledException ex) when (!(ex.InnerException is TimeoutException))
            {
                throw new Exception("Caih认证 获取访问令牌 请求被取消。");
            }
            catch (TaskCanceledException)
            {
                throw new Exception("Caih认证 获取访问令牌 请求超时。");
            }
            catch (Exception ex)
            {
                throw new Exception($"Caih认证请求 获取访问令牌 发生错误：{ex.Message}");
            }
        }

        /// <summary>
        /// Builds the same request as AccessTokenAsync but with grant_type refresh_token, posted to
        /// the refresh path. The token set is returned without checking its error fields.
        /// </summary>
        public async Task<OauthTokenDto> RefreshTokenAsync(string refToken)
        {
            var content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("client_id",ClientId),
                new KeyValuePair<string, string>("client_secret",ClientSecret),
                new KeyValuePair<string, string>("grant_type","refresh_token"),
                new KeyValuePair<string, string>("refresh_token",refToken)
            });

            try
            {
                var response = await _httpClient.PostAsync($"https://{Endpoint}/{refresh_token}", content);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<OauthTokenDto>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    throw new Exception("Draveza 刷新令牌请求发生错误,请重试!");
                }

            }
            catch (TaskCanceledException ex) when (!(ex.InnerException is TimeoutException))
            {
                throw new Exception("Caih认证 刷新令牌 请求被取消。");
            }
            catch (TaskCanceledException)
            {
                throw new Exception("Caih认证 刷新令牌 请求超时。");
            }
            catch (Exception ex)
            {
                throw new Exception($"Caih认证请求 刷新令牌 发生错误：{ex.Message}");
            }

        }
    }
}
