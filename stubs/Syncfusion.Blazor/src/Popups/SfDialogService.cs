// Stand-in: Syncfusion.Blazor.Popups.SfDialogService (replaces the vendor's predefined-dialog
// service). Registered by AddSyncfusionBlazor; the front end injects it but calls nothing on it.
namespace Syncfusion.Blazor.Popups
{
    public partial class SfDialogService
    {
    }
}
