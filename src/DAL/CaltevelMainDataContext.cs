/*
 * The Entity Framework context over one campaign's local SQLite file. The connection string names
 * the file ("data source=..."); its tables come from the shipped Schema.db, so no initializer runs.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using Caltevel.Core.Domain;

namespace Caltevel.Core.DAL
{
    public class CaltevelMainDataContext : DbContext
    {
        static CaltevelMainDataContext()
        {
            Database.SetInitializer<CaltevelMainDataContext>(null);
        }

        public CaltevelMainDataContext(string connectionString)
            : base(new SQLiteConnection(connectionString), true)
        {
        }

        public DbSet<contact> Contacts { get; set; }
        public DbSet<dnc> DNCs { get; set; }
        public DbSet<lqp> Lqps { get; set; }
        public DbSet<campaign> Campaigns { get; set; }
    }

    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
        }
    }
}
