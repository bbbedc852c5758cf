/*
 * Enumerations for config section names, customer identities, start forms, demo modes, and
 * database platform and mode; members with explicit numbers keep those values when parsed from
 * numbers.
 */
namespace RaldaNo;

/// <summary>
/// Member names serve as config section names through ReadAppConfig, so renaming a member changes
/// which section is read.
/// </summary>
public enum Section
{
    Database,
    ImportExport,
    Logger,
    Main,
    Maintenance,
    MapServer,
    Messenger,
    Paths,
    Ftp,
    Demo,
    TravelMatrix,
    ReportDatabase
}

/// <summary>
/// Parsed from the ProjectCustomer key by name or by number, and the name of any member other than
/// None becomes a folder in the default user path.
/// </summary>
public enum Customer
{
    None = 0,
    Activ = 1,
    TorviRio = 2,
    Solsatec = 3,
    BIC = 4,
    SelroRo = 5,
    Selvotra = 6,
    MIDELIO = 7,
    EvviRio = 8,
    Synolin = 9,
    FendaTec = 10,
    Horizon = 11,
    Braleno = 12,
    Ixlaria = 13,
    Maritime = 14,
    Origin = 15,
    Dalvalio = 16,
    ZalraVex = 17,
    Aldenia = 18,
    Syritor = 19,
    Sonar = 20,
    Td = 21,
    TalbeZo = 22,
    Velvafen = 23,
    SoldeTia = 24,
    Garlavio = 25,
    AlvaZo = 26,
    Dortevia = 27,
    DALTELIX = 28,
    SolleTro = 29
}

public enum StartForm
{
    ComponentsMainForm = 1,
    ChargeGroupEditForm = 2,
    SkillsMainForm = 3,
    ChargeGroupPriceEditForm = 4,
}

public enum DemoModeEnum
{
    None = 0,
    SaveData = 1,
    InterpretData = 2,
}

// ReSharper disable once InconsistentNaming
public enum DatabasePlatformEnum
{
    Oracle = 1,
    MsSql = 2,
    Firebird = 3,
    PostgreSql = 4
}

// ReSharper disable once InconsistentNaming
public enum DatabaseModeEnum
{
    Operational = 1,
    Main = 2,
    Single = 3,
    Archive = 4,
    DataMart = 5
}
