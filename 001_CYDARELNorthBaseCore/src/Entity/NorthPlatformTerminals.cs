using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYDAREL.North.BaseCore.Entity
{
    /// <summary>
    /// 获取平台终端信息
    /// </summary>
    [Table("NorthPlatformTerminals")]
    public class NorthPlatformTerminals
    {
        /// <summary>
        /// Each row joins one TerminalId to one PlatformId. NorthDbContext configures no unique
        /// index on that pair, so the model does not reject duplicates.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// 平台Id
        /// </summary>
        public int PlatformId { get; set; }

        /// <summary>
        /// 终端Id
        /// </summary>
        public int TerminalId { get; set; }

        /// <summary>
        /// 终端名称
        /// </summary>
        public string TerminalName { get; set; }

        /// <summary>
        /// 终端编号
        /// </summary>
        public string TerminalNo { get; set; }

        /// <summary>
        /// 注册状态
        /// </summary>
        public int RegistState { get; set; }

        /// <summary>
        /// 平台状态
        /// </summary>
        public int PlatformState { get; set; }

        /// <summary>
        /// 注册时间
        /// </summary>
        public DateTime? RegistTime { get; set; }

        /// <summary>
        /// 注册时附加返回对象
        /// </summary>
        public string OtherInfo { get; set; }

        public DateTime CreationTime { get; set; }

        public string? CreatorUserName { get; set; }

        public DateTime? LastModificationTime { get; set; }

        public string LastModifierUserName { get; set; }

        /// <summary>
        /// This table has IsDeleted but no DeletionTime or DeleterUserName, unlike NorthPlatforms
        /// and NorthSubscription. No query filter applies to it.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// 注册次数
        /// </summary>

        public int RegisteredCount { get; set; } = 0;

        /// <summary>
        /// 注册返回信息
        /// </summary>
        public string RegistResponse { get; set; }
    }
}
