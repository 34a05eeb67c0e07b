// Stands in for SQL Server, which can't be had here: a small server on 127.0.0.1 that speaks SQL Server's
// wire protocol (TDS 7.4) to System.Data.SqlClient and runs the statements on one in-memory SQLite database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class TdsServer
    {
        /// Chinese_PRC_CI_AS: LCID 0x0804, code page 936
        private static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
        private static readonly Encoding Ansi = CodePagesEncodingProvider.Instance.GetEncoding(936);

        private SqliteConnection _db;
        private TcpListener _listener;

        /// 一条语句的结果集
        private class Result
        {
            public string[] Columns;
            public List<object[]> Rows = new List<object[]>();
        }

        /// 先执行各个.sql文件，再在127.0.0.1:port上监听
        public TdsServer(int port, params string[] sqlFiles)
        {
            _db = new SqliteConnection("Data Source=:memory:");
            _db.Open();
            // LIKE becomes case-sensitive here although the collation sent to clients is a
            // case-insensitive one, so LIKE matches can differ from those SQL Server gives.
            Query("PRAGMA case_sensitive_like = ON", new Dictionary<string, object>());
            foreach (string file in sqlFiles)
                Query(File.ReadAllText(file), new Dictionary<string, object>());

            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client = _listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream s = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte type;
                        byte[] msg = ReadMessage(s, out type);
                        if (type == 0x12)
                            Send(s, PreLoginResponse());
                        else if (type == 0x10)
                            Send(s, LoginResponse());
                        else if (type == 0x01)
                            Send(s, Respond(() => Execute(Batch(msg), new Dictionary<string, object>())));
                        else if (type == 0x03)
                            Send(s, Respond(() => Rpc(msg)));
                        else
                            Send(s, Respond(() => throw new NotSupportedException("TDS包类型 0x" + type.ToString("X2"))));
                    }
                }
                catch (IOException) { }
            }
        }

        #region TDS包

        /// 读一条消息，它可能由多个包组成
        private static byte[] ReadMessage(Stream s, out byte type)
        {
            MemoryStream msg = new MemoryStream();
            byte[] head = new byte[8];
            do
            {
                s.ReadExactly(head);
                byte[] body = new byte[(head[2] << 8 | head[3]) - 8];
                s.ReadExactly(body);
                msg.Write(body);
            } while ((head[1] & 0x01) == 0);
            type = head[0];
            return msg.ToArray();
        }

        /// 以表格结果包发出，每包最多4096字节
        private static void Send(Stream s, byte[] payload)
        {
            const int max = 4096 - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int n = Math.Min(max, payload.Length - offset);
                byte status = (byte)(offset + n == payload.Length ? 0x01 : 0x00);
                s.Write(new byte[] { 0x04, status, (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, packetId++, 0 });
                s.Write(payload, offset, n);
                offset += n;
            } while (offset < payload.Length);
        }

        /// VERSION 15.0.2000，ENCRYPTION = ENCRYPT_NOT_SUP
        private static byte[] PreLoginResponse()
        {
            return new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02 };
        }

        /// ENVCHANGE(排序规则)、LOGINACK、DONE
        private static byte[] LoginResponse()
        {
            // Every login gets this same acknowledgement without any check of user name or
            // password, unlike SQL Server, which rejects a failed login with an error.
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write((byte)0xE3);
            w.Write((ushort)8);
            w.Write((byte)7);
            w.Write((byte)Collation.Length);
            w.Write(Collation);
            w.Write((byte)0);

            string program = "SQL Server stand-in";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            WriteText(w, program, false);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            WriteDone(w, 0, 0);
            return ms.ToArray();
        }

        /// 结果集为COLMETADATA、ROW、DONE，出错为ERROR、DONE
        private static byte[] Respond(Func<List<Result>> execute)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            try
            {
                foreach (Result set in execute())
                {
                    w.Write((byte)0x81);
                    w.Write((ushort)set.Columns.Length);
                    foreach (string column in set.Columns)
                    {
                        // Each column gets the same type description and each non-null value goes
                        // out as its invariant-culture text in UTF-16, so clients read strings
                        // where SQL Server would send each column's own type.
                        w.Write(0u);
                        w.Write((ushort)0x0001);
                        w.Write((byte)0xE7);
                        w.Write((ushort)8000);
                        w.Write(Collation);
                        WriteText(w, column, false);
                    }
                    foreach (object[] row in set.Rows)
                    {
                        w.Write((byte)0xD1);
                        foreach (object value in row)
                        {
                            if (value is DBNull)
                            {
                                w.Write((ushort)0xFFFF);
                                continue;
                            }
                            byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                            w.Write((ushort)text.Length);
                            w.Write(text);
                        }
                    }
                    WriteDone(w, 0x11, set.Rows.Count);
                }
                WriteDone(w, 0, 0);
            }
            catch (Exception e)
            {
                ms.SetLength(0);
                // Every failure gets the same fixed error number, state and class, carrying only
                // the exception's message, whereas SQL Server varies these by error.
                w.Write((byte)0xAA);
                w.Write((ushort)(4 + 1 + 1 + 2 + e.Message.Length * 2 + 1 + 1 + 4));
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                WriteText(w, e.Message, true);
                w.Write((byte)0);
                w.Write((byte)0);
                w.Write(0);
                WriteDone(w, 0x02, 0);
            }
            return ms.ToArray();
        }

        private static void WriteText(BinaryWriter w, string text, bool longLength)
        {
            if (longLength)
                w.Write((ushort)text.Length);
            else
                w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        private static void WriteDone(BinaryWriter w, ushort status, long count)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(count);
        }

        /// SQL批：ALL_HEADERS之后是UTF-16文本
        private static string Batch(byte[] msg)
        {
            int headers = BitConverter.ToInt32(msg, 0);
            return Encoding.Unicode.GetString(msg, headers, msg.Length - headers);
        }

        /// sp_executesql：@stmt、@params，然后是各参数
        private List<Result> Rpc(byte[] msg)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(msg));
            r.ReadBytes(r.ReadInt32() - 4);
            ushort nameLength = r.ReadUInt16();
            // Only sp_executesql is accepted here; SQL Server runs any stored procedure named in
            // an RPC request.
            if (nameLength != 0xFFFF || r.ReadUInt16() != 10)
                throw new NotSupportedException("只支持sp_executesql");
            r.ReadUInt16();

            string statement = null;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            for (int i = 0; r.BaseStream.Position < r.BaseStream.Length; i++)
            {
                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                r.ReadByte();
                object value = ReadValue(r);
                if (i == 0)
                    statement = (string)value;
                else if (i > 1)
                    parameters[name] = value;
            }
            return Execute(statement, parameters);
        }

        /// NVARCHAR、VARCHAR、INTN；NULL为null
        private static object ReadValue(BinaryReader r)
        {
            // Only integer and (n)varchar parameters are read, and any other type gives an error,
            // while SQL Server accepts many more parameter types.
            byte type = r.ReadByte();
            if (type == 0x26)
            {
                r.ReadByte();
                byte length = r.ReadByte();
                return length == 0 ? null : length == 4 ? r.ReadInt32() : length == 8 ? (object)r.ReadInt64() : throw new NotSupportedException("INTN " + length);
            }
            if (type != 0xE7 && type != 0xA7)
                throw new NotSupportedException("参数类型 0x" + type.ToString("X2"));
            r.ReadBytes(2 + 5);
            ushort size = r.ReadUInt16();
            if (size == 0xFFFF)
                return null;
            return (type == 0xE7 ? Encoding.Unicode : Ansi).GetString(r.ReadBytes(size));
        }

        #endregion

        #region T-SQL

        private static readonly Regex TSql = new Regex(
            @"'(?:[^']|'')*'|\bwith\s*\(\s*nolock\s*\)|\bcollate\s+\w+|\bisnull\s*\(|\btop\s+(\d+)|(?<='\s*)\+|\+(?=\s*')", RegexOptions.IgnoreCase);

        private static readonly Regex DeclareIfExec = new Regex(
            @"^\s*declare\s+(@\w+)\s+[\w()]+\s+select\s+\1\s*=\s*(.+?)\s+if\s+(.+?)\s+begin\s+exec\s*\((.+)\)\s*end\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// 改写为SQLite的语法：去掉WITH (nolock)与COLLATE，ISNULL为IFNULL，top n为limit n，字符串常量旁的+为||
        internal static string Translate(string sql)
        {
            string limit = "";
            string translated = TSql.Replace(sql, m =>
            {
                if (m.Value.StartsWith("'"))
                    return m.Value;
                if (m.Value == "+")
                    return "||";
                if (m.Value.StartsWith("isnull", StringComparison.OrdinalIgnoreCase))
                    return "IFNULL(";
                if (m.Groups[1].Success)
                    limit = " limit " + m.Groups[1].Value;
                return "";
            });
            return translated.TrimEnd().TrimEnd(';') + limit;
        }

        /// declare @a … select @a = … from … if … begin exec (…) end：给变量赋值，拼出语句并执行
        private List<Result> Execute(string tsql, Dictionary<string, object> parameters)
        {
            // Only this one declare/select/if/exec shape of batch is interpreted; other T-SQL
            // variables, IF blocks or dynamic EXEC go straight to SQLite, unlike SQL Server, which
            // runs them.
            Match m = DeclareIfExec.Match(tsql);
            if (!m.Success)
                return Query(Translate(tsql), parameters);

            Dictionary<string, object> variables = new Dictionary<string, object>(parameters);
            List<object[]> rows = Query(Translate("select " + m.Groups[2].Value), parameters)[0].Rows;
            variables[m.Groups[1].Value] = rows.Count > 0 ? rows[rows.Count - 1][0] : null;
            if (!Equals(Query(Translate("select " + m.Groups[3].Value), variables)[0].Rows[0][0], 1L))
                return new List<Result>();
            string statement = (string)Query(Translate("select " + m.Groups[4].Value), variables)[0].Rows[0][0];
            return Query(Translate(statement), variables);
        }

        private List<Result> Query(string sql, Dictionary<string, object> parameters)
        {
            List<Result> results = new List<Result>();
            lock (_db)
            {
                using (SqliteCommand cm = _db.CreateCommand())
                {
                    cm.CommandText = sql;
                    foreach (KeyValuePair<string, object> p in parameters)
                        cm.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                    using (SqliteDataReader dr = cm.ExecuteReader())
                    {
                        do
                        {
                            if (dr.FieldCount == 0)
                                continue;
                            Result set = new Result { Columns = Enumerable.Range(0, dr.FieldCount).Select(dr.GetName).ToArray() };
                            while (dr.Read())
                            {
                                object[] row = new object[dr.FieldCount];
                                dr.GetValues(row);
                                set.Rows.Add(row);
                            }
                            results.Add(set);
                        } while (dr.NextResult());
                    }
                }
            }
            return results;
        }

        #endregion
    }
}
