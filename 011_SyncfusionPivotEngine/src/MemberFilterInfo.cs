/*
 * Pairs a list of member names with a Filter. Cloning builds a new holder but shares the same list
 * and the same Filter object.
 */
using System;
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    internal class MemberFilterInfo : ICloneable
    {
        internal List<String> MemberItems { get; set; }
        internal Filter FilterItem { get; set; }

        internal MemberFilterInfo(List<String> memberItems = null, Filter filterItem = null)
        {
            MemberItems = memberItems;
            FilterItem = filterItem;
        }

        /// <summary>
        /// Because the copy shares MemberItems, a name added to the clone's list also appears in
        /// the original's list.
        /// </summary>
        internal virtual object Cloning()
        {
            var clonedMembers = new MemberFilterInfo(MemberItems, FilterItem);
            return clonedMembers;
        }

        object ICloneable.Clone()
        {
            return Cloning();
        }
    }
}
