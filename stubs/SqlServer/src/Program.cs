// Stand-in for Microsoft SQL Server (not the real server): starts TdsServer on 127.0.0.1.
using System;
using System.IO;
using System.Threading;

namespace SqlServer
{
    public class Program
    {
        /// <summary>
        /// dotnet run --project stubs/SqlServer -- PORT SCHEMA.sql
        /// </summary>
        public static void Main(string[] args)
        {
            new TdsServer(int.Parse(args[0]), File.ReadAllText(args[1])).Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
