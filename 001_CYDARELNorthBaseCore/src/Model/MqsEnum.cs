/*
 * Enumerations for MQS messages: reported value kinds, event kinds, point types, product
 * connection types, delivery protocols, terminal states and registration states. The last two
 * carry a Description attribute holding the label for each member.
 */
using System.ComponentModel;

namespace CYDAREL.North.BaseCore.Model
{

    public enum ReportValueType
    {
        设备状态 = 1,
        遥测值 = 2,
        遥信值 = 3,
        报警 = 4,
        命令结果 = 5
    }

    /// <summary>
    /// The first member is 0, so a default EventType value reads as that member.
    /// </summary>
    public enum EventType
    {
        恢复正常 = 0,
        告警 = 1,
        执行命令 = 2
    }

    /// <summary>
    /// NorthProductPropertyInfo.PropertyType is typed with this enum.
    /// </summary>
    public enum PropertyTypeEnum
    {
        YC = 0,
        YX = 1,
        SET = 2,
    }

    public enum ProductConnType
    {
        直连设备 = 0,
        子系统 = 1,
        虚拟设备 = 2,
    }

    /// <summary>
    /// Numbering starts at 1 with Https, so the default value 0 matches no member and an unset
    /// field names no protocol.
    /// </summary>
    public enum MqsProductProtocolTypes
    {
        Https = 1,
        Http = 2,
        Kafka = 3,
        Activemq = 4,
        Rabbitmq = 5,
        Mqtt = 6
    }
    /// <summary>
    /// Numbering starts at 1, so 0 is not a defined state.
    /// </summary>
    public enum NorthPlatformTerminalStates
    {
        /// <summary>
        /// 在线
        /// </summary>
        [Description("在线")]
        OnLine = 1,
        /// <summary>
        /// 离线
        /// </summary>
        [Description("离线")]
        OffLine = 2,
        /// <summary>
        /// 未激活
        /// </summary>
        [Description("未激活")]
        InActive = 3,
        /// <summary>
        /// 异常
        /// </summary>
        [Description("异常")]
        Abnormal = 4,
        /// <summary>
        /// 冻结
        /// </summary>
        [Description("冻结")]
        Freeze = 5,
    }
    /// <summary>
    /// Numbering starts at 0 with UnRegistered, so an int field left at its default, such as
    /// NorthPlatformTerminals.RegistState, reads as unregistered.
    /// </summary>
    public enum NorthRegistStates
    {
        /// <summary>
        /// 未注册
        /// </summary>
        [Description("未注册")]
        UnRegistered = 0,
        /// <summary>
        /// 注册中
        /// </summary>
        [Description("注册中")]
        Registing = 1,
        /// <summary>
        /// 注册成功
        /// </summary>
        [Description("注册成功")]
        Registered = 2,
        /// <summary>
        /// 注册失败
        /// </summary>
        [Description("注册失败")]
        RegistFailed = 3,
        /// <summary>
        /// 终端下线中
        /// </summary>
        [Description("终端下线中")]
        OFFLining = 4,
        /// <summary>
        /// 终端下线
        /// </summary>
        [Description("终端下线")]
        OffLine = 5,
        /// <summary>
        /// 终端下线失败
        /// </summary>
        [Description("终端下线失败")]
        OffLineFailed = 6,
    }
}
