/*
 * Describes one member with its ordinal, index list, drill and expand state, parent, name, caption
 * and selection, and can produce a copy of itself through ICloneable.
 */
using System;
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    public class Members : ICloneable
    {
        public int Ordinal { get; set; }

        public List<int> Index { get; set; }

        public bool IsDrilled { get; set; }

        public bool IsNodeExpand { get; set; }

        public string Parent { get; set; }

        public string Name { get; set; }

        public string Caption { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// When isClone is true the index argument is ignored and Index stays null; otherwise Index
        /// refers to the very list passed in, not a copy of it.
        /// </summary>
        public Members(int ordinal = 0, List<int> index = null, bool isDrilled = false, bool isNodeExpand = false, string parent = null, string name = null, string caption = null, bool isSelected = false, bool isClone = false)
        {
            Ordinal = ordinal;
            Index = isClone ? null : index;
            IsDrilled = isDrilled;
            IsNodeExpand = isNodeExpand;
            Parent = parent;
            Name = name;
            Caption = caption;
            IsSelected = isSelected;
        }

        /// <summary>
        /// With the default clone=false the copy shares the Index list with this instance, so
        /// changing that list changes both; ICloneable.Clone always takes this path.
        /// </summary>
        public virtual object Cloning(bool clone = false)
        {
            var clonedMembers = new Members(Ordinal, Index, IsDrilled, IsNodeExpand, Parent, Name, Caption, IsSelected, clone);
            return clonedMembers;
        }

        object ICloneable.Clone()
        {
            return Cloning();
        }
    }
}
