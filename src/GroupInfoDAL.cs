/*
 * Stores device groups in the GroupInfo table, with each group's member list saved as a JSON array
 * of strings. CreateTime is taken from the local clock on insert, and Update never changes it.
 * None of these methods catch exceptions, so database and conversion errors reach the caller.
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
    /// 分组信息数据处理
    /// </summary>
    public class GroupInfoDAL
    {
        /// <summary>
        /// 新增分组信息
        /// </summary>
        public static int Add(GroupInfo info)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into GroupInfo (ID,Name,DefenceList,CreateTime,Operator,Remark) values ");
            // The creation time comes from DateTime.Now, and any CreateTime already set on info is
            // ignored.
            sb.AppendFormat("('{0}','{1}','{2}','{3}','{4}','{5}')", SqlText.Escape(info.ID), SqlText.Escape(info.Name), SqlText.Escape(JsonHelper.SerializeObject(info.DefenceList)), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), SqlText.Escape(info.Operator), SqlText.Escape(info.Remark));

            int row = MySqlHelper.Instance.ExecuteNonQuery(sb.ToString());
            return row;
        }

        /// <summary>
        /// 删除分组信息
        /// </summary>
        public static int Delete(string ID)
        {
            // Hard delete by ID. The result is 0 when no group has that ID.
            string sql = "delete from GroupInfo where ID='" + SqlText.Escape(ID) + "'";
            int row = MySqlHelper.Instance.ExecuteNonQuery(sql);
            return row;
        }

        /// <summary>
        /// 修改分组信息
        /// </summary>
        public static int Update(GroupInfo info)
        {
            StringBuilder sb = new StringBuilder();
            // ID and CreateTime are left unchanged. The member list is fully replaced by the new
            // JSON.
            sb.AppendFormat("update GroupInfo set Name='{0}',DefenceList='{1}',Operator='{2}',Remark='{3}'where ID='" + SqlText.Escape(info.ID) + "'", SqlText.Escape(info.Name), SqlText.Escape(JsonHelper.SerializeObject(info.DefenceList)), SqlText.Escape(info.Operator), SqlText.Escape(info.Remark));

            int row = MySqlHelper.Instance.ExecuteNonQuery(sb.ToString());
            return row;
        }

        /// <summary>
        /// 查询分组信息
        /// </summary>
        public static List<GroupInfo> Query(string whereStr = "")
        {
            string sql;
            // A null or empty whereStr reads every group. Any other value is inserted as the
            // condition, and results are ordered by Name.
            if (string.IsNullOrEmpty(whereStr))
            {
                sql = "select * from GroupInfo ORDER BY Name";
            }
            else
            {
                sql = "select * from GroupInfo where " + whereStr + " ORDER BY Name";
            }
            DataTable dt = MySqlHelper.Instance.ExecuteDataTable(sql);
            if (null != dt && dt.Rows.Count > 0)
            {
                return DataTableToList(dt);
            }
            // No rows gives an empty list, never null.
            return new List<GroupInfo>();
        }


        /// <summary>
        /// 将DataTable转换成GroupInfo对象
        /// </summary>
        private static List<GroupInfo> DataTableToList(DataTable dt)
        {
            List<GroupInfo> list = new List<GroupInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                GroupInfo info = new GroupInfo();
                info.ID = dr["ID"].ToString();
                info.Name = dr["Name"].ToString();
                // Reads back the JSON string array written by Add and Update.
                info.DefenceList.AddRange(JsonHelper.DeserializeJsonToList<string>(dr["DefenceList"].ToString()));
                // Stored local-time text is turned into UTC, as Timestamp.FromDateTime requires.
                info.CreateTime = Timestamp.FromDateTime(Convert.ToDateTime(dr["CreateTime"]).ToUniversalTime());
                info.Operator = dr["Operator"].ToString();
                info.Remark = dr["Remark"].ToString();
                list.Add(info);
            }
            return list;
        }
    }
}
