// Stand-in for the IoT host (GWDataCenter): an equipment and its measured (YC) and state (YX) points.
namespace GWDataCenter
{
    public enum EquipState
    {
        COMMUNICATED,
        UNCOMMUNICATED,
        EXCEPTION,
    }

    public class EquipItem
    {
        public int iEquipno { get; set; }

        public string Equip_nm { get; set; }

        public EquipState State { get; set; }

        public Dictionary<int, YCItem> YCItemDict { get; } = new Dictionary<int, YCItem>();

        public Dictionary<int, YXItem> YXItemDict { get; } = new Dictionary<int, YXItem>();

        /// <summary>
        /// Null for a point the equipment does not have.
        /// </summary>
        public YCItem GetYCItem(int yc_no) => YCItemDict.TryGetValue(yc_no, out YCItem item) ? item : null;

        public YXItem GetYXItem(int yx_no) => YXItemDict.TryGetValue(yx_no, out YXItem item) ? item : null;
    }

    public class YCItem
    {
        private object ycValue;

        public int Equip_no { get; set; }

        public int Yc_no { get; set; }

        public string Yc_nm { get; set; }

        public string strUnit { get; set; }

        public bool AlarmState { get; set; }

        /// <summary>
        /// Raised with this item as sender when YCValue takes a new value.
        /// </summary>
        public event EventHandler ValueChanged;

        public object YCValue
        {
            get => ycValue;
            set
            {
                if (Equals(ycValue, value)) return;
                ycValue = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class YXItem
    {
        public int Equip_no { get; set; }

        public int Yx_no { get; set; }

        public object YXValue { get; set; }

        public bool IsAlarm { get; set; }
    }
}
