using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace CYDAREL.North.BaseCore.Entity
{
    /// <summary>
    /// 订阅信息
    /// </summary>
    [Table("northsubscription")]
    public class NorthSubscription
    {
        /// <summary>
        /// 编号
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// 订阅名称
        /// </summary>
        public string SubscriptionName { get; set; }

        /// <summary>
        /// 服务Id
        /// </summary>
        public int AppId { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public string TerminalTypeIds { get; set; }

        /// <summary>
        /// 产品类型名称
        /// </summary>
        public string TerminalTypeNames { get; set; }

        /// <summary>
        /// 接收协议类型（0：http，1：kafka，2：activemq）；
        /// </summary>
        public int ProtocolType { get; set; }

        /// <summary>
        /// 数据类型（默认0:终端状态，配置数据值，1：终端数据，2：终端状态，3：报警，4：命令结果）。
        /// </summary>
        public int DataType { get; set; }

        /// <summary>
        /// 回调URL
        /// </summary>
        public string CallbackUrl { get; set; }

        /// <summary>
        /// Mqs主题
        /// </summary>
        public string MqsTopic { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string CallbackappId { get; set; }

        /// <summary>
        /// Stored as a plain string column next to CallbackappId; nothing in this model or in
        /// NorthDbContext masks or converts it.
        /// </summary>
        public string Callbackappkey { get; set; }

        /// <summary>
        /// SSL证书地址
        /// </summary>
        public string SSLAddress { get; set; }

        /// <summary>
        /// SSL证书密码
        /// </summary>
        public string SSLPassWord { get; set; }

        /// <summary>
        /// 状态，0禁用，1启用
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// Non-nullable, so a row saved without setting it holds DateTime.MinValue. The nullable
        /// DateTime fields below stay null until assigned.
        /// </summary>
        public DateTime CreationTime { get; set; }

        public string? CreatorUserName { get; set; }

        public DateTime? LastModificationTime { get; set; }

        public string LastModifierUserName { get; set; }

        /// <summary>
        /// NorthDbContext sets no query filter on IsDeleted, so each query has to leave out deleted
        /// rows itself.
        /// </summary>
        public bool IsDeleted { get; set; }

        public DateTime? DeletionTime { get; set; }

        public string DeleterUserName { get; set; }
    }
}
