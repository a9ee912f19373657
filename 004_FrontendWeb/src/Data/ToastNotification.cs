/*
 * Acts as a hub for toast messages. Assigning ToastMsg, ToastDebugMsg or ToastCustomMsg stores the
 * value and raises the matching event for listening components, while ClearAllOpenedToast only
 * forwards a bool to ClearAllToast. The Get methods build preset ToastData objects for callers to
 * assign to ToastMsg.
 */
namespace Frontend.Web.Data;
// Expected warning
#pragma warning disable CS8603 // Possible null reference return.

public class ToastNotification
{
    public bool OutdatedDataToastShown { get; set; } = false;

    private ToastData toastMsg = new ToastData();

    /// <summary>
    /// Starts with a no-op handler, so the event always has at least one handler and raising it
    /// cannot hit a null delegate.
    /// </summary>
    public event EventHandler<Frontend.Web.Data.ToastData> ShowNewToast = (sender, value) => { };
    public ToastData ToastMsg
    {
        get => toastMsg;
        set
        {
            toastMsg = value;
            // Raised on every assignment, even when the same object is assigned again, so
            // subscribers are notified again each time.
            ShowNewToast?.Invoke(this, value);
        }
    }

    public event EventHandler<bool> ClearAllToast = (sender, value) => { };
    public void ClearAllOpenedToast(bool value)
    {
        ClearAllToast?.Invoke(this, value);
    }
    /// <summary>
    /// Each call returns a new object, so a caller may change its fields without affecting later
    /// toasts.
    /// </summary>
    public ToastData GetWorkingNotificationToastData()
    {
        return new ToastData
        {
            Title = "Working",
            Content = "Please wait ...",
            TimeOut = 20000,
            CssClass = "e-toast-info e-toast-title",
            Icon = "e-info toast-icons",
            ShowProgressBar = true,
        };
    }
    public ToastData GetReturnToNcpToastData()
    {
        // TimeOut 0 = sticky; the toast stays until it is closed explicitly.
        return new ToastData
        {
            Title = "Returning to NCP mode",
            Content = "Please wait ...",
            TimeOut = 0,
            CssClass = "e-toast-info e-toast-title",
            Icon = "e-info toast-icons",
        };
    }
    /// <summary>
    /// Title stays null and ShowProgressBar unset, so only the content line, timeout, class and
    /// icon are supplied.
    /// </summary>
    public ToastData GetInformationNotFoundToastData()
    {

        return new ToastData { Content = "The requested information is not available. Please contact Dallerel’s support team.", TimeOut = 10000, CssClass = "e-toast-info", Icon = "e-info toast-icons" };
    }

    private ToastData toastDebugMsg = new ToastData();

    public event EventHandler<Frontend.Web.Data.ToastData> ShowNewDebugToast = (sender, value) => { };
    public ToastData ToastDebugMsg
    {
        get => toastDebugMsg;
        set
        {
            toastDebugMsg = value;
            ShowNewDebugToast?.Invoke(this, value);
        }
    }

    private ToastCustomData toastCustomMsg = new ToastCustomData();

    public event EventHandler<Frontend.Web.Data.ToastCustomData> ShowNewCustomToast = (sender, value) => { };
    public ToastCustomData ToastCustomMsg
    {
        get => toastCustomMsg;
        set
        {
            toastCustomMsg = value;
            ShowNewCustomToast?.Invoke(this, value);
        }
    }
}
