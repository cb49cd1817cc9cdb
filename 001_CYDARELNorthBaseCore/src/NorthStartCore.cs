/*
 * Runs the North startup sequence once: after a ten-second wait it builds the container, attaches
 * subscribers, then starts the terminal report service.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace CYDAREL.North.BaseCore
{
    public class NorthStartCore
    {

        static bool GloabInitFlag = false;
        /// <summary>
        /// 程序多线程启动
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Init()
        {
            if (!GloabInitFlag)
            {
                Thread.Sleep(10000);
                NorthIoC.InitServicesProvider();
                NorthIoC.InitSubscriber();
                NorthIoC.GetService<TerminalReportService>().Start();
                GloabInitFlag = true;
                Console.WriteLine("CYDAREL.North执行结束......");
            }
        }
    }
}
