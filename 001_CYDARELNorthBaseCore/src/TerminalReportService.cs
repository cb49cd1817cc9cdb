/*
 * Publishes equipment state, measurement and signal values, real-time alarm events and command
 * results from the data center to the event bus as terminal messages. Start launches a loop that
 * runs once a second. Each pass reports every equipment item in parallel slices and then reports
 * as offline any cached terminal whose equipment number is absent from the data center. Start also
 * subscribes to command-result and real-time event notifications. Each path resolves the terminal,
 * equipment and product from the shared NorthCache by equipment number and drops the item if a
 * lookup fails. The periodic, offline and alarm paths also skip subsystem products. A concurrent
 * dictionary holds command events between a virtual-device result and a later subsystem result
 * that takes one out and publishes it.
 */
using CYDAREL.North.BaseCore;
using CYDAREL.North.BaseCore.Core;
using CYDAREL.North.BaseCore.Entity;
using CYDAREL.North.BaseCore.EventBus;
using CYDAREL.North.BaseCore.Model;
using CYDAREL.North.BaseCore.Utils;
using GWDataCenter;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace CYDAREL.North.BaseCore
{
    /// <summary>
    /// Needs NorthIoC to supply NorthCache and INorthEventBusFactory before construction. Each call
    /// to Start starts another timing loop, while the event subscriptions stay single.
    /// </summary>
    public class TerminalReportService
    {
        #region 变量

        /// <summary>
        /// 日志
        /// </summary>
        private Serilogger BaseLog;

        /// <summary>
        /// Used only to start the timing loop. It is built over TaskSchedulerHelper with the
        /// argument 255.
        /// </summary>
        private TaskFactory taskFactory;

        /// <summary>
        /// Shared lookup tables keyed by equipment number (terminals, equipment) or raw equipment
        /// number (product info), read by every report path.
        /// </summary>
        private NorthCache northCacheService;

        private readonly INorthEventBusFactory busFactory;

        /// <summary>
        /// Empty fallback for terminalTypeName when a terminal's TerminalTypeNames JSON is null. It
        /// is shared by all message builders.
        /// </summary>
        private string[] str = new string[0];

        /// <summary>
        /// Empty fallback for terminalTypeId when a terminal's TerminalTypeIds JSON is null. It is
        /// shared by all message builders.
        /// </summary>
        private int[] str1 = new int[0];

        /// <summary>
        /// Pending command events. Virtual-device results are stored under
        /// "MainInstruct_MinorInstruct", and subsystem results remove an entry under
        /// "equip_no_set_no". Add and remove come from separate callbacks without a lock.
        /// </summary>
        private ConcurrentDictionary<string, MqsCommandEvent> VirtualEquipMqsCommandEvent = new ConcurrentDictionary<string, MqsCommandEvent>();
        #endregion

        #region 外部方法

        public TerminalReportService(GWNorthLog logIntance)
        {
            BaseLog = logIntance.Log;
            taskFactory = new TaskFactory(new TaskSchedulerHelper(255));
            // Both services are resolved once here, so their registrations must exist before this
            // constructor runs.
            northCacheService = NorthIoC.GetService<NorthCache>();
            busFactory = NorthIoC.GetService<INorthEventBusFactory>();
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        public void Start()
        {
            // The loop method is async void and returns at its first await, so the subscriptions
            // below follow at once instead of waiting for a report cycle.
            TerminalDataTimingReport();

            TerminalEventReport();
        }

        #endregion

        #region 内部方法

        /// <summary>
        /// 监听事件
        /// </summary>
        private void TerminalEventReport()
        {
            //指令下发执行结果
            StationItem.SetParmResultEvent -= StationItem_SetParmResultEvent;
            // Removing the handler before adding it keeps exactly one subscription even when Start
            // is called again.
            StationItem.SetParmResultEvent += StationItem_SetParmResultEvent;
            //订阅实时快照消息列表
            ObservableCollection<RealTimeEventItem> eventList = MessageService.GetEventList();
            // Same remove-then-add pattern on the real-time event collection. Every added item is
            // routed to EquipEventAalarmHandle.
            eventList.CollectionChanged -= EventLists_CollectionChanged;
            eventList.CollectionChanged += EventLists_CollectionChanged;
        }

        /// <summary>
        /// 定时上报所有设备数据
        /// </summary>
        private async void TerminalDataTimingReport()
        {
            //每隔一秒钟
            await taskFactory.StartNew(async () =>
            {
                // Runs for the life of the process; nothing in the loop checks for cancellation.
                // StartNew with an async lambda returns as soon as the lambda reaches its first
                // await, so the outer await above finishes early while this loop keeps going.
                while (true)
                {
                    try
                    {
                        // The data center's dictionary is read live. Values is enumerated once per
                        // range below, and Keys once more for the offline pass.
                        Dictionary<int, EquipItem> keyValuePairs = DataCenter.EquipItemDict;
                        int count = keyValuePairs.Values.Count;
                        if (count >= 1)
                        {
                            int processorCount = Environment.ProcessorCount;
                            // Yields 1 when there are fewer items than processors, otherwise the
                            // processor count, and then adds one. With 10 items on 4 processors,
                            // 10/4=2 gives 4 and then 5, so the ranges are [0,5) and [5,10). With
                            // 3 items on 4 processors, 3/4=0 gives 1 and then 2, so the ranges are
                            // [0,2) and [2,3).
                            int partitionSize = count / processorCount <= 0 ? 1 : processorCount;
                            partitionSize = partitionSize + 1;
                            var partitioner = Partitioner.Create(0, count, partitionSize);
                            // Each range is a half-open index span [Item1, Item2) over the
                            // equipment values, so Skip/Take copies exactly that slice; every
                            // terminal in the slice gets a state message and, if it has mapped
                            // values, a data message. Each report is waited for, on the default
                            // scheduler so that the waiting workers of this one hold up no publish,
                            // and the offline pass and the next cycle start once all are sent.
                            Parallel.ForEach(partitioner, range =>
                            {
                                // A failure in one slice is logged and ends only that slice. Other
                                // slices and the offline pass still run.
                                try
                                {
                                    var keyValue = keyValuePairs.Values.Skip(range.Item1).Take(range.Item2 - range.Item1).ToList();
                                    for (int i = 0; i < keyValue.Count; ++i)
                                    {
                                        EquipItem equipItem = keyValue[i];
                                        Task.Run(() => EquipValueChangedHandle(equipItem, HandleType.DataAndStatusChanged)).Wait();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    BaseLog.Logger.Error($"Parallel.ForEach Error:{ex}");
                                }
                            });
                            // Runs only after Parallel.ForEach has returned, so offline state
                            // messages follow every normal state message of the cycle. Any cached
                            // terminal whose number is not among these keys is reported as not
                            // communicating.
                            await EquipOffLine(keyValuePairs.Keys.ToList());
                        }
                        else
                        {
                            //暂无设备
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        BaseLog.Logger.Error($"定时上报所有设备数据出现异常 Error:{e}");
                    }
                    finally
                    {
                        // In finally, so the one-second pause also follows an exception and the
                        // "no equipment" continue. Without it, an empty data center would make the
                        // loop spin without pause.
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
            });
        }

        /// <summary>
        /// 监听设备下发control结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StationItem_SetParmResultEvent(object sender, EventArgs e)
        {
            // Only SetItem senders carry a command result. Other senders are ignored.
            if (sender is SetItem setitem)
            {
                EquipSetParmResultHandle(setitem);
            }
        }

        /// <summary>
        /// 监听Event实时消息,例如：总中断、低电压等、通信状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EventLists_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // A null sender returns before any item is read.
                if (sender == null)
                    return;

                var newitems = e.NewItems;

                var currindex = e.NewStartingIndex;

                // Only additions with items and a starting index above zero are forwarded. An item
                // inserted at index 0, and changes without new items such as Remove or Reset,
                // reach no handler.
                if (newitems != null && currindex > 0)
                {
                    foreach (RealTimeEventItem eventitem in newitems)
                    {
                        EquipEventAalarmHandle(eventitem);
                    }
                }
            }
            catch (Exception ex)
            {
                BaseLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常：{ex}");
            }
        }

        /// <summary>
        /// Builds and awaits a state message for one equipment item, then a data message holding
        /// every mapped YC and YX value. The data message is skipped when no value maps. Any
        /// exception is logged, so a caller waiting on this task never sees it fail.
        /// </summary>
        private async Task EquipValueChangedHandle(EquipItem equipItem, HandleType handleType)
        {
            try
            {
                // A terminal, its equipment record and that record's product must all be cached.
                // Product info is keyed by raw_equip_no, not by the equipment number itself.
                bool hasTerminal = this.northCacheService.NorthTerminalCache.TryGetValue(equipItem.iEquipno, out NorthTerminal terminal);
                if (!hasTerminal) return;

                bool hasEquip = this.northCacheService.EquipCache.TryGetValue(equipItem.iEquipno, out Equip equip);
                if (!hasEquip) return;

                bool hasProductInfo = this.northCacheService.NorthProductInfoCache.TryGetValue(equip.raw_equip_no, out NorthProductInfo productInfo);
                // Products whose connection type is the subsystem value get neither the state nor
                // the data message.
                if (!hasProductInfo) return;
                //子系统不需要推送
                if (productInfo.ProductConnType == ProductConnType.子系统.GetHashCode()) return;

                //状态报文
                MqsStateMsg mqsStateMsg = new MqsStateMsg
                {
                    requestId = Guid.NewGuid().ToString(),
                    terminalId = terminal.Id,
                    terminalNo = terminal.TerminalNo,
                    terminalName = terminal.Name,
                    terminalTypeId = terminal.TerminalTypeIds == null ? str1 : JsonHelper.FromJson<int[]>(terminal.TerminalTypeIds),
                    terminalTypeName = terminal.TerminalTypeNames == null ? str : JsonHelper.FromJson<string[]>(terminal.TerminalTypeNames),
                    terminalStatus = Convert.ToString(equipItem.State),
                    gatewayId = terminal.GatewayId
                };

                //发布MqsStateMessage消息
                await busFactory.Create<MqsStateEvent>().PublishAsync(new MqsStateEvent
                {
                    EquipNo = terminal.EquipNo,
                    ProductId = productInfo.ProductId,
                    ProductName = productInfo.ProductName,
                    TerminalId = terminal.Id,
                    TerminalNo = terminal.TerminalNo,
                    TerminalName = terminal.Name,
                    MqsStateMsg = mqsStateMsg,
                });


                // Declared outside both loops and reused for each property. Every branch that adds
                // an entry first reassigns the value and alarm flag.
                NorthProductPropertyInfo property = null;
                string propertyValue = string.Empty;
                string propertyUnit = string.Empty;
                bool? propertyIsAlarm = false;

                #region 遥测
                List<TerminalDataInfo> EquipDatas = new List<TerminalDataInfo>();
                // Each YC point is kept only if the product defines a YC property with the same
                // number. Points without a definition are skipped silently.
                foreach (KeyValuePair<int, YCItem> item in equipItem.YCItemDict)
                {
                    property = productInfo.PropertyInfos.FirstOrDefault(m => m.PropertyType == PropertyTypeEnum.YC && m.PropertyId == item.Value.Yc_no);
                    if (property == null)
                    {
                        continue;
                    }

                    // The value is read again through GetYCItem rather than from the dictionary
                    // entry. A null result is logged as a warning and the point is skipped.
                    YCItem current = equipItem.GetYCItem(item.Value.Yc_no);
                    if (current == null)
                    {
                        BaseLog.Logger.Warning($"设备号：{equip.equip_no}，遥测号：{item.Value?.Yc_no}获取yc值失败");
                        continue;
                    }

                    propertyValue = Convert.ToString(current.YCValue);
                    propertyUnit = current.strUnit;
                    propertyIsAlarm = current.AlarmState;

                    //判断遥测值是否异常
                    bool isException = propertyValue.Contains("***") || propertyValue.Contains("??") || propertyValue.Contains("@@@") || propertyValue.Contains("unknow");
                    // Values whose text contains one of the marker substrings are left out of the
                    // message, so a point may be missing from one cycle and back in the next.
                    if (isException) continue;

                    EquipDatas.Add(new TerminalDataInfo
                    {
                        propertyCode = property.PropertyCode,
                        propertyDataType = property.PropertyDataType,
                        propertyName = property.PropertyName,
                        propertyType = property.PropertyType.ToString(),
                        propertyUnit = propertyUnit,
                        propertyIsAlarm = propertyIsAlarm,
                        propertyValue = propertyValue
                    });

                }
                #endregion

                #region 遥信
                // Cleared here so YX entries carry an empty unit instead of the unit of the last
                // YC point.
                propertyUnit = string.Empty;
                foreach (KeyValuePair<int, YXItem> item in equipItem.YXItemDict)
                {
                    // Same matching rule as for YC, but against YX-typed properties.
                    property = productInfo.PropertyInfos.FirstOrDefault(m => m.PropertyType == PropertyTypeEnum.YX && m.PropertyId == item.Value.Yx_no);
                    if (property == null)
                    {
                        continue;
                    }

                    YXItem current = equipItem.GetYXItem(item.Value.Yx_no);
                    if (current == null)
                    {
                        BaseLog.Logger.Warning($"设备号：{equip.equip_no}，遥信号：{item.Value?.Yx_no}获取yx值失败");
                        continue;
                    }

                    propertyValue = Convert.ToString(current.YXValue);
                    propertyIsAlarm = current.IsAlarm;

                    //判断遥信值是否异常
                    bool isException = propertyValue.Contains("***") || propertyValue.Contains("??") || propertyValue.Contains("@@@") || propertyValue.Contains("unknow");
                    if (isException) continue;

                    // The raw signal text "1" maps to the property's PropertyYCEvt1 label. Any
                    // other value, such as "0", maps to PropertyYCEvt0.
                    if (propertyValue == "1")
                        propertyValue = property.PropertyYCEvt1;
                    else
                        propertyValue = property.PropertyYCEvt0;

                    EquipDatas.Add(new TerminalDataInfo
                    {
                        propertyCode = property.PropertyCode,
                        propertyDataType = property.PropertyDataType,
                        propertyName = property.PropertyName,
                        propertyType = property.PropertyType.ToString(),
                        propertyUnit = propertyUnit,
                        propertyIsAlarm = propertyIsAlarm,
                        propertyValue = propertyValue
                    });
                }
                #endregion

                // The state message is already published at this point. Only the data message
                // depends on at least one mapped, non-marker value.
                if (EquipDatas.Count == 0) return;

                // Reuses the same terminal fields and status as the state message but with a new
                // requestId, so the two messages carry different ids.
                MqsDataChangedMsg mqsDataChanged = new MqsDataChangedMsg
                {
                    requestId = Guid.NewGuid().ToString(),
                    terminalId = terminal.Id,
                    terminalNo = terminal.TerminalNo,
                    terminalName = terminal.Name,
                    gatewayId = terminal.GatewayId,
                    terminalTypeId = terminal.TerminalTypeIds == null ? str1 : JsonHelper.FromJson<int[]>(terminal.TerminalTypeIds),
                    terminalTypeName = terminal.TerminalTypeNames == null ? str : JsonHelper.FromJson<string[]>(terminal.TerminalTypeNames),
                    terminalStatus = Convert.ToString(equipItem.State),
                    Data = EquipDatas
                };

                //发布MqsDataChangedMessage消息
                await busFactory.Create<MqsDataChangedEvent>().PublishAsync(new MqsDataChangedEvent
                {
                    EquipNo = terminal.EquipNo,
                    ProductId = productInfo.ProductId,
                    ProductName = productInfo.ProductName,
                    TerminalId = terminal.Id,
                    TerminalNo = terminal.TerminalNo,
                    TerminalName = terminal.Name,
                    MqsDataChangedMsg = mqsDataChanged,
                });
            }
            catch (Exception ex)
            {
                BaseLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常：{ex}");
            }
        }

        /// <summary>
        /// 指令下发执行结果
        /// </summary>
        /// <param name="setitem"></param>
        private void EquipSetParmResultHandle(SetItem setitem)
        {
            try
            {
                #region 跳过

                // Every command result is logged with its full SetItem serialized to JSON before
                // any lookup can discard it.
                BaseLog.Logger.Warning("指令下发执行结果事件，setitem信息："+Newtonsoft.Json.JsonConvert.SerializeObject(setitem));
                EquipItem equipItem = DataCenter.GetEquipItem(setitem.EquipNo);
                bool hasValue1 = northCacheService.EquipCache.TryGetValue(setitem.EquipNo, out Equip equip);
                // Command results for equipment without a cached record or product are dropped
                // after the log line.
                if (!hasValue1) return;

                bool hasValue3 = this.northCacheService.NorthProductInfoCache.TryGetValue(equip.raw_equip_no, out NorthProductInfo productInfo);
                if (!hasValue3) return;
                #endregion
               
                object objVal = null;           
                #region 虚拟设备
                // Subsystem products never build their own message here. They only complete a
                // pending event that an earlier virtual-device result stored.
                if (productInfo.ProductConnType == ProductConnType.子系统.GetHashCode())
                {
                    //虚拟设备存成静态变量，当RTU协议解析指令下发至RTU时候，再进行指令下发事件
                    SetParm setParm = northCacheService.SetParamCache.Values.FirstOrDefault(m => m.equip_no == setitem.EquipNo && m.main_instruction == setitem.MainInstruct && m.minor_instruction == setitem.MinorInstruct);
                    // Finds the first cached SetParm matching the equipment and both instruction
                    // parts. Without a match, nothing is published.
                    if (setParm == null) return;

                    // The key is built from the matching SetParm, for example equipment 12 with
                    // set 3 gives "12_3".
                    string equipKey = setParm.equip_no.ToString() + "_" + setParm.set_no.ToString();
                    // Removal takes the entry out, so it is published at most once. A missing key
                    // leaves eventMqs null and nothing is sent.
                    this.VirtualEquipMqsCommandEvent.Remove(equipKey, out MqsCommandEvent eventMqs);
                    if (eventMqs != null)
                    {
                        // An empty response gives a null body. Otherwise the JSON is parsed into a
                        // generic object before being attached.
                        objVal = string.IsNullOrEmpty(setitem.csResponse) ? null : JsonConvert.DeserializeObject(setitem.csResponse);
                        eventMqs.MqsCommandMsg.Data.CommandRsBody = objVal;
                        this.busFactory.Create<MqsCommandEvent>().PublishAsync(eventMqs).Wait();
                    }
                    // Returns here in every subsystem case, so the terminal path below never runs
                    // for subsystems.
                    return;
                }
                #endregion

                // Equipment with a product but no cached terminal produces no command message.
                bool hasValue2 = northCacheService.NorthTerminalCache.TryGetValue(setitem.EquipNo, out NorthTerminal terminal);
                if (!hasValue2) return;

                // The property may be missing, which leaves PropertyCode and PropertyName null in
                // the message rather than dropping it.
                NorthProductPropertyInfo property = productInfo.PropertyInfos.FirstOrDefault(m => m.PropertyType == PropertyTypeEnum.SET && m.PropertyId == setitem.m_SetNo);
                // A null completion flag counts as failure, so CommandMsg reads 执行失败.
                bool isSuccess = setitem.WaitSetParmIsFinish ?? false;
                
                objVal = string.IsNullOrEmpty(setitem.csResponse) ? null : JsonConvert.DeserializeObject(setitem.csResponse);
                #region 实体终端
                // Uses the incoming RequestId when present and a fresh GUID otherwise.
                // CommandRequestId still carries the raw value, which may be null or empty.
                MqsCommandMsg mqsCommandMsg = new MqsCommandMsg
                {
                    requestId = string.IsNullOrEmpty(setitem.RequestId) ? Guid.NewGuid().ToString() : setitem.RequestId,
                    terminalId = terminal.Id,
                    terminalNo = terminal.TerminalNo,
                    terminalName = terminal.Name,
                    terminalTypeId = terminal.TerminalTypeIds == null ? str1 : JsonHelper.FromJson<int[]>(terminal.TerminalTypeIds),
                    terminalTypeName = terminal.TerminalTypeNames == null ? str : JsonHelper.FromJson<string[]>(terminal.TerminalTypeNames),
                    terminalStatus = Convert.ToString(equipItem.State),
                    Data = new TerminalCommandInfo
                    {
                        PropertyCode = property?.PropertyCode,
                        PropertyName = property?.PropertyName,
                        CommandResult = isSuccess,
                        CommandMsg = isSuccess ? "执行成功" : "执行失败",
                        CommandRequestId = setitem.RequestId,
                        CommandRsBody = objVal,
                    },
                    gatewayId = terminal.GatewayId,
                };
                // The same event object is either stored for later completion or published at
                // once, depending on the product type.
                var eventMqsCommand = new MqsCommandEvent
                {
                    EquipNo = terminal.EquipNo,
                    ProductId = productInfo.ProductId,
                    ProductName = productInfo.ProductName,
                    TerminalId = terminal.Id,
                    TerminalNo = terminal.TerminalNo,
                    TerminalName = terminal.Name,
                    MqsCommandMsg = mqsCommandMsg,
                };
                #endregion

                //虚拟设备采用静态Dictionary做Config界面下发与11协议下发的对接

                if (productInfo.ProductConnType == ProductConnType.虚拟设备.GetHashCode())
                {
                    //虚拟设备存成静态变量，当RTU协议解析指令下发至RTU时候，再进行指令下发事件
                    string equipKey = setitem.MainInstruct + "_" + setitem.MinorInstruct;
                    // A newer result for the same instruction pair replaces the stored one, so
                    // only the latest is kept until a subsystem result removes it.
                    VirtualEquipMqsCommandEvent.AddOrUpdate(equipKey, eventMqsCommand, (key, value) => eventMqsCommand);
                }
                else
                {
                    // Blocks until publishing ends. This runs on the thread that raised
                    // SetParmResultEvent.
                    busFactory.Create<MqsCommandEvent>().PublishAsync(eventMqsCommand).Wait();
                }

            }
            catch (Exception ex)
            {
                BaseLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常：{ex}");
            }
        }

        /// <summary>
        /// Returns the text between the first '[' and the next ']' after stripping whitespace and
        /// quotes. Null or empty input gives "". The input must contain '['; otherwise indexing [1]
        /// throws IndexOutOfRangeException.
        /// </summary>
        public string Escape(string str)
        {
            if (string.IsNullOrEmpty(str)) return "";

            // 去掉回车、换行、制表、等
            var sb = new StringBuilder();
            // Splitting on these characters with RemoveEmptyEntries and joining the parts deletes
            // them. For example, "a [ 1,\t2 ]" becomes "a[1,2]".
            var escapes = str.Split(new char[] { ' ', '\n', '\"', '\t', '\r', '\f', '\v' }, StringSplitOptions.RemoveEmptyEntries);
            var len = escapes.Length;
            for (var i = 0; i < len; i++)
                sb.AppendFormat("{0}", escapes[i]);
            str = sb.ToString();

            // Continuing the example, splitting "a[1,2]" on '[' gives "1,2]", and the part before
            // ']' is "1,2".
            return str.Split('[')[1].Split(']')[0];
        }

        /// <summary>
        /// 监听Event实时消息,例如：总中断、低电压等、通信状态
        /// </summary>
        /// <param name="eventitem"></param>
        private void EquipEventAalarmHandle(RealTimeEventItem eventitem)
        {
            try
            {
                // Every real-time item is logged at information level before any lookup can drop
                // it.
                BaseLog.Logger.Information($"实时快照消息通知，Level：{eventitem.Level},Equipno:{eventitem.Equipno}，YCYXno:{eventitem.Ycyxno},Type:{eventitem.Type},ConTent:{eventitem.EventMsg}");
                // The equipment item is read from the data center for its status and current
                // values. Terminal, equipment and product come from the cache as in the other
                // paths.
                EquipItem equipItem = DataCenter.GetEquipItem(eventitem.Equipno);

                bool hasTerminal = northCacheService.NorthTerminalCache.TryGetValue(eventitem.Equipno, out NorthTerminal terminal);
                if (!hasTerminal) return;

                bool hasEquip = this.northCacheService.EquipCache.TryGetValue(eventitem.Equipno, out Equip equip);
                if (!hasEquip) return;

                bool hasProductInfo = this.northCacheService.NorthProductInfoCache.TryGetValue(equip.raw_equip_no, out NorthProductInfo productInfo);
                if (!hasProductInfo) return;

                //子系统不需要推送
                if (productInfo.ProductConnType == ProductConnType.子系统.GetHashCode()) return;

                NorthProductPropertyInfo property = null;
                string eventType;
                // Levels 0 and 2 become a return-to-normal event and level 3 becomes an alarm.
                // Level 1 and any other level are logged and not published.
                switch (eventitem.Level)
                {
                    case 0:
                    case 2:
                        eventType = EventType.恢复正常.ToString();
                        break;
                    case 3:
                        eventType = EventType.告警.ToString();
                        break;
                    default:
                        BaseLog.Logger.Information($"实时快照消息Level：{eventitem.Level},ConTent:{eventitem.EventMsg} 不符合推送范围");
                        return;
                }

                // The message is built before the property is resolved, and its property fields
                // are filled only after a match is found below.
                MqsAlarmMsg mqsAlarmMessage = new MqsAlarmMsg
                {
                    requestId = Guid.NewGuid().ToString(),
                    terminalId = terminal.Id,
                    terminalNo = terminal.TerminalNo,
                    terminalName = terminal.Name,
                    terminalTypeId = terminal.TerminalTypeIds == null ? str1 : JsonHelper.FromJson<int[]>(terminal.TerminalTypeIds),
                    terminalTypeName = terminal.TerminalTypeNames == null ? str : JsonHelper.FromJson<string[]>(terminal.TerminalTypeNames),
                    terminalStatus = Convert.ToString(equipItem.State),
                    gatewayId = terminal.GatewayId,
                    Data = new TerminalAlarmInfo
                    {
                        eventId = eventitem.GUID,
                        eventType = eventType,
                        eventContent = eventitem?.EventMsg,
                        eventTime = eventitem.Time.ToString("yyyy-MM-dd HH:mm:ss.fff")
                    }
                };

                string propertyValue = string.Empty;
                string propertyUnit = string.Empty;
                bool? propertyIsAlarm = false;

                // Type "C" is matched against YC properties. Its current value, unit and alarm
                // state are read from the data center.
                if (eventitem.Type == "C")
                {
                    property = productInfo.PropertyInfos.FirstOrDefault(m => m.PropertyType == PropertyTypeEnum.YC && m.PropertyId == eventitem.Ycyxno);
                    if (property == null)
                    {
                        BaseLog.Logger.Information($"实时快照消息通知 终端名称：{terminal.Name},设备号：{equipItem.iEquipno} 遥测编号：{eventitem.Ycyxno} 未在产品【{productInfo.ProductName}】中维护，不进行转发。");
                        return;
                    }
                    YCItem current = equipItem.GetYCItem(eventitem.Ycyxno);
                    if (current == null)
                    {
                        BaseLog.Logger.Warning($"设备号：{equip.equip_no}，遥测号：{eventitem.Ycyxno}获取yc值失败");
                        return;
                    }
                    propertyValue = Convert.ToString(current.YCValue);
                    propertyUnit = current.strUnit;
                    propertyIsAlarm = current.AlarmState;
                }
                else if (eventitem.Type == "X")
                {
                    // Type "X" is matched against YX properties. The value maps to PropertyYCEvt1
                    // for "1" and PropertyYCEvt0 otherwise, and the unit stays empty.
                    property = productInfo.PropertyInfos.FirstOrDefault(m => m.PropertyType == PropertyTypeEnum.YX && m.PropertyId == eventitem.Ycyxno);
                    if (property == null)
                    {
                        BaseLog.Logger.Information($"实时快照消息通知 终端名称：{terminal.Name},设备号：{equipItem.iEquipno} 遥信编号：{eventitem.Ycyxno} 未在产品【{productInfo.ProductName}】中维护，不进行转发。");
                        return;
                    }
                    YXItem current = equipItem.GetYXItem(eventitem.Ycyxno);
                    propertyValue = Convert.ToString(current.YXValue);
                    if (propertyValue == "1")
                        propertyValue = property.PropertyYCEvt1;
                    else
                        propertyValue = property.PropertyYCEvt0;

                    propertyIsAlarm = current.IsAlarm;
                }

                // Reached with a null property only when Type is neither "C" nor "X", so such
                // events are logged and dropped.
                if (property == null)
                {
                    BaseLog.Logger.Information($"实时快照消息Level：{eventitem.Level},ConTent:{eventitem.EventMsg} 不符合推送范围");
                    return;
                }

                // Completes the alarm payload with the resolved property and its current value
                // before publishing.
                mqsAlarmMessage.Data.propertyValue = propertyValue;
                mqsAlarmMessage.Data.propertyIsAlarm = propertyIsAlarm;
                mqsAlarmMessage.Data.propertyUnit = propertyUnit;
                mqsAlarmMessage.Data.propertyCode = property.PropertyCode;
                mqsAlarmMessage.Data.propertyName = property.PropertyName;
                mqsAlarmMessage.Data.propertyType = property.PropertyType.ToString();
                mqsAlarmMessage.Data.propertyDataType = property.PropertyDataType;


                BaseLog.Logger.Information($"实时快照消息通知 终端名称：{terminal.Name},设备号：{equipItem.iEquipno} 遥测遥信编号：{eventitem.Ycyxno} ");
                // Publishing is waited on synchronously inside the CollectionChanged handler, so
                // the code that added the event item waits until the message is sent.
                busFactory.Create<MqsAlarmEvent>().PublishAsync(new MqsAlarmEvent
                {
                    EquipNo = terminal.EquipNo,
                    ProductId = productInfo.ProductId,
                    ProductName = productInfo.ProductName,
                    TerminalId = terminal.Id,
                    TerminalNo = terminal.TerminalNo,
                    TerminalName = terminal.Name,
                    MqsEventMsg = mqsAlarmMessage
                }).Wait();
            }
            catch (Exception ex)
            {
                BaseLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常：{ex}");
            }
        }

        private async Task EquipOffLine(List<int> EquipNos)
        {
            try
            {
                // A null or empty key list returns at once. The caller only passes a list when at
                // least one equipment item exists.
                if (EquipNos == null || EquipNos.Count == 0) return;

                // Starts from every cached terminal's equipment number and removes those present
                // in the data center. For example, terminals {1,2,5} against equipment {1,2,3}
                // leave {5}.
                List<int> teminalEquipNos = this.northCacheService.NorthTerminalCache.Keys.ToList();
                //当前终端在设备里没有数据，提示离线
                teminalEquipNos.RemoveAll(m => EquipNos.Contains(m));
                // When every terminal has live equipment, nothing is logged or published.
                if (teminalEquipNos == null || teminalEquipNos.Count == 0) return;

                this.BaseLog.Logger.Warning($"有{teminalEquipNos?.Count}个终端不在设备缓存中，设备Id：{string.Join(',', teminalEquipNos)}，将自动报告离线");

                // Each leftover terminal passes the same cache and product checks as the periodic
                // report. Subsystem products are skipped.
                foreach (int iEquipno in teminalEquipNos)
                {
                    bool hasTerminal = this.northCacheService.NorthTerminalCache.TryGetValue(iEquipno, out NorthTerminal terminal);
                    if (!hasTerminal) continue;
                    
                    bool hasEquip = this.northCacheService.EquipCache.TryGetValue(iEquipno, out Equip equip);
                    if (!hasEquip) continue;

                    bool hasProductInfo = this.northCacheService.NorthProductInfoCache.TryGetValue(equip.raw_equip_no, out NorthProductInfo productInfo);
                    // The status is fixed to "NoCommunication" instead of being read from an
                    // equipment item, since these numbers have no entry in the data center. Each
                    // message is awaited in turn.
                    if (!hasProductInfo) continue;

                    //子系统不需要推送
                    if (productInfo.ProductConnType == ProductConnType.子系统.GetHashCode()) continue;

                    //状态报文
                    MqsStateMsg mqsStateMsg = new MqsStateMsg
                    {
                        requestId = Guid.NewGuid().ToString(),
                        terminalId = terminal.Id,
                        terminalNo = terminal.TerminalNo,
                        terminalName = terminal.Name,
                        terminalTypeId = terminal.TerminalTypeIds == null ? str1 : JsonHelper.FromJson<int[]>(terminal.TerminalTypeIds),
                        terminalTypeName = terminal.TerminalTypeNames == null ? str : JsonHelper.FromJson<string[]>(terminal.TerminalTypeNames),
                        terminalStatus = "NoCommunication",
                        gatewayId = terminal.GatewayId
                    };

                    //发布MqsStateMessage消息
                    await this.busFactory.Create<MqsStateEvent>().PublishAsync(new MqsStateEvent
                    {
                        EquipNo = terminal.EquipNo,
                        ProductId = productInfo.ProductId,
                        ProductName = productInfo.ProductName,
                        TerminalNo = terminal.TerminalNo,
                        TerminalId = terminal.Id,
                        TerminalName = terminal.Name,
                        MqsStateMsg = mqsStateMsg,
                    });
                }
               


            }
            catch (Exception ex)
            {
                // A failure here is logged and ends the offline pass for this cycle. The timing
                // loop still pauses and starts the next cycle.
                this.BaseLog.Logger.Error($"定时上报所有设备数据出现异常 Error:{ex}");
            }
        }

        #endregion

    }
}
