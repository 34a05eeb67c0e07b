/*
 * Maps one SQL department row onto an organizational unit. The row's id becomes the "OU-" SIDs,
 * and the full name joins the namespace, department code and department name. The parent code,
 * type and ancestor come from further columns, and selected columns are added as named attributes.
 * A static helper extracts the department code back out of a full name built this way.
 */
using System;
using System.Data.SqlClient;
using BPM.Server.OAL;
using BPM;

namespace OUProviders.DemoProvider
{
    public class MyOU:BPM.Server.OAL.OU
    {
        public MyOU(SqlDataReader reader)
        {
            BPM.DBReader r = new DBReader(reader);
            RSID = "OU-" + reader["id"].ToString();
            SID = "OU-" + reader["id"].ToString();
            FullName = string.Format("{0}://{1}-{2}", OrgProvider.MyNameSpace, r.ReadString("DepartmentID"), r.ReadString("DepartmentName"));
            Name = r.ReadString("DepartmentName");
            _fnumber = reader["DepartmentID"].ToString();

            // An empty parent code becomes -1, meaning no parent; any other value must be an
            // integer, or int.Parse throws out of the constructor.
            _parentoufid = (reader["FatherDepartmentID"].ToString()=="")? -1 :int.Parse(reader["FatherDepartmentID"].ToString());
            // A missing TypeID or AncestorID column throws here and is swallowed, leaving OrgType
            // at 0 and AncestorID null.
            try
            {
                int v;
                // A non-numeric TypeID leaves v at 0 rather than failing.
                int.TryParse(reader["TypeID"].ToString(),out v);
                this.OrgType = v;
                this.AncestorID = reader["AncestorID"].ToString();
            }catch{ }

            this.Add("组织内码", reader["id"].ToString());
            this.Add("组织编码", r.ReadString("DepartmentID"));
            this.Add("缩写代码", r.ReadString("deptAbbreviation"));
            this.Add("全称", r.ReadString("AncestorName"));

        }


        private string _fnumber = null;
        public string FNumber
        {
            get { return _fnumber; }
        }

        private int _parentoufid = -1;
        public int ParentOUFID
        {
            get { return _parentoufid; }
        }

        private int _orgType;
        public int OrgType {
            get
            {
                return _orgType;
            }
            set {
                _orgType = value;
            }
        }
        private string _ancestorID;

        public string AncestorID {
            get {
                return _ancestorID;
            }
            set {
                _ancestorID = value;
            }
        }

       internal static string GetFNumberFromOUFullName(string oufullName)
       {
           // Names from another namespace are returned unchanged.
           if (oufullName.StartsWith(OrgProvider.MyNameSpace))
           {
               int end = oufullName.IndexOf('-');
               int startindex = (OrgProvider.MyNameSpace + "://").Length;

               return oufullName.Substring(startindex, end - startindex);
           }
           return oufullName;

       }
    }
}
