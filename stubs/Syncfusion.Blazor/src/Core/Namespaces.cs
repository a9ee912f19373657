// Stand-in: namespaces that the parts import but take no type from (Syncfusion.Blazor.Core,
// .Internal.Export, .HtmlRenderer, .Infrastructure, .Layouts, .SplitButtons). A namespace exists only with a type in it, so
// each holds one empty marker class.
namespace Syncfusion.Blazor.Core
{
    public static class CoreNamespaceMarker
    {
    }
}

namespace Syncfusion.Blazor.Internal.Export
{
    public static class ExportNamespaceMarker
    {
    }
}

namespace Syncfusion.Blazor.HtmlRenderer
{
    public static class HtmlRendererNamespaceMarker
    {
    }
}

namespace Syncfusion.Blazor.Infrastructure
{
    public static class InfrastructureNamespaceMarker
    {
    }
}

namespace Syncfusion.Blazor.Layouts
{
    public static class LayoutsNamespaceMarker
    {
    }
}

namespace Syncfusion.Blazor.SplitButtons
{
    public static class SplitButtonsNamespaceMarker
    {
    }
}
