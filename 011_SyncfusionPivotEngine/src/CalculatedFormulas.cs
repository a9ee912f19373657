/*
 * Stores one formula string together with a type label and an integer index.
 */
using System.ComponentModel;

namespace Syncfusion.Pivot.Engine
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CalculatedFormulas
    {
        public string Type { get; set; }

        public int Index { get; set; }

        public string Formula { get; set; }
    }
}
