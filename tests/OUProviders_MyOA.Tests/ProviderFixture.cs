using System;
using System.Data.SqlClient;
using System.IO;
using BPM.Server.OAL;
using OUProviders.DemoProvider;
using SqlServerStandIn;
using Xunit;

namespace OUProviders_MyOA.Tests
{
    /// 在DemoProvider.config所指的端口上启动SQL Server替身（Schema.sql与TestData.sql），再像宿主那样加载OrgProvider
    public class ProviderFixture
    {
        public OrgProvider Provider { get; private set; }

        public ProviderFixture()
        {
            // DataSource must have the form "host,port". Without a port, Split(',')[1] throws.
            string dataSource = new SqlConnectionStringBuilder(OrgProvider.MainSection.EnvironmentSetting.ConnectionString).DataSource;
            new TdsServer(int.Parse(dataSource.Split(',')[1]),
                Path.Combine(AppContext.BaseDirectory, "Schema.sql"), Path.Combine(AppContext.BaseDirectory, "TestData.sql"));
            Provider = new OrgProvider();
            Provider.Load();
            OrgSvr.AddProvider(Provider);
        }
    }

    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<ProviderFixture> { }
}
