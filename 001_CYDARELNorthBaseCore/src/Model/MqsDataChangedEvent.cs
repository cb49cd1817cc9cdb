/*
 * Event payloads for the event bus: a shared base carrying product, terminal and device number,
 * and one subclass per message kind wrapping the matching command, data change, alarm or state
 * message.
 */
namespace CYDAREL.North.BaseCore.Model
{
    /// <summary>
    /// Implements INorthEvent so each subclass can serve as TEvent on NorthEventBus.
    /// </summary>
    public class MqsBaseEvent : EventBus.INorthEvent
    {
        public int ProductId { get; set; }

        public string ProductName { get; set; }

        public int TerminalId { get; set; }

        public string TerminalNo { get; set; }

        public string TerminalName { get; set; }

        public int[] TerminalTypeIds { get; set; }

        public int EquipNo { get; set; }
    }

    public class MqsCommandEvent : MqsBaseEvent
    {
        public MqsCommandMsg MqsCommandMsg { get; set; }
    }

    public class MqsDataChangedEvent : MqsBaseEvent
    {
        public MqsDataChangedMsg MqsDataChangedMsg { get; set; }
    }

    public class MqsAlarmEvent : MqsBaseEvent
    {
        public MqsAlarmMsg MqsEventMsg { get; set; }
    }

    public class MqsStateEvent : MqsBaseEvent
    {
        public MqsStateMsg MqsStateMsg { get; set; }
    }

}
