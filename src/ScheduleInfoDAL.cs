/*
 * Stores scheduled jobs in the ScheduleInfo table, each with a job type, a cron expression, a
 * start and end time, and its device list saved as JSON. The creation-time column is spelled
 * CreatTime and is mapped to the CreateTime property when read. Timestamps are written as
 * local-time text and read back as UTC. No method catches exceptions, so failures reach the
 * caller.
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
    /// 计划信息数据处理
    /// </summary>
    public class ScheduleInfoDAL
    {
        /// <summary>
        /// 新增计划信息
        /// </summary>
        public static int Add(ScheduleInfo info)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into ScheduleInfo (ID,Type,DefenceList,CronExpression,StartTime,EndTime,CreatTime,Operator,Remark) values ");
            // StartTime and EndTime are converted from UTC to local time with milliseconds.
            // CreatTime is set from the current local clock, not from info.
            sb.AppendFormat("('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')", SqlText.Escape(info.ID), (int)info.Type, SqlText.Escape(JsonHelper.SerializeObject(info.DefenceList)), SqlText.Escape(info.CronExpression), info.StartTime.ToDateTime().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff"), info.EndTime.ToDateTime().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), SqlText.Escape(info.Operator), SqlText.Escape(info.Remark));

            int row = MySqlHelper.Instance.ExecuteNonQuery(sb.ToString());
            return row;
        }

        /// <summary>
        /// 删除计划信息
        /// </summary>
        public static int Delete(string ID)
        {
            // Hard delete by ID. The result is 0 when the ID is unknown.
            string sql = "delete from ScheduleInfo where ID='" + SqlText.Escape(ID) + "'";
            int row = MySqlHelper.Instance.ExecuteNonQuery(sql);
            return row;
        }

        /// <summary>
        /// 修改计划信息
        /// </summary>
        public static int Update(ScheduleInfo info)
        {
            StringBuilder sb = new StringBuilder();
            // ID and CreatTime are not changed. Every other column is overwritten from info.
            sb.AppendFormat("update ScheduleInfo set Type='{0}',DefenceList='{1}',CronExpression='{2}',StartTime='{3}',EndTime='{4}',Operator='{5}',Remark='{6}' where ID='" + SqlText.Escape(info.ID) + "'", (int)info.Type, SqlText.Escape(JsonHelper.SerializeObject(info.DefenceList)), SqlText.Escape(info.CronExpression), info.StartTime.ToDateTime().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff"), info.EndTime.ToDateTime().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff"), SqlText.Escape(info.Operator), SqlText.Escape(info.Remark));

            int row = MySqlHelper.Instance.ExecuteNonQuery(sb.ToString());
            return row;
        }

        /// <summary>
        /// 查询计划信息
        /// </summary>
        public static List<ScheduleInfo> Query(string whereStr="")
        {
            string sql;
            // A null or empty whereStr lists every schedule. Both branches order from oldest to
            // newest creation time.
            if (string.IsNullOrEmpty(whereStr))
            {
                sql = "select * from ScheduleInfo ORDER BY CreatTime";
            }
            else
            {
                sql = "select * from ScheduleInfo where "+ whereStr + " ORDER BY CreatTime";
            }
            DataTable dt = MySqlHelper.Instance.ExecuteDataTable(sql);
            if (null != dt && dt.Rows.Count > 0)
            {
                return DataTableToList(dt);
            }
            return new List<ScheduleInfo>();
        }

        /// <summary>
        /// 将DataTable转换成ScheduleInfo对象
        /// </summary>
        private static List<ScheduleInfo> DataTableToList(DataTable dt)
        {
            List<ScheduleInfo> list = new List<ScheduleInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                ScheduleInfo info = new ScheduleInfo();
                info.ID = dr["ID"].ToString();
                // The stored integer is cast to JobType without checking its range.
                info.Type = (JobType)Convert.ToInt32(dr["Type"]);
                info.DefenceList.AddRange(JsonHelper.DeserializeJsonToList<string>(dr["DefenceList"].ToString()));
                info.CronExpression = dr["CronExpression"].ToString();
                // Each of the three times is converted back from local text to UTC, reversing Add
                // and Update.
                info.StartTime = Timestamp.FromDateTime(Convert.ToDateTime(dr["StartTime"]).ToUniversalTime());
                info.EndTime = Timestamp.FromDateTime(Convert.ToDateTime(dr["EndTime"]).ToUniversalTime());
                // The misspelled column CreatTime fills the CreateTime property.
                info.CreateTime = Timestamp.FromDateTime(Convert.ToDateTime(dr["CreatTime"]).ToUniversalTime());
                info.Operator = dr["Operator"].ToString();
                info.Remark = dr["Remark"].ToString();
                list.Add(info);
            }
            return list;
        }
    }
}
