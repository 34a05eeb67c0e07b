-- The tables of the company's database that OrgProvider reads (SQL Server; also run by stubs/SqlServer).
CREATE TABLE System_Company (id int, CompanyName nvarchar(100));
CREATE TABLE System_Department (id int, DepartmentID nvarchar(50), DepartmentName nvarchar(100), FatherDepartmentID nvarchar(50), TypeID int, AncestorID nvarchar(500), AncestorName nvarchar(500), deptAbbreviation nvarchar(50), orderstr nvarchar(50), UserID bigint);
CREATE TABLE System_Users (ID int, UserID bigint, UserName nvarchar(50), Account nvarchar(50), Email nvarchar(100), AgentID int, Sex int, Workdate datetime, Birthday datetime, MobilePhone nvarchar(50), Post int, Business int, DepartmentID nvarchar(50), UserStatus int, IsDifficulty int, UnderLings nvarchar(4000));
CREATE TABLE System_ParamValue (ParamTypeID int, ParamValue nvarchar(50), ParamValueName nvarchar(100));
CREATE TABLE System_Roles (RoleID int, RoleName nvarchar(100), DepartmentID nvarchar(50));
CREATE TABLE System_RoleUser (RoleID int, UserID bigint);
CREATE TABLE System_UserPermission (UserID bigint, DirectSupervisor bigint);
CREATE TABLE System_Users_AccountChangeLog (UserID bigint, OldAccount nvarchar(50), NewAccount nvarchar(50), OpDate datetime);
