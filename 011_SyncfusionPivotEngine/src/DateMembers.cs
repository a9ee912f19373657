/*
 * Pairs formatted display text with its underlying value, and ICloneable.Clone returns a new
 * instance holding both of them.
 */
using System;

namespace Syncfusion.Pivot.Engine
{
    public class DateMembers : ICloneable
    {
        public string FormattedText { get; set; }

        public object ActualText { get; set; }

        public DateMembers(string formattedText = null, object actualText = null)
        {
            FormattedText = formattedText;
            ActualText = actualText;
        }

        /// <summary>
        /// The copy holds the same ActualText object reference, not a duplicate of it.
        /// </summary>
        public virtual object Cloning()
        {
            var clonedMembers = new DateMembers(FormattedText, ActualText);
            return clonedMembers;
        }

        object ICloneable.Clone()
        {
            return Cloning();
        }
    }
}
