/*
 * Holds connection details (LCID, catalog, cube, request and URL strings), a culture code, and the
 * drill state of one member at a given level of a hierarchy. TotalCollection keeps a list of
 * DrillInfo entries.
 */
namespace Syncfusion.Pivot.Engine
{
    internal class ConnectionInfo
    {
        internal string LCID { get; set; }
        internal string Catalog { get; set; }
        internal string Cube { get; set; }

        internal string Request { get; set; }

        internal string Url { get; set; }
    }

    internal class LocaleInfo
    {
        internal string CultureCode { get; set; }
    }

    internal class DrillInfo
    {
        internal int Level { get; set; }

        internal string UniqueName { get; set; }

        internal string Hierarchy { get; set; }

        internal bool IsDrilled { get; set; }
    }
}
