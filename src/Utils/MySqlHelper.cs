/*
 * Runs raw SQL text against MySQL through one shared instance. The connection string is read once,
 * when that instance is created, from the RVS_MYSQL environment variable, with a localhost default
 * when it is unset. Each call builds, opens and disposes its own connection, so no connection is
 * held between calls.
 */
using System;
using System.Data;
using MySqlConnector;

namespace RVS.Utils
{
    /// <summary>
    /// MySQL数据库访问
    /// </summary>
    public class MySqlHelper
    {
        /// <summary>
        /// 唯一实例
        /// </summary>
        public static MySqlHelper Instance { get; } = new MySqlHelper();

        private readonly string connectionString;

        private MySqlHelper()
        {
            connectionString = Environment.GetEnvironmentVariable("RVS_MYSQL") ?? "Server=localhost;Database=rvs;User ID=rvs;Password=rvs";
        }

        /// <summary>
        /// 执行SQL语句，返回受影响的行数
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行查询，返回结果表
        /// </summary>
        public DataTable ExecuteDataTable(string sql)
        {
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(sql, connectionString))
            {
                DataTable dt = new DataTable();
                // Fill opens the adapter's own connection, loads the rows and closes the
                // connection again.
                adapter.Fill(dt);
                return dt;
            }
        }
    }
}
