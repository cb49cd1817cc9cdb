/*
 * Carries a terminal state report whose notifyType defaults to STATUS_CHANGED, with the status in
 * Data.
 */
using CYDAREL.North.BaseCore.Model;

namespace CYDAREL.North.BaseCore.Model
{
    public class MqsStateMsg : MqsBaseMsg
    {
        /// <summary>
        /// 通知类型->CommandResponse:命令结果上报，StatusChange:状态改变上报，DataChange:数据改变上报
        /// </summary>
        public override string notifyType { get; set; } = NotifyType.STATUS_CHANGED.ToString();
        public TerminalStateInfo Data { get; set; }
    }

    /// <summary>
    /// The status is a free string, not a NorthPlatformTerminalStates value.
    /// </summary>
    public class TerminalStateInfo
    {
        /// <summary>
        /// 终端是否在线
        /// </summary>
        public string TerminalStatus { get; set; }
    }

}
