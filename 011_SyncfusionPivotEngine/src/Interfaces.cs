namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Reads and writes one property of an object through a compiled delegate.
    /// </summary>
    public interface IPropertyAccessor
    {
        /// <summary>
        /// Returns the property's value on the given object.
        /// </summary>
        object GetValue(object source);

        /// <summary>
        /// Assigns the property's value on the given object.
        /// </summary>
        void SetValue(object source, object value);
    }

    /// <summary>
    /// Keeps the property accessors of one type, by property name.
    /// </summary>
    public interface IPropertyAccessorProvider
    {
        /// <summary>
        /// Returns the named property's value, or null when the type has no such property.
        /// </summary>
        object GetValue(object obj, string propertyName);

        /// <summary>
        /// Reads the named property's value; false when the type has no such property.
        /// </summary>
        bool TryGetValue(object obj, string propertyName, out object value);

        /// <summary>
        /// Assigns the named property's value.
        /// </summary>
        void SetValue(object obj, object value, string propertyName);

        /// <summary>
        /// Clears the cached accessors.
        /// </summary>
        void Dispose();
    }
}
