// Stands in for the BPM server's SDK: the interfaces through which the host calls an organization provider.
using System.Data;

namespace BPM.Server.OAL
{
    public interface IOrgProvider
    {
        string NameSpace { get; }
        bool InheriPerm { get; }
        void Load();
        void GetUserExtAttributes(DataColumnCollection columns);
        void GetOUExtAttributes(DataColumnCollection columns);
        bool Authenticate(string account, string pwd, out User user);
        User TryGetUser(string account);
        OUCollection GetRootOUs();
        OU GetOU(string oufullname);
        OUCollection GetChildOUs(string oufullname);
        MemberCollection GetOUMembers(string oufullname);
        RoleCollection GetOURoles(string oufullname);
        Member GetMember(string memberfullname);
        SupervisorCollection GetSupervisors(string memberfullname);
        DirectXSCollection GetDirectXSs(string memberfullname);
        OUCollection GetFGOUs(string memberfullname);
        BPMObjectNameCollection GetFGYWs(string memberfullname);
        Role GetRole(string rolefullname);
        MemberCollection GetRoleMembers(string rolefullname);
        User TryGetUserFromSID(string sid);
        OU TryGetOUFromSID(string sid);
        OU TryGetOUFromCode(string code);
    }

    public interface IProcessAssistOrgProvider : IOrgProvider
    {
        bool AttendToProcess { get; }
        OU GetParentOU(string fullName, string oulevel);
        void GetRoleNames(BPMObjectNameCollection names);
        void GetLeaderTitles(BPMObjectNameCollection names);
        void GetDeptLevels(BPMObjectNameCollection names);
        void GetDeptNames(BPMObjectNameCollection names);
        MemberCollection GetUserPositions(string account);
        MemberCollection GetAllLeadersOfMember(string memberfullname, string title);
        MemberCollection GetAllMembers(string oufullname);
        MemberCollection GetAllLeaders(string oufullname, string leadertitle);
        MemberCollection GetDepartmentManage(string oufullname);
        RoleCollection GetAllSuperRolesOfMember(string memberfullname, string rolename);
        BPMObjectNameCollection GetMemberDeptSIDs(string memberfullname);
        UserCollection SearchUser(string keyword);
        Role TryGetRoleFromSID(string sid);
        BPMObjectNameCollection GetMemberRoleSIDs(string memberfullname);
        OU GetMemberParentOU(string memberfullname, string oulevel);
        RoleCollection GetAllRoles(string oufullname, string rolename);
        OUCollection GetAllChildOUsByName(string oufullname, string childouname);
        OUCollection GetAllChildOUsByLevel(string oufullname, string childoulevel);
    }
}
