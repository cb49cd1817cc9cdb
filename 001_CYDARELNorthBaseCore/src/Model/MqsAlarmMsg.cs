using CYDAREL.North.BaseCore.Model;

namespace CYDAREL.North.BaseCore.Model
{
    /// <summary>
    /// Enum ToString yields the member name, so the default notifyType is the text "EVENT_CHANGED",
    /// not the number 2.
    /// </summary>
    public class MqsAlarmMsg : MqsBaseMsg
    {
        /// <summary>
        /// 通知类型->CommandResponse:命令结果上报，StatusChange:状态改变上报，DataChange:数据改变上报
        /// </summary>
        public override string notifyType { get; set; } = NotifyType.EVENT_CHANGED.ToString();
        /// <summary>
        /// Holds a single alarm per message, unlike MqsDataChangedMsg, which carries a list. It is
        /// null unless set.
        /// </summary>
        public TerminalAlarmInfo Data { get; set; }
    }

    /// <summary>
    /// eventTime is documented as yyyyMMddHHmmssSSS, which differs from the base mqsTime format.
    /// propertyValue is text whatever propertyDataType says.
    /// </summary>
    public class TerminalAlarmInfo
    {
        /// <summary>
        /// 终端属性编号
        /// </summary>
        public string propertyCode { get; set; }

        /// <summary>
        /// 终端属性名字
        /// </summary>
        public string propertyName { get; set; }

        /// <summary>
        /// 终端属性类型->遥信,遥测,事件等
        /// </summary>
        public string propertyType { get; set; }

        /// <summary>
        /// 事件ID，由接收方保证唯一
        /// </summary>
        public string eventId { get; set; }

        /// <summary>
        /// 事件类型
        /// </summary>
        public string eventType { get; set; }

        /// <summary>
        /// 事件内容
        /// </summary>
        public string eventContent { get; set; }

        /// <summary>
        /// 产生时间UTC 格式为yyyyMMddHHmmssSSS
        /// </summary>
        public string eventTime { get; set; }

        /// <summary>
        /// 终端属性值 
        /// </summary>
        public string propertyValue { get; set; }

        /// <summary>
        /// 属性值是否触发告警 
        /// </summary>
        public bool? propertyIsAlarm { get; set; }

        /// <summary>
        /// 终端属性单位 
        /// </summary>
        public string propertyUnit { get; set; }

        /// <summary>
        /// 终端属性数值类型->int,float,bool
        /// </summary>
        public string propertyDataType { get; set; }

    }

}
