/*
 * Creates the three test databases from scratch. Each one is dropped, created, and loaded with its
 * schema script followed by its sample script, both read from the schema folder beside the test
 * binaries. It then opens them through `clsModuleInterface` for branch HQ. That fills the
 * library's static connections, which every test class in the "db" collection then shares; test
 * parallelization is turned off so those tests never run at the same time. `Execute` and `Sql`
 * write through a separate connection of their own. `Query` and `Scalar` read through
 * `sqlFinance`. `MessagesOf` closes any message box a test raises.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Npgsql;
using ra.ce.common;
using ra.ce.common.ceSqlMethod;
using ra.ce.fin.finLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FinLib.Tests
{
    /// <summary>Fresh finance, finance master and work master databases with the schema and sample data, opened for branch HQ.</summary>
    public class DbFixture
    {
        /// <summary>
        /// This uses the "host,port" form, which `OpenSqlConnection` splits on the comma.
        /// </summary>
        public static readonly string Server = (Environment.GetEnvironmentVariable("PGHOST") ?? "localhost") + ","
            + (Environment.GetEnvironmentVariable("PGPORT") ?? "5432");
        public static readonly string User = Environment.GetEnvironmentVariable("PGUSER") ?? "postgres";
        /// <summary>
        /// The order is finance, finance master, work master. It must match both the `scripts`
        /// array and the argument order of `OpenDatabase`.
        /// </summary>
        public static readonly string[] Databases = { "finlib_test_finance", "finlib_test_finmaster", "finlib_test_workmaster" };

        public DbFixture()
        {
            string[] server = Server.Split(',');
            string[] scripts = { "finance", "finmaster", "workmaster" };
            for (int i = 0; i < Databases.Length; i++)
            {
                // These statements run against the postgres database because a database cannot be
                // dropped from a connection to itself. `WITH (FORCE)` ends any sessions still
                // connected to it.
                Execute("postgres", "DROP DATABASE IF EXISTS " + Databases[i] + " WITH (FORCE)");
                Execute("postgres", "CREATE DATABASE " + Databases[i]);
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema");
                // The schema and sample scripts are joined and run as a single command, so the
                // sample data loads after the tables exist.
                Execute(Databases[i], File.ReadAllText(Path.Combine(dir, scripts[i] + ".sql"))
                    + File.ReadAllText(Path.Combine(dir, scripts[i] + "_sample.sql")));
            }
            Profile.pUserName = "tester";
            clsModuleInterface module = new clsModuleInterface();
            Assert.True(module.OpenDatabase(Server, User, "", Databases[0], Databases[1], Databases[2], "HQ"), module.errMsg);
        }

        /// <summary>
        /// Each call opens and closes its own connection, so whatever it writes is committed at
        /// once. It does not go through `sqlFinance` or its transaction.
        /// </summary>
        public static void Execute(string database, string sql)
        {
            string[] server = Server.Split(',');
            using (NpgsqlConnection conn = new NpgsqlConnection("Host=" + server[0] + ";Port=" + server[1] + ";Username=" + User + ";Database=" + database))
            {
                conn.Open();
                new NpgsqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        public static void Sql(string sql) => Execute(Databases[0], sql);

        /// <summary>The rows of a query on the finance database.</summary>
        public static DataTable Query(string sql)
        {
            DataSet ds = new DataSet();
            // The query runs on `sqlFinance`'s connection, and inside its transaction if one is
            // open. A failure shows that class's last error message.
            Assert.True(sqlFinance.OpenTable("q", sql, ref ds), sqlFinance.GetErrorMsg);
            return ds.Tables["q"];
        }

        public static object Scalar(string sql)
        {
            DataTable table = Query(sql);
            // Returns null when there are no rows. A SQL NULL in the first cell comes back as
            // `DBNull`.
            return table.Rows.Count == 0 ? null : table.Rows[0][0];
        }

        /// <summary>Runs the action, closing any message box it shows and returning their titles, so no test waits on one.</summary>
        public static List<string> MessagesOf(Action action)
        {
            List<string> messages = new List<string>();
            // The forms open before the action are recorded so that only forms opened during it
            // are closed.
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            // This is a WinForms timer, so its ticks run on the UI thread. They keep firing while
            // a message box's modal loop is pumping messages. Every 100 ms, each new form in the
            // System.Windows.Forms namespace is closed and its title is recorded.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Except(before).ToArray())
                    if (form.GetType().Namespace == "System.Windows.Forms")
                    {
                        messages.Add(form.Text);
                        form.Close();
                    }
            };
            timer.Start();
            // The timer is disposed even if the action throws.
            try { action(); }
            finally { timer.Dispose(); }
            return messages;
        }
    }

    /// <summary>
    /// Every class marked `[Collection("db")]` shares one `DbFixture`, which is created once.
    /// </summary>
    [CollectionDefinition("db")]
    public class DbCollection : ICollectionFixture<DbFixture> { }
}
