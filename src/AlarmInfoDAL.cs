/*
 * Stores and reads alarm event rows in the MySQL table AlarmInfo by building SQL text, with each
 * string value passed through SqlText.Escape and placed inside single quotes. The TargetInfos
 * collection is kept as one JSON column, and AlarmTime is written as local-time text and read back
 * as a UTC Timestamp. Add, Delete and UpdateDealWith return the affected row count, and Query
 * returns the mapped rows. Every method catches its own exceptions, logs them and returns 0 or
 * null instead of throwing.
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
    /// 事件信息数据处理
    /// </summary>
    public class AlarmInfoDAL
    {
        /// <summary>
        /// 新增事件信息
        /// </summary>
        public static int Add(AlarmInfo info)
        {
            try
            {
                // The whole target collection is turned into one JSON string so it fits a single
                // column; DataTableToList parses it back with DeserializeJsonToList.
                string targetInfo = JsonHelper.SerializeObject(info.TargetInfos);
                StringBuilder sb = new StringBuilder();
                sb.Append("insert into AlarmInfo (ID,DefenceDeviceID,DefenceIP,Channel,DefenceName,ImagePath,VideoPath,Description,AlarmTime,AlarmLevel,AlarmType,ReceiveAlarmType,TargetInfos,IsDealWith,DealResult,DealWay,Operator,Remark) values ");
                // Each value is quoted, numbers included. Description is always written as an
                // empty string and ReceiveAlarmType as 0. AlarmTime goes from UTC to machine local
                // time, so at UTC+8 a value of 02:00:00.000 UTC is stored as 10:00:00.000.
                // IsDealWith becomes 1 or 0.
                sb.AppendFormat("('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}','{12}','{13}','{14}','{15}','{16}','{17}')", SqlText.Escape(info.ID), SqlText.Escape(info.DefenceDeviceID), SqlText.Escape(info.DefenceIP), info.Channel, SqlText.Escape(info.DefenceName), SqlText.Escape(info.ImagePath), SqlText.Escape(info.VideoPath), "", info.AlarmTime.ToDateTime().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff"), (int)info.AlarmLevel, (int)info.AlarmType, 0, SqlText.Escape(targetInfo), info.IsDealWith ? 1 : 0, SqlText.Escape(info.DealResult), SqlText.Escape(info.DealWay), SqlText.Escape(info.Operator), SqlText.Escape(info.Remark));
                int row = MySqlHelper.Instance.ExecuteNonQuery(sb.ToString());
                return row;
            }
            catch (Exception e)
            {
                // A failure gives 0, the same result as a statement that matched no row, so
                // callers cannot tell the two apart.
                LogHelper.Error(e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// 删除事件信息
        /// </summary>
        public static int Delete(string ID)
        {
            try
            {
                // This is a hard delete. An ID that does not exist gives 0.
                string sql = "delete from AlarmInfo where ID='" + SqlText.Escape(ID) + "'";
                int row = MySqlHelper.Instance.ExecuteNonQuery(sql);
                return row;
            }
            catch (Exception e)
            {
                LogHelper.Error(e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// 修改事件处理信息
        /// </summary>
        public static int UpdateDealWith(string AlarmID, string DealResult, string DealWay, string Operator)
        {
            try
            {
                // AlarmID may hold several comma-separated IDs, and all of them are marked handled
                // in one statement. IsDealWith is forced to 1, and the result is the number of
                // rows changed.
                string sql = "update AlarmInfo set IsDealWith=1,DealResult='" + SqlText.Escape(DealResult) + "',DealWay='" + SqlText.Escape(DealWay) + "',Operator='" + SqlText.Escape(Operator) + "' where ID in (" + ToInList(AlarmID) + ")";
                int row = MySqlHelper.Instance.ExecuteNonQuery(sql);
                return row;
            }
            catch (Exception e)
            {
                LogHelper.Error(e.ToString());
                return 0;
            }
        }


        /// <summary>
        /// 将逗号分隔的ID列表转换为带引号的IN列表
        /// </summary>
        private static string ToInList(string ids)
        {
            // Example: the input a, 'b',"c" gives 'a','b','c'. A null input is treated as empty,
            // splits into one empty part and yields '', so the IN list still has one item.
            List<string> items = new List<string>();
            foreach (string part in (ids ?? "").Split(','))
            {
                string id = part.Trim();
                // A surrounding quote pair is removed only when both ends hold the same quote
                // character. A lone leading quote, as in 'b, is kept and later escaped.
                if (id.Length >= 2 && (id[0] == '\'' || id[0] == '"') && id[id.Length - 1] == id[0])
                {
                    id = id.Substring(1, id.Length - 2);
                }
                // Every part is escaped and re-quoted. An empty part between two commas becomes
                // ''.
                items.Add("'" + SqlText.Escape(id) + "'");
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// 查询事件信息列表
        /// </summary>
        public static List<AlarmInfo> Query(string whereStr)
        {
            try
            {
                // whereStr must be a condition because the word where is put before it. Rows come
                // newest first, and at most 1000 are returned.
                whereStr += " ORDER BY AlarmTime DESC LIMIT 1000";
                string sql = "select * from AlarmInfo where " + whereStr;
                DataTable dt = MySqlHelper.Instance.ExecuteDataTable(sql);
                // No matching rows gives an empty list. null comes only from an exception here or
                // from a failed conversion in DataTableToList.
                if (null != dt && dt.Rows.Count > 0)
                {
                    return DataTableToList(dt);
                }
                return new List<AlarmInfo>();
            }
            catch (Exception e)
            {
                LogHelper.Error(e.ToString());
                return null;
            }
        }


        /// <summary>
        /// 将DataTable转换成AlarmInfo对象
        /// </summary>
        private static List<AlarmInfo> DataTableToList(DataTable dt)
        {
            try
            {
                List<AlarmInfo> list = new List<AlarmInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    AlarmInfo info = new AlarmInfo();
                    info.ID = dr["ID"].ToString();
                    info.DefenceDeviceID = dr["DefenceDeviceID"].ToString();
                    info.DefenceIP = dr["DefenceIP"].ToString();
                    info.Channel = Convert.ToInt32(dr["Channel"]);
                    info.DefenceName = dr["DefenceName"].ToString();
                    info.ImagePath = dr["ImagePath"].ToString();
                    info.VideoPath = dr["VideoPath"].ToString();

                    // Reverses the local-time formatting done in Add. ToUniversalTime is needed
                    // because Timestamp.FromDateTime accepts only UTC DateTime values.
                    info.AlarmTime = Timestamp.FromDateTime(Convert.ToDateTime(dr["AlarmTime"]).ToUniversalTime());
                    info.AlarmLevel = (AlarmLevel)Convert.ToInt32(dr["AlarmLevel"]);
                    info.AlarmType = (AlarmType)Convert.ToInt32(dr["AlarmType"]);
                    // Parses the JSON written by Add and appends it to the new object's target
                    // collection.
                    info.TargetInfos.AddRange(JsonHelper.DeserializeJsonToList<TargetInfo>(dr["TargetInfos"].ToString()));
                    // The 1 or 0 stored by Add converts back to true or false.
                    info.IsDealWith = Convert.ToBoolean(dr["IsDealWith"]);
                    info.DealResult = dr["DealResult"].ToString();
                    info.DealWay = dr["DealWay"].ToString();
                    info.Operator = dr["Operator"].ToString();
                    info.Remark = dr["Remark"].ToString();
                    list.Add(info);
                }
                return list;
            }
            catch (Exception e)
            {
                // A bad value in any single row throws away the whole result and returns null.
                LogHelper.Error(e.ToString());
                return null;
            }
        }

    }
}
