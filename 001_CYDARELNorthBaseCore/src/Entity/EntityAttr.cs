/*
 * Declares plain data classes that [Table] maps to database tables: terminal types, report rules,
 * app registrations, product properties, and the device, measurement point, signal point, setting
 * and equipment rows. The classes carry no logic and no navigation properties. They relate only
 * through integer fields such as ProductId, CorrelationId, ReportRuleId and equip_no, which have
 * to be matched by value. NorthTerminalType, NorthAppInfo and ProductProperty share one set of
 * creation, modification and deletion fields, while Display and Required attributes on the Iot and
 * Equip classes supply captions and validation rules to any code that reads data annotations.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYDAREL.North.BaseCore.Entity
{
    /// <summary>
    /// [Table] gives the table name exactly as written. No [Column] attributes appear in these
    /// classes, so each column takes its property's name, such as CreatorUserName or equip_no.
    /// </summary>
    [Table("northterminaltypes")]
    public class NorthTerminalType
    {
        /// <summary>
        /// id
        /// </summary>
        [Key]
        public int Id
        {
            get; set;
        }

        /// <summary>
        /// 终端类型唯一编码
        /// </summary>
        public string Code
        {
            get; set;
        }

        /// <summary>
        /// 终端类型名称
        /// </summary>
        public string Name
        {
            get; set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string? Remark
        {
            get; set;
        }


        /// <summary>
        /// CreationTime is a non-nullable DateTime, so an unset value reads as DateTime.MinValue
        /// rather than null, unlike LastModificationTime and DeletionTime.
        /// </summary>
        public DateTime CreationTime
        {
            get; set;
        }

        public string? CreatorUserName
        {
            get; set;
        }

        public DateTime? LastModificationTime { get; set; }

        public string? LastModifierUserName
        {
            get; set;
        }

        /// <summary>
        /// IsDeleted defaults to false, and DeletionTime and DeleterUserName stay null until code
        /// sets them; this class does nothing to keep the three in step.
        /// </summary>
        public bool IsDeleted
        {
            get; set;
        }

        public DateTime? DeletionTime
        {
            get; set;
        }

        public string? DeleterUserName
        {
            get; set;
        }
    }

    /// <summary>
    /// Has no audit fields and no navigation properties; other tables refer to a rule only through
    /// a plain int such as NorthAppInfo.ReportRuleId.
    /// </summary>
    [Table("northreportrule")]
    public class NorthReportRule
    {
        /// <summary>
        /// id
        /// </summary>
        [Key]
        public int Id
        {
            get; set;
        }

        /// <summary>
        /// 类型(关联appinfo表id,关联product表id)
        /// </summary>
        public int Type
        {
            get; set;
        }

        /// <summary>
        /// 终端类型Id
        /// </summary>
        public int CorrelationId
        {
            get; set;
        }

        /// <summary>
        /// 产品Id
        /// </summary>
        public int ProductId
        {
            get; set;
        }

        /// <summary>
        /// 推送时间
        /// </summary>
        public string ReportType
        {
            // Held as a string, not a number or time type, so whatever format it carries is not
            // checked here.
            get; set;
        }

        /// <summary>
        /// 状态改变是否推送（1，是，0，否）
        /// </summary>
        public int ReportCondition
        {
            // Stored as an int rather than a bool, so values other than the 1 and 0 in its comment
            // can be saved; nothing here limits the range.
            get; set;
        }

        /// <summary>
        /// 定时上报时间间隔
        /// </summary>
        public int? TimeInterval
        {
            // Read together with TimeIntervalUnit. Under the codes listed on that field, 30 with
            // unit 2 means 30 minutes and 1 with unit 4 means one day. Both are nullable, so a
            // rule may leave them unset.
            get; set;
        }

        /// <summary>
        /// 上报时间单位（1为秒,2为分,3为时,4为天）
        /// </summary>
        public int? TimeIntervalUnit
        {
            get; set;
        }
        /// <summary>
        /// 其他规则
        /// </summary>
        public string? OtherRule
        {
            get; set;
        }
    }

    /// <summary>
    /// Holds an app's credentials, access settings, rule link and debug switch, together with the
    /// same audit fields as NorthTerminalType.
    /// </summary>
    [Table("northappinfo")]
    public class NorthAppInfo
    {
        /// <summary>
        /// id
        /// </summary>
        [Key]
        public int Id
        {
            get; set;
        }

        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppName
        {
            get; set;
        }

        /// <summary>
        /// 注册getaway后获取
        /// </summary>
        public string AppKey
        {
            get; set;
        }

        /// <summary>
        /// 注册getaway后获取
        /// </summary>
        public string AppSecret
        {
            get; set;
        }

        /// <summary>
        /// 状态
        /// </summary>
        public int State
        {
            get; set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get; set;
        }

        /// <summary>
        /// 授权终端Id
        /// </summary>
        public string AuthTerminalId
        {
            // AuthTerminalId and AccessWhiteList are single strings rather than lists, so several
            // ids or addresses have to be packed into one value.
            get; set;
        }

        /// <summary>
        /// 访问ip白名单
        /// </summary>
        public string AccessWhiteList
        {
            get; set;
        }

        /// <summary>
        /// 关联推送规则表Id
        /// </summary>
        public int? ReportRuleId
        {
            // Nullable, so an app can exist with no rule. When set, it is matched by value against
            // NorthReportRule.Id, since no foreign key attribute ties the two.
            get; set;
        }
        /// <summary>
        /// 是否开启调试盒
        /// </summary>
        public bool IsDebug
        {
            // A bool, so it reads false when never set; LogFilePath below is nullable and may be
            // null whatever this holds.
            get; set;
        }

        /// <summary>
        /// 日志文件存放路径
        /// </summary>
        public string? LogFilePath
        {
            get; set;
        }
        public DateTime CreationTime
        {
            get; set;
        }

        public string? CreatorUserName
        {
            get; set;
        }

        public DateTime? LastModificationTime { get; set; }

        public string? LastModifierUserName
        {
            get; set;
        }

        public bool IsDeleted
        {
            get; set;
        }

        public DateTime? DeletionTime
        {
            get; set;
        }

        public string? DeleterUserName
        {
            get; set;
        }
    }

    /// <summary>
    /// Keeps all of one product's properties in a single nullable string, PropertyJosn, tied to the
    /// product only by the ProductId value; the class does not parse that string.
    /// </summary>
    [Table("ProductProperty")]
    public class ProductProperty
    {
        /// <summary>
        /// id
        /// </summary>
        [Key]
        public int Id
        {
            get; set;
        }

        /// <summary>
        /// 产品id
        /// </summary>
        public int ProductId
        {
            get; set;
        }
        /// <summary>
        /// 产品属性
        /// </summary>
        public string? PropertyJosn
        {
            get; set;
        }

        public DateTime CreationTime
        {
            get; set;
        }

        public string? CreatorUserName
        {
            get; set;
        }

        public DateTime? LastModificationTime { get; set; }

        public string? LastModifierUserName
        {
            get; set;
        }

        public bool IsDeleted
        {
            get; set;
        }

        public DateTime? DeletionTime
        {
            get; set;
        }

        public string? DeleterUserName
        {
            get; set;
        }
    }

    /// <summary>
    /// Device row keyed by equip_no; the lower-case snake names are the column names as they stand.
    /// EquipConnType is nullable, so a device may have no connection type.
    /// </summary>
    [Table("IotEquip")]
    public class IotEquip
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "设备名称")]
        public string equip_nm
        {
            get; set;
        }

        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Display(Name = "设备号")]
        public int equip_no
        {
            get; set;
        }

        public int? EquipConnType
        {
            get; set;
        }
    }

    /// <summary>
    /// Has no [Key] attribute; equip_no, yc_no and yc_nm are the fields marked Required.
    /// </summary>
    [Table("IotYcp")]
    public class IotYcp
    {
        /// <summary>
        /// Required on an int never fails, because an int always holds a value, 0 when unset. Of
        /// the Required fields here, only yc_nm can be rejected, when it is null, empty or
        /// whitespace.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "设备号")]
        [System.ComponentModel.DataAnnotations.Required]
        public int equip_no
        {
            get; set;
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "测点号")]
        [System.ComponentModel.DataAnnotations.Required]
        public int yc_no
        {
            get; set;
        }

        /// <summary>
        /// Its Display caption is the same as yc_no's, so a form built from these captions shows
        /// both fields under one label.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "测点号")]
        public string? yc_code
        {
            get; set;
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "测点名称")]
        [System.ComponentModel.DataAnnotations.Required]
        public string yc_nm
        {
            get; set;
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "测点数据类型")]
        public string? datatype
        {
            get; set;
        }
    }



    /// <summary>
    /// Laid out like IotYcp and likewise without a [Key] attribute; as there, Required can only
    /// fail on the string yx_nm.
    /// </summary>
    [Table("IotYxp")]
    public class IotYxp
    {
        /// <summary>
        /// 设备号
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "设备号")]
        [System.ComponentModel.DataAnnotations.Required]
        public int equip_no
        {
            get; set;
        }

        /// <summary>
        /// 测点名称
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "测点名称")]
        [System.ComponentModel.DataAnnotations.Required]
        public string yx_nm
        {
            get; set;
        }

        /// <summary>
        /// 测点号
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "测点号")]
        [System.ComponentModel.DataAnnotations.Required]
        public int yx_no
        {
            get; set;
        }

        /// <summary>
        /// 遥信编码
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "遥信编码")]
        public string? yx_code
        {
            get; set;
        }

        /// <summary>
        /// 为1时的显示值
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "为1时的显示值")]
        public string? evt_01
        {
            // evt_01 and evt_10 are both nullable, so a point may have a display text for one
            // state and none for the other.
            get; set;
        }

        /// <summary>
        /// 为0时的显示值
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "为0时的显示值")]
        public string? evt_10
        {
            get; set;
        }

        /// <summary>
        /// 数据类型
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "数据类型")]
        public string? datatype
        {
            get; set;
        }
    }

    /// <summary>
    /// Has no [Key] and no Required attributes, so validation accepts any row, and set_no and
    /// equip_no read 0 when unset. Every other field is a nullable string.
    /// </summary>
    [Table("IotSetParm")]
    public class IotSetParm
    {
        /// <summary>
        /// 设置值
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "设置值")]
        public string? value
        {
            get; set;
        }

        /// <summary>
        /// 命令2
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "命令2")]
        public string? minor_instruction
        {
            get; set;
        }

        /// <summary>
        /// 命令1
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "命令1")]
        public string? main_instruction
        {
            get; set;
        }

        /// <summary>
        /// 设置类型
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "设置类型")]
        public string? set_type
        {
            get; set;
        }

        /// <summary>
        /// 设置名称
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "设置名称")]
        public string? set_nm
        {
            get; set;
        }

        /// <summary>
        /// 设置号
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "设置号")]
        public int set_no
        {
            get; set;
        }

        /// <summary>
        /// 设备号
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "设备号")]
        public int equip_no
        {
            get; set;
        }

        /// <summary>
        /// 设置编码
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "设置编码")]
        public string? set_code
        {
            get; set;
        }
    }

    /// <summary>
    /// Has the same key and name fields as IotEquip, without EquipConnType and with raw_equip_no, a
    /// non-nullable int that reads 0 when unset.
    /// </summary>
    [Table("Equip")]
    public class Equip
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "设备名称")]
        public string equip_nm
        {
            get; set;
        }

        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Display(Name = "设备号")]
        public int equip_no
        {
            get; set;
        }
        [System.ComponentModel.DataAnnotations.Display(Name = "关联产品id")]
        public int raw_equip_no
        {
            get; set;
        }
    }
}
