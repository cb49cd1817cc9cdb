/*
 * Builds one Serilog logger per instance that writes to the console and to one text file named
 * after the app. The constructor sets LogPath before choosing a factory method, because both
 * methods read it. isDebug picks an Information-level setup or a Warning-level one. Each setup
 * sends levels through filtered sub-loggers that append to the same file, which has a size limit
 * and rolls over.
 */
using System.Runtime.CompilerServices;
using Serilog;
using Serilog.Sinks.File;

namespace CYDAREL.North.BaseCore.Utils
{
    /// <summary>
    /// 日志类
    /// </summary>
    public class Serilogger
    {
        /// <summary>
        /// Set once in the constructor to whichever logger the isDebug flag chose.
        /// </summary>
        public ILogger Logger { get; }

        /// <summary>
        /// Ends each entry with a line of asterisks, so entries stay visibly apart even when
        /// Exception is empty. The doubled braces are escapes in the interpolated string and become
        /// single braces in the template.
        /// </summary>
        private static readonly string outPutTempLate =
            $"{{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz}} [{{Level:u3}}] {{Message:lj}}{{NewLine}}{{Exception}}{{NewLine}}**********************************************************************************************{{NewLine}}";

        /// <summary>
        /// 日志文件路径
        /// </summary>
        public readonly string LogPath;

        /// <summary>
        /// Limits each file to 10 MiB. With rollOnFileSizeLimit, a full file rolls over to a new
        /// numbered file, and retainedFileCountLimit 1 keeps only the newest of them.
        /// </summary>
        private readonly long fileSizeLimitBytes = 10 * 1024 * 1024;

        public Serilogger(string AppName = "North", bool isDebug = false)
        {
            // AppContext.BaseDirectory usually ends with a separator, so GetParent returns that
            // directory itself and .Parent its parent. For a base of /srv/app/bin/, the file is
            // /srv/app/log/North_Log.txt.
            DirectoryInfo directory = Directory.GetParent(AppContext.BaseDirectory).Parent;
            LogPath = Path.Combine(directory.FullName, "log", AppName + "_Log.txt");
            if (isDebug)
            {
                Logger = CreateInfoLogger(AppName);
            }
            else
                Logger = CreateLogger(AppName);
        }

        /// <summary>
        ///     创建日志实例
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public ILogger CreateInfoLogger(string AppName)
        {
            // All three sub-loggers write to the same file, so shared: true is needed for them to
            // open it together; no two filters pass the same level, so no event is written twice,
            // and the Error one passes Fatal too.
            var logger = new LoggerConfiguration()
                .WriteTo.Console(restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Information)
                .MinimumLevel.Information()
                .WriteTo.Logger(log => log.Filter.ByIncludingOnly(evt => evt.Level >= Serilog.Events.LogEventLevel.Error)
                    .WriteTo.File(LogPath, outputTemplate: outPutTempLate, fileSizeLimitBytes: fileSizeLimitBytes,
                        shared: true, rollOnFileSizeLimit: true,
                        retainedFileCountLimit: 1,
                        encoding: null), Serilog.Events.LogEventLevel.Error)
                .WriteTo.Logger(log => log.Filter.ByIncludingOnly(evt => evt.Level == Serilog.Events.LogEventLevel.Warning)
                    .WriteTo.File(LogPath, outputTemplate: outPutTempLate, fileSizeLimitBytes: fileSizeLimitBytes,
                        shared: true, rollOnFileSizeLimit: true,
                        retainedFileCountLimit: 1,
                        encoding: null), Serilog.Events.LogEventLevel.Warning)
                .WriteTo.Logger(log => log.Filter.ByIncludingOnly(evt => evt.Level == Serilog.Events.LogEventLevel.Information)
                    .WriteTo.File(LogPath, outputTemplate: outPutTempLate, fileSizeLimitBytes: fileSizeLimitBytes,
                        shared: true, rollOnFileSizeLimit: true,
                        retainedFileCountLimit: 1,
                        encoding: null), Serilog.Events.LogEventLevel.Information)
                .CreateLogger();
            // AppName is not read here: the file comes from LogPath. Synchronized locks on the
            // instance, so concurrent calls on one Serilogger run one after another, and each call
            // still returns a new logger.
            return logger;
        }

        /// <summary>
        ///     创建日志实例
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public ILogger CreateLogger(string AppName)
        {
            // MinimumLevel.Warning drops Information and lower before any sink. Of the two file
            // filters, one takes exactly Warning and the other Error and Fatal, so no event
            // reaches the file twice.
            var logger = new LoggerConfiguration()
                .WriteTo.Console(restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Warning)
                .MinimumLevel.Warning() // 全局最小日志级别
                .WriteTo.Logger(log => log.Filter.ByIncludingOnly(evt => evt.Level == Serilog.Events.LogEventLevel.Warning)
                    .WriteTo.File(LogPath, outputTemplate: outPutTempLate, fileSizeLimitBytes: fileSizeLimitBytes,
                        shared: true, rollOnFileSizeLimit: true,
                        retainedFileCountLimit: 1,
                        encoding: null), Serilog.Events.LogEventLevel.Warning)
                .WriteTo.Logger(log => log.Filter.ByIncludingOnly(evt => evt.Level >= Serilog.Events.LogEventLevel.Error)
                    .WriteTo.File(LogPath, outputTemplate: outPutTempLate, fileSizeLimitBytes: fileSizeLimitBytes,
                        shared: true, rollOnFileSizeLimit: true,
                        retainedFileCountLimit: 1,
                        encoding: null), Serilog.Events.LogEventLevel.Error)
                .CreateLogger();
            // As in CreateInfoLogger, AppName is unused and the file path is LogPath.
            return logger;
        }
    }
}
