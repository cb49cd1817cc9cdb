/*
 * Defines the Entity Framework Core model for the north-side data, with one DbSet per table for
 * terminals, report rules, apps, platforms, subscriptions and device points. The generic base
 * takes its own subclass as TContext, so each derived context receives options typed to itself.
 * OnModelCreating gives the six point tables composite keys of device number plus point number.
 * NorthDbContext is the plain concrete context built on that base.
 */
using CYDAREL.North.BaseCore.Entity;
using Microsoft.EntityFrameworkCore;

namespace CYDAREL.North.BaseCore.Entity
{
    /// <summary>
    /// TContext must be the deriving class itself, because the constructor takes
    /// DbContextOptions&lt;TContext&gt; and a subclass's options must match its own type.
    /// </summary>
    public class NorthDbContext<TContext> : DbContext where TContext : NorthDbContext<TContext>
    {
        public NorthDbContext(DbContextOptions<TContext> options) : base(options)
        {
        }

        public DbSet<NorthTerminalType> NorthTerminalType { get; set; }

        public DbSet<NorthTerminal> NorthTerminal { get; set; }

        public DbSet<NorthReportRule> NorthReportRule { get; set; }
        public DbSet<NorthAppInfo> NorthAppInfo { get; set; }
        public DbSet<ProductProperty> ProductProperty { get; set; }

        public DbSet<IotEquip> IotEquip { get; set; }
        public DbSet<IotYcp> IotYcp { get; set; }
        public DbSet<IotYxp> IotYxp { get; set; }
        public DbSet<IotSetParm> IotSetParm { get; set; }
        public DbSet<Equip> Equip { get; set; }
        public DbSet<Ycp> Ycp { get; set; }
        public DbSet<Yxp> Yxp { get; set; }
        public DbSet<SetParm> SetParm { get; set; }
        public DbSet<NorthSubscription> NorthSubscription { get; set; }
        public DbSet<NorthPlatformTerminals> NorthPlatformTerminal { get; set; }
        public DbSet<NorthPlatforms> NorthPlatform { get; set; }
        public DbSet<NorthPlatformRegisterParm> NorthPlatformRegisterParm { get; set; }
        /// <summary>
        /// Each key pairs equip_no with a point number, so (5, 3) and (6, 3) are distinct rows
        /// while a second (5, 3) is rejected. A subclass that overrides this must call the base
        /// method to keep these keys.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<IotYcp>().HasKey(p => new
            {
                p.equip_no,
                p.yc_no
            });
            modelBuilder.Entity<IotYxp>().HasKey(p => new
            {
                p.equip_no,
                p.yx_no
            });
            modelBuilder.Entity<IotSetParm>().HasKey(p => new
            {
                p.equip_no,
                p.set_no
            });
            modelBuilder.Entity<Ycp>().HasKey(p => new
            {
                p.equip_no,
                p.yc_no
            });
            modelBuilder.Entity<Yxp>().HasKey(p => new
            {
                p.equip_no,
                p.yx_no
            });
            modelBuilder.Entity<SetParm>().HasKey(p => new
            {
                p.equip_no,
                p.set_no
            });
        }
    }
    /// <summary>
    /// Concrete context for callers that need only the tables defined in the base.
    /// </summary>
    public class NorthDbContext : NorthDbContext<NorthDbContext>
    {
        public NorthDbContext(DbContextOptions<NorthDbContext> options) : base(options)
        {
        }
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
        }

    }
}
