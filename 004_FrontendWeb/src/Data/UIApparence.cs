/*
 * Collects the colours, sizes and flags that style the app's pages, navigation, toasts and dialogs
 * as CSS strings. Instance properties belong to one UIApparence object, while static ones are
 * shared by every instance for the life of the process. Several statics are seeded from private
 * fields or from other statics, which works only because static initializers run in textual order.
 */
namespace Frontend.Web.Data;

public class UIApparence
{
    public string ApplicationTitle_BackgroundColor { get; set; } = "#F2F2F8";
    public string ApplicationTitle_ForgroundColor { get; set; } = "#OOOOOO";

    public string MessageDlg_Error_BackgroundColor { get; set; } = "#E9E9F0";
    public string MessageDlg_Warning_BackgroundColor { get; set; } = "#FFA500";

    /// <summary>
    /// The toast values end in !important so that, placed in a CSS declaration, they win over other
    /// rules for the same property; any use outside CSS receives the suffix as well.
    /// </summary>
    public string Toast_Success_BackgroundColor { get; set; } = "#CCEBE9!important";
    public string Toast_Success_ForgroundColor { get; set; } = "#000000!important";
    public string Toast_Info_BackgroundColor { get; set; } = "#a4dbff!important";
    public string Toast_Info_ForgroundColor { get; set; } = "#000000!important";
    public string Toast_Error_ForgroundColor { get; set; } = "#000000!important";
    public string Toast_Error_BackgroundColor { get; set; } = "#FFCCCC!important";
    public string Toast_Warning_BackgroundColor { get; set; } = "#FAF1D6!important";
    public string Toast_Warning_ForgroundColor { get; set; } = "#000000!important";
    public string Toast_Custom_BackgroundColor { get; set; } = "#171733!important";
    public string Toast_Custom_ForgroundColor { get; set; } = "#ffffff!important";

    public string Toast_Success_Title { get; set; } = "Success";
    public string Toast_Info_Title { get; set; } = "Info";
    public string Toast_Warning_Title { get; set; } = "Warning!";
    public string Toast_Error_Title { get; set; } = "Error!";

    /// <summary>
    /// Changing one of these statics affects every instance at once, unlike the instance properties
    /// above.
    /// </summary>
    public static string Table_Border { get; set; } = "1px solid transparent";
    public static string GeneralTitle_FontWeight { get; set; } = "bold";
    public static string GeneralTitle_TextDecoration { get; set; } = "underline";
    public static string GeneralTitle_FontSize { get; set; } = "large";
    public static bool HomeDashboard_AllowDragging { get; set; } = false;
    public static bool ShowContianerSettingsButton { get; set; } = true;

    public static string PanelEncoderInformation_BackgroundColor { get; set; } = "#CCEAE9";
    public static string PanelConnectionControl_BackgroundColor { get; set; } = "#1E90FF";
    public static string SignalVerification_ProgressBar_ForgroundColor { get; set; } = "#005bb9";
    public static string SignalVerification_ProgressBar_BackgroundColor { get; set; } = "#99ffff";
    public static string SignalVerification_Stepper_BackgroundColor { get; set; } = "#b7e2ff";
    public static string AutCalibration_BackgroundColor { get; set; } = "#ffffff";


    /// <summary>
    /// These must stay above the properties that read them: a static initializer that runs before
    /// its source has been initialized reads null.
    /// </summary>
    private static string titleBackgroundColor = "#F2F2F8";
    private static string navigationGeneralBackgroundColor = "#F2F2F8";
    private static string contianerPageBackgroundColor = "#F2F2F8";

    public string Main_BackgroundColor { get; set; } = "#F2F2F8";
    public static string Default_BorderRadius { get; set; } = "48px";
    /// <summary>
    /// The value is copied once at type initialization; strings are immutable, so setting this
    /// property later leaves the private field and the other properties seeded from it unchanged.
    /// </summary>
    public static string ContianerPage_BackgroundColor { get; set; } = contianerPageBackgroundColor;

    public static string NavigationIcons_Size { get; set; } = "16px";
    public static string NavigationHeader_BackgroundColor { get; set; } = titleBackgroundColor;

    public static string NavigationCollepseButton_ForgroundColor { get; set; } = "#000000";
    public static string NavigationCollepseButton_BackgroundColor { get; set; } = titleBackgroundColor;
    public static string NavigationCollepseButton_BorderColor { get; set; } = titleBackgroundColor;

    public static string NavigationTitle_ForgroundColor { get; set; } = "#000000";
    public static string NavigationTitle_BackgroundColor { get; set; } = titleBackgroundColor;

    public static string NavigationRightTopLink_ForgroundColor { get; set; } = "#FFFFFF";
    public static string NavigationRightTopLink_BackgroundColor { get; set; } = titleBackgroundColor;
    public static string NavigationSelectedItem_BackgroundColor { get; set; } = "#FFFFFF";
    public static string NavigationSelectedItem_BorderColor { get; set; } = "#E0E0E0";
    public static string NavigationMenu_BackgroundColor { get; set; } = navigationGeneralBackgroundColor;

    public static string NavigationGeneral_BackgroundColor { get; set; } = navigationGeneralBackgroundColor;
    public static string SubPageTitle_ForgroundColor { get; set; } = "#000000";
    public static string SubPageTitle_TextDecoration { get; set; } = "underline";

    /// <summary>
    /// Declared before the properties that copy it; if it were moved below them, they would start
    /// as null.
    /// </summary>
    public static string Dallerel_PersianGreen_Color { get; set; } = "#029993";
    public static string DallerelGeneral_BackgroundColor { get; set; } = Dallerel_PersianGreen_Color;
    public static string DallerelButton_BackgroundColor { get; set; } = Dallerel_PersianGreen_Color;

    public static string DallerelProgressBar_BackgroundColor { get; set; } = Dallerel_PersianGreen_Color;

    /// <summary>
    /// Unlike the toast values, these carry a space before !important.
    /// </summary>
    public static string DallerelButton_HoverBackgroundColor { get; set; } = "#E9E9F0 !important";
    public static string DallerelButton_HoverForgroundColor { get; set; } = "#171833 !important";
    public static string DallerelButton_HoverBorderColor { get; set; } = Dallerel_PersianGreen_Color;


    /// <summary>
    /// Instance properties seeded from statics; the type's statics are initialized before any
    /// instance exists, so every new instance starts at opacity 1 and blur(0px).
    /// </summary>
    public double Main_Opacity { get; set; } = normalOpacity;
    public string Main_Blur { get; set; } = blurOff;
    /// <summary>
    /// Although declared below Main_Opacity, this is already 1 when that instance initializer reads
    /// it, because all statics finish first.
    /// </summary>
    private static double normalOpacity { get; set; } = 1;
    private static double blurOpacity { get; set; } = 0.6;
    private static string blurOff = "blur(0px)";
    public event EventHandler<bool> MainFocusChanged = (sender, value) => { };
}
