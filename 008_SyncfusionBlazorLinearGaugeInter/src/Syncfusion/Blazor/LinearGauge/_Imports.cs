/*
 * Declares an empty class whose Execute method does nothing.
 */
#pragma warning disable
namespace Syncfusion.Blazor.LinearGauge
{
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
#pragma warning restore
