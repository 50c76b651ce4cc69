/*
 * Stores parameters in the SettingInfo table as rows of text: ID, Type, ParamName, Value and
 * Remark. Every field is written and read as a string, with no type conversion. No method catches
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using RVS.Utils;
using RVS.Model;

namespace RVS.DAL
{
    /// <summary>
    /// 参数信息数据处理
    /// </summary>
    public class SettingInfoDAL
    {
        /// <summary>
        /// 新增参数信息
        /// </summary>
        public static int Add(SettingInfo info)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into SettingInfo (ID,Type,ParamName,Value,Remark) values ");
            // All five values are escaped text. Type is a string here, unlike the enum Type fields
            // in the other tables.
            sb.AppendFormat("('{0}','{1}','{2}','{3}','{4}')", SqlText.Escape(info.ID), SqlText.Escape(info.Type), SqlText.Escape(info.ParamName), SqlText.Escape(info.Value), SqlText.Escape(info.Remark));

            int row = MySqlHelper.Instance.ExecuteNonQuery(sb.ToString());
            return row;
        }

        /// <summary>
        /// 删除参数信息
        /// </summary>
        public static int Delete(string ID="")
        {
            string sql;
            // A null or empty ID deletes every row in the table, not just one.
            if (string.IsNullOrEmpty(ID))
            {
                sql = "delete from SettingInfo";
            }
            else
            {
                sql = "delete from SettingInfo where ID='" + SqlText.Escape(ID) + "'";
            }

            int row = MySqlHelper.Instance.ExecuteNonQuery(sql);
            return row;
        }

        /// <summary>
        /// 修改参数信息
        /// </summary>
        public static int Update(SettingInfo info)
        {
            StringBuilder sb = new StringBuilder();
            // Overwrites all four non-key columns for the matching ID.
            sb.AppendFormat("update SettingInfo set Type='{0}',ParamName='{1}',Value='{2}',Remark='{3}'where ID='" + SqlText.Escape(info.ID) + "'", SqlText.Escape(info.Type), SqlText.Escape(info.ParamName), SqlText.Escape(info.Value), SqlText.Escape(info.Remark));

            int row = MySqlHelper.Instance.ExecuteNonQuery(sb.ToString());
            return row;
        }

        /// <summary>
        /// 查询参数信息
        /// </summary>
        public static List<SettingInfo> Query(string whereStr = "")
        {
            string sql;
            if (string.IsNullOrEmpty(whereStr))
            {
                // A null or empty whereStr lists every setting. Results are ordered by ID compared
                // as stored text.
                sql = "select * from SettingInfo ORDER BY ID";
            }
            else
            {
                sql = "select * from SettingInfo where " + whereStr + " ORDER BY ID";
            }
            DataTable dt = MySqlHelper.Instance.ExecuteDataTable(sql);
            if (null != dt && dt.Rows.Count > 0)
            {
                return DataTableToList(dt);
            }
            return new List<SettingInfo>();
        }


        /// <summary>
        /// 将DataTable转换SettingInfo对象
        /// </summary>
        private static List<SettingInfo> DataTableToList(DataTable dt)
        {
            List<SettingInfo> list = new List<SettingInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                SettingInfo info = new SettingInfo();
                info.ID = dr["ID"].ToString();
                // Type is copied back as plain text.
                info.Type = dr["Type"].ToString();
                info.ParamName = dr["ParamName"].ToString();
                info.Value= dr["Value"].ToString();
                info.Remark = dr["Remark"].ToString();
                list.Add(info);
            }
            return list;
        }
    }
}
