/*
 * Builds a user from one SQL result row. The "USER-" SID, account, display name, HR ID and e-mail
 * are taken from columns. Further columns become named attributes, including a sex code turned
 * into a readable label.
 */
using System;
using System.Data.SqlClient;
using BPM;

namespace OUProviders.DemoProvider
{
    public class MyUser : BPM.Server.OAL.User
    {
        public MyUser(SqlDataReader reader)
        {
            _nameSpace = OrgProvider.MyNameSpace;
            DBReader r = new DBReader(reader);
            SID = "USER-" + reader["ID"];
            Account = r.ReadString("Account");
            DisplayName = r.ReadString("UserName");
            HRID = reader["UserID"].ToString();
            EMail = r.ReadString("Email");
            LoadDateTime = DateTime.Now;
            

            this.Add("AgentID", reader["AgentID"].ToString());
            // A database NULL arrives as DBNull, whose ToString is empty, so it ends with the
            // unknown label.
            string sexStr = reader["Sex"] == null ? "" : reader["Sex"].ToString();
            // "1" maps to male, "2" to female, and every other value, including empty, keeps this
            // unknown label.
            string sexText = "未知";
            if ("1".Equals(sexStr))
            {
                sexText = "男";
            }
            else if ("2".Equals(sexStr))
            {
                sexText = "女";
            }
            // The raw code is stored alongside its label, so callers can match on either.
            this.Add("Sex", reader["Sex"] == null ? "" : reader["Sex"].ToString());
            this.Add("SexName", sexText);
            // Both date columns are stored as raw column objects, so a NULL stays DBNull instead
            // of becoming text.
            this.Add("Workdate", reader["Workdate"]);
            this.Add("Birthday", reader["Birthday"]);
            this.Add("MobilePhone", reader["MobilePhone"] == null ? "" : reader["MobilePhone"].ToString());
            this.Add("BusinessName", reader["BusinessName"] == null ? "" : reader["BusinessName"].ToString());
            // Business and Post fall back to "0" rather than an empty string.
            this.Add("Business", reader["Business"] == null ? "0" : reader["Business"].ToString());
            this.Add("Post", reader["Post"] == null ? "0" : reader["Post"].ToString());
            this.Add("PostName", reader["PostName"] == null ? "" : reader["PostName"].ToString());
        }


        private DateTime _loadDateTime;
        public DateTime LoadDateTime
        {
            get { return _loadDateTime; }
            set { _loadDateTime = value; }
        }

    }
}
