/*
 * Unit tests that pin down the north-side helpers: event-bus delivery and unsubscription, log
 * levels and file paths, DES encryption with a fallback key, JSON and DataTable mapping, string
 * checks and conversions, and an HTTP call against a local listener. Each fact builds its own
 * inputs and asserts on return values. PingEvent serves as the event payload and Row as the
 * mapping target.
 */
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using CYDAREL.North.BaseCore;
using CYDAREL.North.BaseCore.Core;
using CYDAREL.North.BaseCore.EventBus;
using CYDAREL.North.BaseCore.Model;
using CYDAREL.North.BaseCore.Utils;
using GWDataCenter;
using Xunit;

namespace CYDAREL.North.Tests
{
    /// <summary>
    /// xUnit runs test classes that share the "north" collection one after another, not in parallel
    /// with each other.
    /// </summary>
    [Collection("north")]
    public class UtilsTests
    {
        public class PingEvent : INorthEvent
        {
            public int Value { get; set; }
        }

        /// <summary>
        /// Its property names decide which DataTable columns or JSON keys get filled in the mapping
        /// tests.
        /// </summary>
        public class Row
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public async Task EventBus_PublishReachesEveryHandlerUntilUnsubscribed()
        {
            INorthEventBusFactory factory = new NorthEventBusFactory();
            int first = 0, second = 0;
            Action<PingEvent> one = e => Interlocked.Add(ref first, e.Value), two = e => Interlocked.Add(ref second, e.Value);
            factory.Subscriber(one);
            factory.Subscriber(two);
            await factory.Create<PingEvent>().PublishAsync(new PingEvent { Value = 2 });
            // Polled rather than checked once, so the assertion also holds if handlers finish
            // after PublishAsync returns.
            Assert.True(Wait.Until(() => first == 2 && second == 2));

            factory.UnSubscriber(one);
            await factory.Create<PingEvent>().PublishAsync(new PingEvent { Value = 3 });
            // With one removed, only two sees the 3, so second goes 2 + 3 = 5 while first stays at
            // 2.
            Assert.True(Wait.Until(() => second == 5));
            Assert.Equal(2, first);
            Assert.Matches("^[0-9a-f]{16}$", factory.CreateId());

            // A publish that resumes on another thread leaves the bus free for the next change.
            factory.UnSubscriber(two);
            ManualResetEventSlim release = new ManualResetEventSlim();
            // Holds the handler until release is set, so the publish cannot complete before the
            // main thread releases it.
            Action<PingEvent> blocked = e => release.Wait();
            INorthEventBus<PingEvent> bus = factory.Subscriber(blocked);
            Task publish = null;
            Thread publisher = new Thread(() => publish = bus.PublishAsync(new PingEvent()));
            publisher.Start();
            publisher.Join();
            release.Set();
            await publish;
            Task unsubscribe = Task.Run(() => bus.UnSubscriber(blocked));
            // WhenAny returns the unsubscribe task only if it finishes within 5 seconds; otherwise
            // it returns the delay task and Assert.Same fails.
            Assert.Same(unsubscribe, await Task.WhenAny(unsubscribe, Task.Delay(5000)));
        }

        [Fact]
        public void Log_WritesWarningsAlways_InformationInDebugOnly()
        {
            string Write(string appName, bool isDebug)
            {
                // A GUID suffix gives each run its own log file, so text left by earlier runs
                // cannot satisfy the checks.
                appName += Guid.NewGuid().ToString("N");
                Serilogger log = new Serilogger(appName, isDebug);
                log.Logger.Information("info line");
                log.Logger.Warning("warning line");
                log.Logger.Fatal("fatal line");
                ((IDisposable)log.Logger).Dispose();
                // For a base directory of /app/bin/, GetParent yields /app/bin and Parent yields
                // /app, so the file is /app/log/<name>_Log.txt.
                Assert.Equal(Path.Combine(Directory.GetParent(AppContext.BaseDirectory).Parent.FullName, "log", appName + "_Log.txt"), log.LogPath);
                // The logger was disposed just above, so the file is closed and complete before it
                // is read.
                return File.ReadAllText(log.LogPath);
            }
            string quiet = Write("NorthQuiet", false), debug = Write("NorthDebug", true);
            Assert.Contains("[WRN] warning line", quiet);
            // With isDebug false the Information line is dropped, while Warning and Fatal still
            // appear.
            Assert.DoesNotContain("info line", quiet);
            Assert.Contains("[INF] info line", debug);
            Assert.All(new[] { quiet, debug }, text => Assert.Contains("[FTL] fatal line", text));

            GWNorthLog northLog = new GWNorthLog();
            Serilogger before = northLog.Log;
            northLog.SetLog("NorthSwapped", true);
            Assert.NotSame(before, northLog.Log);
            Assert.EndsWith("NorthSwapped_Log.txt", northLog.Log.LogPath);
        }

        [Fact]
        public void Des_RoundTrips_FallsBackToMd5Key_AndGivesEmptyOnFailure()
        {
            Assert.Equal("secret", DESHelper.Decrypt(DESHelper.Encrypt("secret")));
            // Rebuilds the fallback key: MD5 of GeneratMD5Key's UTF-8 bytes, as uppercase hex,
            // first 8 characters.
            string md5Key = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(DataCenter.GeneratMD5Key()))).Substring(0, 8);
            // Decrypt is expected to accept text encrypted with that key, not only output of
            // Encrypt.
            Assert.Equal("legacy", DESHelper.Decrypt(DataCenter.DESEncrypt("legacy", md5Key)));
            // Bad input and null both produce an empty string instead of an exception.
            Assert.Equal("", DESHelper.Decrypt("not a cipher"));
            Assert.Equal("", DESHelper.Encrypt(null));
        }

        [Fact]
        public void Json_Helpers()
        {
            Row row = new Row { Name = "a", Count = 2 };
            string json = row.ToJson();
            // Output carries a $type field and camelCase names such as "count".
            Assert.Contains("\"$type\"", json);
            Assert.Contains("\"count\":2", json);
            Assert.Equal(2, json.FromJson<Row>().Count);
            Assert.Null(JsonHelper.FromJson<Row>(null));
            Assert.Equal(5, "5".FromJson2<int>());
            Assert.Equal(2, new[] { row, row }.ToJsonToken().Count);

            DataTable table = new DataTable();
            // A table without columns serializes to an empty string.
            Assert.Equal("", JsonHelper.DataTableToJson(table));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Other", typeof(int));
            table.Rows.Add("b", 9);
            Assert.Contains("\"b\"", JsonHelper.DataTableToJson(table));
            Row fromTable = table.DataTableToList<Row>().Single();
            // Only matching names map: Name takes "b", Other has no property, and Count has no
            // column, so it stays at 0.
            Assert.Equal(("b", 0), (fromTable.Name, fromTable.Count));

            MqsDataChangedMsg msg = new MqsDataChangedMsg { Data = new List<TerminalDataInfo>() };
            Assert.Null(msg.ExpanData);
            msg.Data.AddRange(new[] { new TerminalDataInfo { propertyCode = "t", propertyValue = "1" }, new TerminalDataInfo { propertyCode = " ", propertyValue = "x" }, new TerminalDataInfo { propertyCode = "t", propertyValue = "2" } });
            // The blank code is skipped and the second "t" overwrites the first, leaving only t =
            // "2".
            Assert.Equal(new Dictionary<string, object> { ["t"] = "2" }, (IDictionary<string, object>)msg.ExpanData);
        }

        [Fact]
        public void Checks_AndConversions()
        {
            // A decimal point fails the check, so "12" passes and "3.5" does not.
            Assert.Equal((true, false), (ComHelper.IsNumberic("12"), ComHelper.IsNumberic("3.5")));
            Assert.Equal((true, false), (ComHelper.IsBool(" TRUE "), ComHelper.IsBool("1")));
            // Leap years count: 29 February exists in 2024 but not in 2023.
            Assert.Equal((true, false), (ComHelper.IsDate("2024-02-29"), ComHelper.IsDate("2023-02-29")));
            // Splits on commas without trimming: the space before b stays and the trailing comma
            // yields an empty last item.
            Assert.Equal(new[] { "a", " b", "" }, ComHelper.IsArray("a, b,"));
            Assert.Empty(ComHelper.IsArray(" "));
            // "b" is found in "aBc" ignoring case, at index 1; whitespace arguments give -1.
            Assert.Equal((1, -1), (ComHelper.IsInexOf("aBc", "b"), ComHelper.IsInexOf(" ", " ")));
            // Comparison is case-sensitive, so "a" and "A" differ; null counts as no repeat.
            Assert.Equal((true, false, false), (ComHelper.hasRepeat(new[] { "a", "b", "a" }), ComHelper.hasRepeat(new[] { "a", "A" }), ComHelper.hasRepeat(null)));

            Assert.True(ComHelper.PassWordInspect("abc123!x"));
            // Each reject differs from the accepted "abc123!x" in one way: seven characters, no
            // digit, no symbol, a space, a non-ASCII character, or 31 characters in total.
            Assert.All(new[] { "abc12!x", "abcdefg!x", "abc123xy", "abc 123!x", "abc123!x中", new string('a', 28) + "1!" + "x" }, p => Assert.False(ComHelper.PassWordInspect(p)));

            DataTable table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Count", typeof(int));
            table.Rows.Add("c", 3);
            Row row = ComHelper.GetEntityFromDataTable<Row>(table).Single();
            Assert.Equal(("c", 3), (row.Name, row.Count));
            Assert.Empty(ComHelper.GetEntityFromDataTable<Row>(null));

            Assert.Matches("^[0-9a-f]{16}$", GlobalHelper.GetOnlyId());
            // 100,000 ids drawn in parallel must all be distinct.
            Assert.Equal(100000, Enumerable.Range(0, 100000).AsParallel().Select(_ => GlobalHelper.GetOnlyId()).Distinct().Count());
            // One second after the epoch maps to 10,000,000, which is one second in 100-nanosecond
            // ticks.
            Assert.Equal(10_000_000L, GlobalHelper.ToTimestamp(new DateTime(1970, 1, 1, 0, 0, 1)));
            Assert.Equal(("OFFLINE", "OFFLINE", "ONLINE"), (GlobalHelper.GetState(EquipState.UNCOMMUNICATED), GlobalHelper.GetState(EquipState.EXCEPTION), GlobalHelper.GetState(EquipState.COMMUNICATED)));

            TerminalReportService service = NorthIoC.GetService<TerminalReportService>();
            // Keeps the text between the first "[" and "]" and strips its spaces, so "[x y]" gives
            // "xy"; everything outside the brackets is dropped.
            Assert.Equal("xy", service.Escape("a [x y]\t\"b\"]"));
            Assert.Equal("", service.Escape(null));
            Assert.Throws<IndexOutOfRangeException>(() => service.Escape("no brackets"));
        }

        [Fact]
        public async Task PostSsl3_ReturnsTheResponseBody()
        {
            // Binding port 0 lets the OS choose a free port; the probe is stopped so that
            // HttpListener can take the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task server = Task.Run(async () =>
            {
                // The server answers exactly two requests, one for each call below that expects a
                // reply.
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    byte[] body = Encoding.UTF8.GetBytes("answer to " + context.Request.HttpMethod);
                    await context.Response.OutputStream.WriteAsync(body);
                    context.Response.Close();
                }
            });
            Uri url = new Uri($"http://127.0.0.1:{port}/api");
            Assert.Equal("answer to POST", ComHelper.PostSsl3(url, "post"));
            Assert.Equal("answer to GET", ComHelper.PostSsl3(url, "GET"));
            // A blank method yields null; the server loop counts only the two calls above.
            Assert.Null(ComHelper.PostSsl3(url, " "));
            // Awaiting the server surfaces any exception from its loop and confirms that both
            // requests were served.
            await server;
        }
    }
}
