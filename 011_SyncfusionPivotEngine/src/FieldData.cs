/*
 * Gathers the inputs for one field action in a single object: the action name, data source
 * settings, drill details, field lists, and XML results such as a hierarchy document and measure
 * group nodes. Measures is typed object, so it can hold any value.
 */
using System.Collections.Generic;
using System.Xml;
using System.Data.Common;

namespace Syncfusion.Pivot.Engine
{
    internal class FieldData
    {
        internal string Action { get; set; }

        internal DataOptions DataSourceSettings { get; set; }
        
        internal DrilledItem DrillInfo { get; set; }
        
        internal string FieldName { get; set; }
        
        internal List<Field> Hierarchy { get; set; }
        
        internal XmlDocument HierarchySuccess { get; set; }
        
        internal bool LoadLevelMembers { get; set; }
        
        internal object Measures { get; set; }
        
        internal XmlNodeList MeasuresGroups { get; set; }
        
        internal List<Field> ReportElement { get; set; }
    }
}
