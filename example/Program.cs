// Plays the host: opens its database, fills its equipment, loads plug-in 002, starts part 001
// as a north plug-in would, then changes a value, finishes a set command and raises events.
using CYDAREL.North.BaseCore;
using CYDAREL.North.BaseCore.Core;
using CYDAREL.North.BaseCore.Entity;
using CYDAREL.North.BaseCore.EventBus;
using CYDAREL.North.BaseCore.Model;
using GWDataCenter;
using GWDataCenter.Database;
using IoTCenter.EventSubscriptExproc.STD;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

using (NorthDbContext db = ContextFactory.CreateContext<NorthDbContext>())
{
    // EnsureCreated is true only when it made the database, so the seed rows go in on the first
    // run only; later runs keep the file and its rows.
    if (db.Database.EnsureCreated())
    {
        db.IotEquip.Add(new IotEquip { equip_no = 1, equip_nm = "温湿度传感器", EquipConnType = (int)ProductConnType.直连设备 });
        db.IotYcp.Add(new IotYcp { equip_no = 1, yc_no = 1, yc_code = "temperature", yc_nm = "温度" });
        db.IotYxp.Add(new IotYxp { equip_no = 1, yx_no = 1, yx_code = "door", yx_nm = "门磁", evt_01 = "打开", evt_10 = "关闭" });
        db.IotSetParm.Add(new IotSetParm { equip_no = 1, set_no = 1, set_code = "reset", set_nm = "复位" });
        db.ProductProperty.Add(new ProductProperty { ProductId = 1, PropertyJosn = "[{\"Key\":\"vendor\",\"Name\":\"厂商\",\"Value\":\"demo\"}]" });
        // Both host equipments take their points from IotEquip 1 through raw_equip_no.
        db.Equip.Add(new Equip { equip_no = 1001, equip_nm = "一号传感器", raw_equip_no = 1 });
        db.Equip.Add(new Equip { equip_no = 1002, equip_nm = "二号传感器", raw_equip_no = 1 });
        db.NorthTerminal.Add(new NorthTerminal { Name = "一号终端", TerminalNo = "T1001", EquipNo = 1001, TerminalTypeIds = "[1]", TerminalTypeNames = "[\"传感器\"]", GatewayId = "GW01" });
        // No host equipment 1002 is put into DataCenter, so this terminal is reported as
        // "NoCommunication" with no data.
        db.NorthTerminal.Add(new NorthTerminal { Name = "二号终端", TerminalNo = "T1002", EquipNo = 1002, GatewayId = "GW01" });
        db.SaveChanges();
    }
}

EquipItem equip = new EquipItem { iEquipno = 1001, Equip_nm = "一号传感器", State = EquipState.COMMUNICATED };
equip.YCItemDict[1] = new YCItem { Equip_no = 1001, Yc_no = 1, Yc_nm = "温度", strUnit = "℃", YCValue = 21.5 };
equip.YXItemDict[1] = new YXItem { Equip_no = 1001, Yx_no = 1, YXValue = 1 };
DataCenter.EquipItemDict[1001] = equip;

// The first field of Proc_parm is parsed as a number; text there throws FormatException.
new CExProc().init(new GWExProcTableRow { Proc_parm = "1001,1" });

NorthStartCore.Init();
// Init returns before the cache is loaded, so values are changed only after this pause.
await Task.Delay(TimeSpan.FromSeconds(3));

// ValueChanged fires only for a different value; 21.5 to 23.0 does.
equip.YCItemDict[1].YCValue = 23.0;
// With WaitSetParmIsFinish true the result reads as success, and csResponse becomes the command's
// body.
StationItem.ReportSetParmResult(new SetItem { EquipNo = 1001, m_SetNo = 1, RequestId = "demo-request", WaitSetParmIsFinish = true, csResponse = "{\"code\":0}" });
ObservableCollection<RealTimeEventItem> events = MessageService.GetEventList();
// The first event lands at index 0, which neither part forwards; the second is reported.
for (int i = 0; i < 2; i++)
    events.Add(new RealTimeEventItem { Level = 3, Equipno = 1001, Ycyxno = 1, Type = "C", EventMsg = "温度过高", GUID = Guid.NewGuid().ToString(), Time = DateTime.Now });
// Gives the published messages time to print before the process ends.
await Task.Delay(TimeSpan.FromSeconds(2));
return 0;

/// <summary>
/// The north plug-in's part: prints every message part 001 publishes.
/// </summary>
public class PrintSubscriber : ISubscriber
{
    public void Invoke(INorthEventBusFactory busFactory)
    {
        busFactory.Subscriber<MqsStateEvent>(e => Print(e.MqsStateMsg));
        busFactory.Subscriber<MqsDataChangedEvent>(e => Print(e.MqsDataChangedMsg));
        busFactory.Subscriber<MqsAlarmEvent>(e => Print(e.MqsEventMsg));
        busFactory.Subscriber<MqsCommandEvent>(e => Print(e.MqsCommandMsg));
    }

    private static void Print(MqsBaseMsg msg) => Console.WriteLine($"{msg.GetType().Name} {JsonConvert.SerializeObject(msg)}");
}
