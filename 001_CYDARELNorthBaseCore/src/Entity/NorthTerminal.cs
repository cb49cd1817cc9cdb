using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYDAREL.North.BaseCore.Entity
{
    /// <summary>
    /// 北向终端
    /// </summary>
    [Table("northterminals")]
    public class NorthTerminal
    {
        /// <summary>
        /// id
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// 终端名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 终端编号
        /// </summary>
        public string TerminalNo { get; set; }

        /// <summary>
        /// 设备号
        /// </summary>
        public int EquipNo { get; set; }

        /// <summary>
        /// 终端类型Id，JSON数组文本，如 [1,2]
        /// </summary>
        public string TerminalTypeIds { get; set; }

        /// <summary>
        /// 终端类型名称，JSON数组文本，如 ["电表"]
        /// </summary>
        public string TerminalTypeNames { get; set; }

        /// <summary>
        /// 网关Id
        /// </summary>
        public string GatewayId { get; set; }

        /// <summary>
        /// NorthCache leaves deleted terminals out and cascades the deletion to
        /// NorthPlatformTerminals.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
