/*
 * Xunit facts that each drive one DAL class through add, read back, update where it has one, and
 * delete against the shared database, checking the affected-row counts the calls return. Rows get
 * unique IDs from TestDb.NewId so tests and repeated runs do not collide. Expected values are
 * built by changing the same model object the test wrote and comparing whole objects with
 * Assert.Equal. Fields the database fills in, such as CreateTime and LastLogin, are therefore
 * copied from the stored row first. Times come from TestDb.UtcNow, cut to milliseconds so they
 * still compare equal after storage.
 */
using System;
using Google.Protobuf.WellKnownTypes;
using RVS.Model;
using Xunit;

namespace RVS.DAL.Tests
{
    /// <summary>
    /// One round trip for each DAL class, through its own calls.
    /// </summary>
    public class RoundTripTests
    {
        [Fact]
        public void Alarms_AddDealWithQueryDelete()
        {
            DateTime now = TestDb.UtcNow();
            // The older alarm sits one second earlier and sets every optional field, including one
            // empty TargetInfo, so all of them must round-trip.
            AlarmInfo older = new AlarmInfo { ID = TestDb.NewId("alarm"), DefenceDeviceID = "dome-north", DefenceIP = "127.0.0.31", Channel = 2, DefenceName = "North fence", ImagePath = "/img/1.jpg", VideoPath = "/video/1.mp4", AlarmTime = Timestamp.FromDateTime(now.AddSeconds(-1)), AlarmLevel = (AlarmLevel)2, AlarmType = (AlarmType)1, Remark = "first" };
            older.TargetInfos.Add(new TargetInfo());
            AlarmInfo newer = new AlarmInfo { ID = TestDb.NewId("alarm"), DefenceDeviceID = "dome-north", DefenceIP = "127.0.0.31", Channel = 1, DefenceName = "North fence", AlarmTime = Timestamp.FromDateTime(now), Remark = "second" };
            Assert.Equal(1, AlarmInfoDAL.Add(older));
            Assert.Equal(1, AlarmInfoDAL.Add(newer));

            // One call with both IDs joined by a comma is expected to update both rows, hence 2.
            Assert.Equal(2, AlarmInfoDAL.UpdateDealWith(older.ID + "," + newer.ID, "false alarm", "checked on video", "admin"));
            // Mirrors on the local objects the four fields UpdateDealWith is expected to write, so
            // whole-object equality can hold.
            foreach (AlarmInfo alarm in new[] { older, newer })
            {
                alarm.IsDealWith = true;
                alarm.DealResult = "false alarm";
                alarm.DealWay = "checked on video";
                alarm.Operator = "admin";
            }
            // The condition 1=1 matches all alarms. After filtering to these two, the expected
            // order is newer before older, that is, latest AlarmTime first.
            Assert.Equal(new[] { newer, older }, AlarmInfoDAL.Query("1=1").FindAll(a => a.ID == older.ID || a.ID == newer.ID));

            Assert.Equal(1, AlarmInfoDAL.Delete(older.ID));
            Assert.Equal(1, AlarmInfoDAL.Delete(newer.ID));
            Assert.DoesNotContain(AlarmInfoDAL.Query("1=1"), a => a.ID == older.ID || a.ID == newer.ID);
        }

        [Fact]
        public void DefenceDevices_AddQueryUpdateDelete()
        {
            DefenceInfo device = new DefenceInfo { DeviceId = TestDb.NewId("dome"), DeviceNO = 7, Name = "West dome", IP = "127.0.0.21", NetMask = "255.255.255.0", GateWay = "127.0.0.254", Port = 8000, Version = "V1.2", RadarAddress = 3, RadarIP = "127.0.0.22", RadarNetMask = "255.255.255.0", RadarGateWay = "127.0.0.254", RadarPort = 6000, MotherboardIP = "127.0.0.23", MotherboardPort = 7000, MotherboardNetMask = "255.255.255.0", MotherboardGateWay = "127.0.0.254", Deployed = true, MapX = 120.5, MapY = 30.25, GroupID = "group-west", GroupName = "West", Remark = "test" };
            // Clears leftovers with this IP, since Query(device.IP) below looks the device up by
            // IP.
            TestDb.Execute("delete from DefenceInfo where IP=@ip", ("@ip", device.IP));
            Assert.Equal(1, DefenceInfoDAL.Add(device));
            Assert.Equal(device, DefenceInfoDAL.Query(device.IP));
            // An empty first argument together with a device ID is expected to find the same row
            // by ID instead.
            Assert.Equal(device, DefenceInfoDAL.Query("", device.DeviceId));

            device.Name = "West dome 2";
            device.Port = 8001;
            // A false flag and a negative coordinate check that Update writes those values too.
            device.Deployed = false;
            device.MapX = -1.5;
            Assert.Equal(1, DefenceInfoDAL.Update(device));
            Assert.Contains(device, DefenceInfoDAL.QueryAll());

            Assert.Equal(1, DefenceInfoDAL.Delete(device.DeviceId));
        }

        [Fact]
        public void Groups_AddQueryUpdateDelete()
        {
            GroupInfo group = new GroupInfo { ID = TestDb.NewId("group"), Name = "Perimeter", Operator = "admin", Remark = "outer fence" };
            group.DefenceList.AddRange(new[] { "dome-1", "dome-2" });
            // The test never sets CreateTime, so it is bounded by times taken before Add and after
            // the read.
            DateTime before = TestDb.UtcNow();
            Assert.Equal(1, GroupInfoDAL.Add(group));
            GroupInfo stored = GroupInfoDAL.Query().Find(g => g.ID == group.ID);
            Assert.InRange(stored.CreateTime.ToDateTime(), before, TestDb.UtcNow());
            // Copying the stored CreateTime leaves every other field to the equality check.
            group.CreateTime = stored.CreateTime;
            Assert.Equal(group, stored);

            group.Name = "Perimeter east";
            // Replacing the list rather than adding to it checks that Update rewrites DefenceList;
            // the expected list holds only dome-3.
            group.DefenceList.Clear();
            group.DefenceList.Add("dome-3");
            Assert.Equal(1, GroupInfoDAL.Update(group));
            Assert.Equal(group, GroupInfoDAL.Query().Find(g => g.ID == group.ID));

            Assert.Equal(1, GroupInfoDAL.Delete(group.ID));
            Assert.DoesNotContain(GroupInfoDAL.Query(), g => g.ID == group.ID);
        }

        [Fact]
        public void OperationLog_AddQueryDelete()
        {
            // The content is the only value the test can find this row by, since it has no ID for
            // the row until reading it back, so the content is made unique.
            string content = TestDb.NewId("opened the east gate");
            DateTime before = TestDb.UtcNow();
            Assert.Equal(1, OperationInfoDAL.Add((OperateType)3, content, "127.0.0.41", "admin", "by hand"));
            OperationInfo operation = OperationInfoDAL.Query("1=1").Find(o => o.Content == content);
            // Compares the four stored fields at once as a tuple.
            Assert.Equal(((OperateType)3, "127.0.0.41", "admin", "by hand"), (operation.Type, operation.ClientIP, operation.Operator, operation.Remark));
            Assert.InRange(operation.CreateTime.ToDateTime(), before, TestDb.UtcNow());

            Assert.Equal(1, OperationInfoDAL.Delete(operation.ID));
            Assert.DoesNotContain(OperationInfoDAL.Query("1=1"), o => o.ID == operation.ID);
        }

        [Fact]
        public void Schedules_AddQueryUpdateDelete()
        {
            DateTime now = TestDb.UtcNow();
            ScheduleInfo schedule = new ScheduleInfo { ID = TestDb.NewId("schedule"), Type = (JobType)1, CronExpression = "0 0 8 * * ?", StartTime = Timestamp.FromDateTime(now), EndTime = Timestamp.FromDateTime(now.AddHours(10)), Operator = "admin", Remark = "day shift" };
            schedule.DefenceList.AddRange(new[] { "dome-1", "dome-2" });
            Assert.Equal(1, ScheduleInfoDAL.Add(schedule));
            ScheduleInfo stored = ScheduleInfoDAL.Query().Find(s => s.ID == schedule.ID);
            // now was taken before Add, so it serves as the lower bound for the stored CreateTime.
            Assert.InRange(stored.CreateTime.ToDateTime(), now, TestDb.UtcNow());
            schedule.CreateTime = stored.CreateTime;
            Assert.Equal(schedule, stored);

            schedule.Type = (JobType)2;
            schedule.CronExpression = "0 0 20 * * ?";
            schedule.EndTime = Timestamp.FromDateTime(now.AddHours(12));
            // Leaves only dome-2 in the list that Update must store.
            schedule.DefenceList.RemoveAt(0);
            Assert.Equal(1, ScheduleInfoDAL.Update(schedule));
            Assert.Equal(schedule, ScheduleInfoDAL.Query().Find(s => s.ID == schedule.ID));

            Assert.Equal(1, ScheduleInfoDAL.Delete(schedule.ID));
            Assert.DoesNotContain(ScheduleInfoDAL.Query(), s => s.ID == schedule.ID);
        }

        [Fact]
        public void Settings_AddQueryUpdateDelete()
        {
            SettingInfo setting = new SettingInfo { ID = TestDb.NewId("setting"), Type = "radar", ParamName = "Sensitivity", Value = "5", Remark = "default" };
            Assert.Equal(1, SettingInfoDAL.Add(setting));
            // SettingInfo has no time fields, so the object compares whole straight after Add.
            Assert.Equal(setting, SettingInfoDAL.Query().Find(s => s.ID == setting.ID));

            setting.Value = "8";
            setting.Remark = "raised";
            Assert.Equal(1, SettingInfoDAL.Update(setting));
            Assert.Equal(setting, SettingInfoDAL.Query().Find(s => s.ID == setting.ID));

            Assert.Equal(1, SettingInfoDAL.Delete(setting.ID));
            Assert.DoesNotContain(SettingInfoDAL.Query(), s => s.ID == setting.ID);
        }

        [Fact]
        public void Users_AddChangePasswordUpdateQueryDelete()
        {
            UserInfo user = new UserInfo { ID = TestDb.NewId("user"), Username = "operator1", Password = "secret", Level = (UserLevel)2, Remark = "night shift" };
            DateTime before = TestDb.UtcNow();
            Assert.Equal(1, UserInfoDAL.Add(user));
            // ChangePassword works by ID alone, and the read-back value is expected to equal the
            // text given.
            Assert.Equal(1, UserInfoDAL.ChangePassword(user.ID, "new secret"));
            Assert.Equal("new secret", UserInfoDAL.Query().Find(u => u.ID == user.ID).Password);

            user.Username = "operator2";
            user.Password = "newer secret";
            user.Level = (UserLevel)1;
            user.Locked = true;
            // Setting Deleted through Update still leaves the row visible to Query below, unlike
            // Delete at the end.
            user.Deleted = true;
            Assert.Equal(1, UserInfoDAL.Update(user));
            UserInfo stored = UserInfoDAL.Query().Find(u => u.ID == user.ID);
            Assert.InRange(stored.CreateTime.ToDateTime(), before, TestDb.UtcNow());
            user.CreateTime = stored.CreateTime;
            // The test never sets LastLogin, so the stored value is taken over like CreateTime.
            user.LastLogin = stored.LastLogin;
            Assert.Equal(user, stored);

            Assert.Equal(1, UserInfoDAL.Delete(user.ID));
            Assert.DoesNotContain(UserInfoDAL.Query(), u => u.ID == user.ID);
        }
    }
}
