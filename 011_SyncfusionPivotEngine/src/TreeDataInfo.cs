/*
 * Holds one node of the tree that FilterDialogInfo.TreeData lists: the Id and Pid strings, the
 * name and caption, the selection, expand and child flags, an icon class, and the raw member value
 * in ActualText.
 */
using System.Dynamic;


namespace Syncfusion.Pivot.Engine
{
    public class TreeDataInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool IsSelected { get; set; }

        public string Pid { get; set; }

        public object HtmlAttributes { get; set; }


        public string Caption { get; set; }

        public bool HasChildren { get; set; }

        public string Tag { get; set; }

        public object ActualText { get; set; }

        public bool Expanded { get; set; }

        public string IconCss { get; set; }
    }
}
