/*
 * Acts as an in-process message hub. A component calls one of the NotifyOn_ methods, which invokes
 * the matching event with this instance as sender, and every component subscribed to that event on
 * the same instance receives the payload. Raising and handling are synchronous on the caller's
 * thread and follow subscription order, so a NotifyOn_ call returns only after all handlers have
 * run. Nothing is stored between calls; the only state is the handler list attached to each event.
 */
using Shared;
using Shared.Dtos;
using Shared.Enums;
using Shared.Models;
using Shared.Records;


namespace Frontend.Web.Data;

/// <summary>
/// The publisher holds a reference to every handler's target. A subscriber dropped without
/// unsubscribing therefore stays reachable for as long as this instance lives, and it keeps
/// receiving notifications. An exception thrown by one handler propagates out of the NotifyOn_
/// method, and the remaining handlers of that event do not run.
/// </summary>
public class EventNotification
{
    /// <summary>
    /// Every event starts with an empty anonymous delegate that no subscriber holds a reference to,
    /// so it stays in the invocation list and raising an event with no real subscribers just calls
    /// that no-op. This event carries the encoder model directly rather than inside a PairRecord.
    /// </summary>
    public event EventHandler<EncoderInformationModel> NewEncoderInformation = delegate { };

    /// <summary>
    /// Menu events: AddMenuItem carries a MainMenuItem, while selecting an item and expanding or
    /// collecting a group carry a string payload.
    /// </summary>
    public event EventHandler<PairRecord<MainMenuItem>> AddMenuItem = delegate { };
    public event EventHandler<PairRecord<string>> SelectingMenuItem = delegate { };
    public event EventHandler<PairRecord<string>> ExpandMenuGroup = delegate { };
    public event EventHandler<PairRecord<string>> CollectMenuGroup = delegate { };
    /// <summary>
    /// PositionAndCountUpdated and ChangeUnit pass their model or enum value directly, while most
    /// neighbouring events wrap the payload in PairRecord. A handler's parameter type must match
    /// exactly, or the subscription does not compile.
    /// </summary>
    public event EventHandler<PositionAndCountModel> PositionAndCountUpdated = delegate { };
    public event EventHandler<PairRecord<PositionDataRecord>> PositionDataRecordUpdated = delegate { };
    /// <summary>
    /// Dialog requests carry a bool inside PairRecord. ShowUnitSelectorDlg,
    /// ShowUserZeroPositionDlg, ShowPositionRecordingDlg, ShowReverseRotationDlg and
    /// ShowPositionSettingsDlg all share this shape.
    /// </summary>
    public event EventHandler<PairRecord<bool>> ShowUnitSelectorDlg = delegate { };
    public event EventHandler<PositionUnit> ChangeUnit = delegate { };
    public event EventHandler<PairRecord<bool>> ShowUserZeroPositionDlg = delegate { };
    public event EventHandler<PairRecord<bool>> ShowPositionRecordingDlg = delegate { };
    /// <summary>
    /// Connection events differ in payload: an NCPTYPE for a new connection, a string when a
    /// connection closes, and an int for internet connection changes.
    /// </summary>
    public event EventHandler<PairRecord<NCPTYPE>> NewConnectionEstablished = delegate { };
    public event EventHandler<PairRecord<string>> ConnectionClosed = delegate { };
    public event EventHandler<PairRecord<int>> InternetConnectionChanged = delegate { };
    public event EventHandler<PairRecord<string>> ProfileChanged = delegate { };
    public event EventHandler<PairRecord<bool>> ShowReverseRotationDlg = delegate { };
    public event EventHandler<PairRecord<bool>> ShowPositionSettingsDlg = delegate { };
    public event EventHandler<PairRecord<bool>> TurnOnReverseRotation = delegate { };
    public event EventHandler<PairRecord<bool>> TurnOnCalibration = delegate { };
    public event EventHandler<PairRecord<bool>> CalibrationFailed = delegate { };
    public event EventHandler<PairRecord<bool>> UserToggledReverseRotation = delegate { };
    public event EventHandler<PairRecord<string>> NewContianerTitlePage = delegate { };
    public event EventHandler<PairRecord<bool>> SetStartRecording = delegate { };
    /// <summary>
    /// Both log-file events carry a PositionLogFile, so one handler signature serves both loading a
    /// log and saving its chart to PDF.
    /// </summary>
    public event EventHandler<PairRecord<PositionLogFile>> LoadingPositionLogFile = delegate { };
    public event EventHandler<PairRecord<PositionLogFile>> SavePositionChartToPdfFile = delegate { };
    public event EventHandler<PairRecord<bool>> ShowLostCommunicationError = delegate { };
    public event EventHandler<PairRecord<bool>> DoRunWatchDog = delegate { };
    public event EventHandler<PairRecord<string>> ShowPositionMessage = delegate { };
    public event EventHandler<PairRecord<string>> ClearPositionMessage = delegate { };
    /// <summary>
    /// Card events: CollapseAllCard takes a bare string, unlike its neighbours, and
    /// NotifyOn_CollapseAllCard passes that string through unchanged.
    /// </summary>
    public event EventHandler<PairRecord<string>> ExpandCard = delegate { };
    public event EventHandler<PairRecord<string>> CollapseCard = delegate { };
    public event EventHandler<string> CollapseAllCard = delegate { };
    public event EventHandler<PairRecord<string>> CollapseOtherCards = delegate { };
    /// <summary>
    /// Toolbar button events come in Show/Hide pairs that are raised independently. Nothing here
    /// tracks whether a button is currently shown, so repeating a notification delivers it again to
    /// every handler.
    /// </summary>
    public event EventHandler<PairRecord<string>> ShowSettingsButton = delegate { };
    public event EventHandler<PairRecord<string>> HideSettingsButton = delegate { };
    public event EventHandler<PairRecord<string>> ShowSettingsDialog = delegate { };
    public event EventHandler<PairRecord<string>> ShowBackButton = delegate { };
    public event EventHandler<PairRecord<string>> HideBackButton = delegate { };
    public event EventHandler<PairRecord<string>> ShowHomeButton = delegate { };
    public event EventHandler<PairRecord<string>> HideHomeButton = delegate { };
    public event EventHandler<PairRecord<string>> ShowReturnButton = delegate { };
    public event EventHandler<PairRecord<string>> HideReturnButton = delegate { };

    /// <summary>
    /// GetSignalAmplitude is the other event in this class with a bare string payload.
    /// OperationalModeDataUpdated is the only event carrying an OperationalModeDataDto.
    /// </summary>
    public event EventHandler<PairRecord<string>> StopEncoderAcquisition = delegate { };
    public event EventHandler<string> GetSignalAmplitude = delegate { };
    public event EventHandler<PairRecord<bool>> OperationalModeChanged = delegate { };
    public event EventHandler<PairRecord<bool>> FullEncoderIdentificationChanged = delegate { };
    public event EventHandler<PairRecord<OperationalModeDataDto>> OperationalModeDataUpdated = delegate { };
    public event EventHandler<PairRecord<bool>> SignalAmplitudeOutOfRange = delegate { };
    public event EventHandler<PairRecord<bool>> ShowPositionMultiTurnInformation = delegate { };

    /// <summary>
    /// Parameter export commands each carry a bool payload inside PairRecord.
    /// </summary>
    public event EventHandler<PairRecord<bool>> PrintParameters = delegate { };
    public event EventHandler<PairRecord<bool>> SaveParametersToPdf = delegate { };
    public event EventHandler<PairRecord<bool>> ExportParametersToExcel = delegate { };

    public event EventHandler<PairRecord<bool>> PrintChart = delegate { };
    public event EventHandler<PairRecord<bool>> SaveChartToPdf = delegate { };

    public event EventHandler<PairRecord<bool>> SavePageToPdf = delegate { };
    public event EventHandler<PairRecord<bool>> TogglePotentiometer = delegate { };
    public event EventHandler<PairRecord<bool>> OpenChartInExcel = delegate { };
    public event EventHandler<PairRecord<bool>> OpenChartOptions = delegate { };
    public event EventHandler<PairRecord<bool>> DisableChartActions = delegate { };
    public event EventHandler<PairRecord<bool>> DisablePageActions = delegate { };

    public event EventHandler<PairRecord<string>> ShowOptionsButton = delegate { };
    public event EventHandler<PairRecord<string>> HideOptionsButton = delegate { };

    

    /// <summary>
    /// Each NotifyOn_ method forwards its argument unchanged to exactly one event, with this
    /// instance as sender.
    /// </summary>
    public void NotifyOn_NewEncoderInformation(EncoderInformationModel value) => NewEncoderInformation?.Invoke(this, value);


    public void NotifyOn_AddMenuItem(PairRecord<MainMenuItem> value) => AddMenuItem?.Invoke(this, value);
    public void NotifyOn_SelectingMenuItem(PairRecord<string> value) => SelectingMenuItem?.Invoke(this, value);
    public void NotifyOn_ExpandMenuGroup(PairRecord<string> value) => ExpandMenuGroup?.Invoke(this, value);
    public void NotifyOn_CollectMenuGroup(PairRecord<string> value) => CollectMenuGroup?.Invoke(this, value);
    /// <summary>
    /// Method and event names differ here: NotifyOn_NewPositionAndCount raises
    /// PositionAndCountUpdated, and NotifyOn_NewPositionDataRecord raises
    /// PositionDataRecordUpdated. Search by event name when tracing subscribers.
    /// </summary>
    public void NotifyOn_NewPositionAndCount(PositionAndCountModel value) => PositionAndCountUpdated?.Invoke(this, value);
    public void NotifyOn_NewPositionDataRecord(PairRecord<PositionDataRecord> value) => PositionDataRecordUpdated?.Invoke(this, value);
    public void NotifyOn_ShowUnitSelectorDlg(PairRecord<bool> value) => ShowUnitSelectorDlg?.Invoke(this, value);
    /// <summary>
    /// NotifyOn_SwitchToUnit raises ChangeUnit.
    /// </summary>
    public void NotifyOn_SwitchToUnit(PositionUnit value) => ChangeUnit?.Invoke(this, value);
    public void NotifyOn_ShowUserZeroPositionDlg(PairRecord<bool> value) => ShowUserZeroPositionDlg?.Invoke(this, value);
    public void NotifyOn_ShowPositionRecordingDlg(PairRecord<bool> value) => ShowPositionRecordingDlg?.Invoke(this, value);
    public void NotifyOn_NewConnectionEstablished(PairRecord<NCPTYPE> value) => NewConnectionEstablished?.Invoke(this, value);
    public void NotifyOn_ConnectionClosed(PairRecord<string> value) => ConnectionClosed?.Invoke(this, value);
    public void NotifyOn_InternetConnectionChanged(PairRecord<int> value) => InternetConnectionChanged?.Invoke(this, value);
    public void NotifyOn_ProfileChanged(PairRecord<string> value) => ProfileChanged?.Invoke(this, value);
    public void NotifyOn_ShowReverseRotationDlg(PairRecord<bool> value) => ShowReverseRotationDlg?.Invoke(this, value);
    public void NotifyOn_ShowPositionSettingsDlg(PairRecord<bool> value) => ShowPositionSettingsDlg?.Invoke(this, value);
    public void NotifyOn_TurnOnReverseRotation(PairRecord<bool> value) => TurnOnReverseRotation?.Invoke(this, value);
    public void NotifyOn_TurnOnCalibration(PairRecord<bool> value) => TurnOnCalibration?.Invoke(this, value);
    public void NotifyOn_CalibrationFailed(PairRecord<bool> value) => CalibrationFailed?.Invoke(this, value);
    public void NotifyOn_UserToggledReverseRotation(PairRecord<bool> value) => UserToggledReverseRotation?.Invoke(this, value);
    public void NotifyOn_NewContianerTitlePage(PairRecord<string> value) => NewContianerTitlePage?.Invoke(this, value);
    /// <summary>
    /// NotifyOn_StartRecording raises SetStartRecording.
    /// </summary>
    public void NotifyOn_StartRecording(PairRecord<bool> value) => SetStartRecording?.Invoke(this, value);
    public void NotifyOn_LoadingPositionLogFile(PairRecord<PositionLogFile> value) => LoadingPositionLogFile?.Invoke(this, value);

    public void NotifyOn_SavePositionChartToPdfFile(PairRecord<PositionLogFile> value) => SavePositionChartToPdfFile?.Invoke(this, value);

    

    /// <summary>
    /// NotifyOn_LostCommunication raises ShowLostCommunicationError, and NotifyOn_RunWatchDog below
    /// raises DoRunWatchDog.
    /// </summary>
    public void NotifyOn_LostCommunication(PairRecord<bool> value) => ShowLostCommunicationError?.Invoke(this, value);
    public void NotifyOn_RunWatchDog(PairRecord<bool> value) => DoRunWatchDog?.Invoke(this, value);

    public void NotifyOn_ShowPositionMessage(PairRecord<string> value) => ShowPositionMessage?.Invoke(this, value);
    public void NotifyOn_ClearPositionMessage(PairRecord<string> value) => ClearPositionMessage?.Invoke(this, value);
    public void NotifyOn_ExpandCard(PairRecord<string> value) => ExpandCard?.Invoke(this, value);
    public void NotifyOn_CollapseCard(PairRecord<string> value) => CollapseCard?.Invoke(this, value);
    public void NotifyOn_CollapseAllCard(string value) => CollapseAllCard?.Invoke(this, value);
    public void NotifyOn_CollapseOtherCards(PairRecord<string> value) => CollapseOtherCards?.Invoke(this, value);
    /// <summary>
    /// The three settings methods use the singular Setting in their names, while their events
    /// ShowSettingsButton, HideSettingsButton and ShowSettingsDialog use Settings.
    /// </summary>
    public void NotifyOn_ShowSettingButton(PairRecord<string> value) => ShowSettingsButton?.Invoke(this, value);
    public void NotifyOn_HideSettingButton(PairRecord<string> value) => HideSettingsButton?.Invoke(this, value);
    public void NotifyOn_ShowSettingDialog(PairRecord<string> value) => ShowSettingsDialog?.Invoke(this, value);
    public void NotifyOn_ShowBackButton(PairRecord<string> value) => ShowBackButton?.Invoke(this, value);
    public void NotifyOn_HideBackButton(PairRecord<string> value) => HideBackButton?.Invoke(this, value);
    public void NotifyOn_ShowHomeButton(PairRecord<string> value) => ShowHomeButton?.Invoke(this, value);
    public void NotifyOn_HideHomeButton(PairRecord<string> value) => HideHomeButton?.Invoke(this, value);
    public void NotifyOn_ShowReturnButton(PairRecord<string> value) => ShowReturnButton?.Invoke(this, value);
    public void NotifyOn_HideReturnButton(PairRecord<string> value) => HideReturnButton?.Invoke(this, value);

    public void NotifyOn_StopEncoderAcquisition(PairRecord<string> value) => StopEncoderAcquisition?.Invoke(this, value);
    public void NotifyOn_GetSignalAmplitude(string value) => GetSignalAmplitude?.Invoke(this, value);
    public void NotifyOn_OperationalModeChanged(PairRecord<bool> value) => OperationalModeChanged?.Invoke(this, value);
    public void NotifyOn_FullEncoderIdentificationChanged(PairRecord<bool> value) => FullEncoderIdentificationChanged?.Invoke(this, value);
    public void NotifyOn_OperationalModeDataUpdated(PairRecord<OperationalModeDataDto> value) => OperationalModeDataUpdated?.Invoke(this, value);
    public void NotifyOn_SignalAmplitudeOutOfRange(PairRecord<bool> value) => SignalAmplitudeOutOfRange?.Invoke(this, value);
    public void NotifyOn_ShowPositionMultiTurnInformation(PairRecord<bool> value) => ShowPositionMultiTurnInformation?.Invoke(this, value);


    public void NotifyOn_PrintParameters(PairRecord<bool> value) => PrintParameters?.Invoke(this, value);
    public void NotifyOn_SaveParametersToPdf(PairRecord<bool> value) => SaveParametersToPdf?.Invoke(this, value);
    public void NotifyOn_ExportParametersToExcel(PairRecord<bool> value) => ExportParametersToExcel?.Invoke(this, value);

    public void NotifyOn_PrintChart(PairRecord<bool> value) => PrintChart?.Invoke(this, value);
    public void NotifyOn_SaveChartToPdf(PairRecord<bool> value) => SaveChartToPdf?.Invoke(this, value);

    public void NotifyOn_SavePageToPdf(PairRecord<bool> value) => SavePageToPdf?.Invoke(this, value);
    public void NotifyOn_TogglePotentiometer(PairRecord<bool> value) => TogglePotentiometer?.Invoke(this, value);
    public void NotifyOn_OpenChartInExcel(PairRecord<bool> value) => OpenChartInExcel?.Invoke(this, value);
    public void NotifyOn_OpenChartOptions(PairRecord<bool> value) => OpenChartOptions?.Invoke(this, value);
    public void NotifyOn_DisableChartActions(PairRecord<bool> value) => DisableChartActions?.Invoke(this, value);    
    public void NotifyOn_DisablePageActions(PairRecord<bool> value) => DisablePageActions?.Invoke(this, value);

    /// <summary>
    /// The options button follows the same Show/Hide pattern as the other toolbar buttons, with a
    /// string payload.
    /// </summary>
    public void NotifyOn_ShowOptionsButton(PairRecord<string> value) => ShowOptionsButton?.Invoke(this, value);
    public void NotifyOn_HideOptionsButton(PairRecord<string> value) => HideOptionsButton?.Invoke(this, value);

}
