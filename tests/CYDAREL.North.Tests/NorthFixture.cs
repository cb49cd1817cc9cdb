/*
 * Sets up the host state that every north test runs against, plus the plug-in types the core is
 * expected to find at start-up. NorthFixture first points the host database at a new temporary
 * SQLite file and seeds model equipment, points, set parameters, report rules, apps and terminals.
 * It then fills DataCenter with live equipment, starts NorthStartCore once and waits for its
 * cache. RecordingSubscriber and TestInjection are taken up at start, as the tests check.
 * RecordingSubscriber's static queues gather every published message, and Wait.Until polls for
 * results that arrive on background work.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using CYDAREL.North.BaseCore;
using CYDAREL.North.BaseCore.Core;
using CYDAREL.North.BaseCore.Entity;
using CYDAREL.North.BaseCore.EventBus;
using CYDAREL.North.BaseCore.Model;
using GWDataCenter;
using GWDataCenter.Database;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CYDAREL.North.Tests
{
    /// <summary>
    /// The host's side, once for all tests: a temporary database with a north configuration,
    /// the live equipment, then NorthStartCore.Init().
    /// </summary>
    public class NorthFixture
    {
        /// <summary>
        /// Instance equipment numbers. Direct and Offline both map to model 1, but only Direct gets
        /// live equipment below. PlainEquip has live equipment and no north rows at all; it is used
        /// by the CExProc test.
        /// </summary>
        public const int Direct = 101, Offline = 102, Subsystem = 201, Virtual = 301, PlainEquip = 401;
        /// <summary>
        /// Set only after the first SaveChanges assigns the id; the cascade test compares platform
        /// rows against it.
        /// </summary>
        public int DeletedTerminalId;

        public NorthFixture()
        {
            // A fresh file name on each run means EnsureCreated always starts empty. GWDbProvider
            // reads this variable when it builds a provider, so it is set before the first context
            // is created.
            Environment.SetEnvironmentVariable(GWDbProvider.DbFileSetting, Path.Combine(Path.GetTempPath(), $"north-{Guid.NewGuid():N}.db"));
            using (NorthDbContext db = ContextFactory.CreateContext<NorthDbContext>())
            {
                db.Database.EnsureCreated();
                // Model 1 leaves EquipConnType at its default, model 2 uses 1 and model 3 uses 2.
                // The tests treat these as the direct, subsystem and virtual kinds: the subsystem
                // is never reported and the virtual one is.
                db.IotEquip.AddRange(new IotEquip { equip_no = 1, equip_nm = "直连" }, new IotEquip { equip_no = 2, equip_nm = "子系统", EquipConnType = 1 }, new IotEquip { equip_no = 3, equip_nm = "虚拟", EquipConnType = 2 });
                // Model 1 maps measured points 1 and 2 only. Live point 3 on Direct has no row
                // here, and the data test expects it to be left out.
                db.IotYcp.AddRange(new IotYcp { equip_no = 1, yc_no = 1, yc_code = "temp", yc_nm = "温度" }, new IotYcp { equip_no = 1, yc_no = 2, yc_code = "hum", yc_nm = "湿度" }, new IotYcp { equip_no = 2, yc_no = 1, yc_code = "sub", yc_nm = "子" });
                // evt_01 and evt_10 become the reported text for a state value. Door value 1 is
                // expected as 开, and smoke value 0 as 无烟.
                db.IotYxp.AddRange(new IotYxp { equip_no = 1, yx_no = 1, yx_code = "door", yx_nm = "门", evt_01 = "开", evt_10 = "关" }, new IotYxp { equip_no = 1, yx_no = 2, yx_code = "smoke", yx_nm = "烟", evt_01 = "有烟", evt_10 = "无烟" });
                // The cache keys these as equipment_set, so this first row is
                // IoTSetParamCache["1_1"].
                db.IotSetParm.AddRange(new IotSetParm { equip_no = 1, set_no = 1, set_code = "reset", set_nm = "复位" }, new IotSetParm { equip_no = 3, set_no = 1, set_code = "vset", set_nm = "虚拟设置" });
                // PropertyJosn holds a JSON list of key/value pairs; the cache test expects
                // ProductInfo["vendor"] to be "acme".
                db.ProductProperty.Add(new ProductProperty { ProductId = 1, PropertyJosn = "[{\"Key\":\"vendor\",\"Name\":\"厂商\",\"Value\":\"acme\"}]" });
                // Two type-1 rules share correlation 7 and one type-2 rule uses 8. The cache test
                // expects two entries under 7 and no key 8.
                db.NorthReportRule.AddRange(new NorthReportRule { Type = 1, CorrelationId = 7 }, new NorthReportRule { Type = 1, CorrelationId = 7 }, new NorthReportRule { Type = 2, CorrelationId = 8 });
                // The deleted app must not appear in GetNorthAppInfoRows.
                db.NorthAppInfo.AddRange(new NorthAppInfo { AppName = "app" }, new NorthAppInfo { AppName = "gone", IsDeleted = true });
                // raw_equip_no links each instance to its model, which supplies its point codes.
                db.Equip.AddRange(new Equip { equip_no = Direct, raw_equip_no = 1 }, new Equip { equip_no = Offline, raw_equip_no = 1 }, new Equip { equip_no = Subsystem, raw_equip_no = 2 }, new Equip { equip_no = Virtual, raw_equip_no = 3 });
                // The subsystem's set 5 with instructions m and n is what the virtual command test
                // sends through.
                db.SetParm.Add(new SetParm { equip_no = Subsystem, set_no = 5, main_instruction = "m", minor_instruction = "n" });
                foreach (int equipNo in new[] { Direct, Offline, Subsystem, Virtual })
                    db.NorthTerminal.Add(new NorthTerminal { Name = $"T{equipNo}", TerminalNo = $"NO{equipNo}", EquipNo = equipNo, TerminalTypeIds = "[1,2]", TerminalTypeNames = "[\"a\",\"b\"]", GatewayId = "GW" });
                // A deleted terminal whose equipment 999 has no Equip row; the cache must leave it
                // out.
                NorthTerminal deleted = new NorthTerminal { Name = "deleted", EquipNo = 999, IsDeleted = true };
                db.NorthTerminal.Add(deleted);
                // This save must come first, because the platform rows below need deleted.Id.
                db.SaveChanges();
                DeletedTerminalId = deleted.Id;
                // Two platform rows belong to the deleted terminal and must be cascaded. The third
                // uses another terminal's id and must stay untouched.
                db.NorthPlatformTerminal.AddRange(new NorthPlatformTerminals { TerminalId = deleted.Id, PlatformId = 1 }, new NorthPlatformTerminals { TerminalId = deleted.Id, PlatformId = 2 }, new NorthPlatformTerminals { TerminalId = deleted.Id - 1, PlatformId = 1 });
                db.SaveChanges();
            }

            EquipItem direct = Equip(Direct);
            // AlarmState true is expected to show as propertyIsAlarm on the temperature value.
            direct.YCItemDict[1] = new YCItem { Equip_no = Direct, Yc_no = 1, Yc_nm = "温度", YCValue = 21.5, strUnit = "℃", AlarmState = true };
            // The text "***" is not a number, and the data test expects humidity to be missing
            // from the report.
            direct.YCItemDict[2] = new YCItem { Equip_no = Direct, Yc_no = 2, Yc_nm = "湿度", YCValue = "***" };
            direct.YCItemDict[3] = new YCItem { Equip_no = Direct, Yc_no = 3, Yc_nm = "未映射", YCValue = 1 };
            direct.YXItemDict[1] = new YXItem { Equip_no = Direct, Yx_no = 1, YXValue = 1 };
            // IsAlarm true on smoke is expected to show as propertyIsAlarm.
            direct.YXItemDict[2] = new YXItem { Equip_no = Direct, Yx_no = 2, YXValue = 0, IsAlarm = true };
            Equip(Subsystem).YCItemDict[1] = new YCItem { Equip_no = Subsystem, Yc_no = 1, Yc_nm = "子", YCValue = 5 };
            // The virtual equipment needs no points; being in DataCenter is enough for it to be
            // reported.
            Equip(Virtual);
            Equip(PlainEquip).YCItemDict[1] = new YCItem { Equip_no = PlainEquip, Yc_no = 1, Yc_nm = "压力", YCValue = 1.0 };

            // Called only after the database and the live equipment are ready, so the first load
            // sees them.
            NorthStartCore.Init();
            Cache = NorthIoC.GetService<NorthCache>();
            // The only SetParm row belongs to Subsystem, so a non-empty cache shows the load got
            // that far. The result is not checked, so a 20-second timeout shows up only as failing
            // tests.
            Wait.Until(() => Cache.SetParamCache.Count > 0);
        }

        public NorthCache Cache { get; }

        private static EquipItem Equip(int equipNo)
        {
            // The assignment expression returns the new item so callers can add points in one
            // line. It replaces any equipment already held under that number.
            return DataCenter.EquipItemDict[equipNo] = new EquipItem { iEquipno = equipNo, Equip_nm = $"设备{equipNo}", State = EquipState.COMMUNICATED };
        }
    }

    /// <summary>
    /// Every class marked with this name shares one NorthFixture instance.
    /// </summary>
    [CollectionDefinition("north")]
    public class NorthCollection : ICollectionFixture<NorthFixture>
    {
    }

    /// <summary>
    /// A plug-in's subscriber that fails; the ones after it still attach.
    /// </summary>
    public class FailingSubscriber : ISubscriber
    {
        /// <summary>
        /// Throws on attach; the start-up test still finds RecordingSubscriber attached.
        /// </summary>
        public void Invoke(INorthEventBusFactory busFactory) => throw new InvalidOperationException("subscriber fails");
    }

    /// <summary>
    /// The north plug-in's part: keeps every message part 001 publishes.
    /// </summary>
    public class RecordingSubscriber : ISubscriber
    {
        /// <summary>
        /// Counts Invoke calls; the start-up test expects 1 even after Init runs twice.
        /// </summary>
        public static int Attached;
        /// <summary>
        /// Static, so tests read the queues without holding the subscriber instance. Concurrent,
        /// because reports arrive while the test thread reads.
        /// </summary>
        public static readonly ConcurrentQueue<MqsStateEvent> States = new();
        public static readonly ConcurrentQueue<MqsDataChangedEvent> Data = new();
        public static readonly ConcurrentQueue<MqsAlarmEvent> Alarms = new();
        public static readonly ConcurrentQueue<MqsCommandEvent> Commands = new();

        public void Invoke(INorthEventBusFactory busFactory)
        {
            Interlocked.Increment(ref Attached);
            // Each handler is the queue's Enqueue method, so every message is kept in arrival
            // order.
            busFactory.Subscriber<MqsStateEvent>(States.Enqueue);
            busFactory.Subscriber<MqsDataChangedEvent>(Data.Enqueue);
            busFactory.Subscriber<MqsAlarmEvent>(Alarms.Enqueue);
            busFactory.Subscriber<MqsCommandEvent>(Commands.Enqueue);
        }
    }

    public class InjectedService
    {
    }

    public class TestInjection : INorthInjection
    {
        /// <summary>
        /// The start-up test resolves InjectedService from NorthIoC to show this registration took
        /// effect.
        /// </summary>
        public void Invoke(IServiceCollection services) => services.AddSingleton<InjectedService>();
    }

    public static class Wait
    {
        /// <summary>
        /// Polls until the condition holds; false after the bound.
        /// </summary>
        public static bool Until(Func<bool> condition, int seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Gives up without a final check: at 20 seconds and 50 ms steps, the condition is
                // tried about 400 times.
                if (watch.Elapsed.TotalSeconds > seconds) return false;
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
