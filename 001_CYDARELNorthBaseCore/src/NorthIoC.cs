/*
 * Builds one process-wide dependency container and attaches the event subscribers found in the
 * domain assemblies. InitServicesProvider first registers the base singletons and the
 * NorthDbContext factory. It then lets every INorthInjection type in those assemblies add its own
 * registrations, and only after that builds the provider. InitSubscriber and GetService both read
 * that provider, so they work only after InitServicesProvider has run. The static collection is
 * shared state that GetAllService also exposes.
 */
using CYDAREL.North.BaseCore.Core;
using CYDAREL.North.BaseCore.EventBus;
using CYDAREL.North.BaseCore.Utils;
using GWDataCenter.Database;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using CYDAREL.North.BaseCore.Entity;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

namespace CYDAREL.North.BaseCore
{
    /// <summary>
    /// 初始化
    /// </summary>
    public static class NorthIoC
    {
        #region 临时变量
        /// <summary>
        /// Registrations from all modules build up here; anything added after the provider is built
        /// is not visible to it.
        /// </summary>
        private static readonly ServiceCollection services = new ServiceCollection();
        /// <summary>
        /// Stays null until InitServicesProvider runs, so a GetService call made earlier throws a
        /// NullReferenceException.
        /// </summary>
        private static ServiceProvider serviceProvider;
        #endregion

        #region 初始化顺序 InitServicesProvider InitSubscriber
        /// <summary>
        /// 初始化容器
        /// </summary>
        public static void InitServicesProvider()
        {
            RegisterService();
            RegisterNorthDomainsServices();
            // Built last so that the provider includes the registrations the domain modules added.
            serviceProvider = services.BuildServiceProvider();
        }

        public static void InitSubscriber()
        {
            try
            {
                var domainAssemblies = GlobalHelper.NorthDomains.Value;
                // GetTypes runs lazily during the loop below, so its load errors reach the outer
                // catch.
                var type4Load = domainAssemblies.Select(x => x.GetTypes());
                var _busFactory = NorthIoC.GetService<INorthEventBusFactory>();
                foreach (var types in type4Load)
                {
                    foreach (var type in types)
                    {
                        // Matches by interface name, not by type, so any interface called
                        // ISubscriber qualifies; a cast that then fails is caught below for that
                        // type alone.
                        var isExcute = type.GetInterface("ISubscriber");
                        if (isExcute == null)
                        {
                            continue;
                        }
                        // Needs a public parameterless constructor; subscribers are not built by
                        // the container and get no injected services. One that fails is logged and
                        // the others still attach.
                        try
                        {
                            ISubscriber executeHost = (ISubscriber)Activator.CreateInstance(type);
                            executeHost.Invoke(_busFactory);
                        }
                        catch (Exception ex)
                        {
                            NorthIoC.GetService<GWNorthLog>().Log.Logger.Error($"{type.FullName}订阅出现异常：{ex}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An assembly whose types fail to load stops the subscribers after it from
                // attaching, and the error is only written to the console.
                Console.WriteLine(ex.ToString());
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// 注册基础服务
        /// </summary>
        private static void RegisterService()
        {
            //数据统计
            services.AddSingleton<NorthCache>();
            services.AddSingleton<INorthEventBusFactory, NorthEventBusFactory>();
            services.AddSingleton<NorthCache>();
            services.AddSingleton<TerminalReportService>();
            services.AddSingleton<GWNorthLog>();
            //初始化SQL数据库
            services.AddTransient<NorthDbContext>(service =>
            {
                // Each resolution initializes a fresh GWDbProvider and takes the context from it,
                // so every caller gets a new context.
                var serviceProvider = new GWDbProvider().Initialize<NorthDbContext>();
                return serviceProvider.GetService<NorthDbContext>();
            });
        }

        /// <summary>
        /// 通过反射注册 Domain 模块中的应用服务和仓储
        /// </summary>
        private static void RegisterNorthDomainsServices()
        {
            var domainAssemblies = GlobalHelper.NorthDomains.Value;
            foreach (var assembly in domainAssemblies)
            {
                // Unlike subscribers, these are matched by exact type and each needs a public
                // parameterless constructor; any exception here propagates out of
                // InitServicesProvider before the provider is built.
                var types = assembly
                .GetTypes()
                .Where(x => x.GetInterfaces().Any(e => e == typeof(INorthInjection))).ToList();
                foreach (var type in types)
                {
                    INorthInjection executeHost = (INorthInjection)Activator.CreateInstance(type);
                    executeHost.Invoke(services);
                }
            }
        }
        #endregion

        #region public

        /// <summary>
        /// Yields descriptors lazily from the shared collection, including those added by the
        /// domain modules.
        /// </summary>
        public static IEnumerable<ServiceDescriptor> GetAllService()
        {
            foreach (var service in services)
            {
                yield return service;
            }
        }

        /// <summary>
        /// 获取服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetService<T>()
        {
            // Returns default, which is null for reference types, when T was not registered.
            return serviceProvider.GetService<T>();
        }

        #endregion
    }
}
