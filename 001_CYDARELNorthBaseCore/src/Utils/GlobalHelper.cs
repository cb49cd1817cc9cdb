using System.Reflection;
using GWDataCenter;
using Microsoft.Extensions.DependencyInjection;
using Single = System.Single;

namespace CYDAREL.North.BaseCore.Utils;

/// <summary>
/// Process-wide helpers; ServiceProvider has to be assigned before any code reads it.
/// </summary>
public static class GlobalHelper
{
    public static ServiceProvider ServiceProvider;

    private const string NorthDllConatins = "CYDAREL.North";

    private static long lastOnlyId;

    public static string GetOnlyId()
    {
        // Ticks since 1970 as 16 hex digits; a call within the tick of the last id takes the next
        // tick, so no two ids are the same.
        long last, id;
        do
        {
            last = Interlocked.Read(ref lastOnlyId);
            id = Math.Max(ToTimestamp(DateTime.Now), last + 1);
        } while (Interlocked.CompareExchange(ref lastOnlyId, id, last) != last);
        return id.ToString("x16");
    }

    /// <summary>
    /// Counts 100 ns ticks, not seconds, and ignores the DateTime kind, so a local time is not
    /// converted to UTC.
    /// </summary>
    public static long ToTimestamp(DateTime dateTime)
    {
        DateTime utcStartTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return dateTime.Ticks - utcStartTime.Ticks;
    }


    /// <summary>
    /// Each access builds a new Lazy object, so the filter runs again over the cached
    /// CurrentDomains list.
    /// </summary>
    public static Lazy<IEnumerable<Assembly>> NorthDomains =>
        new(() => CurrentDomains.Value.Where(x => x.FullName.Contains(NorthDllConatins)));

    /// <summary>
    /// 枚举转换
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public static string GetState(EquipState state)
    {
        // Only these two states count as offline; every other state reports ONLINE.
        if (state == EquipState.UNCOMMUNICATED || state == EquipState.EXCEPTION)
            return "OFFLINE";
        return "ONLINE";
    }

    /// <summary>
    /// Taken once on first use, so assemblies loaded later are never included; dynamic assemblies
    /// and assemblies without a file path are skipped.
    /// </summary>
    public static Lazy<IEnumerable<Assembly>> CurrentDomains = new(() =>
        AppDomain.CurrentDomain.GetAssemblies().Where(i => !i.IsDynamic && !string.IsNullOrWhiteSpace(i.Location))
            .Distinct());


}
