// Stand-in: Syncfusion.Blazor.SfOwningComponentBase (replaces the vendor's base for components that
// belong to a parent component). Same lifecycle and browser members as SfBaseComponent.
namespace Syncfusion.Blazor
{
    public abstract partial class SfOwningComponentBase : SfBaseComponent
    {
    }
}
