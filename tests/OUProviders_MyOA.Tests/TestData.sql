-- A small company for the tests and the example: Head Office 100 > East Branch 110 > Sales 111, and West Branch 200.
INSERT INTO System_Company VALUES (1, 'Obtelix');
INSERT INTO System_Department VALUES
 (1, '100', 'Head Office', '', 7, '0', 'Head Office', 'HO', '1', 1001),
 (2, '110', 'East Branch', '100', 2, '0|100', 'East Branch', 'EB', '1', 1002),
 (3, '111', 'Sales', '110', 0, '0|100|110', 'Sales', 'SA', '1', NULL),
 (4, '200', 'West Branch', '', 2, '0', 'West Branch', 'WB', '2', NULL);
INSERT INTO System_Users VALUES
 (1, 1001, '王丽', 'alice', 'alice@obtelix.test', 11, 2, '2010-03-01', '1980-05-06', '13800000001', 1, 1, '100', 1, 0, '2'),
 (2, 1002, 'Bob Li', 'bob', 'bob@obtelix.test', 12, 1, '2012-04-01', '1985-07-08', '13800000002', 2, 2, '110', 1, 0, '3,4'),
 (3, 1003, 'Carol Zhao', 'carol', 'carol@obtelix.test', 13, 2, '2020-09-01', '1995-01-02', '13800000003', 3, 3, '111', 1, 0, ''),
 (4, 1004, 'Dave Sun', 'dave', 'dave@obtelix.test', 14, 1, '2021-10-01', '1996-03-04', '13800000004', 3, 3, '111', 0, 0, NULL),
 (5, 1005, 'Carl Zhou', 'Carl', 'carl@obtelix.test', 15, 1, '2022-11-01', '1997-05-06', '13800000005', 3, 3, '200', 1, 0, NULL);
INSERT INTO System_ParamValue VALUES
 (30, '1', '总经理'), (30, '2', '经理'), (30, '3', '专员'),
 (10400501, '1', '总裁'), (10400501, '2', '分公司经理'), (10400501, '3', '销售');
INSERT INTO System_Roles VALUES (1, '主管', '100'), (2, '主管', '110'), (3, '人事', ''), (4, '出纳', '111');
INSERT INTO System_RoleUser VALUES (1, 1001), (2, 1002), (3, 1001), (4, 1003), (4, 1004);
INSERT INTO System_UserPermission VALUES (1003, 1002), (1002, 1001), (1001, NULL);
INSERT INTO System_Users_AccountChangeLog VALUES (1002, 'lucy', 'bob', '2019-01-01'), (1003, 'lucy', 'carol', '2021-01-01');
