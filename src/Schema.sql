-- Tables of the RVS database, created where missing. Loaded by db/start.sh.

CREATE TABLE IF NOT EXISTS AlarmInfo (
  ID varchar(64) NOT NULL PRIMARY KEY,
  DefenceDeviceID varchar(64),
  DefenceIP varchar(64),
  Channel int,
  DefenceName varchar(255),
  ImagePath varchar(255),
  VideoPath varchar(255),
  Description varchar(255),
  AlarmTime datetime(3),
  AlarmLevel int,
  AlarmType int,
  ReceiveAlarmType int,
  TargetInfos text,
  IsDealWith tinyint(1),
  DealResult varchar(255),
  DealWay varchar(255),
  Operator varchar(64),
  Remark varchar(255)
);

CREATE TABLE IF NOT EXISTS DefenceInfo (
  DeviceId varchar(64) NOT NULL PRIMARY KEY,
  DeviceNO int,
  Name varchar(255),
  IP varchar(64),
  NetMask varchar(64),
  GateWay varchar(64),
  Port int,
  Version varchar(64),
  RadarAddress int,
  RadarIP varchar(64),
  RadarNetMask varchar(64),
  RadarGateWay varchar(64),
  RadarPort int,
  MotherboardIP varchar(64),
  MotherboardPort int,
  MotherboardNetMask varchar(64),
  MotherboardGateWay varchar(64),
  IsDelete tinyint(1),
  Deployed tinyint(1),
  MapX double,
  MapY double,
  GroupID varchar(64),
  GroupName varchar(255),
  Remark varchar(255)
);

CREATE TABLE IF NOT EXISTS GroupInfo (
  ID varchar(64) NOT NULL PRIMARY KEY,
  Name varchar(255),
  DefenceList text,
  CreateTime datetime(3),
  Operator varchar(64),
  Remark varchar(255)
);

CREATE TABLE IF NOT EXISTS OperationInfo (
  ID varchar(64) NOT NULL PRIMARY KEY,
  Type int,
  Content varchar(1024),
  Operator varchar(64),
  ClientIP varchar(64),
  CreateTime datetime(3),
  Remark varchar(255)
);

CREATE TABLE IF NOT EXISTS ScheduleInfo (
  ID varchar(64) NOT NULL PRIMARY KEY,
  Type int,
  DefenceList text,
  CronExpression varchar(255),
  StartTime datetime(3),
  EndTime datetime(3),
  CreatTime datetime(3),
  Operator varchar(64),
  Remark varchar(255)
);

CREATE TABLE IF NOT EXISTS SettingInfo (
  ID varchar(64) NOT NULL PRIMARY KEY,
  Type varchar(64),
  ParamName varchar(255),
  Value varchar(1024),
  Remark varchar(255)
);

CREATE TABLE IF NOT EXISTS UserInfo (
  ID varchar(64) NOT NULL PRIMARY KEY,
  Username varchar(64),
  Password varchar(255),
  Level int,
  Locked tinyint(1),
  Deleted tinyint(1),
  IsSystem tinyint(1),
  CreateTime datetime(3),
  LastLogin datetime(3),
  Remark varchar(255)
);
