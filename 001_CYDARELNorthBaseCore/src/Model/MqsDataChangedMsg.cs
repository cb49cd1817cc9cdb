/*
 * Carries a data change report for one terminal as a list of property readings tagged
 * DATA_CHANGED. From that list it derives a flat object that maps each property code to its value.
 */
using CYDAREL.North.BaseCore.Model;

namespace CYDAREL.North.BaseCore.Model
{
    public class MqsDataChangedMsg : MqsBaseMsg
    {
        /// <summary>
        /// 通知类型->CommandResponse:命令结果上报，StatusChange:状态改变上报，DataChange:数据改变上报
        /// </summary>
        public override string notifyType { get; set; } = NotifyType.DATA_CHANGED.ToString();
        public List<TerminalDataInfo> Data { get; set; }

        /// <summary>
        /// Rebuilt on every read and never stored. With a null or empty list it returns null, not
        /// an empty object.
        /// </summary>
        public object ExpanData
        {
            get
            {
                if (Data is null || Data.Count == 0) return null;
                else
                {
                    // An ExpandoObject used through its dictionary interface lets each property
                    // code become a member name at run time.
                    IDictionary<string, object> ExpanData = new System.Dynamic.ExpandoObject();
                    foreach (TerminalDataInfo item in Data)
                    {
                        // Blank codes are skipped, and a repeated code keeps the last value:
                        // readings [{a,1},{a,2}] give {a: 2}.
                        if (!String.IsNullOrWhiteSpace(item.propertyCode)) ExpanData[item.propertyCode] = item.propertyValue;
                    }
                    return ExpanData;
                }
            }
        }
    }

    public class TerminalDataInfo
    {
        /// <summary>
        /// 终端属性名字
        /// </summary>
        public string propertyName { get; set; }

        /// <summary>
        /// 终端属性编号
        /// </summary>
        public string propertyCode { get; set; }

        /// <summary>
        /// 终端属性类型->遥信,遥测,事件等
        /// </summary>
        public string propertyType { get; set; }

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
