/*
 * The application's own settings, kept as one JSON file by ConfigService. Flags are ints (0 off,
 * 1 on) as the pages read and write them. The defaults are the factory values that
 * Settings_FactoryReset writes back.
 */
namespace Frontend.Web.Data;

public class AppConfig
{
    /// <summary>
    /// Where logs, recordings, exports and captures go; sub-folders are made on use. The documents
    /// folder is named even where it does not exist yet (it is made on first save).
    /// </summary>
    public string OutputFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify), "Encoder Studio");

    public int AutoCollapse { get; set; } = 1;
    public int ShowLeftToRightViews { get; set; } = 0;
    public int FullEncoderIdentification { get; set; } = 0;
    public int BuiltInTestShowDetailedInformation { get; set; } = 0;
    public int BuiltInTestShowOnlyUsedBits { get; set; } = 1;
    public int BuiltInTestShowErrorsOnly { get; set; } = 0;
    public int BuiltInTestShowDescription { get; set; } = 1;
    public List<string> ExpandedPositionCards { get; set; } = new() { "Encoder Information" };

    /// <summary>1 keeps the application running when the last tab closes.</summary>
    public int AllowRemoteAccess { get; set; } = 0;
    /// <summary>0 shows the welcome screen, 1 or 2 skips it.</summary>
    public int DisableAutoStart { get; set; } = 0;
    /// <summary>1 offers the emulated encoder when no device is found.</summary>
    public int EmulationMode { get; set; } = 1;
    /// <summary>-1 not asked yet, 0 allow, 1 offline, 2 once.</summary>
    public int ForceOfflineInternetConnection { get; set; } = -1;
    /// <summary>0 automatic, 1 manual, 2 manual once.</summary>
    public int ManualEncoderConnection { get; set; } = 2;

    public int MuteAudioNotifications { get; set; } = 0;
    public int SignalAnalyzerOffsetsCompensation { get; set; } = 0;
    public int SignalVerificationAutoScale { get; set; } = 0;
    public int PositionRecordingAutoScale { get; set; } = 0;
    public int IsThreeSigmaEnabled { get; set; } = 0;
    public int OperationalModeBatchSize { get; set; } = 50;
    public int SkipCalibrationIntro { get; set; } = 0;
    public int SkipSignalVerificationIntro { get; set; } = 0;
    public int SkipUserZeroPositionConfirm { get; set; } = 0;
    /// <summary>A PositionUnit value.</summary>
    public int Unit { get; set; } = 0;

    public string LastEncoderSN { get; set; } = "";
    public string LastLoginDateTime { get; set; } = "";
    public string Port { get; set; } = "";
    /// <summary>"", "Standard" or "Expert".</summary>
    public string Profile { get; set; } = "";
    public string ReporterCompany { get; set; } = "";
    public string ReporterEmail { get; set; } = "";
    public string ReporterName { get; set; } = "";
    public string ReporterPhone { get; set; } = "";
}
