/*
 * Subscribes to three platform events and writes a console line for each: value changes of one
 * analog point, results of commands sent to equipment, and items added to the real-time event
 * list. init reads "equipNo,pointNo" from Proc_parm, attaches the handlers, then marks the
 * instance as initialised so later calls attach nothing. Each handler catches its own exceptions
 * and writes them to the platform log instead of letting them reach the code that raised the
 * event. SetParm has an empty body, so commands sent to this handler do nothing.
 */
using System;
using System.Threading.Tasks;
using GWDataCenter;
using GWDataCenter.Database;
using Newtonsoft.Json;

namespace IoTCenter.EventSubscriptExproc.STD
{
    /// <summary>
    /// 外部处理程序
    /// </summary>
    public class CExProc : IExProcCmdHandle
    {


        /// <summary>
        /// Guards init so that the subscriptions are attached only on the first call for this
        /// instance.
        /// </summary>
        private bool _isInit = false;
        public bool init(GWExProcTableRow Row)
        {

            if (!_isInit)
            {
                // Proc_parm must start with two comma-separated integers; for example, "5,3" gives
                // equipment 5 and point 3. A missing or non-numeric part throws out of init,
                // because nothing here catches it.
                int equipno = int.Parse(Row.Proc_parm.Split(",")[0]);
                int ycyxno = int.Parse(Row.Proc_parm.Split(",")[1]);

                // Only the YC dictionary is searched, so the second number must name a YC point.
                // An unknown equipment or point number throws KeyNotFoundException.
                var ycItem = DataCenter.EquipItemDict[equipno].YCItemDict[ycyxno];
                // Removing the handler before adding it leaves at most one subscription from this
                // instance, even if it was attached earlier.
                ycItem.ValueChanged -= YCYXValueChangedEvent;
                ycItem.ValueChanged += YCYXValueChangedEvent;

                StationItem.SetParmResultEvent -= StationItem_SetParmResultEvent;
                StationItem.SetParmResultEvent += StationItem_SetParmResultEvent;

                var events = MessageService.GetEventList();
                events.CollectionChanged -= EventLists_CollectionChanged;
                events.CollectionChanged += EventLists_CollectionChanged;

                _isInit = true;
            }
            // Returns true on every call that does not throw, including repeat calls.
            return true;
        }

        public void SetParm(string main_instruction, string minor_instruction, string value)
        {
        }


        private void StationItem_SetParmResultEvent(object sender, EventArgs e)
        {
            // Results whose sender is not a SetItem are ignored.
            SetItem setItem = sender as SetItem;
            if (setItem != null)
            {
                EquipSetParmResultHandle(setItem);
            }
        }

        /// <summary>
        /// 指令下发执行结果处理
        /// </summary>
        /// <param name="setitem"></param>
        private void EquipSetParmResultHandle(SetItem setitem)
        {
            try
            {
                Console.WriteLine($"指令下发执行结果事件，setitem信息："+JsonConvert.SerializeObject(setitem));
                var equipitem = DataCenter.GetEquipItem(setitem.EquipNo);

                // A true WaitSetParmIsFinish is reported as success, and anything else as failure.
                string sResult = setitem.WaitSetParmIsFinish == true ? "下发成功" : "下发失败";
                Console.WriteLine($"设备{equipitem.Equip_nm}的指令{setitem.m_SetNo}{sResult}");
            }
            catch (Exception ex)
            {
                DataCenter.Write2Log($"{System.Reflection.MethodInfo.GetCurrentMethod().Name}出现异常：{ex.ToString()}");
            }
        }
        private void EventLists_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (sender == null)
                    return;
                var newItem = e.NewItems;
                int index = e.NewStartingIndex;
                // Only additions whose starting index is above 0 are handled, so an item inserted
                // at index 0 is skipped. Removals carry null NewItems and are skipped too.
                if (newItem != null && index > 0)
                {
                    // The cast throws if an added item is not a RealTimeEventItem; the catch then
                    // logs the error and the rest of that batch is skipped.
                    foreach (RealTimeEventItem item in newItem)
                    {
                        EquipEventAalarmHandle(item);
                    }
                }
            }
            catch (Exception ex)
            {
                DataCenter.Write2Log($"{System.Reflection.MethodInfo.GetCurrentMethod().Name}出现异常：{ex.ToString()}");
            }
        }

        /// <summary>
        /// 快照消息通知处理
        /// </summary>
        /// <param name="eventitem"></param>
        private void EquipEventAalarmHandle(RealTimeEventItem eventitem)
        {
            try
            {
                Console.WriteLine($"实时快照消息通知，eventitem信息：" + JsonConvert.SerializeObject(eventitem));
                var equipitem = DataCenter.GetEquipItem(eventitem.Equipno);
                Console.WriteLine($"实时快照消息通知，Level：{eventitem.Level},equipName:{equipitem.Equip_nm}，YCYXno:{eventitem.Ycyxno},Type:{eventitem.Type},ConTent:{eventitem.EventMsg}");
            }
            catch (Exception ex)
            {
                DataCenter.Write2Log($"{System.Reflection.MethodInfo.GetCurrentMethod().Name}出现异常：{ex.ToString()}");
            }
        }
        /// <summary>
        /// 测点数据变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void YCYXValueChangedEvent(object sender, EventArgs e)
        {
            // Stays 0 when the sender is neither a YCItem nor a YXItem.
            int iEquipno = 0;
            try
            {
                YCItem YCitem = sender as YCItem;
                if (YCitem != null)
                {
                    iEquipno = YCitem.Equip_no;
                    // The returned task is not awaited. The method contains no await, so it runs
                    // to completion before this call returns.
                    EquipValueChangedHandle(iEquipno, YCitem, null);//此时YXItem传null
                }
                else
                {
                    YXItem YXitem = sender as YXItem;
                    if (YXitem != null)
                    {
                        iEquipno = YXitem.Equip_no;
                        EquipValueChangedHandle(iEquipno, null, YXitem);//此时YCItem传null
                    }
                }
            }
            catch (Exception ex)
            {
                DataCenter.Write2Log($"{System.Reflection.MethodInfo.GetCurrentMethod().Name}出现异常：{ex.ToString()}");
            }
        }
        private async Task EquipValueChangedHandle(int iEquipno, YCItem ycItem, YXItem yxItem)
        {
            try
            {
                var equipItem = DataCenter.GetEquipItem(iEquipno);
                Console.WriteLine($"测点数据变化事件：设备{equipItem.Equip_nm}的测点{ycItem.Yc_nm}的值为{ycItem.YCValue}");
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the returned task completes without a
                // fault.
                DataCenter.Write2Log($"{System.Reflection.MethodInfo.GetCurrentMethod().Name}出现异常：{ex.ToString()}");
            }
        }

    }
}
