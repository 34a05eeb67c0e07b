using System;
using System.IO;
using System.Linq;
using OUProviders.DemoProvider;
using Xunit;

namespace OUProviders_MyOA.Tests
{
    /// 1. 配置：Load()读取程序集旁DemoProvider.config的demoProvider节
    [Collection("database")]
    public class SettingsTests
    {
        [Fact]
        public void LoadReadsTheConnectionStringAndTheProviderReadsTheDatabase()
        {
            OrgProvider provider = new OrgProvider();
            provider.Load();
            Assert.Equal("ObtelixOU://-1-Obtelix", provider.GetRootOUs().Single().FullName);
        }

        [Fact]
        public void MissingSectionIsReported()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "DemoProvider.config");
            string config = File.ReadAllText(path);
            try
            {
                // The shared config file is overwritten here and restored in finally. A Load in
                // another test running at the same moment would read the broken file, which the
                // collection prevents.
                File.WriteAllText(path, "<configuration></configuration>");
                Exception e = Assert.Throws<Exception>(() => new OrgProvider().Load());
                Assert.Equal("配置文件缺少demoProvider节", e.Message);
            }
            finally
            {
                File.WriteAllText(path, config);
            }
        }
    }
}
