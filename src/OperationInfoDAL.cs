/*
 * Records operations in the OperationInfo table and reads them back. Add makes a new ID and
 * creation time itself, so callers pass only the content fields. Query returns the newest 1000
 * matches. Add, Delete and Query catch exceptions, log them and return 0 or null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using RVS.Utils;
using RVS.Model;
using Google.Protobuf.WellKnownTypes;

namespace RVS.DAL
{
    /// <summary>
    /// 操作信息数据处理
    /// </summary>
    public class OperationInfoDAL
    {
        /// <summary>
        /// 新增操作信息
        /// </summary>
        public static int Add(OperateType Type, string Content,string ClientIP, string Operator, string Remark="")
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("insert into OperationInfo (ID,Type,Content,Operator,ClientIP,CreateTime,Remark) values ");
                // Guid format "N" gives 32 hex digits without hyphens. Values are matched to
                // columns by position, so ClientIP goes into the fifth slot even though the
                // parameter comes before Operator. Remark defaults to an empty string.
                sb.AppendFormat("('{0}','{1}','{2}','{3}','{4}','{5}','{6}')", Guid.NewGuid().ToString("N"), (int)Type, SqlText.Escape(Content), SqlText.Escape(Operator), SqlText.Escape(ClientIP), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), SqlText.Escape(Remark));

                int row = MySqlHelper.Instance.ExecuteNonQuery(sb.ToString());
                return row;
            }
            catch (Exception e)
            {
                LogHelper.Error(e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// 删除操作信息
        /// </summary>
        public static int Delete(string ID)
        {
            try
            {
                string sql = "delete from OperationInfo where ID='" + SqlText.Escape(ID) + "'";
                int row = MySqlHelper.Instance.ExecuteNonQuery(sql);
                return row;
            }
            catch (Exception e)
            {
                LogHelper.Error(e.ToString());
                return 0;
            }
        }

        public static int Update(string deviceID)
        {
            return 0;
        }
        

        /// <summary>
        /// 查询操作信息
        /// </summary>
        public static List<OperationInfo> Query(string whereStr)
        {
            try
            {
                // whereStr must be a condition, because where is put before it. The order is
                // newest first, limited to 1000 rows.
                whereStr += " ORDER BY CreateTime DESC LIMIT 1000";
                string sql = "select  * from OperationInfo where " + whereStr;
                DataTable dt = MySqlHelper.Instance.ExecuteDataTable(sql);
                // No rows gives an empty list. null means an exception occurred here or during
                // conversion.
                if (null != dt && dt.Rows.Count > 0)
                {
                    return DataTableToList(dt);
                }
                return new List<OperationInfo>();
            }
            catch (Exception e)
            {
                LogHelper.Error(e.ToString());
                return null;
            }
        }
        

        /// <summary>
        /// 将DataTable转换成OperationInfo对象
        /// </summary>
        private static List<OperationInfo> DataTableToList(DataTable dt)
        {
            try
            {
                List<OperationInfo> list = new List<OperationInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    OperationInfo info = new OperationInfo();
                    info.ID = dr["ID"].ToString();
                    // The stored integer is cast back to OperateType without checking its range.
                    info.Type = (OperateType)Convert.ToInt32(dr["Type"]);
                    info.Content = dr["Content"].ToString();
                    info.Operator = dr["Operator"].ToString();
                    info.ClientIP = dr["ClientIP"].ToString();
                    // Local-time text becomes a UTC Timestamp.
                    info.CreateTime = Timestamp.FromDateTime(Convert.ToDateTime(dr["CreateTime"]).ToUniversalTime());
                    info.Remark = dr["Remark"].ToString();
                    list.Add(info);
                }
                return list;
            }
            catch (Exception e)
            {
                // A failure in any row gives null for the whole batch.
                LogHelper.Error(e.ToString());
                return null;
            }
        }

    }
}
