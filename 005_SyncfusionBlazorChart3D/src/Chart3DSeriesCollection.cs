using Syncfusion.Blazor.Chart3D.Internal;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Chart3D
{
    /// <summary>
    /// Chart3DSeriesCollection holds the configuration of series
    /// </summary>
    public class Chart3DSeriesCollection : Chart3DSubComponent
    {
    }
}
