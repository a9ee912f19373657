// Stand-in: Syncfusion.Blazor.Popups OpenEventArgs and the Popups.Internal namespace (replace the
// vendor's), written from what 003 names: the type of the inline assistant's Opened event, and a
// namespace the AI assist view imports.
namespace Syncfusion.Blazor.Popups
{
    /// <summary>Raised after a popup opened.</summary>
    public class OpenEventArgs
    {
        public bool Cancel { get; set; }
    }
}

namespace Syncfusion.Blazor.Popups.Internal
{
    // 003's AI assist view imports this namespace (as DialogCompCommon) and takes no type from it;
    // a namespace exists only with a type in it.
    public static class InteractiveChatPopupsInternalMarker
    {
    }
}
