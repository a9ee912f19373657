/*
 * Wraps a single string-to-string dictionary of member names. The dictionary is null until
 * assigned, and the type itself applies no include or exclude logic.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Syncfusion.Pivot.Engine
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FilterInfo
    {
        /// <summary>
        /// Allows to include or exclude the member names whose key and value is added into the dictionary.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, string> Member { get; set; }
        
    }
}
