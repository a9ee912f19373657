/*
 * Plain settings bags for toasts: ToastData for the standard channels of ToastNotification, and
 * ToastCustomData, which adds position, size and a close-button flag.
 */
namespace Frontend.Web.Data
{
    public class ToastData
    {
        public string? Title { get; set; }
        public string? Content { get; set; }
        public string? CssClass { get; set; }
        /// <summary>
        /// Defaults to 0 when left unset, which ToastNotification treats as a toast that stays
        /// until closed.
        /// </summary>
        public int TimeOut { get; set; }
        public string? Icon { get; set; }
        public bool? ShowProgressBar { get; set; }
    }

    public class ToastCustomData
    {
        public string? Title { get; set; }
        public string? Content { get; set; }
        public string? CssClass { get; set; }
        public int TimeOut { get; set; }
        public string? Icon { get; set; }
        public int PositionX { get; set; }
        public int PositionY { get; set; }
        public string? Width { get; set; }
        public string? Height { get; set; }
        public bool? ShowCloseButton { get; set; }
    }
}
