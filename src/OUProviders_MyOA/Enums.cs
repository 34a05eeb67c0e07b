/*
 * Holds a nested enum that gives fixed values 1 to 7 to seven kinds of organisation unit.
 */
namespace OUProviders.DemoProvider
{
    public class Enums
    {
        /// 单位形态，与System_Department.TypeID对应
        public enum EOrgType
        {
            管理处 = 1,
            分公司 = 2,
            项目公司 = 3,
            客户服务中心 = 4,
            外包单位 = 5,
            子公司 = 6,
            集团中心 = 7
        }
    }
}
