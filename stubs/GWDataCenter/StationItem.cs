// Stand-in for the IoT host (GWDataCenter): set commands, real-time events and external-process plug-ins.
using System.Collections.ObjectModel;
using GWDataCenter.Database;

namespace GWDataCenter
{
    /// <summary>
    /// A set command sent to an equipment, with its result once finished.
    /// </summary>
    public class SetItem
    {
        public int EquipNo { get; set; }

        public int m_SetNo { get; set; }

        public string MainInstruct { get; set; }

        public string MinorInstruct { get; set; }

        public string RequestId { get; set; }

        /// <summary>
        /// True when the command succeeded, false when it failed, null while unknown.
        /// </summary>
        public bool? WaitSetParmIsFinish { get; set; }

        public string csResponse { get; set; }
    }

    public class StationItem
    {
        /// <summary>
        /// Raised with the SetItem as sender when a set command has finished.
        /// </summary>
        public static event EventHandler SetParmResultEvent;

        /// <summary>
        /// The host's way to report a finished set command.
        /// </summary>
        public static void ReportSetParmResult(SetItem setItem)
        {
            SetParmResultEvent?.Invoke(setItem, EventArgs.Empty);
        }
    }

    public class RealTimeEventItem
    {
        public int Level { get; set; }

        public int Equipno { get; set; }

        public int Ycyxno { get; set; }

        /// <summary>
        /// "C" for a measured point, "X" for a state point.
        /// </summary>
        public string Type { get; set; }

        public string EventMsg { get; set; }

        public string GUID { get; set; }

        public DateTime Time { get; set; }
    }

    public static class MessageService
    {
        private static readonly ObservableCollection<RealTimeEventItem> EventList = new ObservableCollection<RealTimeEventItem>();

        /// <summary>
        /// The one list of real-time events of the process.
        /// </summary>
        public static ObservableCollection<RealTimeEventItem> GetEventList() => EventList;
    }

    /// <summary>
    /// What the host calls on an external-process plug-in.
    /// </summary>
    public interface IExProcCmdHandle
    {
        bool init(GWExProcTableRow Row);

        void SetParm(string main_instruction, string minor_instruction, string value);
    }
}
