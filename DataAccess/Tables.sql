create table ArticleTable
(
    ID int identity(1,1) primary key,
    TypeID int,
    ATitle nvarchar(200),
    ABrief nvarchar(1000),
    AContent ntext,
    ClickNum int,
    IsDel bit,
    Position int,
    ReviewNum int default 0
);

create table ArticleReviewTable
(
    AID int,
    UserName nvarchar(50),
    RContent nvarchar(1000)
);

create table LeaveWord
(
    ID int identity(1,1) primary key,
    Title nvarchar(200),
    LeaveWord nvarchar(1000)
);

create table TypeTable
(
    ID int identity(1,1) primary key,
    PID int,
    TypeCName nvarchar(100),
    LevelNum int,
    Position int
);

create table MyTechnic
(
    ID int identity(1,1) primary key,
    PID int,
    OrderNum int,
    DelFlag int default 0
);
