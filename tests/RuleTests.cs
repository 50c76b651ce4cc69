/*
 * Xunit facts for the edge rules the round trips depend on. They cover quoting of stored text, the
 * ID list format UpdateDealWith accepts, and 0 or null returned on failure instead of exceptions.
 * They also cover soft delete of devices, protection of the system user, and a settings Delete
 * with no ID that empties the table.
 */
using System;
using Google.Protobuf.WellKnownTypes;
using RVS.Model;
using Xunit;

namespace RVS.DAL.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the round trips rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void Quoting_QuoteAndBackslashReadBackUnchanged()
        {
            // An apostrophe and a backslash must come back unchanged after storage.
            SettingInfo setting = new SettingInfo { ID = TestDb.NewId("setting"), Type = "dome", ParamName = "Name", Value = @"Gate's \ east" };
            Assert.Equal(1, SettingInfoDAL.Add(setting));
            Assert.Equal(@"Gate's \ east", SettingInfoDAL.Query().Find(s => s.ID == setting.ID).Value);
            SettingInfoDAL.Delete(setting.ID);
        }

        [Fact]
        public void Alarms_DealWithTakesQuotedAndBareIds_ErrorsGiveZeroAndNull()
        {
            string[] ids = { TestDb.NewId("alarm"), TestDb.NewId("alarm"), TestDb.NewId("alarm"), TestDb.NewId("alarm") };
            foreach (string id in ids)
            {
                Assert.Equal(1, AlarmInfoDAL.Add(new AlarmInfo { ID = id, AlarmTime = Timestamp.FromDateTime(DateTime.UtcNow) }));
            }
            // Adding an existing ID is expected to return 0 rather than throw.
            Assert.Equal(0, AlarmInfoDAL.Add(new AlarmInfo { ID = ids[0], AlarmTime = Timestamp.FromDateTime(DateTime.UtcNow) }));
            // A condition naming an unknown column is expected to give null, not an empty list.
            Assert.Null(AlarmInfoDAL.Query("NoSuchColumn=1"));

            // Quoted and bare IDs with spaces around them all count. The fourth ID is left out, so
            // 3 rows change and its IsDealWith stays false.
            Assert.Equal(3, AlarmInfoDAL.UpdateDealWith(" '" + ids[0] + "' , " + ids[1] + " ,'" + ids[2] + "'", "handled", "patrol", "admin"));
            Assert.Equal(new[] { true, true, true, false }, Array.ConvertAll(ids, id => AlarmInfoDAL.Query("1=1").Find(a => a.ID == id).IsDealWith));
            foreach (string id in ids)
            {
                AlarmInfoDAL.Delete(id);
            }
        }

        [Fact]
        public void DefenceDevices_DeleteIsSoft()
        {
            DefenceInfo device = new DefenceInfo { DeviceId = TestDb.NewId("dome"), Name = "South dome" };
            Assert.Equal(1, DefenceInfoDAL.Add(device));
            Assert.Equal(1, DefenceInfoDAL.Delete(device.DeviceId));
            Assert.DoesNotContain(DefenceInfoDAL.QueryAll() ?? new(), d => d.DeviceId == device.DeviceId);
            // Query by device ID still finds the deleted device, now carrying IsDelete.
            Assert.True(DefenceInfoDAL.Query("", device.DeviceId).IsDelete);

            // Deletes every remaining device in the shared table, after which QueryAll is expected
            // to return null rather than an empty list.
            foreach (DefenceInfo left in DefenceInfoDAL.QueryAll() ?? new())
            {
                DefenceInfoDAL.Delete(left.DeviceId);
            }
            Assert.Null(DefenceInfoDAL.QueryAll());
            // A hard delete needs raw SQL, since Delete only flags the row.
            TestDb.Execute("delete from DefenceInfo where DeviceId=@id", ("@id", device.DeviceId));
        }

        [Fact]
        public void Users_DeleteKeepsSystemUser()
        {
            string id = TestDb.NewId("user");
            // No DAL call writes IsSystem, so the system user is inserted directly.
            TestDb.Execute("insert into UserInfo (ID,Username,Password,Level,Locked,Deleted,IsSystem,CreateTime,LastLogin,Remark) values (@id,@name,@password,0,0,0,1,@now,@now,'')", ("@id", id), ("@name", "admin"), ("@password", "admin"), ("@now", DateTime.Now));
            Assert.Equal(0, UserInfoDAL.Delete(id));
            Assert.True(UserInfoDAL.Query().Find(u => u.ID == id).IsSystem);
            TestDb.Execute("delete from UserInfo where ID=@id", ("@id", id));
        }

        [Fact]
        public void Settings_DeleteWithoutIdClearsAll()
        {
            SettingInfoDAL.Add(new SettingInfo { ID = TestDb.NewId("setting"), ParamName = "Volume", Value = "3" });
            SettingInfoDAL.Add(new SettingInfo { ID = TestDb.NewId("setting"), ParamName = "Language", Value = "en" });
            // At least 2, since rows left by other runs are removed too.
            Assert.True(SettingInfoDAL.Delete() >= 2);
            Assert.Empty(SettingInfoDAL.Query());
        }
    }
}
