namespace CYDAREL.North.BaseCore.Entity
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 设置属性表（屏蔽后）
    /// </summary>
    [Table("SetParm")]
    public class SetParm
    {
        /// <summary>
        /// 设备号
        /// </summary>
        [Display(Name = "设备号")]
        [Required]
        public int equip_no { get; set; }

        /// <summary>
        /// 设置号
        /// </summary>
        [Display(Name = "设置号")]
        [Required]
        public int set_no { get; set; }

        /// <summary>
        /// 命令1
        /// </summary>
        [Display(Name = "命令1")]
        public string main_instruction { get; set; }

        /// <summary>
        /// 命令2
        /// </summary>
        [Display(Name = "命令2")]
        public string minor_instruction { get; set; }
    }
}
