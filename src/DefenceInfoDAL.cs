/*
 * Keeps dome-camera defence records in the DefenceInfo table, together with each device's network
 * settings for the device itself, its radar and its motherboard. Rows are never physically
 * removed. Delete only sets IsDelete, QueryAll hides flagged rows, and the single-row Query does
 * not check the flag. QueryAll and Query both map rows through DataRowToObject. Failures are
 * logged, and the methods return 0 or null.
 */
using Google.Protobuf.WellKnownTypes;
using RVS.Model;
using RVS.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace RVS.DAL
{
    /// <summary>
    /// 防区球机数据处理
    /// </summary>
    public class DefenceInfoDAL
    {
        /// <summary>
        /// 新增防区球机信息
        /// </summary>
        public static int Add(DefenceInfo info)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("insert into DefenceInfo (DeviceId,DeviceNO,Name,IP,NetMask,GateWay,Port,Version,RadarAddress,RadarIP,RadarNetMask,RadarGateWay,RadarPort,MotherboardIP,MotherboardPort,MotherboardNetMask,MotherboardGateWay,IsDelete,Deployed,MapX,MapY,GroupID,GroupName,Remark) values ");
                // Fills 24 quoted values in the same order as the column list. Numbers are
                // formatted by their own ToString without escaping, and the two flags are written
                // as 1 or 0.
                sb.AppendFormat("('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}','{12}','{13}','{14}','{15}','{16}','{17}','{18}','{19}','{20}','{21}','{22}','{23}')", SqlText.Escape(info.DeviceId), info.DeviceNO, SqlText.Escape(info.Name), SqlText.Escape(info.IP), SqlText.Escape(info.NetMask), SqlText.Escape(info.GateWay), info.Port, SqlText.Escape(info.Version), info.RadarAddress, SqlText.Escape(info.RadarIP), SqlText.Escape(info.RadarNetMask), SqlText.Escape(info.RadarGateWay), info.RadarPort, SqlText.Escape(info.MotherboardIP), info.MotherboardPort, SqlText.Escape(info.MotherboardNetMask), SqlText.Escape(info.MotherboardGateWay), info.IsDelete ? 1 : 0, info.Deployed ? 1 : 0, info.MapX, info.MapY, SqlText.Escape(info.GroupID), SqlText.Escape(info.GroupName), SqlText.Escape(info.Remark));

                // Returns 1 when the row is inserted.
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
        /// 删除防区球机信息
        /// </summary>
        public static int Delete(string deviceID)
        {
            try
            {
                // Soft delete: the row stays and only IsDelete is set. A later Update with
                // IsDelete false clears the flag again.
                string sql = "update DefenceInfo set IsDelete=1 where DeviceId='" + SqlText.Escape(deviceID) + "'";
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
        /// 修改防区球机信息
        /// </summary>
        public static int Update(DefenceInfo info)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // DeviceId is only the key and is never changed. All 23 other columns are
                // overwritten from info, so fields left at their defaults in info replace the
                // stored values.
                sb.AppendFormat("update DefenceInfo set DeviceNO='{0}',Name='{1}',IP='{2}',NetMask='{3}',GateWay='{4}',Port='{5}',Version='{6}',RadarAddress='{7}',RadarIP='{8}',RadarNetMask='{9}',RadarGateWay='{10}',RadarPort='{11}',MotherboardIP='{12}',MotherboardPort='{13}',MotherboardNetMask='{14}',MotherboardGateWay='{15}',IsDelete='{16}',Deployed='{17}',MapX='{18}',MapY='{19}',GroupID='{20}',GroupName='{21}',Remark='{22}' where DeviceId='" + SqlText.Escape(info.DeviceId) + "'", info.DeviceNO, SqlText.Escape(info.Name), SqlText.Escape(info.IP), SqlText.Escape(info.NetMask), SqlText.Escape(info.GateWay), info.Port, SqlText.Escape(info.Version), info.RadarAddress, SqlText.Escape(info.RadarIP), SqlText.Escape(info.RadarNetMask), SqlText.Escape(info.RadarGateWay), info.RadarPort, SqlText.Escape(info.MotherboardIP), info.MotherboardPort, SqlText.Escape(info.MotherboardNetMask), SqlText.Escape(info.MotherboardGateWay), info.IsDelete ? 1 : 0, info.Deployed ? 1 : 0, info.MapX, info.MapY, SqlText.Escape(info.GroupID), SqlText.Escape(info.GroupName), SqlText.Escape(info.Remark));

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
        /// 查询全部防区球机信息列表
        /// </summary>
        public static List<DefenceInfo> QueryAll()
        {
            try
            {
                // Only rows not soft-deleted are read, ordered by MotherboardIP compared as text.
                DataTable dt = MySqlHelper.Instance.ExecuteDataTable("select * from DefenceInfo where IsDelete=0 ORDER BY MotherboardIP");
                if (null != dt && dt.Rows.Count > 0)
                {
                    List<DefenceInfo> list = new List<DefenceInfo>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(DataRowToObject(dr));
                    }
                    return list;
                }
                // Unlike the other list queries in these classes, no rows gives null rather than
                // an empty list, so callers must check for null.
                return null;
            }
            catch (Exception e)
            {
                // Here the exception object itself is logged, not its string.
                LogHelper.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 查询防区球机信息列表
        /// </summary>
        public static DefenceInfo Query(string deviceIP, string deviceId = "")
        {
            try
            {
                string sql = "";
                // A non-empty deviceId takes priority, and deviceIP is used only when deviceId is
                // null or empty. Neither branch filters on IsDelete.
                if (string.IsNullOrEmpty(deviceId))
                {
                    sql = "select * from DefenceInfo where IP='" + SqlText.Escape(deviceIP) + "'";
                }
                else
                {
                    sql = "select * from DefenceInfo where DeviceId='" + SqlText.Escape(deviceId) + "'";
                }
                DataTable dt = MySqlHelper.Instance.ExecuteDataTable(sql);
                if (null != dt && dt.Rows.Count > 0)
                {
                    // When several rows match, only the first one returned is used. No ORDER BY is
                    // given, so which row that is remains unspecified.
                    return DataRowToObject(dt.Rows[0]);
                }
                return null;
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 将DataRow转换成DefenceInfo对象
        /// </summary>
        private static DefenceInfo DataRowToObject(DataRow dr)
        {
            // Has no try block of its own. A NULL or non-numeric value in a numeric column throws,
            // and the calling method's catch turns that into null.
            DefenceInfo info = new DefenceInfo()
            {
                DeviceId = dr["DeviceId"].ToString(),
                DeviceNO = Convert.ToInt32(dr["DeviceNO"]),
                Name = dr["Name"].ToString(),
                IP = dr["IP"].ToString(),
                NetMask = dr["NetMask"].ToString(),
                GateWay = dr["GateWay"].ToString(),
                Port = Convert.ToInt32(dr["Port"]),
                Version = dr["Version"].ToString(),

                RadarAddress = Convert.ToInt32(dr["RadarAddress"]),
                RadarIP = dr["RadarIP"].ToString(),
                RadarNetMask = dr["RadarNetMask"].ToString(),
                RadarGateWay = dr["RadarGateWay"].ToString(),
                RadarPort = Convert.ToInt32(dr["RadarPort"]),

                MotherboardIP = dr["MotherboardIP"].ToString(),
                MotherboardPort = Convert.ToInt32(dr["MotherboardPort"]),
                MotherboardNetMask = dr["MotherboardNetMask"].ToString(),
                MotherboardGateWay = dr["MotherboardGateWay"].ToString(),

                IsDelete = Convert.ToBoolean(dr["IsDelete"]),
                Deployed = Convert.ToBoolean(dr["Deployed"]),
                MapX = Convert.ToDouble(dr["MapX"]),
                MapY = Convert.ToDouble(dr["MapY"]),
                GroupName = dr["GroupName"].ToString(),
                GroupID = dr["GroupID"].ToString(),
                Remark = dr["Remark"].ToString()
            };

            return info;
        }
    }
}
