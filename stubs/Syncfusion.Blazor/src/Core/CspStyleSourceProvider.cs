// Stand-in: Syncfusion.Blazor.CspStyleSourceProvider and Internal.ModuleInitComponent (replace the
// vendor's style/script bootstrap components). The stand-in scripts load on first use and need no
// bootstrap, so both render nothing.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor
{
    public class CspStyleSourceProvider : ComponentBase
    {
    }
}

namespace Syncfusion.Blazor.Internal
{
    public class ModuleInitComponent : ComponentBase
    {
    }
}
