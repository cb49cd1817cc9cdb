namespace CYDAREL.North.BaseCore.Entity
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 遥信属性表（屏蔽后）
    /// </summary>
    [Table("Yxp")]
    public class Yxp
    {
        /// <summary>
        /// 设备号
        /// </summary>
        [Display(Name = "设备号")]
        [Required]
        public int equip_no { get; set; }

        /// <summary>
        /// 遥信名称
        /// </summary>
        [Display(Name = "测点名称")]
        [Required]
        public string yx_nm { get; set; }

        /// <summary>
        /// 遥信号
        /// </summary>
        [Display(Name = "测点号")]
        [Required]
        public int yx_no { get; set; }

        /// <summary>
        /// 遥信编码
        /// </summary>
        [Display(Name = "遥信编码")]
        [Required]
        public string yx_code { get; set; }
    }
}
