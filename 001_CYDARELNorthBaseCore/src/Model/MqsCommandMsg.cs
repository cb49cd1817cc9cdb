namespace CYDAREL.North.BaseCore.Model
{
    /// <summary>
    /// The default notifyType is the text "COMMAND_RESPONSE", from the enum member name.
    /// </summary>
    public class MqsCommandMsg : MqsBaseMsg
    {
        /// <summary>
        /// 通知类型->CommandResponse:命令结果上报，StatusChange:状态改变上报，DataChange:数据改变上报
        /// </summary>
        public override string notifyType { get; set; } = NotifyType.COMMAND_RESPONSE.ToString();
        public TerminalCommandInfo Data { get; set; }
    }

    /// <summary>
    /// CommandResult is bool?, so true, false and null are all possible. CommandRsBody is typed
    /// object, so its shape depends on what the sender assigns.
    /// </summary>
    public class TerminalCommandInfo
    {
        /// <summary>
        /// 终端属性名字
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// 终端属性编号
        /// </summary>
        public string PropertyCode { get; set; }

        /// <summary>
        /// 命令结果 success,failed
        /// </summary>
        public bool? CommandResult { get; set; }

        /// <summary>
        /// 命令执行返回错误信息描述
        /// </summary>
        public string CommandMsg { get; set; }

        /// <summary>
        /// 命令请求Id
        /// </summary>
        public string CommandRequestId { get; set; }

        /// <summary>
        /// 返回实体
        /// </summary>
        public object CommandRsBody { get; set; }
    }

}
