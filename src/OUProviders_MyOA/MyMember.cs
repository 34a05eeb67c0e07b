/*
 * Builds an organization member from one SQL result row and stamps the time it was loaded. The
 * member's full name is composed from the provider namespace, the department ID, the ancestor name
 * and the account. A static helper reads the account back out of such a name.
 */
using System;
using System.Data.SqlClient;
using BPM;

namespace OUProviders.DemoProvider
{
    public class MyMember : BPM.Server.OAL.Member
    {
        public MyMember(SqlDataReader reader)
        {
            DBReader r = new DBReader(reader);
            FullName = string.Format("{0}://{1}-{2}/{3}", OrgProvider.MyNameSpace, r.ReadString("DepartmentID"), r.ReadString("AncestorName"), r.ReadString("Account"));

            LoadDateTime = DateTime.Now;
            UserAccount = r.ReadString("Account");
            _leaderTitle = r.ReadString("BusinessName");
            _department = r.ReadString("AncestorName");
        }

        internal static string GetFNameFromMemberFullName(string memberfullName)
        {
            return memberfullName.Substring(memberfullName.LastIndexOf('/') + 1);
        }

        private DateTime _loadDateTime;
        public DateTime LoadDateTime
        {
            get { return _loadDateTime; }
            set { _loadDateTime = value; }
        }
    }
}
