using Microsoft.AspNetCore.Components;
namespace Syncfusion.Blazor.Ribbon
{
    /// <summary>
    /// Add global usings for Blazor components.
    /// </summary>
    public class _Imports
    {
        /// <summary>
        /// Executes the necessary operations.
        /// </summary>
        protected void Execute()
        {
        }
    }
}
