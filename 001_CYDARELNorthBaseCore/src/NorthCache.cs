/*
 * Keeps in-memory copies of north terminals, equipment rows, products, report rules and set
 * parameters, and refreshes them from the database every 30 seconds on a background loop that the
 * constructor starts. Each pass first runs InitCache, which calls the Get…Rows readers in a fixed
 * order and merges their results into the concurrent dictionaries. It then runs
 * UpdatePlateNorthTerminalRows, which writes soft deletes from terminals through to their platform
 * bindings. Every database access takes the shared GWDbProvider.lockstate lock, so this class and
 * any other code that takes that lock use the context one at a time.
 */
using CYDAREL.North.BaseCore.Core;
using CYDAREL.North.BaseCore.Entity;
using CYDAREL.North.BaseCore.Model;
using CYDAREL.North.BaseCore.Utils;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace CYDAREL.North.BaseCore
{
    /// <summary>
    /// Callers read the public dictionaries directly, so the dictionaries are empty until the first
    /// background pass has finished.
    /// </summary>
    public class NorthCache
    {
        /// <summary>
        /// This one context is shared by the refresh loop and by any outside caller of the public
        /// readers, and the lock around each query is what keeps those uses apart.
        /// </summary>
        NorthDbContext northDbContext;
        private Serilogger AppLog;
        public ConcurrentDictionary<int, NorthTerminal> NorthTerminalCache { get; set; } = new ConcurrentDictionary<int, NorthTerminal>();
        public ConcurrentDictionary<int, Equip> EquipCache { get; set; } = new ConcurrentDictionary<int, Equip>();
        public ConcurrentDictionary<int, NorthProductInfo> NorthProductInfoCache { get; set; } = new ConcurrentDictionary<int, NorthProductInfo>();
        public ConcurrentDictionary<int, List<NorthReportRule>> NorthReportRuleCache { get; set; } = new ConcurrentDictionary<int, List<NorthReportRule>>();
        public ConcurrentDictionary<string, IotSetParm> IoTSetParamCache { get; set; } = new ConcurrentDictionary<string, IotSetParm>();
        public ConcurrentDictionary<string, SetParm> SetParamCache { get; set; } = new ConcurrentDictionary<string, SetParm>();
        public ConcurrentDictionary<string, NorthPlatformTerminals> NorthPlatformTerminalCache { get; set; } = new ConcurrentDictionary<string, NorthPlatformTerminals>();
        /// <summary>
        /// The constructor starts the refresh loop before it returns and does not wait for the
        /// first load.
        /// </summary>
        public NorthCache(NorthDbContext _northDbContext, GWNorthLog _logService)
        {
            this.northDbContext = _northDbContext;
            this.AppLog = _logService.Log;
            RefreshCache();
        }

        public void RefreshCache()
        {
            // The loop has no exit, so it runs for the life of the process. LongRunning gives a
            // dedicated thread only to the part before the first await, and later passes continue
            // on thread-pool threads.
            Task.Factory.StartNew(async () =>
            {
                while (true)
                {
                    this.InitCache();
                    this.UpdatePlateNorthTerminalRows();
                    // The 30-second wait starts only after both steps have finished, so the time
                    // between the starts of two passes is 30 seconds plus the length of a pass.
                    await Task.Delay(TimeSpan.FromSeconds(30)).ConfigureAwait(true);
                }
            }, default, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
        /// <summary>
        /// A terminal that is deleted or leaves the database leaves the cache. Other entries are
        /// only added or replaced here, so such a row keeps its last cached value until the
        /// process restarts.
        /// </summary>
        public void InitCache()
        {
            try
            {
                // On a read error this reader returns an empty list, and the removal loop below
                // then clears every cached terminal for that pass.
                var northTerminals = this.GetNorthTerminalRows();
                northTerminals.ForEach(e =>
                {
                    this.NorthTerminalCache.AddOrUpdate(e.EquipNo, e, (key, northterminal) => e);
                });
                // Keys returns a snapshot, so entries can be removed while it is being walked. For
                // example, with cached keys {1,2,3} and database rows {1,3}, key 2 is removed.
                foreach (var equipNo in this.NorthTerminalCache.Keys.Except(northTerminals.Select(m => m.EquipNo)))
                {
                    this.NorthTerminalCache.TryRemove(equipNo, out _);
                }
                // Each reader takes and releases the lock on its own, and this blocking 10 ms
                // pause sits between two such reads.
                Task.Delay(TimeSpan.FromMilliseconds(10)).Wait();

                // GetEquipRows, GetIotSetParmRows and GetSetParmRows return null after a caught
                // error. ForEach then throws, and the catch below ends the pass, so the caches
                // after that point keep their previous contents.
                var equips = this.GetEquipRows();
                equips.ForEach(e =>
                {
                    this.EquipCache.AddOrUpdate(e.equip_no, e, (key, equip) => e);
                });
                Task.Delay(TimeSpan.FromMilliseconds(10)).Wait();

                var northProductInfos = this.GetNorthProductInfoRows();
                northProductInfos.ForEach(e =>
                {
                    this.NorthProductInfoCache.AddOrUpdate(e.ProductId, e, (key, equip) => e);
                });
                Task.Delay(TimeSpan.FromMilliseconds(10)).Wait();


                var northReportRules = this.GetNorthReportRuleRows();
                // Rules are keyed by CorrelationId, and each group replaces the whole cached list
                // for its key.
                foreach (var group in northReportRules.GroupBy(m => m.CorrelationId))
                {
                    var groupList = group.ToList();
                    this.NorthReportRuleCache.AddOrUpdate(group.Key, groupList, (key, equip) => groupList);
                }
                Task.Delay(TimeSpan.FromMilliseconds(10)).Wait();


                var iotsetparms = this.GetIotSetParmRows();
                iotsetparms.ForEach(e =>
                {
                    // The key joins equipment number and set number, for example equip_no 5 and
                    // set_no 12 give "5_12". The same scheme is used for SetParamCache below.
                    var k = e.equip_no.ToString() + "_" + e.set_no.ToString();
                    this.IoTSetParamCache.AddOrUpdate(k, e, (key, equip) => e);
                });


                var setparms = this.GetSetParmRows();
                setparms.ForEach(e =>
                {
                    var k = e.equip_no.ToString() + "_" + e.set_no.ToString();
                    this.SetParamCache.AddOrUpdate(k, e, (key, equip) => e);
                });
            }
            catch (Exception ex)
            {
                // A failure here goes to the console and not to AppLog, and it ends the current
                // pass, which leaves the caches partly refreshed.
                Console.WriteLine($"{MethodBase.GetCurrentMethod().Name}出现异常：{ex}");
            }
        }

        /// <summary>
        /// 获取应用列表
        /// </summary>
        /// <returns></returns>
        public List<NorthAppInfo> GetNorthAppInfoRows()
        {
            // Only rows that are not soft-deleted are returned.
            List<NorthAppInfo> result;
            try
            {
                lock (GWDataCenter.Database.GWDbProvider.lockstate)
                {
                    result = this.northDbContext.NorthAppInfo.AsNoTracking().Where(m => m.IsDeleted == false).ToList();
                    return result;
                }
            }
            catch (Exception ex)
            {
                this.AppLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常:{ex}");
            }
            finally
            {
                // The return inside the lock has already captured the list, so clearing result
                // here does not affect that path. After a caught error the method returns null.
                result = null;
            }
            return result;
        }

        /// <summary>
        /// 主终端配置
        /// </summary>
        /// <returns></returns>
        public List<NorthTerminal> GetNorthTerminalRows()
        {
            // Starting from an empty list means a caught error returns an empty list and never
            // null.
            List<NorthTerminal> result = new List<NorthTerminal>();
            try
            {
                lock (GWDataCenter.Database.GWDbProvider.lockstate)
                {
                    result = this.northDbContext.NorthTerminal.AsNoTracking().Where(m => m.IsDeleted == false).ToList();
                    return result;
                }
            }
            catch (Exception ex)
            {
                this.AppLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常:{ex}");
            }
            return result;
        }

        /// <summary>
        /// 获取产品列表
        /// </summary>
        /// <returns></returns>
        public List<NorthProductInfo> GetNorthProductInfoRows()
        {
            List<NorthProductInfo> result = new List<NorthProductInfo>();
            try
            {
                List<Entity.IotEquip> iotEquips = null;
                List<Entity.IotYcp> iotYcps = null;
                List<Entity.IotYxp> iotYxps = null;
                List<Entity.IotSetParm> iotSetParms = null;
                List<Entity.ProductProperty> productPropertys = null;
                // All five tables are read under a single lock hold, and the joining below then
                // runs in memory without the lock.
                lock (GWDataCenter.Database.GWDbProvider.lockstate)
                {
                    iotEquips = this.northDbContext.IotEquip.AsNoTracking().ToList();
                    iotYcps = this.northDbContext.IotYcp.AsNoTracking().ToList();
                    iotYxps = this.northDbContext.IotYxp.AsNoTracking().ToList();
                    iotSetParms = this.northDbContext.IotSetParm.AsNoTracking().ToList();
                    productPropertys = this.northDbContext.ProductProperty.AsNoTracking().ToList();
                }
                // Products come only from IotEquip rows, and ProductId is the equipment number.
                // Without any equipment the result is empty even if the other tables have rows.
                if (iotEquips == null || iotEquips.Count == 0) return result;
                // A null EquipConnType becomes 0.
                result.AddRange(iotEquips.Select(m => new NorthProductInfo() { ProductId = m.equip_no, ProductName = m.equip_nm, ProductConnType = m.EquipConnType ?? 0 }));
                foreach (var item in result)
                {
                    // Only the first ProductProperty row for a product is used.
                    var productProperty = productPropertys.FirstOrDefault(m => m.ProductId == item.ProductId);
                    if (productProperty != null)
                    {
                        item.ProductInfo = new Dictionary<string, string>();
                        // The property JSON is a list of key/value items. A JSON null yields a
                        // null list, and the ?. below then leaves ProductInfo empty.
                        var tmps = JsonConvert.DeserializeObject<List<ProductPropertyItem>>(productProperty.PropertyJosn);
                        tmps?.ForEach(m =>
                        {
                            // A repeated key keeps its first value.
                            item.ProductInfo.TryAdd(m.Key, m.Value);
                        });
                    }
                    // PropertyInfos is always a fresh list, holding YC entries first, then YX
                    // entries, then SET entries, for this product only.
                    item.PropertyInfos = new List<NorthProductPropertyInfo>();

                    if (iotYcps != null)
                    {
                        foreach (var iotycp in iotYcps.Where(m => m.equip_no == item.ProductId))
                        {
                            var datatype = this.GetYCPropertyDataType(iotycp.datatype);
                            item.PropertyInfos.Add(new NorthProductPropertyInfo() { PropertyCode = iotycp.yc_code, PropertyId = iotycp.yc_no, PropertyName = iotycp.yc_nm, PropertyDataType = datatype, PropertyType = PropertyTypeEnum.YC });
                        }
                    }

                    if (iotYxps != null)
                    {
                        foreach (var iotyxp in iotYxps.Where(m => m.equip_no == item.ProductId))
                        {
                            var datatype = this.GetYXPropertyDataType(iotyxp.datatype);
                            // The YX event texts map crosswise: evt_10 goes to PropertyYCEvt0 and
                            // evt_01 goes to PropertyYCEvt1.
                            item.PropertyInfos.Add(new NorthProductPropertyInfo() { PropertyCode = iotyxp.yx_code, PropertyId = iotyxp.yx_no, PropertyName = iotyxp.yx_nm, PropertyDataType = datatype, PropertyType = PropertyTypeEnum.YX, PropertyYCEvt0 = iotyxp.evt_10, PropertyYCEvt1 = iotyxp.evt_01 });
                        }
                    }

                    if (iotSetParms != null)
                    {
                        foreach (var iotsetparm in iotSetParms.Where(m => m.equip_no == item.ProductId))
                        {
                            // SET entries get no PropertyDataType.
                            item.PropertyInfos.Add(new NorthProductPropertyInfo() { PropertyCode = iotsetparm.set_code, PropertyId = iotsetparm.set_no, PropertyName = iotsetparm.set_nm, PropertyType = PropertyTypeEnum.SET });
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                this.AppLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常:{ex}");
            }
            return result;
        }

        /// <summary>
        /// The result depends only on whether the text is empty. A null or "" value gives "double",
        /// and any other value, such as "int", gives "string".
        /// </summary>
        private string GetYCPropertyDataType(string datatype)
        {
            if (string.IsNullOrEmpty(datatype)) return "double";
            return "string";
        }

        private string GetYXPropertyDataType(string datatype)
        {
            return "string";
        }

        /// <summary>
        /// iot设备列表
        /// </summary>
        /// <returns></returns>
        public List<Equip> GetEquipRows()
        {
            // Unlike GetNorthTerminalRows, this returns null after a caught error and not an empty
            // list.
            try
            {
                lock (GWDataCenter.Database.GWDbProvider.lockstate)
                {
                    return this.northDbContext.Equip.AsNoTracking().ToList();
                }
            }
            catch (Exception ex)
            {
                this.AppLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常:{ex}");
            }
            return null;
        }

        /// <summary>
        /// IOT设置参数
        /// </summary>
        /// <returns></returns>
        public List<IotSetParm> GetIotSetParmRows()
        {
            try
            {
                lock (GWDataCenter.Database.GWDbProvider.lockstate)
                {

                    return this.northDbContext.IotSetParm.AsNoTracking().ToList();
                }
            }
            catch (Exception ex)
            {
                this.AppLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常:{ex}");
            }
            return null;
        }

        /// <summary>
        /// 获取平台上报规则
        /// </summary>
        /// <returns></returns>
        public List<NorthReportRule> GetNorthReportRuleRows()
        {
            List<NorthReportRule> result;
            try
            {
                lock (GWDataCenter.Database.GWDbProvider.lockstate)
                {
                    // Only rules whose Type equals ReportRuleTypes.Platform are loaded.
                    result = this.northDbContext.NorthReportRule.AsNoTracking().Where(m => m.Type == (int)ReportRuleTypes.Platform).ToList();
                    return result;
                }
            }
            catch (Exception ex)
            {
                this.AppLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常:{ex}");
            }
            finally
            {
                // As in GetNorthAppInfoRows, a successful read has already returned its list, and
                // only the error path returns null.
                result = null;
            }
            return result;
        }

        /// <summary>
        /// 更新终端平台绑定关系
        /// </summary>
        /// <returns></returns>
        public void UpdatePlateNorthTerminalRows()
        {
            try
            {
                lock (GWDataCenter.Database.GWDbProvider.lockstate)
                {
                    // hasChanges stops SaveChanges from running on passes where no binding
                    // changed.
                    bool hasChanges = false;
                    // Soft-deleted terminals are included here, unlike in GetNorthTerminalRows,
                    // because they are the rows this method looks for.
                    var northTerminals = this.northDbContext.NorthTerminal.AsNoTracking().ToList();
                    var northPlatformTerminals = this.northDbContext.NorthPlatformTerminal.AsNoTracking().ToList();
                    // This read is tracked by the context, so changes to these entities are
                    // written by SaveChanges.
                    var northPlatformTerminalsWritable = this.northDbContext.NorthPlatformTerminal.ToList();
                    // Only deletion is carried over. A terminal that is restored does not restore
                    // its bindings here.
                    foreach (var item in northTerminals.Where(m => m.IsDeleted == true))
                    {
                        foreach (var city in northPlatformTerminalsWritable.Where(m => m.TerminalId == item.Id))
                        {
                            if (city.IsDeleted != true)
                            {
                                if (!hasChanges) hasChanges = true;
                                city.IsDeleted = item.IsDeleted;
                                // Setting the state to Modified marks every column of the binding
                                // for update, not only IsDeleted.
                                this.northDbContext.Entry(city).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                            }
                        }
                    }
                    // The save runs inside the lock, so the write also does not overlap other lock
                    // holders.
                    if (hasChanges) this.northDbContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                this.AppLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常:{ex}");
            }
        }


        /// <summary>
        /// IOT设备参数
        /// </summary>
        /// <returns></returns>
        public List<SetParm> GetSetParmRows()
        {
            try
            {
                lock (GWDataCenter.Database.GWDbProvider.lockstate)
                {

                    // As with the IoT set parameters, a caught error returns null, and InitCache
                    // then stops at this step.
                    return this.northDbContext.SetParm.AsNoTracking().ToList();
                }
            }
            catch (Exception ex)
            {
                this.AppLog.Logger.Error($"{MethodBase.GetCurrentMethod().Name}出现异常:{ex}");
            }
            return null;
        }

    }
}
