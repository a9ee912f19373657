// Stand-in: Syncfusion.Blazor.Internal.ReflectionHelper (replaces the vendor's reflection reader),
// written from part 002's calls: new ReflectionHelper() and GetValue(item, propertyName), which the
// multi-column combo box uses to read an item's value and text fields. A dotted name reads a nested
// member; an empty name gives the item itself (primitive items are their own text).
using Syncfusion.Blazor.Data;

namespace Syncfusion.Blazor.Internal
{
    public partial class ReflectionHelper
    {
        /// <summary>The value of <paramref name="propertyName"/> on <paramref name="obj"/>, or null when it has no such member.</summary>
        public object GetValue(object obj, string propertyName)
        {
            return DataUtil.GetObject(propertyName, obj);
        }
    }
}
