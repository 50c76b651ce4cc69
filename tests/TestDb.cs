using System;
using MySqlConnector;
using Xunit;

// The tests share one database: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RVS.DAL.Tests
{
    /// <summary>
    /// Parameterized SQL for what the DAL has no call for: clearing leftovers and writing a system user.
    /// </summary>
    internal static class TestDb
    {
        public static int Execute(string sql, params (string Name, object Value)[] values)
        {
            string connectionString = Environment.GetEnvironmentVariable("RVS_MYSQL") ?? "Server=localhost;Database=rvs;User ID=rvs;Password=rvs";
            using MySqlConnection conn = new MySqlConnection(connectionString);
            using MySqlCommand cmd = new MySqlCommand(sql, conn);
            foreach ((string name, object value) in values)
            {
                cmd.Parameters.AddWithValue(name, value);
            }
            conn.Open();
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Now, cut to the milliseconds that a datetime(3) column keeps.
        /// </summary>
        public static DateTime UtcNow()
        {
            DateTime now = DateTime.UtcNow;
            return new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
        }

        public static string NewId(string prefix)
        {
            return prefix + "-" + Guid.NewGuid().ToString("N");
        }
    }
}
