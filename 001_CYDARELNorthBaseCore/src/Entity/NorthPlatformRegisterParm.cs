using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYDAREL.North.BaseCore.Entity
{
    /// <summary>
    /// 平台注册参数
    /// </summary>
    [Table("NorthPlatformRegisterParm")]
    public class NorthPlatformRegisterParm
    {
        /// <summary>
        /// One row per field for each platform and product pair. Value is always text, so readers
        /// parse numbers or flags themselves.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// 平台ID
        /// </summary>
        public int PlatformId { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int ProductId { get; set; }

        /// <summary>
        /// 字段名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 字段Code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 字段值
        /// </summary>
        public string Value { get; set; }
    }
}
