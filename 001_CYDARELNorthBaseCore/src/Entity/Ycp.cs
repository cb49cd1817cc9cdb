namespace CYDAREL.North.BaseCore.Entity
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 遥测属性表（屏蔽后）
    /// </summary>
    [Table("Ycp")]
    public class Ycp
    {
        /// <summary>
        /// 设备号
        /// </summary>
        [Display(Name = "设备号")]
        [Required]
        public int equip_no { get; set; }

        /// <summary>
        /// 遥测号
        /// </summary>
        [Display(Name = "测点号")]
        [Required]
        public int yc_no { get; set; }
    }
}
