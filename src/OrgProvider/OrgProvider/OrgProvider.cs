/*
 * Serves organization data to a BPM server from a SQL Server schema of users, departments, roles
 * and parameter values. Load must run first, because it reads the connection string from
 * DemoProvider.config next to the assembly. Every query helper opens a fresh connection with that
 * string. Each public method parses a full name into a department number or an account. It then
 * runs a parameterized text command and maps the rows into MyOU, MyUser or MyMember objects, or
 * into Role, Supervisor and DirectXS objects built inline. Two static dictionaries keyed by
 * account cache users and members for one day, each behind its own lock object. Hierarchy walks
 * follow the pipe-separated AncestorID value or supervisor chains, bounded by fixed iteration
 * caps.
 */
using System;
using System.IO;
using System.Configuration;
using System.Data;
using System.Reflection;
using BPM;
using BPM.Server.OAL;
using System.Data.SqlClient;
using System.Collections.Generic;


namespace OUProviders.DemoProvider
{
	/// <summary>
	/// Derives from MarshalByRefObject, so a host in another application domain can call it by
	/// reference instead of receiving a serialized copy.
	/// </summary>
	public class OrgProvider : MarshalByRefObject, IProcessAssistOrgProvider
	{
		/// <summary>
		/// Stays null until Load runs, so every query made before Load fails when SqlConnection
		/// tries to open without a connection string.
		/// </summary>
		private string _connectionString = null;
		/// <summary>
		/// Prefix of every full name built here for roles, supervisors and subordinates, in the
		/// form "{prefix}://{id}-{name}" or "{prefix}://{deptId}-{deptName}/{account}". NameSpace
		/// also reports it.
		/// </summary>
		public const string MyNameSpace = "ObtelixOU";


		#region 帮助方法

		/// <summary>
		/// Returns a connection that is already open. The caller owns it and must close or dispose
		/// it.
		/// </summary>
		private SqlConnection CreateConnection()
		{
			SqlConnection cn = new SqlConnection(_connectionString);
			cn.Open();
			return cn;
		}

		/// <summary>
		/// With a null argument, a new connection is opened and attached to the command. Callers
		/// then close it through cm.Connection in their finally blocks. With a supplied connection,
		/// the caller's connection is reused, which lets several lookups share one connection, as
		/// in GetMemberDeptSIDs and GetParentOUByOrgType.
		/// </summary>
		private SqlCommand NewTextCommand(SqlConnection cn)
		{
			if(cn == null)
				cn = CreateConnection();

			SqlCommand cm = new SqlCommand();
			cm.Connection = cn;
			cm.CommandType = CommandType.Text;
			return cm;
		}

		private SqlCommand NewTextCommand()
		{
			return NewTextCommand(null);
		}

		/// <summary>
		/// An empty number selects the company row instead of a department. That query aliases
		/// columns so MyOU can read it like a department whose DepartmentID is '-1' and whose
		/// FatherDepartmentID is -2. Only the first row is used, and null means no match.
		/// </summary>
		private MyOU TryGetOU(SqlConnection cn, string fnumber)
		{
            using (SqlCommand cm = NewTextCommand(cn))
			{
                if (fnumber != "")
                {
                    cm.CommandText =
                        "SELECT * FROM System_Department WHERE DepartmentID=@fnumber";
                    cm.Parameters.Add("@fnumber", SqlDbType.NVarChar).Value = fnumber;
                }
                else
                    cm.CommandText = " SELECT * ,'-1' DepartmentID,companyname DepartmentName ,-2 FatherDepartmentID,'ROOT' as deptAbbreviation,companyname as AncestorName FROM System_Company ";
                // Only the command and reader are disposed here. The connection stays open for the
                // caller, who passed it in or reaches it through the command.
                using (SqlDataReader dr = cm.ExecuteReader())
				{
					if(dr.Read())
						return new MyOU(dr);
					else
						return null;
				}
			}
		}

		/// <summary>
		/// Same lookup as TryGetOU, except that a missing department raises an exception whose
		/// message contains the number.
		/// </summary>
		private MyOU GetOU(SqlConnection cn,string fnumber)
		{
			MyOU ou = TryGetOU(cn, fnumber);
			if(ou == null)
				throw new Exception(string.Format("{0}部门不存在！", fnumber));

			return ou;
		}

		/// <summary>
		/// Matches on the integer id column rather than on DepartmentID, so it serves lookups whose
		/// key is the row id, such as the numeric part of an "OU-" SID.
		/// </summary>
		private MyOU TryGetParentOU(SqlConnection cn,int fid)
		{
			using(SqlCommand cm = NewTextCommand(cn))
            {
                cm.CommandText =
                        "SELECT * FROM System_Department WHERE id=@DepartmentID";
                cm.Parameters.Add("@DepartmentID", SqlDbType.Int).Value = fid;
				using(SqlDataReader dr = cm.ExecuteReader())
				{
					if(dr.Read())
						return new MyOU(dr);
					else
						return null;
				}
			}
		}
		#endregion

		#region Config
		/// 配置文件
		public static System.Configuration.Configuration Config
		{
			get
			{
				// Points the mapped configuration at DemoProvider.config in the directory of the
				// assembly's file. The file is reopened on every access of Config, so edits show
				// up on the next read.
				ExeConfigurationFileMap fm = new ExeConfigurationFileMap();
				fm.ExeConfigFilename = Path.Combine(Path.GetDirectoryName(typeof(OrgProvider).Assembly.Location), "DemoProvider.config");
				return ConfigurationManager.OpenMappedExeConfiguration(fm, ConfigurationUserLevel.None);
			}
		}
		/// 主配置节
		/// 如果节不存在，或者类型错误
		public static DemoProviderSection MainSection
		{
			// Throws when the demoProvider section is missing or when the section is not a
			// DemoProviderSection.
			get
			{
				System.Configuration.Configuration cfg = Config;
				System.Configuration.ConfigurationSection s = cfg.GetSection("demoProvider");
				if(s == null)
					throw new Exception("配置文件缺少demoProvider节");

				DemoProviderSection ds = s as DemoProviderSection;
				if(ds == null)
					throw new Exception("demoProvider不是有效的配置节");
				return ds;
			}
		}
		#endregion

		#region IOrgProvider 成员

		public string NameSpace
		{
			get { return MyNameSpace; }
		}

		public bool InheriPerm
		{
			// Always true for this provider.
			get { return true; }
		}

		public void Load()
		{
			// Reads the connection string once. A later change to the config file takes effect
			// only on the next call to Load.
			_connectionString = MainSection.EnvironmentSetting.ConnectionString;
		}

		public void GetUserExtAttributes(DataColumnCollection columns)
		{
			// Declares the two integer columns this provider exposes as extended user attributes.
			columns.Add(new DataColumn("职员内码", typeof(int)));
			columns.Add(new DataColumn("职位内码", typeof(int)));
		}

		public void GetOUExtAttributes(DataColumnCollection columns)
		{
			// Declares one integer and one string column as extended organization attributes.
			columns.Add(new DataColumn("组织内码", typeof(int)));
			columns.Add(new DataColumn("组织编码", typeof(string)));
		}

		#region 缓存
		/// <summary>
		/// Guards userListCache. The member cache further down has its own lock, _lockM.
		/// </summary>
		private object _lock = new object();
		/// <summary>
		/// Users keyed by account, shared by every instance. GetUserFromCache drops an entry once
		/// it is more than a day old.
		/// </summary>
		private static Dictionary<string, MyUser> userListCache = new Dictionary<string, MyUser>();
		/// 对用户进行认证
		/// 用户账号
		/// 用户密码
		/// 成功获取的用户
		/// 返回true认证通过，否则用户不存在
		public bool Authenticate(string account, string pwd, out User user)
		{
			// The result depends only on whether TryGetUser finds the account, either in the cache
			// or in the database. The found user is also handed back through user.
			user = TryGetUser(account);

			if (user != null)
				return true;
			else
				return false;

		}


		/// <summary>
		/// Checks the cache first and queries only on a miss. A queried user is cached under its
		/// own Account value, so later calls for that account skip the database until the entry
		/// expires.
		/// </summary>
		public User TryGetUser(string account)
		{
            //先从缓存中取数据
            MyUser mt = GetUserFromCache(account);
            if (mt != null)
            {
                return mt;
            }

            using (SqlCommand cm = NewTextCommand())
            {
                try
                {
                    // The case- and accent-sensitive collation makes accounts that differ only by
                    // letter case count as different users. The two left joins add post and
                    // business display names from the parameter table.
                    cm.CommandText =
                         "SELECT a.ID,a.UserID,a.UserName,a.Account,a.Email,a.AgentID,a.Sex,a.Workdate,a.Birthday,a.MobilePhone,a.Post,a.Business,b.ParamValueName as PostName, f.ParamValueName as BusinessName FROM System_Users a  WITH (nolock)  \r\n                    left join system_paramvalue b WITH (nolock)   on a.post = b.paramvalue and b.paramtypeid = 30\r\n\t\t            left join system_paramvalue f WITH (nolock)   on a.Business = f.paramvalue and f.paramtypeid = 10400501\r\n                    WHERE Account=@fnumber1 COLLATE Chinese_PRC_CS_AS";
                    cm.Parameters.Add("@fnumber1", SqlDbType.NVarChar).Value = account;
                    using (SqlDataReader dr = cm.ExecuteReader())
                    {
                        if (!dr.Read())
                            return null;
                        mt = new MyUser(dr);
                        lock (_lock)
                        {
                            // The ContainsKey check keeps Add from throwing when another call has
                            // cached the same account in the meantime.
                            if (!userListCache.ContainsKey(mt.Account))
                            {
                                userListCache.Add(mt.Account, mt);
                            }
                        }
                        return mt;
                    }
                }
                finally
                {
                    // Closes the connection NewTextCommand opened, including on the early null
                    // return and when the query throws.
                    cm.Connection.Close();
                }
            }
		}

        /// <summary>
        /// An entry whose LoadDateTime plus one day is earlier than now is removed and null is
        /// returned, which forces a reload. For example, a user loaded 25 hours ago is evicted,
        /// while one loaded 23 hours ago is returned as is.
        /// </summary>
        private MyUser GetUserFromCache(string account)
        {
            MyUser mt = null;
            lock (_lock)
            {
                if (userListCache.ContainsKey(account))
                {
                    MyUser muser = userListCache[account];

                    if (muser.LoadDateTime.AddDays(1) < System.DateTime.Now)
                    {
                        userListCache.Remove(account);
                    }
                    else
                    {
                        mt = muser;
                    }
                }
                return mt;
            }
        }
		#endregion
		

		/// 获取根节点组织列表
		public OUCollection GetRootOUs()
		{
			OUCollection cols = new OUCollection();

            using (SqlCommand cm = NewTextCommand())
			{
				try
				{
                    // Same company query as TryGetOU uses for an empty number, but every company
                    // row becomes a root organization here, not just the first.
                    cm.CommandText =
                        "SELECT * ,'-1' DepartmentID,companyname DepartmentName ,-2 FatherDepartmentID,'ROOT' as deptAbbreviation,companyname as AncestorName FROM System_Company";
                   

					using (SqlDataReader dr = cm.ExecuteReader())
					{
						while (dr.Read())
						{
                            MyOU ou = new MyOU(dr);
                            cols.Add(ou);
						}
					}
				}
				finally
				{
                    cm.Connection.Close();
				}
			}
			return cols;
		}
		

		/// 获取组织（所有类型，无论是真的部门，还是身份类型，虚拟类型）
		public OU GetOU(string oufullname)
		{
            // Reduces the full name to a department number with MyOU's parser. GetOU then throws
            // if no department carries that number.
            string fnumber = MyOU.GetFNumberFromOUFullName(oufullname);

			using (SqlConnection cn = CreateConnection())
			{
				return GetOU(cn, fnumber);
			}
		}


		/// 获取子组织列表
		/// 子组织父组织全名
		public OUCollection GetChildOUs(string oufullname)
		{
			OUCollection cols = new OUCollection();

            string fnumber = MyOU.GetFNumberFromOUFullName(oufullname);

            using (SqlCommand cm = NewTextCommand())
			{
				// The first condition lists departments whose parent is the given number. The
				// second makes the number 0 list the departments whose FatherDepartmentID is
				// empty, that is, the top level. Results follow orderstr.
				cm.CommandText =
					"SELECT * FROM System_Department WHERE FatherDepartmentID IN(@fnumber) or ( @fnumber = 0  and FatherDepartmentID ='' )  order by orderstr ";
				cm.Parameters.Add("@fnumber", SqlDbType.NVarChar).Value = fnumber;
				using (SqlDataReader dr = cm.ExecuteReader())
				{
					while (dr.Read())
					{
						MyOU ou = new MyOU(dr);
						cols.Add(ou);
					}
				}
                cm.Connection.Close();
			}
			return cols;
		}

		/// 获取指定组织包括的职员
		public MemberCollection GetOUMembers(string oufullname)
		{
			MemberCollection cols = new MemberCollection();
            string fnumber =MyOU.GetFNumberFromOUFullName(oufullname);
            using (SqlCommand cm = NewTextCommand())
			{
				// Returns only users with UserStatus '1', a non-empty account and IsDifficulty
				// other than '3' who belong directly to the department. Each row becomes one
				// MyMember.
				cm.CommandText =
					"SELECT System_Users.Account,System_ParamValue.ParamValueName BusinessName,System_Department.DepartmentID  ,System_Department.DepartmentName ,System_Department.AncestorName   FROM System_Users INNER JOIN System_Department ON System_Users.DepartmentID = System_Department.DepartmentID   left join System_ParamValue on System_Users.Business = System_ParamValue.paramvalue and System_ParamValue.paramtypeid='10400501'  WHERE System_Users.UserStatus = '1' and System_Users.Account<>'' and System_Users.IsDifficulty<>'3' and  System_Department.DepartmentID=@fnumber";
                cm.Parameters.Add("@fnumber", SqlDbType.NVarChar).Value = fnumber;
				using (SqlDataReader dr = cm.ExecuteReader())
				{
					while (dr.Read())
					{
						MyMember m = new MyMember(dr);
						cols.Add(m);
					}
				}
                cm.Connection.Close();
			}
			return cols;
		}

		/// 获取指定组织拥有的角色
		public RoleCollection GetOURoles(string oufullname)
		{
			RoleCollection cols = new RoleCollection();
            string fnumber = MyOU.GetFNumberFromOUFullName(oufullname);
		    // ISNULL turns a NULL DepartmentID into an empty string. Because a null number is sent
		    // as "", an empty number lists the roles attached to no department.
		    string where = " Where ISNULL(DepartmentID,'')  = @fnumber";
            
            using (SqlCommand cm = NewTextCommand())
			{
				cm.CommandText =
                    "SELECT RoleID,RoleName From System_Roles  "+where;
                cm.Parameters.Add("@fnumber", SqlDbType.NVarChar).Value = fnumber ?? "";
                
				using (SqlDataReader dr = cm.ExecuteReader())
				{
                    try
                    {
                        while (dr.Read())
                        {
                            Role r = new Role();
                            // For example, RoleID 12 with the name "Manager" gives
                            // "{prefix}://12-Manager".
                            r.FullName = string.Format("{0}://{1}-{2}", MyNameSpace,dr["RoleID"].ToString(),dr["RoleName"].ToString());
                            r.Name = dr["RoleName"].ToString();
                            cols.Add(r);
                        }
                    }
                    finally
                    {
                        cm.Connection.Close();
                    }	
				}
			}

		    return cols;
		}

		/// 获取成员
		public Member GetMember(string memberfullname)
		{
            // Both the department number and the account are taken from the same member full name.
            // The query requires the user to sit in exactly that department.
            string fnumber = MyOU.GetFNumberFromOUFullName(memberfullname);
            string fname = MyMember.GetFNameFromMemberFullName(memberfullname);
            using (SqlCommand cm = NewTextCommand())
			{
				cm.CommandText =
					"SELECT System_Users.Account,System_ParamValue.ParamValueName BusinessName, System_Department.DepartmentID ,System_Department.DepartmentName ,System_Department.AncestorName  FROM System_Users INNER JOIN System_Department ON System_Users.DepartmentID = System_Department.DepartmentID  left join System_ParamValue on System_Users.Business = System_ParamValue.paramvalue and System_ParamValue.paramtypeid='10400501' WHERE System_Department.DepartmentID=@zuzhi_fnumber1  and System_Users.Account<>'' AND System_Users.account=@fname COLLATE Chinese_PRC_CS_AS";
				cm.Parameters.Add("@zuzhi_fnumber1", SqlDbType.VarChar, 16).Value =fnumber;
				cm.Parameters.Add("@fname", SqlDbType.VarChar, 200).Value =fname;
                try
                {
                    using (SqlDataReader dr = cm.ExecuteReader())
                    {
                        // No row means the account was not found in that department. In that case
                        // the member is resolved by account alone through GetUserPositions.
                        if (!dr.Read())
                        {
                            //任职非主的成员是不会被搜索出来的，这样 我们一律用成员的UserFullName来进行搜索，找到对应的成员
                            MemberCollection item = this.GetUserPositions(fname);

                            // The fallback is accepted only when the account maps to exactly one
                            // member. Zero or several members lead to the exception below.
                            if (item.Count == 1)
                            {
                                return item[0];
                            }

                            throw new Exception(string.Format("{0}部门成员不存在！", memberfullname));
                        }
                        return new MyMember(dr);
                    }
                }
                finally
                {
                    cm.Connection.Close();
                }
			}
		}

        //通过旧账号信息获取成员
        //解决提交任务的账号在目录服务中已改变的问题
        public MyMember GetMemberByOldAccount(string account)
        {
            // A null or empty account returns null without querying. Otherwise the account is
            // mapped through the change log to a UserID, and the member row for that UserID is
            // read. When the log has no entry, the id is 0 and the lookup uses that value.
            MyMember m=null;
            if (!string.IsNullOrEmpty(account))
            {
                long userid = GetUserIDByOldAccount(account);
                using (SqlCommand cm = NewTextCommand())
                {
                    cm.CommandText =
                        "SELECT u.Account,p.ParamValueName BusinessName, d.DepartmentID ,d.DepartmentName ,d.AncestorName  FROM System_Users u INNER JOIN System_Department d ON u.DepartmentID = d.DepartmentID  left join System_ParamValue p on u.Business = p.paramvalue and p.paramtypeid='10400501' WHERE u.UserID =@UserID";
                    // Only the first row is used. Any further rows for the same UserID are
                    // ignored.
                    cm.Parameters.Add("@UserID", SqlDbType.BigInt, 0).Value = userid;
                    try
                    {
                        using (SqlDataReader dr = cm.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                m = new MyMember(dr);
                            }
                        }


                    }
                    finally
                    {
                        cm.Connection.Close();
                    }
                }

            }
            return m;
        }


        //通过旧账号信息获取用户的UserID
        private long GetUserIDByOldAccount(string account)
        {
            // Stays 0 when the log has no matching row or when the UserID text does not parse as a
            // long.
            long userid=0;
           using (SqlCommand cm = NewTextCommand())
                {
                    cm.CommandText =
                        "select top 1  UserID,OldAccount,NewAccount,OpDate from System_Users_AccountChangeLog where OldAccount=@OldAccount COLLATE Chinese_PRC_CS_AS order by OpDate desc ";
                    cm.Parameters.Add("@OldAccount", SqlDbType.VarChar, 200).Value = account;
                    try
                    {
                        using (SqlDataReader dr = cm.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                long.TryParse(dr["UserID"].ToString(), out userid);
                            }
                        }


                    }
                    finally
                    {
                        cm.Connection.Close();
                    }
                }
            return userid;
        }


		/// 获取主管列表（包括主管的上级、挂角、压单挂角）
		public SupervisorCollection GetSupervisors(string memberfullname)
		{
			// Lists the DirectSupervisor users recorded in System_UserPermission for the account
			// parsed from the member full name. Rows with a NULL supervisor are excluded.
			SupervisorCollection cols = new SupervisorCollection();
            string fname =  MyMember.GetFNameFromMemberFullName(memberfullname);
            using (SqlCommand cm = NewTextCommand())
			{
				try
				{
                    cm.CommandText = "select DirectSupervisor,d.Account,d.UserName,d.DepartmentID,c.DepartmentName from System_UserPermission a  left join System_Users b on a.UserID = b.UserID   left join System_Users d on a.DirectSupervisor = d.UserID  left join System_Department c on d.DepartmentID = c.DepartmentID  where a.DirectSupervisor is not null  and b.Account = @Account COLLATE Chinese_PRC_CS_AS";

					cm.Parameters.Add("@Account", SqlDbType.NVarChar).Value =
                        fname;

					using (SqlDataReader dr = cm.ExecuteReader())
					{
						while (dr.Read())
						{
							Supervisor sp = new Supervisor();
				            sp.UserAccount = dr["Account"].ToString();
                            sp.UserFullName = dr["UserName"].ToString();
                            // Builds a member full name in the
                            // "{prefix}://{deptId}-{deptName}/{account}" shape.
                            // GetAllSuperRolesOfMember feeds this value back into the full-name
                            // parsers to climb the supervisor chain.
                            sp.MemberFullName =string.Format("{0}://{1}-{2}/{3}", MyNameSpace, dr["DepartmentID"], dr["DepartmentName"], dr["Account"]);
                            sp.FGYWEnabled = true;
							cols.Add(sp);
						}
					}
				}
				finally
				{
                    cm.Connection.Close();
				}
			}
            return cols;

		}
	

		/// 获取下属列表
		public DirectXSCollection GetDirectXSs(string memberfullname)
		{
			DirectXSCollection cols = new DirectXSCollection();
            string fname = MyMember.GetFNameFromMemberFullName(memberfullname);
            using (SqlCommand cm = NewTextCommand())
			{
				try
				{
                    // The batch reads the user's UnderLings text and splices it into an IN list
                    // that it runs as dynamic SQL. For example, "3,7" becomes "where a.ID in
                    // (3,7)". When UnderLings is empty or NULL, the IF fails and no result set
                    // comes back, so the loop below adds nothing. The doubled quotes become ''
                    // inside the dynamic text and exclude empty accounts.
                    cm.CommandText =
                        "\tdeclare @a varchar(8000)  select @a = UnderLings from System_Users where Account=@Account COLLATE Chinese_PRC_CS_AS  if @a<>''  begin exec ('select a.Account,a.UserName,b.DepartmentID,b.DepartmentName from System_Users a  left join System_Department b on a.DepartmentID = b.DepartmentID  where a.ID in  (' + @a +')   and a.Account <>''''  ') end ";

					cm.Parameters.Add("@Account", SqlDbType.NVarChar).Value =
                        fname;

					using (SqlDataReader dr = cm.ExecuteReader())
					{
						while (dr.Read())
						{
							DirectXS d = new DirectXS();
							d.UserAccount = dr["Account"].ToString();
                            d.UserFullName = dr["UserName"].ToString();
                            d.MemberFullName =string.Format("{0}://{1}-{2}/{3}", MyNameSpace, dr["DepartmentID"].ToString(), dr["DepartmentName"].ToString(), dr["Account"].ToString());
                            d.FGYWEnabled = true;
							cols.Add(d);
						}
					}
				}
				finally
				{
                    cm.Connection.Close();
				}
			}
            return cols;
		}

		/// 获取挂角组织列表
		/// 成员全名
		public OUCollection GetFGOUs(string memberfullname)
		{
			// Always empty.
			return new OUCollection();
		}

		/// 获取职员挂角的组织列表
		/// 职员全名
		public BPMObjectNameCollection GetFGYWs(string memberfullname)
		{
			// Always empty.
			return new BPMObjectNameCollection();
		}

		/// 获取角色
		public Role GetRole(string rolefullname)
		{
			// When no role matches, an empty Role with null Name and FullName is returned rather
			// than null.
			Role ro = new Role();
			string fnumber = MyOU.GetFNumberFromOUFullName(rolefullname);

            using (SqlCommand cm = NewTextCommand())
			{
				try
				{
                    cm.CommandText =
                        "SELECT RoleName FROM System_Roles WHERE RoleID=@RoleID";
                    // The parsed number is sent as text into an Int parameter. It must be numeric,
                    // or the conversion fails when the command runs.
                    cm.Parameters.Add("@RoleID", SqlDbType.Int).Value = fnumber;
                    using (SqlDataReader dr = cm.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            ro.Name = dr["RoleName"].ToString();
                            ro.FullName= string.Format("{0}://{1}-{2}", MyNameSpace, fnumber, ro.Name);
                        }
                    }
				}
				finally
				{
                    cm.Connection.Close();
				}
			}
			return ro;
		}
		
		/// 获取角色的拥有者列表
		public MemberCollection GetRoleMembers(string rolefullname)
		{
			MemberCollection cols = new MemberCollection();
            string fnumber = MyOU.GetFNumberFromOUFullName(rolefullname);
            using (SqlCommand cm = NewTextCommand())
			{
				try
				{
                    // Lists the active members holding the role through System_RoleUser, with the
                    // same UserStatus, IsDifficulty and empty-account filters as GetOUMembers.
                    cm.CommandText =
                        "SELECT System_Users.Account,System_ParamValue.ParamValueName BusinessName,System_Department.DepartmentID  ,System_Department.DepartmentName,System_Department.AncestorName   FROM System_Users INNER JOIN System_Department ON System_Users.DepartmentID = System_Department.DepartmentID inner join System_RoleUser on System_Users.UserID= System_RoleUser.Userid inner join System_Roles on System_Roles.RoleID=System_RoleUser.RoleID  left join System_ParamValue on System_Users.Business = System_ParamValue.paramvalue and System_ParamValue.paramtypeid='10400501' WHERE System_Users.UserStatus = '1' and System_Users.IsDifficulty<>'3'  and System_Users.Account<>'' and  System_Roles.RoleID=@fnumber";
					cm.Parameters.Add("@fnumber", SqlDbType.NVarChar).Value = fnumber;

					using (SqlDataReader dr = cm.ExecuteReader())
					{
						while (dr.Read())
						{
							MyMember m = new MyMember(dr);
							cols.Add(m);
						}
					}
				}
				finally
				{
                    cm.Connection.Close();
				}
			}
			return cols;
		}

		public User TryGetUserFromSID(string sid)
		{
			// Only "USER-" SIDs are handled, and any other prefix returns null. The remainder is
			// the numeric ID column. For example, "USER-42" looks up ID 42.
			if(!sid.StartsWith("USER-")) return null;
			sid = sid.Substring(5);

            using (SqlCommand cm = NewTextCommand())
            {
                try
                {
                    cm.CommandText = "SELECT a.*,b.ParamValueName as PostName, f.ParamValueName as BusinessName FROM System_Users  a WITH (nolock)\r\n                    left join system_paramvalue b WITH (nolock)   on a.post = b.paramvalue and b.paramtypeid = 30\r\n\t\t            left join system_paramvalue f WITH (nolock)   on a.Business = f.paramvalue and f.paramtypeid = 10400501\r\n                    WHERE a.ID=@fid";
                    // A remainder that is not an integer fails when the command converts the
                    // parameter.
                    cm.Parameters.Add("@fid", SqlDbType.Int).Value = sid;
                    using (SqlDataReader dr = cm.ExecuteReader())
                    {
                        if (dr.Read())
                            return new MyUser(dr);
                        else
                            return null;
                    }
                }
                finally
                {
                    cm.Connection.Close();
                }
            }

		}

		public OU TryGetOUFromSID(string sid)
		{
			// OU-XXXXXXXX
			if(!sid.StartsWith("OU-")) return null;
			// int.Parse throws on a non-numeric remainder. For example, "OU-15" reads id 15
			// through TryGetParentOU, which matches the id column, not DepartmentID.
			int id = int.Parse(sid.Substring(3));

			using(SqlConnection cn = CreateConnection())
			{
				return TryGetParentOU(cn, id);
			}
		}

		public OU TryGetOUFromCode(string code)
		{
            // Always null.
            return null;
		}
		#endregion

		#region IProcessAssistOrgProvider 成员

		public bool AttendToProcess
		{
			// Always true for this provider.
			get { return true; }
		}

		/// 请求查找指定成员上级单位。
		/// 成员的全名。
		/// 要查找的上级单位类型，由单位形态名称映射，比如：上级管理处。
		/// 组织。
		public OU GetParentOU(string fullName, string oulevel)
		{
			// Delegates to whichever process-assist provider OrgSvr returns for the full name,
			// which may be this one. That provider's GetMemberParentOU produces the result.
			IProcessAssistOrgProvider pro = OrgSvr.GetProcessAssistProvider(fullName);
            return pro.GetMemberParentOU(fullName, oulevel);
		}

		/// 获取角色名列表
		/// 名称列表
		public void GetRoleNames(BPMObjectNameCollection names)
		{
            using (SqlCommand cm = NewTextCommand())
			{
				try
				{
                    cm.CommandText = "SELECT DISTINCT(RoleName) from System_Roles";
                    using (SqlDataReader dr = cm.ExecuteReader())
					{
						// Each distinct role name is read from column 0 through DBReader.
						DBReader r = new DBReader(dr);
						while (r.Read())
						{
							names.Add(r.ReadString(0));
						}
					}
				}
				finally
				{
                    cm.Connection.Close();
				}
			}
		}
		
		/// 获取层级名称列表
		/// 名称列表
		public void GetLeaderTitles(BPMObjectNameCollection names)
		{
			// The single title listed here is the one GetAllLeaders and GetAllLeadersOfMember
			// route to GetDepartmentManage.
			names.Add("部门经理");
		}

		/// 获取部门级别名称
		/// 名称列表
		public void GetDeptLevels(BPMObjectNameCollection names)
		{
			// These seven names are exactly the levels GetMemberParentOU maps to Enums.EOrgType
			// values. Any other level there returns the member's own department.
			names.Add("上级管理处");
			names.Add("上级分公司");
			names.Add("上级项目公司");
			names.Add("上级客户服务中心");
			names.Add("上级外包单位");
			names.Add("上级子公司");
			names.Add("上级集团中心");
		}

		/// 获取上级部门 
		/// 名称列表
		public void GetDeptNames(BPMObjectNameCollection names)
		{
			using (SqlCommand cm = NewTextCommand())
			{
				try
				{
					// Offers every distinct AncestorName stored on departments.
					cm.CommandText = "SELECT DISTINCT(AncestorName) from System_Department";
					using (SqlDataReader dr = cm.ExecuteReader())
					{
						DBReader r = new DBReader(dr);
						while (r.Read())
						{
							names.Add(r.ReadString(0));
						}
					}
				}
				finally
				{
					cm.Connection.Close();
				}
			}
		}

		/// 请求查找指定部门的指定形态的上级单位。
		/// 指定的部门。
		/// 上级单位的形态。
		/// 获取到的上级单位。
		private OU GetParentOUByOrgType(string departmentID, Enums.EOrgType eOrgType)
		{
			// Returns the department itself when its OrgType already matches. Otherwise it returns
			// the first ancestor of that type, and the department itself again when no ancestor
			// matches. The department must exist, since its OrgType is read directly.
			MyOU parentOU = null;
			MyOU dept = null;
			using (SqlConnection cn = CreateConnection())
			{
              dept = TryGetOU(cn, departmentID);
                if (dept.OrgType == ((int)eOrgType))
                {
                    parentOU = dept;
                }
				else
				{
                    string AncestorID = dept.AncestorID;
					string[] arr=AncestorID.Split('|');
                    // Walks the pipe-separated ancestor list from the last entry to the first,
                    // skipping empty entries and "0". For example, "|0|12|34|" splits into "",
                    // "0", "12", "34" and "", so 34 is checked before 12.
                    for (int i = arr.Length - 1; i >= 0; i--)
                    {

                        string tid = arr[i];
                        if (!string.IsNullOrEmpty(tid) && (tid != "0"))
                        {
                            MyOU ancestor = TryGetOU(cn, tid);

                            if (ancestor.OrgType == ((int)eOrgType))
                            {
                                parentOU = ancestor;
                                break;
                            }
                        }
                    }
				}

			}
			// The fallback covers the case where no ancestor has the requested type, so the caller
			// still gets an organization.
			if (parentOU == null)
			{
				parentOU = dept;
			}
			return parentOU;
		}





        /// 获取主要职位
        /// 请求查找的成员账号
        /// 主要职位,用户表中有个字段标记哪个是主要职位
        public MemberCollection GetUserPositions(string account)
        {
            // An empty account yields an empty collection. A cache hit yields exactly one member,
            // the one cached for that account.
            MemberCollection col = new MemberCollection();

            if (!string.IsNullOrEmpty(account))
            {
                //先从缓存取数据
                MyMember muser = GetMemberFromCache(account);


                if (muser != null)
                {
                    col.Add(muser);
                    return col;
                }


                using (SqlCommand cm = NewTextCommand())
                {
                    try
                    {
                        cm.CommandText =
                            "SELECT System_Users.Account,System_ParamValue.ParamValueName BusinessName,System_Department.DepartmentID ,System_Department.DepartmentName,System_Department.AncestorName  FROM System_Users  WITH (nolock)  INNER JOIN System_Department WITH (nolock) ON System_Users.DepartmentID = System_Department.DepartmentID  left join System_ParamValue WITH (nolock) on System_Users.Business = System_ParamValue.paramvalue and System_ParamValue.paramtypeid='10400501'    WHERE   System_Users.Account<>'' and  System_Users.Account=@fnumber COLLATE Chinese_PRC_CS_AS";
                        cm.Parameters.Add("@fnumber", SqlDbType.NVarChar).Value = account;
                        using (SqlDataReader dr = cm.ExecuteReader())
                        {
                            // Every matching row is added to the result, but only the first row
                            // per account reaches the cache, because later rows find the key
                            // already present.
                            if (dr.HasRows)
                            {
                                while (dr.Read())
                                {

                                    MyMember m = new MyMember(dr);

                                    col.Add(m);

                                    //放到缓存
                                    lock (_lockM)
                                    {
                                        if (!memberListCache.ContainsKey(m.UserAccount))
                                        {
                                            memberListCache.Add(m.UserAccount, m);
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // When the account is not found, it is treated as an old account
                                // and resolved through the change log. The member found is cached
                                // under its current account, not under the old one passed in.
                                MyMember m = GetMemberByOldAccount(account);
                                if (m == null)  //system_users表账户不存在
                                {
                                    return col;
                                }
                                col.Add(m);

                                //放到缓存
                                lock (_lockM)
                                {
                                    if (!memberListCache.ContainsKey(m.UserAccount))
                                    {
                                        memberListCache.Add(m.UserAccount, m);
                                    }
                                }
                            }


                        }


                    }
                    finally
                    {
                        cm.Connection.Close();
                    }
                }
            }

            return col;
        }

        /// <summary>
        /// Guards memberListCache, separately from the user cache.
        /// </summary>
        private object _lockM = new object();
        /// <summary>
        /// Members keyed by UserAccount, shared by every instance, with the same one-day expiry as
        /// the user cache.
        /// </summary>
        private static Dictionary<string, MyMember> memberListCache = new Dictionary<string, MyMember>();
        private MyMember GetMemberFromCache(string account)
        {
            MyMember mt = null;
            lock (_lockM)
            {
                // Same rule as GetUserFromCache: an entry whose LoadDateTime plus one day is
                // already past is removed and a miss is reported.
                if (memberListCache.ContainsKey(account))
                {
                    MyMember muser = memberListCache[account];

                    if (muser.LoadDateTime.AddDays(1) < System.DateTime.Now)
                    {
                        memberListCache.Remove(account);
                    }
                    else
                    {
                        mt = muser;
                    }
                }
                return mt;
            }
        }


		/// 获取当前职员的所有上级或指定层级名称的上级，按由近及远排序。
		/// 当前职员的全名
		/// 指定层级名称，比如“部门经理”
		/// 上级职员列表
		public MemberCollection GetAllLeadersOfMember(string memberfullname, string title)
		{
            FileWriter.WriterFile("dfffdfdf");

			// For this title, the manager of the department in the member's full name is returned.
			// Any other title is treated as a role name, searched at that department and its
			// ancestors by GetSuperRolesByOU, and then expanded into its members.
			if ("部门经理".Equals(title))
			{
			    MemberCollection ms = GetDepartmentManage(memberfullname);
			    if (ms == null)
			    {
			        throw new Exception("找不到处理人,原因:未设置部门经理!");
			    }
			    return ms;
			}
			else
			{
			    return GetRoleMembers(GetSuperRolesByOU(memberfullname, title).FullName);
			}
		}

		/// 获取组织成员列表
		/// 组织全名
		public MemberCollection GetAllMembers(string oufullname)
		{
            // Always throws.
            throw new Exception("The method or operation is not implemented.");
		}

		/// 获取指定组织的上级或指定层级名称的上级，按由近及远排序
		/// 请求定位的组织全名
		/// 上级名称
		///指定的层级名称，比如“部门经理”
		public MemberCollection GetAllLeaders(string oufullname, string leadertitle)
		{
			// Same routing as GetAllLeadersOfMember, but the starting point is an organization
			// full name.
			if ("部门经理".Equals(leadertitle))
			{
				MemberCollection ms = GetDepartmentManage(oufullname);
				if (ms == null)
				{
					throw new Exception("找不到处理人,原因:未设置部门经理!");
				}
				return ms;
			}
			else
			{
				return GetRoleMembers(GetSuperRolesByOU(oufullname, leadertitle).FullName);
			}
		}


		/// 获取部门经理
		/// 请求定位的部门全名
		/// 上级名称
		public MemberCollection GetDepartmentManage(string oufullname)
		{
            // The department row's UserID names its manager. An unknown department yields null. If
            // the manager's UserID matches no user, the NULL Account reads as an empty string, and
            // GetUserPositions returns an empty collection instead.
            string fnumber = MyOU.GetFNumberFromOUFullName(oufullname);

			string sql = "select d.UserID,u.Account from System_Department d left join System_Users u on u.UserID=d.UserID where d.DepartmentID=@DepartmentID ";

			using (SqlCommand cm = NewTextCommand())
			{
				try
				{

					cm.CommandText = sql;
					cm.Parameters.Add("@DepartmentID", SqlDbType.NVarChar).Value = fnumber;

					using (SqlDataReader dr = cm.ExecuteReader())
					{
						// Returns as soon as the first row is read. The finally block still closes
						// this command's connection before the result leaves.
						while(dr.Read())
						{
							string account = dr["Account"].ToString();
							return GetUserPositions(account);
						}
					}
				}
				finally
				{
					cm.Connection.Close();
				}
				return null;
			}

		}

		/// 根据角色，组织知道获取角色全名
		/// 组织全名
		/// 请求的角色名称
		private Role GetSuperRolesByOU(string oufullname, string rolename)
		{ 
            // GetRoleByOuIdAndRoleName never returns null, so a null FullName is what signals that
            // the role was not found at the current department.
            string fnumber = MyOU.GetFNumberFromOUFullName(oufullname);

			Role r = GetRoleByOuIdAndRoleName(fnumber, rolename);
            if (r == null || r.FullName == null)
            {
                using (SqlCommand cm = NewTextCommand())
                {
                    try
                    {
                        cm.CommandText = "select AncestorID from System_Department where DepartmentID = @fnumber";
                        cm.Parameters.Add("@fnumber", SqlDbType.NVarChar).Value = fnumber ?? "";
                        string AncestorID = "";
                        using (SqlDataReader dr = cm.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                AncestorID = dr["AncestorID"].ToString();
                            }
                        }

                        // Tries ancestors from the last entry to the first. The entry "0" searches
                        // roles attached to no department. For example, "|0|12|34|" tries 34, then
                        // 12, then the department-less role, and stops at the first hit. If
                        // nothing matches, a Role with null FullName comes back.
                        string[] arr = AncestorID.Split('|');
                        for (int i = arr.Length - 1; i >= 0; i--)
                        {

                            string tid = arr[i];
                            if (!string.IsNullOrEmpty(tid) && (tid != "0"))
                            {
                                r = GetRoleByOuIdAndRoleName(tid, rolename);

                                if (r != null && r.FullName != null)
                                {
                                    break;
                                }
                            }
                            else if (tid == "0")
                            {
                                r = GetRoleByOuIdAndRoleName("", rolename);

                                if (r != null && r.FullName != null)
                                {
                                    break;
                                }
                            }

                        }


                    }
                    finally
                    {
                        cm.Connection.Close();
                    }
                }

            }


			return r;
		}

		/// 根据必要数据获取角色全名
		/// 部门编号
		/// 角色名称
		private Role GetRoleByOuIdAndRoleName(string departmentID, string rolename)
		{ 
			// Only the first matching row is used. With no match, the Role keeps null Name and
			// FullName, which callers test.
			Role ri = new Role();
			// ISNULL lets an empty departmentID match roles whose DepartmentID is NULL, which the
			// "0" ancestor case relies on.
			string where = " Where ISNULL(DepartmentID,'')  = @departmentID and RoleName = @rolename";
			using (SqlCommand cm = NewTextCommand())
			{
				try
				{

					cm.CommandText =
						"SELECT RoleID,RoleName From System_Roles  " + where;
					cm.Parameters.Add("@departmentID", SqlDbType.NVarChar).Value = departmentID ?? "";
					cm.Parameters.Add("@rolename", SqlDbType.NVarChar).Value = rolename ?? "";

					using (SqlDataReader dr = cm.ExecuteReader())
					{

                        if (dr.Read())
                        {
                            ri.FullName =string.Format("{0}://{1}-{2}", MyNameSpace, dr["RoleID"].ToString(), dr["RoleName"].ToString());
                            ri.Name = dr["RoleName"].ToString();
                        }

					}
				}
				finally
				{
					cm.Connection.Close();
				}
			}

			return ri;
		}

		/// 按角色向上遍历，并记录遍历过程中的所有拥有指定角色的上级职员
		/// 当前职员的全名
		/// 指定角色名称，比如“主管”、“客服中心领导”等等
		/// 角色列表
		public RoleCollection GetAllSuperRolesOfMember(string memberfullname, string rolename)
		{
            string fname = MyMember.GetFNameFromMemberFullName(memberfullname);
			RoleCollection rs = new RoleCollection();
            // At most 20 steps up the supervisor chain, so a loop among supervisors cannot run
            // forever. The first member found holding the role in their own department ends the
            // walk, so rs holds at most one role.
            for (int i = 0; i <20; i++ )
            {
                string fnumber = MyOU.GetFNumberFromOUFullName(memberfullname);

				
				Role r = GetRolesByAccount(fname, fnumber, rolename);
                if (r != null && r.FullName != null)
                {
                    rs.Add(r);
                    break;
                }

                // Only the first supervisor is followed. Its account and member full name become
                // the next step's input, and a member with no supervisor ends the walk.
                SupervisorCollection sps = GetSupervisors(memberfullname);
                if (sps.Count == 0)
                {
                    break;
                }

                fname = sps[0].UserAccount;
                memberfullname = sps[0].MemberFullName;
            }
            
			return rs;
		}

		/// 按角色向上遍历，并记录遍历过程中的所有拥有指定角色的职员
		/// 职员英文名
		/// 指定角色名称，比如“主管”、“客服中心领导”等等
		/// 角色列表
		private Role GetRolesByAccount(string fname, string departmentID, string RoleName)
		{ 
			// With several matching rows, the last one read wins. With none, the Role keeps a null
			// FullName.
			Role ri = new Role();

			using (SqlCommand cm = NewTextCommand())
			{
				try
				{
					cm.CommandText =
						"select a.RoleID,a.RoleName from System_Roles a  \r\n left join System_RoleUser b on a.RoleID=b.RoleID \r\n left join System_Users c on b.UserID = c.UserID \r\n where c.Account=@fname and a.RoleName=@RoleName and a.DepartmentID = @departmentID COLLATE Chinese_PRC_CS_AS";
					cm.Parameters.Add("@fname", SqlDbType.NVarChar).Value = fname ?? "";
					cm.Parameters.Add("@RoleName", SqlDbType.NVarChar).Value = RoleName ?? "";
					cm.Parameters.Add("@departmentID", SqlDbType.NVarChar).Value = departmentID ?? "";

					using (SqlDataReader dr = cm.ExecuteReader())
					{

						while (dr.Read())
						{
                            ri.FullName = string.Format("{0}://{1}-{2}", MyNameSpace, dr["RoleID"].ToString(), dr["RoleName"].ToString());
                            ri.Name = dr["RoleName"].ToString();
						}

					}
				}
				finally
				{
					cm.Connection.Close();
				}
			}

			return ri;
		}

		/// 获取组织成员的所有部门列表（一重SID集合），不包括外部SID
		/// 职员全名
		/// 部门SID集合
		public BPMObjectNameCollection GetMemberDeptSIDs(string memberfullname)
		{
			// Starts at the department in the member's full name and collects SIDs while climbing
			// through ParentOUFID, until a department or its parent cannot be found. The cap of
			// 500 bounds a cyclic parent chain. For example, department 34 with parent 12, whose
			// parent is missing, yields the SIDs of 34 and 12.
			BPMObjectNameCollection cols = new BPMObjectNameCollection();
            string fnumber = MyOU.GetFNumberFromOUFullName(memberfullname);

			using (SqlConnection cn = CreateConnection())
			{
				for(int i=0;i<500;i++)
				{
					// 加载组织
                    MyOU ou = TryGetOU(cn, fnumber);
					if(ou==null)
						break;
					cols.Add(ou.SID);
                    ou = TryGetOU(cn, ou.ParentOUFID.ToString());
					if(ou==null)
						break;
					// 定位父类
                    //职员全名用组织全名代替
                    fnumber = ou.FNumber;
				}
			}
			return cols;
		}






        /// 通过账号或姓名检索用户
        /// 账号或姓名的关键字
        ///用户列表，注意用户全名用用户账户代替
        public UserCollection SearchUser(string keyword)
        {
            UserCollection colUsers = new UserCollection();

            using (SqlCommand cm = NewTextCommand())
            {
                try
                {
                    // Matches the keyword anywhere in UserName or Account. An empty keyword turns
                    // both patterns into '%%' and so matches every user whose name or account is
                    // not NULL.
                    cm.CommandText =
                           "SELECT a.ID,a.UserID,a.UserName,a.Account,a.Email,a.AgentID,a.Sex,a.Workdate,a.Birthday,a.MobilePhone,a.Post,a.Business,b.ParamValueName as PostName, f.ParamValueName as BusinessName FROM System_Users a WITH (nolock) \r\n                    left join system_paramvalue b WITH (nolock)   on a.post = b.paramvalue and b.paramtypeid = 30\r\n\t\t            left join system_paramvalue f WITH (nolock)   on a.Business = f.paramvalue and f.paramtypeid = 10400501\r\n                    WHERE UserName like '%'+@fnumber+'%' or Account like '%'+@fnumber+'%' COLLATE Chinese_PRC_CS_AS";
                    cm.Parameters.Add("@fnumber", SqlDbType.NVarChar).Value = keyword;

                    using (SqlDataReader dr = cm.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            MyUser m = new MyUser(dr);
                            colUsers.Add(m);
                        }
                    }
                }
                finally
                {
                    cm.Connection.Close();
                }
            }
            return colUsers; 
        }


        
		/// 通过获取角色SID获取角色
		/// 角色SID
		public Role TryGetRoleFromSID(string sid)
		{
			// OU-XXXXXXXX
            if (!sid.StartsWith("OU-")) return null;
            // Expects an "OU-" prefix, returns null otherwise, and throws on a non-numeric
            // remainder. Like GetRole, it yields an empty Role rather than null when nothing
            // matches.
            int id = int.Parse(sid.Substring(3));

            return GetRole(id.ToString());
		}


        /// 获取指定职员拥有的所有角色的列表（一重SID集合），可能是上级角色
        /// 职员全名
        /// 角色SID集合
        public BPMObjectNameCollection GetMemberRoleSIDs(string memberfullname)
        {
            BPMObjectNameCollection cols = new BPMObjectNameCollection();

            string fname = MyMember.GetFNameFromMemberFullName(memberfullname);
            using (SqlCommand cm = NewTextCommand())
            {
                try
                {
                    // Returns the RoleID text of every role assigned to the account, one entry per
                    // System_RoleUser row.
                    cm.CommandText =
                        "select r.RoleID from System_RoleUser r inner join System_Users u on r.UserID=u.UserID where u.Account=@Account COLLATE Chinese_PRC_CS_AS";
                    cm.Parameters.Add("@Account", SqlDbType.NVarChar).Value = fname;
                    using (SqlDataReader dr = cm.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            cols.Add(dr["RoleID"].ToString());
                        }
                    }
                }
                finally
                {
                    cm.Connection.Close();
                }
            }
            return cols;
        }

		/// 请求查找成员上级单位。
		/// 成员全名
		/// 上级单位的层级名称
		///组织。
		public OU GetMemberParentOU(string memberfullname, string oulevel)
		{
            string fnumber = MyOU.GetFNumberFromOUFullName(memberfullname);
			// Only the seven level names offered by GetDeptLevels reach the switch. For those, the
			// initial value is always replaced by the matching organization type.
			if ("上级管理处".Equals(oulevel) || "上级分公司".Equals(oulevel) || "上级项目公司".Equals(oulevel) ||
				"上级客户服务中心".Equals(oulevel) || "上级外包单位".Equals(oulevel) || "上级子公司".Equals(oulevel) ||
				"上级集团中心".Equals(oulevel))
			{
				Enums.EOrgType orgType = Enums.EOrgType.管理处;
				switch (oulevel)
				{
					case "上级管理处":
						orgType = Enums.EOrgType.管理处;
						break;
					case "上级分公司":
						orgType = Enums.EOrgType.分公司;
						break;
					case "上级项目公司":
						orgType = Enums.EOrgType.项目公司;
						break;
					case "上级客户服务中心":
						orgType = Enums.EOrgType.客户服务中心;
						break;
					case "上级外包单位":
						orgType = Enums.EOrgType.外包单位;
						break;
					case "上级子公司":
						orgType = Enums.EOrgType.子公司;
						break;
					case "上级集团中心":
						orgType = Enums.EOrgType.集团中心;
						break;
				}
				return GetParentOUByOrgType(fnumber, orgType);
			}
			else
			{
				using (SqlConnection cn = CreateConnection())
				{
                    //取本身
                    try
                    {
                        // Any other level returns the member's own department, and GetOU throws if
                        // it does not exist.
                        return GetOU(cn, fnumber);
                    }
                    finally
                    {
                        cn.Close();
                    }
                }
              
			}
			
		}

		/// 按指定角色向当前部门的当前及上级部门遍历，返回遍历到的第一个匹配的角色的职员列表
		/// 当前单位
		/// 指定角色名称，比如“主管”、“客服中心领导”等等
		/// 角色列表
		public RoleCollection GetAllRoles(string oufullname, string rolename)
		{
			RoleCollection rs = new RoleCollection();

			using (SqlCommand cm = NewTextCommand())
			{
				try
				{
					string fnumber = MyOU.GetFNumberFromOUFullName(oufullname);

					// Matches roles of that name attached directly to the department. No ancestor
					// walk is done here, and every matching row becomes a Role.
					cm.CommandText =
						"SELECT RoleID,RoleName From System_Roles where RoleName =  @rolename and DepartmentID = @fnumber";
					cm.Parameters.Add("@rolename", SqlDbType.NVarChar).Value = rolename ?? "";
					cm.Parameters.Add("@fnumber", SqlDbType.NVarChar).Value = fnumber ?? "";

					using (SqlDataReader dr = cm.ExecuteReader())
					{
						while (dr.Read())
						{
                            Role r = new Role();
                            r.FullName = string.Format("{0}://{1}-{2}", MyNameSpace, dr["RoleID"].ToString(), dr["RoleName"].ToString());
                            r.Name = dr["RoleName"].ToString();
                            rs.Add(r);
						}
					}
				}
				finally
				{
					cm.Connection.Close();
				}
			}
			return rs;
		}


        public OUCollection GetAllChildOUsByName(string oufullname, string childouname)
        {
            // Always throws.
            throw new Exception("The method or operation is not implemented.");
        }

        public OUCollection GetAllChildOUsByLevel(string oufullname, string childoulevel)
        {
            // Always throws.
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
    }
}
