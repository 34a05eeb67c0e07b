// Stands in for SQL Server, which can't be had here: starts the TDS server of TdsServer.cs.
using System;
using System.Linq;
using System.Threading;

namespace SqlServerStandIn
{
    class Program
    {
        /// [--port N] 文件.sql …
        static void Main(string[] args)
        {
            int port = 1433;
            if (args.Length > 1 && args[0] == "--port")
            {
                port = int.Parse(args[1]);
                args = args.Skip(2).ToArray();
            }
            new TdsServer(port, args);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
