/*
 * Holds one DataSet entry: a type name string and a dynamic value whose runtime type is not fixed.
 */
using System;
using System.Dynamic;

namespace Syncfusion.Pivot.Engine
{
    internal class DataInfo
    {
        /// <summary>
        /// Specifies the data type.
        /// </summary>
        internal string Type { get; set; }

        /// <summary>
        /// Specifies the value.
        /// </summary>
        internal dynamic Value { get; set; }
    }
}
