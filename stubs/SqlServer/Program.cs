// Stand-in for Microsoft SQL Server: serves a SQLite file over TDS on 127.0.0.1 until killed.
using System;
using System.Threading;

namespace SqlServerStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SqlServerStub <sqlite-file> <port>");
                return 2;
            }
            var server = new TdsServer(args[0], int.Parse(args[1]));
            server.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1," + server.Port + ", database " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
