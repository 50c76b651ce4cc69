/*
 * Manages login accounts in the UserInfo table. On insert, Add forces the Locked, Deleted and
 * IsSystem flags to 0 and sets both CreateTime and LastLogin to the current local time. Delete
 * leaves rows marked IsSystem in place. ChangePassword changes only the password. Update changes
 * the editable fields but not IsSystem or the timestamps. Password is stored exactly as the caller
 * passes it. No method catches exceptions.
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
    /// 用户信息数据处理
    /// </summary>
    public class UserInfoDAL
    {
        /// <summary>
        /// 新增用户信息
        /// </summary>
        public static int Add(UserInfo info)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into UserInfo (ID,Username,Password,Level,Locked,Deleted,IsSystem,CreateTime,LastLogin,Remark) values ");
            // The Locked, Deleted and IsSystem values on info are ignored and written as 0.
            // LastLogin starts equal to the creation time.
            sb.AppendFormat("('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}')", SqlText.Escape(info.ID), SqlText.Escape(info.Username), SqlText.Escape(info.Password), (int)info.Level, 0, 0,0, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), SqlText.Escape(info.Remark));

            int row = MySqlHelper.Instance.ExecuteNonQuery(sb.ToString());
            return row;
        }

        /// <summary>
        /// 删除用户信息
        /// </summary>
        public static int Delete(string ID)
        {
            // For a system user the delete matches no row and returns 0, the same result as an
            // unknown ID.
            string sql = "delete from UserInfo where ID='" + SqlText.Escape(ID) + "' and IsSystem <> 1";
            int row = MySqlHelper.Instance.ExecuteNonQuery(sql);
            return row;
        }

        /// <summary>
        /// 修改用户密码
        /// </summary>
        public static int ChangePassword(string id,string password)
        {
            // Only Password changes. It returns 1 when the ID exists.
            string sql = "update UserInfo set Password='"+SqlText.Escape(password)+"' where ID='"+SqlText.Escape(id)+"'";
            int row = MySqlHelper.Instance.ExecuteNonQuery(sql);
            return row;
        }

        /// <summary>
        /// 修改用户信息
        /// </summary>
        public static int Update(UserInfo info)
        {
            StringBuilder sb = new StringBuilder();
            // IsSystem, CreateTime and LastLogin are left out of the update, so an account's
            // system status cannot be changed here. Locked and Deleted are written as 1 or 0.
            sb.AppendFormat("update UserInfo set Username='{0}',Password='{1}',Level='{2}',Locked='{3}',Deleted='{4}',Remark='{5}'where ID='" + SqlText.Escape(info.ID) + "'", SqlText.Escape(info.Username), SqlText.Escape(info.Password), (int)info.Level, info.Locked?1:0 , info.Deleted?1:0, SqlText.Escape(info.Remark));

            int row = MySqlHelper.Instance.ExecuteNonQuery(sb.ToString());
            return row;
        }

        /// <summary>
        /// 查询用户信息
        /// </summary>
        public static List<UserInfo> Query(string whereStr = "")
        {
            string sql;
            // A null or empty whereStr lists every user. Results are ordered by ID compared as
            // stored text.
            if (string.IsNullOrEmpty(whereStr))
            {
                sql = "select * from UserInfo ORDER BY ID";
            }
            else
            {
                sql = "select * from UserInfo where " + whereStr + " ORDER BY ID";
            }
            DataTable dt = MySqlHelper.Instance.ExecuteDataTable(sql);
            if (null != dt && dt.Rows.Count > 0)
            {
                return DataTableToList(dt);
            }
            return new List<UserInfo>();
        }

        /// <summary>
        /// 将DataTable转换成UserInfo对象
        /// </summary>
        private static List<UserInfo> DataTableToList(DataTable dt)
        {
            List<UserInfo> list = new List<UserInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                UserInfo info = new UserInfo();
                info.ID = dr["ID"].ToString();
                info.Username = dr["Username"].ToString();
                info.Password = dr["Password"].ToString();
                // The stored integer is cast back to UserLevel without checking its range.
                info.Level = (UserLevel)Convert.ToInt32(dr["Level"]);
                info.Locked = Convert.ToBoolean(dr["Locked"]);
                info.Deleted = Convert.ToBoolean(dr["Deleted"]);
                info.IsSystem = Convert.ToBoolean(dr["IsSystem"]);
                info.CreateTime = Timestamp.FromDateTime(Convert.ToDateTime(dr["CreateTime"]).ToUniversalTime());
                // LastLogin and CreateTime are both converted from local-time text to UTC
                // Timestamps.
                info.LastLogin = Timestamp.FromDateTime(Convert.ToDateTime(dr["LastLogin"]).ToUniversalTime());
                info.Remark= dr["Remark"].ToString();
                list.Add(info);
            }
            return list;
        }
    }
}
