/*
 * Builds a database context of the requested type: every call creates a new GWDbProvider,
 * initializes it for TContext and resolves the context from the service provider it returns.
 */
using CYDAREL.North.BaseCore.Entity;
using GWDataCenter.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace CYDAREL.North.BaseCore.Core
{
    public class ContextFactory
    {
        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <typeparam name="TContext"></typeparam>
        /// <returns></returns>
        public static TContext CreateContext<TContext>() where TContext : DbContext
        {
            GWDbProvider gWDbProvider = new() { };
            ServiceProvider serviceProvider = gWDbProvider.Initialize<TContext>();
            // GetService returns null, not an exception, when nothing is registered for TContext.
            return serviceProvider.GetService<TContext>();
        }
    }
}
