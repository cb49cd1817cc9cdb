/*
 * Maps one row of the NorthPlatforms table: an external platform's code, name, communication
 * driver and version, connection and registration parameters, report rule link, debug logging
 * options and audit fields. Deletion is recorded through IsDeleted together with a deletion time
 * and user.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYDAREL.North.BaseCore.Entity
{
    [Table("NorthPlatforms")]
    public class NorthPlatforms
    {
        [Key]
        public int Id { get; set; }

        public string Code { get; set; }

        public string PlatformName { get; set; }

        public string Communication_drv { get; set; }

        /// <summary>
        /// 加载对应版本的协议通讯驱动
        /// </summary>
        public string CommunicationVersion { get; set; }

        public int State { get; set; }

        /// <summary>
        /// 外部平台连接参数
        /// </summary>
        public string? ConnectionParam { get; set; }

        /// <summary>
        /// 平台注册参数
        /// </summary>
        public string RegistrationParam { get; set; }

        /// <summary>
        /// Nullable, so a platform may have no report rule.
        /// </summary>
        public int? ReportRuleId { get; set; }

        /// <summary>
        /// 是否DEBUG
        /// </summary>
        public bool IsDebug { get; set; }

        /// <summary>
        /// 单独Debug落地路径地址。
        /// </summary>
        public string? LogFilePath { get; set; }

        public DateTime CreationTime { get; set; }

        public string? CreatorUserName { get; set; }

        public DateTime? LastModificationTime { get; set; }

        public string LastModifierUserName { get; set; }

        /// <summary>
        /// Rows marked deleted stay in the table, and NorthDbContext sets no query filter, so
        /// queries must check this flag themselves.
        /// </summary>
        public bool IsDeleted { get; set; }

        public DateTime? DeletionTime { get; set; }

        public string DeleterUserName { get; set; }

        /// <summary>
        /// 是否自动注册
        /// </summary>
        public bool AutoRegister { get; set; }
    }
}
