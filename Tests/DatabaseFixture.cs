using DataAccess;
using SqlServer;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Makes the tests' App.config the one that ConfigurationManager reads, and starts the SQL Server
    /// stand-in once for all tests on the port that it names, with the shipped schema.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseFixture : ICollectionFixture<DatabaseFixture>
    {
        public DatabaseFixture()
        {
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", typeof(DatabaseFixture).Assembly.Location + ".config");
            string dataSource = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["SampleAccess"].ConnectionString).DataSource;
            int port = int.Parse(dataSource.Substring(dataSource.IndexOf(',') + 1));
            new TdsServer(port, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Tables.sql"))).Start();
        }

        /// <summary>
        /// Stores a category and returns its ID.
        /// </summary>
        public static int AddType(int pid, string typeCName, int levelNum, int position)
        {
            SampleAccess.Add("insert into TypeTable(PID,TypeCName,LevelNum,Position) values(@PID,@TypeCName,@LevelNum,@Position)",
                new SqlParameter("@PID", pid), new SqlParameter("@TypeCName", typeCName),
                new SqlParameter("@LevelNum", levelNum), new SqlParameter("@Position", position));
            return Convert.ToInt32(SampleAccess.GetOneItem("select max(ID) from TypeTable"));
        }

        /// <summary>
        /// The values of one column of the first table, row by row.
        /// </summary>
        public static object[] Column(DataSet ds, string name)
        {
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[name]).ToArray();
        }
    }
}
