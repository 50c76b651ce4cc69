// Example: one defence device, two alarms on it, both marked handled in one call.
using System;
using Google.Protobuf.WellKnownTypes;
using RVS.DAL;
using RVS.Model;

// Upserts one defence device by device ID, adding it when absent and updating it otherwise. It
// then recreates two alarms on that device and marks both handled in one UpdateDealWith call,
// which takes the IDs as a single comma-separated string. Finally it prints the device's alarms
// and every device that QueryAll returns.
DefenceInfo device = new DefenceInfo { DeviceId = "example-dome-1", DeviceNO = 1, Name = "East gate dome", IP = "127.0.0.1", Port = 8000, RadarIP = "127.0.0.1", RadarPort = 6000, MotherboardIP = "127.0.0.1" };
if (DefenceInfoDAL.Query("", device.DeviceId) == null)
{
    DefenceInfoDAL.Add(device);
}
else
{
    DefenceInfoDAL.Update(device);
}

foreach (string id in new[] { "example-alarm-1", "example-alarm-2" })
{
    // Deleting first lets the example run again, because adding an alarm whose ID already exists
    // adds no row.
    AlarmInfoDAL.Delete(id);
    AlarmInfoDAL.Add(new AlarmInfo { ID = id, DefenceDeviceID = device.DeviceId, DefenceIP = device.IP, DefenceName = device.Name, AlarmTime = Timestamp.FromDateTime(DateTime.UtcNow) });
}
AlarmInfoDAL.UpdateDealWith("example-alarm-1,example-alarm-2", "false alarm", "checked on video", "admin");

foreach (AlarmInfo alarm in AlarmInfoDAL.Query("DefenceDeviceID='example-dome-1'"))
{
    Console.WriteLine($"alarm {alarm.ID} on {alarm.DefenceName} at {alarm.AlarmTime.ToDateTime():u}: handled={alarm.IsDealWith}, {alarm.DealResult} ({alarm.DealWay}) by {alarm.Operator}");
}
foreach (DefenceInfo info in DefenceInfoDAL.QueryAll())
{
    Console.WriteLine($"device {info.DeviceId} #{info.DeviceNO} {info.Name} at {info.IP}:{info.Port}");
}
