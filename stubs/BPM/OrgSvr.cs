// Stands in for the BPM server's SDK: OrgSvr, through which the host finds a loaded provider by its name space.
using System.Collections.Generic;

namespace BPM.Server.OAL
{
    public static class OrgSvr
    {
        private static Dictionary<string, IOrgProvider> _providers = new Dictionary<string, IOrgProvider>();

        /// 宿主加载提供者后登记
        public static void AddProvider(IOrgProvider provider)
        {
            lock (_providers)
                _providers[provider.NameSpace] = provider;
        }

        /// 全名"://"之前的部分为名称空间
        public static IProcessAssistOrgProvider GetProcessAssistProvider(string fullName)
        {
            int i = fullName.IndexOf("://");
            string nameSpace = i < 0 ? fullName : fullName.Substring(0, i);
            lock (_providers)
                return _providers.TryGetValue(nameSpace, out IOrgProvider p) ? p as IProcessAssistOrgProvider : null;
        }
    }
}
