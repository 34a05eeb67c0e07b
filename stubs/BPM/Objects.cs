// Stands in for the BPM server's SDK: the organization objects and their collections (BPM.Server.OAL).
using System.Collections.Generic;

namespace BPM.Server.OAL
{
    /// 带扩展属性的对象
    public class BPMObject
    {
        private Dictionary<string, object> _extAttributes = new Dictionary<string, object>();
        public Dictionary<string, object> ExtAttributes
        {
            get { return _extAttributes; }
        }

        public void Add(string name, object value)
        {
            _extAttributes[name] = value;
        }
    }

    public class OU : BPMObject
    {
        public string SID { get; set; }
        public string RSID { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
    }

    public class User : BPMObject
    {
        protected string _nameSpace;
        public string NameSpace
        {
            get { return _nameSpace; }
        }
        public string SID { get; set; }
        public string Account { get; set; }
        public string DisplayName { get; set; }
        public string HRID { get; set; }
        public string EMail { get; set; }
    }

    public class Member
    {
        protected string _leaderTitle;
        protected string _department;
        public string LeaderTitle
        {
            get { return _leaderTitle; }
        }
        public string Department
        {
            get { return _department; }
        }
        public string FullName { get; set; }
        public string UserAccount { get; set; }
    }

    public class Role
    {
        public string FullName { get; set; }
        public string Name { get; set; }
    }

    /// 主管
    public class Supervisor
    {
        public string UserAccount { get; set; }
        public string UserFullName { get; set; }
        public string MemberFullName { get; set; }
        public bool FGYWEnabled { get; set; }
    }

    /// 下属
    public class DirectXS
    {
        public string UserAccount { get; set; }
        public string UserFullName { get; set; }
        public string MemberFullName { get; set; }
        public bool FGYWEnabled { get; set; }
    }

    public class OUCollection : List<OU> { }
    public class UserCollection : List<User> { }
    public class MemberCollection : List<Member> { }
    public class RoleCollection : List<Role> { }
    public class SupervisorCollection : List<Supervisor> { }
    public class DirectXSCollection : List<DirectXS> { }
    public class BPMObjectNameCollection : List<string> { }
}
