/*
 * Wraps one property's getter and setter as strongly typed delegates built with
 * Delegate.CreateDelegate, so each read is a direct delegate call instead of
 * PropertyInfo.GetValue. The getter is created in the constructor and the setter only on the first
 * SetValue. Both take the boxed object and cast it to TObject and TValue. A null PropertyInfo
 * yields an accessor whose reads always return null.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Syncfusion.Pivot.Engine;

/// <summary>
/// This is a internal class. It is for creating a delegates based on the none-static property 
/// info to access the Getter and Setter method faster. Just the same 
/// way we access a property from an object in an IL of compiled code.
/// </summary>
/// <typeparam name="TObject">TObject indicates the type declaring the property.</typeparam>
/// <typeparam name="TValue">TValue indicates the property value.</typeparam>
internal class PropertyAccessor<TObject, TValue> : IPropertyAccessor, IDisposable
{
    private PropertyInfo _propertyInfo;
    private Func<TObject, TValue> _getMethod;
    private Action<TObject, TValue> _setMethod;

    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyAccessor{TObject, TValue}" /> class.
    /// </summary>
    /// <param name="propertyInfo">The property info.</param>
    public PropertyAccessor(PropertyInfo propertyInfo)
    {
        this._propertyInfo = propertyInfo;

        this.Init();
    }

    private void Init()
    {
        if (_propertyInfo == null)
        {
            return;
        }

        // Passing true includes non-public getters; a write-only property leaves _getMethod null,
        // so GetValue returns null.
        var getMethod = this._propertyInfo.GetGetMethod(true);
        if (getMethod != null)
        {
            // Open instance delegate: the target object is passed as the first argument on every
            // call rather than bound now.
            this._getMethod = (Func<TObject, TValue>)Delegate.CreateDelegate(typeof(Func<TObject, TValue>), getMethod);
        }
    }

    private void initSetMethod()
    {
        if (!this._propertyInfo.CanWrite)
        {
            return;
        }

        // Non-public setters are accepted as well.
        var setMethod = this._propertyInfo.GetSetMethod(true);
        if (setMethod != null)
        {
            this._setMethod = (Action<TObject, TValue>)Delegate.CreateDelegate(typeof(Action<TObject, TValue>), setMethod);
        }
    }

    /// <summary>
    /// Gets the Property info.
    /// </summary>
    public PropertyInfo PropertyInfo
    {
        get
        {
            return this._propertyInfo;
        }
    }

    /// <summary>
    /// GetValue method invokes the getter delegate and gets the property value.
    /// </summary>
    /// <param name="source">source</param>
    /// <returns>Returns the object value.</returns>
    public object GetValue(object source)
    {
        if (_getMethod == null)
        {
            return null;
        }

        // source must be a TObject; any other type fails the cast with InvalidCastException.
        return _getMethod((TObject)source);
    }

    /// <summary>
    /// GetKeyValue method invokes the getter delegate and gets the property value as a key string.
    /// </summary>
    /// <param name="obj">Source object value.</param>
    /// <returns>Returns the property value.</returns>
    public string GetKeyValue(object obj)
    {
        Type type = this._propertyInfo.PropertyType;
        // Nullable<DateTime> is unwrapped so it formats the same way as DateTime.
        if (type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
        {
            type = Nullable.GetUnderlyingType(type);
        }

        var val = this.GetValue(obj);
        if (val == null)
        {
            return null;
        }

        if (type.Name == "DateTime")
        {
            // The invariant sortable pattern yyyy-MM-ddTHH:mm:ss keeps the key independent of the
            // current culture.
            val = ((DateTime)val).ToString("s", CultureInfo.InvariantCulture);
        }

        return val.ToString();
    }

    /// <summary>
    /// SetValue method invokes the setter method and sets the property value.
    /// </summary>
    /// <param name="source">source</param>
    /// <param name="value">value</param>
    public void SetValue(object source, object value)
    {
        // Built lazily, so properties that are only ever read never pay for a setter delegate.
        if (_setMethod == null)
        {
            initSetMethod();
        }

        if (_setMethod == null)
        {
            // Reached for read-only properties and for properties with no setter.
            throw new NotSupportedException("Set method is not defined for this property.");
        }

        // No conversion is done: value must already be a TValue, so a boxed int passed for a long
        // property fails the cast.
        _setMethod((TObject)source, (TValue)value);
    }

    /// <summary>
    /// Clears the object resources.
    /// </summary>
    public void Dispose()
    {
        // After Dispose, GetValue returns null.
        _propertyInfo = null;
        _getMethod = null;
        _setMethod = null;
    }
}
