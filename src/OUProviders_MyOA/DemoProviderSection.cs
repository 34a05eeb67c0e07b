/*
 * Reads a configuration section through System.Configuration: the section exposes a required
 * environmentSetting child element, and that element exposes a required connectionString
 * attribute.
 */
using System.Configuration;

namespace OUProviders.DemoProvider
{
    /// demoProvider配置节
    public class DemoProviderSection : ConfigurationSection
    {
        /// <summary>
        /// With IsRequired set, System.Configuration reports an error when this element is absent
        /// from the section.
        /// </summary>
        [ConfigurationProperty("environmentSetting", IsRequired = true)]
        public EnvironmentSettingElement EnvironmentSetting
        {
            get { return (EnvironmentSettingElement)this["environmentSetting"]; }
        }
    }

    /// 运行环境：数据库连接字符串
    public class EnvironmentSettingElement : ConfigurationElement
    {
        [ConfigurationProperty("connectionString", IsRequired = true)]
        public string ConnectionString
        {
            get { return (string)this["connectionString"]; }
        }
    }
}
