namespace CYDAREL.North.BaseCore.Model
{
    /// <summary>
    /// mqsTime is taken from local DateTime.Now when the object is constructed, not when it is
    /// sent, in yyyy-MM-dd HH:mm:ss.fff form. Each subclass sets notifyType to a NotifyType member
    /// name.
    /// </summary>
    public abstract class MqsBaseMsg
    {
        /// <summary>
        /// 请求Id
        /// </summary>
        public string requestId { get; set; }
        /// <summary>
        /// 终端Id
        /// </summary>
        public int terminalId { get; set; }
        /// <summary>
        /// 终端编号
        /// </summary>
        public string terminalNo { get; set; }
        /// <summary>
        /// 终端名称
        /// </summary>
        public string terminalName { get; set; }
        /// <summary>
        /// 终端产品类型
        /// </summary>
        public int[] terminalTypeId { get; set; }
        /// <summary>
        /// 终端产品类型名称
        /// </summary>
        public string[] terminalTypeName { get; set; }
        /// <summary>
        /// 网关Id
        /// </summary>
        public string gatewayId { get; set; }
        /// <summary>
        /// 通知类型->CommandResponse:命令结果上报，StatusChange:状态改变上报，DataChange:数据改变上报
        /// </summary>
        public virtual string notifyType { get; set; }

        /// <summary>
        /// 终端状态
        /// </summary>
        public string terminalStatus { get; set; }
        /// <summary>
        /// 上报时间
        /// </summary>
        public string mqsTime { get; set; } = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
    }
}
