/*
 * Holds unique names and captions as two sparse ContentMatrix string maps keyed by index.
 */
namespace Syncfusion.Pivot.Engine
{
    internal class HeaderGroup
    {   
        internal ContentMatrix<string> UniqueName { get; set; }
        
        internal ContentMatrix<string> Caption { get; set; }
    }
}
