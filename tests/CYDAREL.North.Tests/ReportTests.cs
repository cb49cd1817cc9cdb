/*
 * Exercises the north core from end to end against the shared fixture. The tests cover start-up,
 * cache loading and reloading, the deleted-terminal cascade, periodic, offline, alarm and command
 * reports, the EF model, and CExProc's console output. RecordingSubscriber's queues fill over the
 * whole run, so each assertion picks its message by equipment number, event GUID or request id
 * rather than by position. Reports that come from the periodic cycle are awaited with Wait.Until.
 * All tests share the database and host state, and the slow-value test puts its point back to 21.5
 * for the others.
 */
using System.Diagnostics;
using CYDAREL.North.BaseCore;
using CYDAREL.North.BaseCore.Core;
using CYDAREL.North.BaseCore.Entity;
using CYDAREL.North.BaseCore.Model;
using GWDataCenter;
using GWDataCenter.Database;
using IoTCenter.EventSubscriptExproc.STD;
using Newtonsoft.Json.Linq;
using Xunit;
using static CYDAREL.North.Tests.NorthFixture;

namespace CYDAREL.North.Tests
{
    /// <summary>
    /// Joins the "north" collection so the constructor receives the one shared fixture.
    /// </summary>
    [Collection("north")]
    public class ReportTests
    {
        private readonly NorthFixture fixture;

        public ReportTests(NorthFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void Start_RunsOnce_AndServesPlugins()
        {
            Stopwatch watch = Stopwatch.StartNew();
            // A second Init must return at once and must not attach subscribers again; Attached
            // stays at 1.
            NorthStartCore.Init();
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(2));
            Assert.Equal(1, RecordingSubscriber.Attached);
            Assert.NotNull(NorthIoC.GetService<InjectedService>());
            // GetAllService lists the registrations, so the check looks for TerminalReportService
            // among them.
            Assert.Contains(NorthIoC.GetAllService(), s => s.ServiceType == typeof(TerminalReportService));
            Assert.True(Wait.Until(() => RecordingSubscriber.States.Any()));
        }

        [Fact]
        public void Cache_LoadsTheNorthConfiguration()
        {
            NorthCache cache = fixture.Cache;
            // Only the four live terminals are expected; the deleted one on equipment 999 is
            // absent.
            Assert.Equal(new[] { Direct, Offline, Subsystem, Virtual }, cache.NorthTerminalCache.Keys.OrderBy(k => k));
            Assert.Equal(2, cache.EquipCache[Subsystem].raw_equip_no);
            NorthProductInfo product = cache.NorthProductInfoCache[1];
            Assert.Equal("acme", product.ProductInfo["vendor"]);
            // Points come in order: measured points, then state points, then set points, each by
            // code.
            Assert.Equal(new[] { "temp", "hum", "door", "smoke", "reset" }, product.PropertyInfos.Select(p => p.PropertyCode));
            // Temperature gets the data type "double". The door's evt_01 label becomes
            // PropertyYCEvt1 and its evt_10 label becomes PropertyYCEvt0.
            Assert.Equal(("double", "开", "关"), (product.PropertyInfos[0].PropertyDataType, product.PropertyInfos[2].PropertyYCEvt1, product.PropertyInfos[2].PropertyYCEvt0));
            // ProductConnType is copied from the model's EquipConnType.
            Assert.Equal(1, cache.NorthProductInfoCache[2].ProductConnType);
            // Correlation 7 keeps both type-1 rules; 8 has only a type-2 rule and gets no key.
            Assert.Equal(2, cache.NorthReportRuleCache[7].Count);
            Assert.False(cache.NorthReportRuleCache.ContainsKey(8));
            Assert.Equal("reset", cache.IoTSetParamCache["1_1"].set_code);
            Assert.Equal("m", cache.SetParamCache[$"{Subsystem}_5"].main_instruction);
            Assert.Equal(new[] { "app" }, cache.GetNorthAppInfoRows().Select(a => a.AppName));

            // Later passes see changed rows, drop deleted terminals, and a product with a repeated
            // property key spoils no later product.
            using (NorthDbContext db = ContextFactory.CreateContext<NorthDbContext>())
            {
                db.Equip.Add(new Equip { equip_no = 501, raw_equip_no = 1 });
                db.NorthTerminal.Add(new NorthTerminal { Name = "T501", EquipNo = 501 });
                db.IotEquip.AddRange(new IotEquip { equip_no = 4, equip_nm = "重复" }, new IotEquip { equip_no = 5, equip_nm = "后续" });
                // Product 4 repeats key k; the reload must keep the first value and still build
                // product 5.
                db.ProductProperty.Add(new ProductProperty { ProductId = 4, PropertyJosn = "[{\"Key\":\"k\",\"Value\":\"1\"},{\"Key\":\"k\",\"Value\":\"2\"}]" });
                db.IotYcp.Add(new IotYcp { equip_no = 5, yc_no = 1, yc_code = "later", yc_nm = "后续" });
                db.SaveChanges();
            }
            // InitCache runs the whole load again on the same cache object.
            cache.InitCache();
            Assert.Equal(1, cache.EquipCache[501].raw_equip_no);
            // The first of the repeated keys wins, so the value is "1" and not "2".
            Assert.Equal("1", cache.NorthProductInfoCache[4].ProductInfo["k"]);
            Assert.Equal("later", cache.NorthProductInfoCache[5].PropertyInfos.Single().PropertyCode);
            using (NorthDbContext db = ContextFactory.CreateContext<NorthDbContext>())
            {
                // Remapping 501 and deleting its terminal checks that a second reload picks up
                // changed rows as well as new ones.
                db.Equip.Find(501).raw_equip_no = 5;
                db.NorthTerminal.Single(t => t.EquipNo == 501).IsDeleted = true;
                db.SaveChanges();
            }
            cache.InitCache();
            Assert.Equal(5, cache.EquipCache[501].raw_equip_no);
            // The deleted terminal drops out of the cache after the reload.
            Assert.False(cache.NorthTerminalCache.ContainsKey(501));
        }

        [Fact]
        public void DeletedTerminal_CascadesToPlatformRows()
        {
            // Called directly so the cascade runs now rather than waiting for a cache pass.
            fixture.Cache.UpdatePlateNorthTerminalRows();
            using NorthDbContext db = ContextFactory.CreateContext<NorthDbContext>();
            var rows = db.NorthPlatformTerminal.ToList();
            // Both rows for the deleted terminal must be marked deleted.
            Assert.All(rows.Where(r => r.TerminalId == fixture.DeletedTerminalId), r => Assert.True(r.IsDeleted));
            // The row for the other terminal must be left as it was.
            Assert.False(rows.Single(r => r.TerminalId != fixture.DeletedTerminalId).IsDeleted);
        }

        [Fact]
        public void PeriodicReport_SendsStateThenMappedValues()
        {
            Assert.True(Wait.Until(() => RecordingSubscriber.Data.Any(d => d.EquipNo == Direct)));
            // The state text is the EquipState name of the live equipment.
            Assert.Contains(RecordingSubscriber.States, s => s.EquipNo == Direct && s.MqsStateMsg.terminalStatus == "COMMUNICATED");
            MqsDataChangedMsg msg = RecordingSubscriber.Data.First(d => d.EquipNo == Direct).MqsDataChangedMsg;
            // Parsed from the terminal's "[1,2]" text.
            Assert.Equal(new[] { 1, 2 }, msg.terminalTypeId);
            // Humidity, whose value is "***", and the unmapped point 3 are missing; the state
            // points follow the measured one.
            Assert.Equal(new[] { "temp", "door", "smoke" }, msg.Data.Select(d => d.propertyCode));
            TerminalDataInfo temp = msg.Data[0];
            // The double 21.5 goes out as the text "21.5", with its unit and the item's
            // AlarmState.
            Assert.Equal(("21.5", "℃", true), (temp.propertyValue, temp.propertyUnit, temp.propertyIsAlarm));
            // Door value 1 maps to its evt_01 label, and a state point has an empty unit.
            Assert.Equal(("开", ""), (msg.Data[1].propertyValue, msg.Data[1].propertyUnit));
            Assert.Equal(("无烟", true), (msg.Data[2].propertyValue, msg.Data[2].propertyIsAlarm));

            // A cycle waits for its reports before the next one starts.
            YCItem point = DataCenter.EquipItemDict[Direct].YCItemDict[1];
            SlowValue slow = new SlowValue();
            // Each read of SlowValue takes 1.5 s. Over 4 s, cycles that did not wait for their
            // reports would read it at the same time.
            point.YCValue = slow;
            Thread.Sleep(4000);
            // Puts back 21.5, which the alarm test expects as the reported value.
            point.YCValue = 21.5;
            // A peak of 1 means no two reads ever overlapped.
            Assert.Equal(1, slow.MostAtOnce);

            // A virtual device is reported; a subsystem never is.
            Assert.True(Wait.Until(() => RecordingSubscriber.States.Any(s => s.EquipNo == Virtual)));
            // Subsystem has a terminal and live equipment, yet no state message for it is allowed.
            Assert.DoesNotContain(RecordingSubscriber.States, s => s.EquipNo == Subsystem);
        }

        /// <summary>
        /// Reads as 21.5, slowly, and counts how many reads overlap.
        /// </summary>
        private class SlowValue
        {
            private int reading;
            public int MostAtOnce;

            public override string ToString()
            {
                int now = Interlocked.Increment(ref reading);
                // A plain compare-and-store is enough here, because MostAtOnce only needs to show
                // whether the count ever passed 1.
                if (now > MostAtOnce) MostAtOnce = now;
                Thread.Sleep(1500);
                Interlocked.Decrement(ref reading);
                return "21.5";
            }
        }

        [Fact]
        public void OfflineReport_TerminalWithoutHostEquipment()
        {
            // Offline has a terminal and an Equip row but no entry in DataCenter.
            Assert.True(Wait.Until(() => RecordingSubscriber.States.Any(s => s.EquipNo == Offline)));
            // Each of its state messages reports NoCommunication, and it never gets a data
            // message.
            Assert.All(RecordingSubscriber.States.Where(s => s.EquipNo == Offline), s => Assert.Equal("NoCommunication", s.MqsStateMsg.terminalStatus));
            Assert.DoesNotContain(RecordingSubscriber.Data, d => d.EquipNo == Offline);
        }

        [Fact]
        public void AlarmReport_FollowsLevelTypeAndIndex()
        {
            var events = MessageService.GetEventList();
            RealTimeEventItem Event(int level, string type, int ycyxno, int equipNo = Direct)
                => new RealTimeEventItem { Level = level, Type = type, Ycyxno = ycyxno, Equipno = equipNo, EventMsg = "msg", GUID = Guid.NewGuid().ToString(), Time = DateTime.Now };

            RealTimeEventItem atHead = Event(3, "C", 1);
            // An event placed at index 0 is not forwarded, which Sent(atHead) checks below.
            events.Insert(0, atHead);
            // Level 3 on a measured point is reported as 告警. Level 0 on a state point is reported
            // as 恢复正常, together with the door's current label.
            RealTimeEventItem alarm = Event(3, "C", 1), recovery = Event(0, "X", 1);
            // Dropped in order: a level-1 event, an unknown type "Z", unmapped point 3, and an
            // event from the subsystem equipment.
            RealTimeEventItem[] dropped = { Event(1, "C", 1), Event(3, "Z", 1), Event(3, "C", 3), Event(3, "C", 1, Subsystem) };
            foreach (RealTimeEventItem item in new[] { alarm, recovery }.Concat(dropped)) events.Add(item);

            // The lookup is by GUID, and SingleOrDefault also fails if one event was sent twice.
            // There is no wait here, so alarms are expected to be published before Add returns.
            TerminalAlarmInfo Sent(RealTimeEventItem item) => RecordingSubscriber.Alarms.Select(a => a.MqsEventMsg.Data).SingleOrDefault(d => d.eventId == item.GUID);
            Assert.Equal(("告警", "temp", "21.5", "℃"), (Sent(alarm).eventType, Sent(alarm).propertyCode, Sent(alarm).propertyValue, Sent(alarm).propertyUnit));
            Assert.Equal(("恢复正常", "door", "开"), (Sent(recovery).eventType, Sent(recovery).propertyCode, Sent(recovery).propertyValue));
            Assert.Null(Sent(atHead));
            Assert.All(dropped, item => Assert.Null(Sent(item)));
        }

        [Fact]
        public void CommandReport_DirectAndVirtualThroughSubsystem()
        {
            MqsCommandMsg Sent(string requestId) => RecordingSubscriber.Commands.Select(c => c.MqsCommandMsg).SingleOrDefault(c => c.Data.CommandRequestId == requestId);

            StationItem.ReportSetParmResult(new SetItem { EquipNo = Direct, m_SetNo = 1, RequestId = "ok", WaitSetParmIsFinish = true, csResponse = "{\"code\":0}" });
            // WaitSetParmIsFinish left null counts as failure: 执行失败 with no body.
            StationItem.ReportSetParmResult(new SetItem { EquipNo = Direct, m_SetNo = 1, RequestId = "unknown" });
            MqsCommandMsg ok = Sent("ok");
            Assert.Equal(("ok", "reset", true, "执行成功"), (ok.requestId, ok.Data.PropertyCode, ok.Data.CommandResult, ok.Data.CommandMsg));
            // csResponse is parsed into a JSON object for CommandRsBody.
            Assert.Equal(0, ((JObject)ok.Data.CommandRsBody)["code"]);
            Assert.Equal((false, "执行失败", null), (Sent("unknown").Data.CommandResult, Sent("unknown").Data.CommandMsg, Sent("unknown").Data.CommandRsBody));

            // The virtual device's result waits for the subsystem's result for equipment 201, set 5.
            StationItem.ReportSetParmResult(new SetItem { EquipNo = Virtual, m_SetNo = 1, MainInstruct = $"{Subsystem}", MinorInstruct = "5", RequestId = "virtual", WaitSetParmIsFinish = true });
            // Nothing is published until the subsystem's result arrives.
            Assert.Null(Sent("virtual"));
            SetItem subsystem = new SetItem { EquipNo = Subsystem, m_SetNo = 5, MainInstruct = "m", MinorInstruct = "n", WaitSetParmIsFinish = true, csResponse = "{\"from\":\"subsystem\"}" };
            StationItem.ReportSetParmResult(subsystem);
            // Reported twice, yet SingleOrDefault in Sent shows the virtual result goes out only
            // once.
            StationItem.ReportSetParmResult(subsystem);
            MqsCommandMsg completed = Sent("virtual");
            // The property code comes from the virtual set row (vset), and the body from the
            // subsystem's response.
            Assert.Equal(("vset", "subsystem"), (completed.Data.PropertyCode, (string)((JObject)completed.Data.CommandRsBody)["from"]));
        }

        [Fact]
        public void ContextFactory_GivesTheWholeModel()
        {
            using (NorthDbContext db = ContextFactory.CreateContext<NorthDbContext>())
            {
                db.NorthTerminalType.Add(new NorthTerminalType { Code = "c", Name = "n" });
                db.Ycp.Add(new Ycp { equip_no = Direct, yc_no = 1 });
                db.Yxp.Add(new Yxp { equip_no = Direct, yx_no = 1, yx_nm = "门", yx_code = "door" });
                db.NorthSubscription.Add(new NorthSubscription { CallbackUrl = "url" });
                db.NorthPlatform.Add(new NorthPlatforms { Code = "p" });
                db.NorthPlatformRegisterParm.Add(new NorthPlatformRegisterParm { Code = "k" });
                // Saves one row into each table the other tests do not touch, to show the context
                // maps it.
                db.SaveChanges();
            }
            using NorthDbContext read = ContextFactory.CreateContext<NorthDbContext>();
            Assert.Equal((1, "door"), (read.Ycp.Count(), read.Yxp.Single().yx_code));
            Assert.Equal(("c", "url", "p", "k"), (read.NorthTerminalType.Single().Code, read.NorthSubscription.Single().CallbackUrl, read.NorthPlatform.Single().Code, read.NorthPlatformRegisterParm.Single().Code));
        }

        [Fact]
        public void ExProc_PrintsValueChangesSetResultsAndEvents()
        {
            // A first Proc_parm part that is not a number throws FormatException.
            Assert.Throws<FormatException>(() => new CExProc().init(new GWExProcTableRow { Proc_parm = "x,1" }));

            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Synchronized, because the plug-in may write from threads other than the test thread.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                CExProc proc = new CExProc();
                Assert.True(proc.init(new GWExProcTableRow { Proc_parm = $"{PlainEquip},1" }));
                // Set up once per instance: a later call reads no Proc_parm.
                Assert.True(proc.init(new GWExProcTableRow { Proc_parm = "x,1" }));
                // 7.25 differs from 1.0, so ValueChanged fires once.
                DataCenter.EquipItemDict[PlainEquip].YCItemDict[1].YCValue = 7.25;
                // WaitSetParmIsFinish false is printed as a failed command for set 9.
                StationItem.ReportSetParmResult(new SetItem { EquipNo = PlainEquip, m_SetNo = 9, WaitSetParmIsFinish = false });
                var events = MessageService.GetEventList();
                // Only 事件1 is asserted, because 事件0 lands at index 0 when the list is still empty,
                // and such an event is not printed.
                for (int i = 0; i < 2; i++)
                    events.Add(new RealTimeEventItem { Level = 3, Equipno = PlainEquip, Ycyxno = 1, Type = "C", EventMsg = $"事件{i}" });
            }
            finally
            {
                // Restored in finally so later tests write to the real console even if a step
                // throws.
                Console.SetOut(console);
            }
            string text = output.ToString();
            // Exactly one line means one handler per instance, even after init was called twice.
            Assert.Single(text.Split('\n'), l => l.Contains($"测点数据变化事件：设备设备{PlainEquip}的测点压力的值为7.25"));
            Assert.Contains($"设备设备{PlainEquip}的指令9下发失败", text);
            Assert.Contains("ConTent:事件1", text);
        }
    }
}
