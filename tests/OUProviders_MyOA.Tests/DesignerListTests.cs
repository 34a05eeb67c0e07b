using System.Data;
using BPM.Server.OAL;
using OUProviders.DemoProvider;
using Xunit;

namespace OUProviders_MyOA.Tests
{
    /// 9. 设计器用的列表
    public class DesignerListTests
    {
        [Fact]
        public void ListsForTheDesigners()
        {
            OrgProvider provider = new OrgProvider();
            BPMObjectNameCollection titles = new BPMObjectNameCollection();
            provider.GetLeaderTitles(titles);
            Assert.Equal(new[] { "部门经理" }, titles);

            BPMObjectNameCollection levels = new BPMObjectNameCollection();
            provider.GetDeptLevels(levels);
            Assert.Equal(new[] { "上级管理处", "上级分公司", "上级项目公司", "上级客户服务中心", "上级外包单位", "上级子公司", "上级集团中心" }, levels);

            DataTable user = new DataTable();
            provider.GetUserExtAttributes(user.Columns);
            Assert.Equal(new[] { "职员内码", "职位内码" }, new[] { user.Columns[0].ColumnName, user.Columns[1].ColumnName });
            DataTable ou = new DataTable();
            provider.GetOUExtAttributes(ou.Columns);
            Assert.Equal(new[] { "组织内码", "组织编码" }, new[] { ou.Columns[0].ColumnName, ou.Columns[1].ColumnName });
        }
    }
}
