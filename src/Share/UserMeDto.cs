using System.Collections.Generic;


namespace Saas.Draveza.OAuth2.Share
{
    /// <summary>
    /// Newtonsoft.Json fills this from the oauth2/user/me response, and the property names match
    /// its JSON keys. Fields absent from the response stay null, lists included, so check groups,
    /// roleIds and limitResources before iterating. Members typed as object keep whatever JSON
    /// value arrives, whether a primitive or a token tree.
    /// </summary>
    public class UserMeDto
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string userId { get; set; }

        /// <summary>
        /// 用户编号
        /// </summary>
        public string userCode { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string userAccount { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string password { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public object avatars { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public string sex { get; set; }

        /// <summary>
        /// 移动电话
        /// </summary>
        public string mobile { get; set; }

        /// <summary>
        /// 固定电话
        /// </summary>
        public string telephone { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// 身份证号码
        /// </summary>
        public string idCardNumber { get; set; }

        /// <summary>
        /// 会话Id
        /// </summary>
        public object sessionId { get; set; }

        /// <summary>
        /// 认证方式(password-账号密码，other-其它方式)
        /// </summary>
        public string authType { get; set; }

        /// <summary>
        /// 终端类型(1-web端，2-android，3-ios)
        /// </summary>
        public string terminalType { get; set; }



        /// <summary>
        /// 客户端类型（1-浏览器，2-app）
        /// </summary>
        public string clientType { get; set; }

        /// <summary>
        /// 客户端IP地址
        /// </summary>
        public string clientIp { get; set; }

        /// <summary>
        /// 登录时间
        /// </summary>
        public object loginTime { get; set; }

        /// <summary>
        /// 语言
        /// </summary>
        public object localeLng { get; set; }

        /// <summary>
        /// 地区
        /// </summary>
        public object localeCountry { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public string groupId { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string groupName { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public string rootGroupId { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string rootGroupName { get; set; }

        /// <summary>
        /// 职务ID
        /// </summary>
        public string postId { get; set; }

        /// <summary>
        /// 职务编号
        /// </summary>
        public string postCode { get; set; }

        /// <summary>
        /// 职务名称
        /// </summary>
        public string postName { get; set; }

        /// <summary>
        /// 部门单位列表
        /// </summary>
        public List<Group> groups { get; set; }

        /// <summary>
        /// 角色ID列表
        /// </summary>
        public List<string> roleIds { get; set; }

        /// <summary>
        /// 资源列表
        /// </summary>
        public List<string> limitResources { get; set; }

        /// <summary>
        /// These stay null unless the response carries tenantId and tenantDomain.
        /// </summary>
        public string tenantId { get; set; }

        public string tenantDomain { get; set; }
    }

    /// <summary>
    /// 部门单位列表
    /// </summary>
    public class Group
    {
        /// <summary>
        /// One entry per item in the groups array. The field names mirror the top-level groupId
        /// through postName, plus major.
        /// </summary>
        public string groupId { get; set; }
        public string groupName { get; set; }
        public string rootGroupId { get; set; }
        public string rootGroupName { get; set; }
        public string postId { get; set; }
        public string postCode { get; set; }
        public string postName { get; set; }
        public string major { get; set; }
    }
}
