using System;
using System.Data;
using System.Linq;
using BPM.Server.OAL;
using Xunit;

namespace OUProviders_MyOA.Tests
{
    /// 各项工作，经宿主所用的接口，数据见TestData.sql
    [Collection("database")]
    public class OrgProviderTests
    {
        private const string EastBranch = "ObtelixOU://110-East Branch";
        private const string Sales = "ObtelixOU://111-Sales";
        private const string Alice = "ObtelixOU://100-Head Office/alice";
        private const string Bob = "ObtelixOU://110-East Branch/bob";
        private const string Carol = "ObtelixOU://111-Sales/carol";

        private IProcessAssistOrgProvider _provider;

        /// <summary>
        /// xUnit supplies the one ProviderFixture instance that is shared by the "database"
        /// collection.
        /// </summary>
        public OrgProviderTests(ProviderFixture fixture)
        {
            _provider = fixture.Provider;
        }

        private static string[] Names(MemberCollection members)
        {
            return members.Select(m => m.FullName).ToArray();
        }

        #region 2. 用户

        [Fact]
        public void UsersByAccountSidAndKeyword()
        {
            User bob;
            Assert.True(_provider.Authenticate("bob", "", out bob));
            Assert.Equal("Bob Li", bob.DisplayName);
            Assert.Equal("男", bob.ExtAttributes["SexName"]);
            Assert.Equal("分公司经理", bob.ExtAttributes["BusinessName"]);
            // The provider must return the same User object that Authenticate gave, not an equal
            // copy.
            Assert.Same(bob, _provider.TryGetUser("bob"));
            // Account lookup is expected to be case-sensitive: "BOB" fails where "bob" succeeded.
            Assert.False(_provider.Authenticate("BOB", "", out bob));

            Assert.Equal("Carl", _provider.TryGetUserFromSID("USER-5").Account);
            // An SID with the OU- prefix must not resolve to a user.
            Assert.Null(_provider.TryGetUserFromSID("OU-5"));
            Assert.Equal(new[] { "carol", "Carl" }, _provider.SearchUser("Car").Select(u => u.Account));
            // No account contains "王", so SearchUser must also match on something other than the
            // account.
            Assert.Equal(new[] { "alice" }, _provider.SearchUser("王").Select(u => u.Account));
        }

        #endregion

        #region 3. 部门树

        [Fact]
        public void DepartmentTree()
        {
            OU root = _provider.GetRootOUs().Single();
            // The root department's code is -1, which gives "-1-Obtelix".
            Assert.Equal("ObtelixOU://-1-Obtelix", root.FullName);
            Assert.Equal(new[] { "ObtelixOU://100-Head Office", "ObtelixOU://200-West Branch" }, _provider.GetChildOUs(root.FullName).Select(o => o.FullName));
            Assert.Equal(new[] { Sales }, _provider.GetChildOUs(EastBranch).Select(o => o.FullName));
            Assert.Equal("OU-2", _provider.GetOU(EastBranch).SID);
            Assert.Equal(EastBranch, _provider.TryGetOUFromSID("OU-2").FullName);
        }

        [Fact]
        public void UnknownDepartment()
        {
            // An unknown department behaves differently in each call. GetOU throws, with a message
            // that begins with the code alone (999) and not the full name. TryGetOUFromSID returns
            // null, and GetChildOUs returns an empty collection.
            Assert.Equal("999部门不存在！", Assert.Throws<Exception>(() => _provider.GetOU("ObtelixOU://999-Nowhere")).Message);
            Assert.Null(_provider.TryGetOUFromSID("OU-99"));
            Assert.Empty(_provider.GetChildOUs("ObtelixOU://999-Nowhere"));
        }

        #endregion

        #region 4. 成员

        [Fact]
        public void MembersOfADepartment()
        {
            Assert.Equal(new[] { Carol }, Names(_provider.GetOUMembers(Sales)));
            Member carol = _provider.GetMember(Carol);
            Assert.Equal("carol", carol.UserAccount);
            Assert.Equal("销售", carol.LeaderTitle);
            Assert.Equal(new[] { Bob }, Names(_provider.GetUserPositions("bob")));
        }

        [Fact]
        public void GetMemberFallsBackToTheOnlyPosition()
        {
            // Carol is in Sales, not East Branch. The name therefore misses, and the user's only
            // position is returned. An account with no position throws, with the requested full
            // name at the start of the message.
            Assert.Equal(Carol, _provider.GetMember(EastBranch + "/carol").FullName);
            Assert.Equal(EastBranch + "/nobody部门成员不存在！", Assert.Throws<Exception>(() => _provider.GetMember(EastBranch + "/nobody")).Message);
        }

        [Fact]
        public void GetUserPositionsFallsBackToTheNewestOldAccount()
        {
            // Account lucy has no position of its own. The expected result is carol's position,
            // which the test name attributes to the newest old account.
            Assert.Equal(new[] { Carol }, Names(_provider.GetUserPositions("lucy")));
            Assert.Empty(_provider.GetUserPositions("nobody"));
        }

        #endregion

        #region 5. 角色

        [Fact]
        public void Roles()
        {
            Assert.Equal(new[] { "ObtelixOU://2-主管" }, _provider.GetOURoles(EastBranch).Select(r => r.FullName));
            Assert.Equal("出纳", _provider.GetRole("ObtelixOU://4-出纳").Name);
            Assert.Equal("ObtelixOU://4-出纳", _provider.TryGetRoleFromSID("OU-4").FullName);
            Assert.Equal(new[] { Carol }, Names(_provider.GetRoleMembers("ObtelixOU://4-出纳")));
            Assert.Equal(new[] { "ObtelixOU://2-主管" }, _provider.GetAllRoles(EastBranch, "主管").Select(r => r.FullName));
            // Role SIDs from GetMemberRoleSIDs come without the "OU-" prefix that
            // TryGetRoleFromSID is given.
            Assert.Equal(new[] { "1", "3" }, _provider.GetMemberRoleSIDs(Alice));

            BPMObjectNameCollection names = new BPMObjectNameCollection();
            _provider.GetRoleNames(names);
            // The provider's order is not asserted, so the names are put into a fixed order before
            // the comparison.
            Assert.Equal(new[] { "主管", "人事", "出纳" }, names.OrderBy(n => n == "主管" ? 0 : n == "人事" ? 1 : 2));
        }

        #endregion

        #region 6. 汇报关系

        [Fact]
        public void SupervisorsAndSubordinates()
        {
            Supervisor supervisor = _provider.GetSupervisors(Carol).Single();
            Assert.Equal(Bob, supervisor.MemberFullName);
            Assert.Equal("Bob Li", supervisor.UserFullName);
            Assert.Equal(new[] { Carol, "ObtelixOU://111-Sales/dave" }, _provider.GetDirectXSs(Bob).Select(d => d.MemberFullName));
            Assert.Empty(_provider.GetSupervisors(Alice));
        }

        [Fact]
        public void NoSubordinatesWhenUnderLingsIsEmptyOrNull()
        {
            Assert.Empty(_provider.GetDirectXSs(Carol));
            Assert.Empty(_provider.GetDirectXSs("ObtelixOU://200-West Branch/Carl"));
        }

        #endregion

        #region 7. 流转用的领导

        [Fact]
        public void LeadersForRouting()
        {
            Assert.Equal(new[] { Bob }, Names(_provider.GetAllLeaders(EastBranch, "部门经理")));
            Assert.Equal(new[] { Bob }, Names(_provider.GetDepartmentManage(EastBranch)));
            Assert.Equal(new[] { "ObtelixOU://2-主管" }, _provider.GetAllSuperRolesOfMember(Carol, "主管").Select(r => r.FullName));
        }

        [Fact]
        public void DepartmentManagerAgainstARoleTitleFoundUpTheAncestors()
        {
            // The 部门经理 title is matched only in the member's own department: Bob manages East
            // Branch, but Carol in Sales gets no one. A role title such as 主管 or 人事 is searched up
            // the ancestors, which is how Sales reaches Alice in Head Office. An unknown
            // department throws instead of returning an empty collection.
            Assert.Equal(new[] { Bob }, Names(_provider.GetAllLeadersOfMember(Bob, "部门经理")));
            Assert.Empty(_provider.GetAllLeadersOfMember(Carol, "部门经理"));
            Assert.Equal(new[] { Bob }, Names(_provider.GetAllLeadersOfMember(Carol, "主管")));
            Assert.Equal(new[] { Alice }, Names(_provider.GetAllLeaders(Sales, "人事")));
            Assert.Equal("找不到处理人,原因:未设置部门经理!", Assert.Throws<Exception>(() => _provider.GetAllLeaders("ObtelixOU://999-Nowhere", "部门经理")).Message);
        }

        #endregion

        #region 8. 上级单位

        [Fact]
        public void ParentUnits()
        {
            // The chain is Sales (OU-3), then East Branch (OU-2), then Head Office (OU-1). Each
            // level name picks the nearest ancestor of that type, and GetMemberDeptSIDs lists the
            // chain from the member's own department upward.
            Assert.Equal(EastBranch, _provider.GetParentOU(Carol, "上级分公司").FullName);
            Assert.Equal("ObtelixOU://100-Head Office", _provider.GetParentOU(Carol, "上级集团中心").FullName);
            Assert.Equal(new[] { "OU-3", "OU-2", "OU-1" }, _provider.GetMemberDeptSIDs(Carol));
        }

        [Fact]
        public void OwnDepartmentWhenItIsOfThatTypeOrNoneIsOrTheLevelIsAnother()
        {
            // The member's own department is returned in three cases: it already has the type
            // (East Branch for 上级分公司), no ancestor has the type (上级管理处), or the level is not one
            // of the listed types ("部门").
            Assert.Equal(EastBranch, _provider.GetParentOU(Bob, "上级分公司").FullName);
            Assert.Equal(Sales, _provider.GetParentOU(Carol, "上级管理处").FullName);
            Assert.Equal(Sales, _provider.GetParentOU(Carol, "部门").FullName);
        }

        #endregion

        #region 9. 设计器用的列表

        [Fact]
        public void ListsForTheDesigners()
        {
            BPMObjectNameCollection titles = new BPMObjectNameCollection();
            _provider.GetLeaderTitles(titles);
            Assert.Equal(new[] { "部门经理" }, titles);

            BPMObjectNameCollection levels = new BPMObjectNameCollection();
            _provider.GetDeptLevels(levels);
            // This list is compared in the provider's order, unlike the department names below,
            // which are sorted ordinally first.
            Assert.Equal(new[] { "上级管理处", "上级分公司", "上级项目公司", "上级客户服务中心", "上级外包单位", "上级子公司", "上级集团中心" }, levels);

            BPMObjectNameCollection departments = new BPMObjectNameCollection();
            _provider.GetDeptNames(departments);
            Assert.Equal(new[] { "East Branch", "Head Office", "Sales", "West Branch" }, departments.OrderBy(n => n, StringComparer.Ordinal));

            DataTable user = new DataTable();
            _provider.GetUserExtAttributes(user.Columns);
            // The provider adds its extension-attribute columns into the collection it is given,
            // in this order.
            Assert.Equal(new[] { "职员内码", "职位内码" }, user.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            DataTable ou = new DataTable();
            _provider.GetOUExtAttributes(ou.Columns);
            Assert.Equal(new[] { "组织内码", "组织编码" }, ou.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        #endregion
    }
}
