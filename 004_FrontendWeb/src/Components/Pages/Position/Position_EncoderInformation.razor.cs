/*
 * Shows one machine's encoder details in a collapsible card. Catalog number, serial number,
 * resolution and firmware are read from ManagerEncoderInformation's per-client dictionary each
 * time the card renders. The protocol is fetched from the backend client and kept in a field. The
 * parent page owns the Expand state: header clicks only raise OnToggleRequested with CardTitle,
 * and the Expand value the parent passes back is turned into icon, background and button styles by
 * SetExpandedState. The protocol is fetched when the card expands, and collapsing clears
 * protocolRead so the next expansion fetches it again.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Shared.Enums;
using Shared.Records;

namespace Frontend.Web.Components.Pages.Position;

/// <summary>
/// Position 頁 Encoder 資訊區塊的元件程式碼。
/// 繼承 ComponentBase，可以使用 Blazor 的生命週期、參數與注入功能。
/// 把 .razor.cs 檔案放在 Components/Pages/Position 資料夾，Blazor 會自動配對同一層級的 .razor 檔案，編譯時將兩者合併成同一個 partial class。
/// </summary>
public partial class Position_EncoderInformation : ComponentBase, IDisposable
{
    /// <summary>
    /// page 使用此變數，使一個 page 中同時顯示兩機台的 Position_EncoderInformation
    /// </summary>
    [Parameter]
    public string ClientID { get; set; } = "";
    [Inject]
    private ManagerConfiguration ManagerConfiguration { get; set; } = default!;
    /// <summary>
    /// Holds the per-client encoder records that the display properties read. This component only
    /// reads it, so the card shows whatever the manager holds at render time.
    /// </summary>
    [Inject]
    private ManagerEncoderInformation ManagerEncoderInformation { get; set; } = default!;
    [Inject]
    private EventNotification EventNotification { get; set; } = default!;

    /// <summary>
    /// Backend client used only by ReadProtocol to fetch the communication protocol for ClientID.
    /// </summary>
    [Inject]
    private Clients.EvaluationOptionsClient EvaluationOptionsClient { get; set; } = default!;

    /// <summary>
    /// 卡片標題，預設為 Encoder Information
    /// </summary>
    [Parameter]
    public string CardTitle { get; set; } = "Encoder Information";

    /// <summary>
    /// 控制 Encoder 資訊區塊是否展開，true 為顯示詳細資訊，false 為隱藏 CatalogNumber 等資訊
    /// </summary>
    [Parameter]
    public bool Expand { get; set; } = true;

    /// <summary>
    /// 當使用者點擊標題列或 icon 時通知外層頁面切換展開狀態。
    /// 參數 : 卡片標題。
    /// </summary>
    [Parameter]
    public EventCallback<string> OnToggleRequested { get; set; }

    /// <summary>
    /// 由後端讀回的編碼器型號。
    /// </summary>
    private string CatalogNumber
    {
        get
        {
            // The guard means Dic[ClientID] is looked up only when ClientID is non-blank and
            // IsEncoderInformationExist confirms data for it; otherwise the row shows blank.
            if (!HasEncoderInformation)
            {
                return string.Empty;
            }
            // The null fallback keeps a missing field rendering as an empty value instead of null.
            return ManagerEncoderInformation.Dic[ClientID].CatalogNumber ?? string.Empty;
        }
    }

    /// <summary>
    /// 由後端讀回的編碼器序號。
    /// </summary>
    private string SerialNumber
    {
        get
        {
            if (!HasEncoderInformation)
            {
                return string.Empty;
            }
            // Same guard and null fallback as CatalogNumber, applied to the serial number field.
            return ManagerEncoderInformation.Dic[ClientID].SerialNumber ?? string.Empty;
        }
    }

    /// <summary>
    /// 由後端讀回的編碼器解析度。
    /// </summary>
    private string Resolution
    {
        get
        {
            if (!HasEncoderInformation)
            {
                return string.Empty;
            }
            return ManagerEncoderInformation.Dic[ClientID].Resolution ?? string.Empty;
        }
    }

    /// <summary>
    /// 由後端讀回的編碼器韌體版本。
    /// </summary>
    private string FirmwareVersion
    {
        get
        {
            if (!HasEncoderInformation)
            {
                return string.Empty;
            }
            return ManagerEncoderInformation.Dic[ClientID].FW_Version ?? string.Empty;
        }
    }

    /// <summary>
    /// 目前使用的 communication protocol。
    /// </summary>
    private ProtocolType? protocol;

    /// <summary>
    /// 標記 Communication 是否已經從後端讀取。
    /// </summary>
    private bool protocolRead;

    /// <summary>
    /// 顯示於 Communication 區塊的通訊協定名稱。
    /// </summary>
    private string Communication
    {
        get
        {
            // The protocol is null before the first read, while the card is collapsed before any
            // read, when there is no encoder information, or after a failed fetch; all of these
            // show blank.
            if (protocol == null) return string.Empty;
            if (protocol == ProtocolType.SSi) return nameof(ProtocolType.SSi);
            // For any other value, the enum's text form is shown. The null-forgiving operator only
            // silences the nullable warning, because null was already handled above.
            return protocol.ToString()!;
        }
    }

    /// <summary>
    /// 判斷目前機台是否已有編碼器資訊可供顯示。
    /// </summary>
    private bool HasEncoderInformation => !string.IsNullOrWhiteSpace(ClientID) && ManagerEncoderInformation.IsEncoderInformationExist(ClientID);

    /// <summary>
    /// 展開時顯示的 icon
    /// open Bootstrap "chevron-up" Icon
    /// </summary>
    private string closeIcon = "bi bi-chevron-up";
    /// <summary>
    /// 收合時顯示的 icon
    /// open Bootstrap "chevron-down" Icon
    /// </summary>
    private string openIcon = "bi bi-chevron-down";
    /// <summary>
    /// 實際顯示於按鈕的 icon class，會隨展開狀態切換
    /// </summary>
    private string expandIcon { get; set; } = "";
    /// <summary>
    /// Inline style strings applied to the SfCard: grey when collapsed, white when expanded.
    /// </summary>
    private string closeBackgroundColor = "background-color: #E9E9F0;";
    private string openBackgroundColor = "background-color: white;";
    /// <summary>
    /// 目前 Expanded Card 背景色，由 SetExpandedState() 統一設定
    /// </summary>
    /// <remarks>
    /// 展開時  設為白色
    /// 收合時  設為灰色
    /// </remarks>
    private string expandBackgroundColor { get; set; } = "";
    /// <summary>
    /// 實際套用到收合按鈕的 CSS class，會隨展開狀態切換
    /// </summary>
    private string expandButtonCss { get; set; } = "e-flat icon-only-btn";

    /// <summary>
    /// 日誌記錄器，供元件內部診斷使用
    /// </summary>
    private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Encoder Information 區塊初始化時，同步展開圖示與顏色狀態。
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        // Sets the visuals before the first render; OnParametersSetAsync then runs and applies the
        // same state again.
        SetExpandedState(Expand);

        return Task.CompletedTask;
    }

    /// <summary>
    /// 當外層頁面更新 Expand 參數時，重新整理展開圖示與顏色。
    /// 若 Protocol 尚未讀取且面板展開，同時向後端取得通訊協定。
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // 重新整理展開狀態視覺效果
        SetExpandedState(Expand);

        // 收合時重置旗標，讓下次展開時可重新讀取
        if (!Expand)
        {
            // 重置 Protocol 讀取旗標
            protocolRead = false;
            // Returning here skips the backend call while collapsed, since the Communication row
            // is not rendered then.
            return;
        }

        // Protocol 只讀一次，重新展開時直接沿用快取結果
        if (!protocolRead)
        {
            // The flag is set before the await, so a parameter update arriving during the fetch
            // does not start a second request. A failed fetch still leaves it true, so the next
            // attempt only happens after a collapse and a re-expand.
            protocolRead = true;
            // 讀取 Protocol
            await ReadProtocol();
        }
    }

    /// <summary>
    /// 透過後端 client 讀取目前 evaluation options 的 protocol 設定。
    /// </summary>
    private async Task ReadProtocol()
    {
        // Clearing first makes a skipped or failed read show blank instead of the protocol from an
        // earlier expansion.
        protocol = null;

        // With no encoder information, no request is sent, yet protocolRead stays true.
        // Information that arrives later is therefore only reflected after a collapse and a
        // re-expand.
        if (!HasEncoderInformation)
        {
            return;
        }

        try
        {
            // 透過 client 取得目前通訊協定
            var response = await EvaluationOptionsClient.GetProtocolAsync(ClientID);
            protocol = response;
        }
        catch (Exception ex)
        {
            // The exception is logged and swallowed; protocol stays null, so Communication renders
            // empty.
            logger.Warn($"{ClientID}: Read protocol failed: {ex.Message}");
        }
    }

    /// <summary>
    /// 依展開狀態設定 icon、背景色與按鈕樣式
    /// </summary>
    /// <param name="isExpanded">true 表示卡片展開，false 表示收合</param>
    private void SetExpandedState(bool isExpanded)
    {
        // Expanded shows the up chevron (closeIcon) and collapsed shows the down chevron
        // (openIcon).
        expandIcon = isExpanded ? closeIcon : openIcon;
        expandBackgroundColor = isExpanded ? openBackgroundColor : closeBackgroundColor;
        // The extra icon-only-btn-expanded class is added only when expanded; the page styles keep
        // that variant's background transparent.
        expandButtonCss = isExpanded ? "e-flat icon-only-btn icon-only-btn-expanded" : "e-flat icon-only-btn";
    }

    /// <summary>
    /// 通知外層頁面目前卡片名稱，由外層頁面判斷是否切換展開状态。
    /// </summary>
    private async Task ExpandHandler()
    {
        // Without a parent handler, clicks do nothing, because this component never changes Expand
        // itself.
        if (OnToggleRequested.HasDelegate)
        {
            await OnToggleRequested.InvokeAsync(CardTitle);
        }
    }

    /// <summary>
    /// 收合時點擊標題文字，通知外層頁面切換展開狀態。
    /// </summary>
    private async Task HeaderTitleClick()
    {
        // The title only requests a toggle while collapsed; when expanded, only the chevron button
        // collapses the card. This matches the pointer cursor, which the markup sets only when
        // collapsed.
        if (!Expand)
        {
            await ExpandHandler();
        }
    }

    /// <summary>
    /// 透過 EventNotification 展開 Encoder Information 選單群組並選取 Description 項目。
    /// </summary>
    private void OnEnlargeClick()
    {
        // A blank ClientID sends no notification.
        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            // The group is expanded first and the item selected second, and both messages carry
            // ClientID to identify the machine.
            EventNotification.NotifyOn_ExpandMenuGroup(new PairRecord<string>() { Id = this.ClientID, Data = "Encoder Information", });
            EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string>() { Id = this.ClientID, Data = "Description" });
        }
    }

    /// <summary>
    /// 實作 IDisposable 介面的 Dispose 方法，供 Blazor 元件釋放資源。
    /// </summary>
    public void Dispose()
    {
    }
}
