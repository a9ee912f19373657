/*
 * Reads property values from arbitrary objects by name, turning each property into a cached
 * accessor so reflection runs only on first use. A name containing dots is split into segments and
 * resolved one level at a time, each step feeding its result to the next. Every lookup first
 * checks whether the object is dynamic and, if so, reads it through the dynamic path. Otherwise it
 * finds or creates a PropertyAccessorProvider keyed by the object's full type name, which keeps one
 * accessor per property name. FastReflectionExtension shares one static cache across callers,
 * while each ReflectionHelper owns its own cache, cleared on Dispose, and ReflectionHelper<T> also
 * keeps a single provider for T chosen once in its constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Reflection;
namespace Syncfusion.Pivot.Engine;

/// <summary>
/// Represents a cached property accessors used to access the values often instead of dynamic binder or reflection.
/// </summary>
public static class FastReflectionExtension
{
    /// <summary>
    /// Shared by every static GetValue call; keys are the object's Type.FullName and values hold
    /// that type's per-property accessors.
    /// </summary>
    private static IDictionary<string, IPropertyAccessorProvider> statictypescache = new ConcurrentDictionary<string, IPropertyAccessorProvider>();

    /// <summary>
    /// CreateAccessor method will create a strongly typed a class derived from IPropertyBase based on 
    /// PropertyInfo and return the instance of that class or object.
    /// </summary>
    /// <param name="propertyInfo">PropertyInfo type.</param>
    /// <returns>IPropertyAccessor interface.</returns>
    public static IPropertyAccessor CreateAccessor(PropertyInfo propertyInfo)
    {
        // Builds PropertyAccessor<DeclaringType, PropertyType> at run time so the getter delegate
        // is strongly typed; for a string property declared on a class Order this is
        // PropertyAccessor<Order, string>.
        return (IPropertyAccessor)Activator.CreateInstance(typeof(PropertyAccessor<,>).MakeGenericType(propertyInfo.DeclaringType, propertyInfo.PropertyType), new object[] { propertyInfo });
    }

    /// <summary>
    /// CreateAccessor method will create a strongly typed a class derived from IPropertyBase based on 
    /// PropertyInfo and return the instance of that class or object.
    /// </summary>
    /// <param name="objectType">Object Type.</param>
    /// <param name="propertyName">Property Name.</param>
    /// <returns>IPropertyAccessor interface.</returns>
    public static IPropertyAccessor CreateAccessor(Type objectType, string propertyName)
    {
        PropertyInfo propertyInfo = null;
        if (!string.IsNullOrEmpty(propertyName))
        {
            propertyInfo = objectType.GetProperty(propertyName);
        }

        // Reached for an empty name or a name with no matching public property.
        if (propertyInfo == null)
        {
            // Falls back to an object/object accessor with no PropertyInfo, whose GetValue always
            // returns null.
            return (IPropertyAccessor)Activator.CreateInstance(typeof(PropertyAccessor<,>).MakeGenericType(typeof(object), typeof(object)), new object[] { propertyInfo });
        }
        else
        {
            return CreateAccessor(propertyInfo);
        }
    }

    /// <summary>
    /// GetValue method returns the value for the given PropertyName.
    /// </summary>
    /// <param name="obj">Instance of the object.</param>
    /// <param name="propertyName">Name of the Property.</param>
    /// <param name="reflectComplexProperty">Decides whether to reflect inner object properties.</param>
    /// <returns>Returns the property value.</returns>
    public static object GetValue(object obj, string propertyName, bool reflectComplexProperty = true)
    {
        // A null object or empty name gives null rather than throwing.
        if (string.IsNullOrEmpty(propertyName) || obj == null)
        {
            return null;
        }

        // With reflectComplexProperty false, a dotted name is looked up as one member, so "A.B" is
        // treated as a single property name.
        if (reflectComplexProperty && propertyName.Contains('.', StringComparison.InvariantCulture))
        {
            // Example: "Customer.Address.City" reads Customer, then Address on that result, then
            // City.
            return GetFieldValueForComplexProperty(propertyName, obj, statictypescache);
        }

        return GetFieldValueForDirectProperty(propertyName, obj, statictypescache);
    }

    internal static object GetFieldValueForDirectProperty(string propertyName, object obj, IDictionary<string, IPropertyAccessorProvider> cache)
    {
        // Uses the runtime type, so a value typed as object still finds its real properties.
        Type objectType = obj.GetType();
        if (typeof(IDynamicMetaObjectProvider).IsAssignableFrom(objectType))
        {
            // Dynamic objects have no fixed properties, so they skip the accessor cache entirely.
            return ReflectionExtension.GetValueFromIDynamicMetaObject(obj, propertyName, false);
        }

        IPropertyAccessorProvider cachedAccessor;
        // The first sight of a type name creates an empty provider; the provider then resolves and
        // caches each property on demand.
        if (!cache.TryGetValue(objectType.FullName, out cachedAccessor))
        {
            cachedAccessor = new PropertyAccessorProvider();
            cache[objectType.FullName] = cachedAccessor;
        }

        return cachedAccessor.GetValue(obj, propertyName);
    }

    internal static object GetFieldValueForComplexProperty(string propertyName, object dataObject, IDictionary<string, IPropertyAccessorProvider> cache)
    {
        var complexFieldNames = propertyName.Split('.', StringSplitOptions.None);
        var currentDataObject = dataObject;
        for (var i = 0; i < complexFieldNames.Length; i++)
        {
            // Each segment is resolved on the value produced by the previous one.
            currentDataObject = GetFieldValueForDirectProperty(complexFieldNames[i], currentDataObject, cache);
            // A null anywhere in the chain ends the walk with null, so "Customer.Address.City"
            // yields null when Address is null instead of throwing.
            if (currentDataObject == null)
            {
                return null;
            }
        }

        return currentDataObject;
    }
}

/// <summary>
/// ReflectionHelper is a optimized helper class for invoking dynamic code.
/// </summary>
public class ReflectionHelper : IDisposable
{
    /// <summary>
    /// Per-instance counterpart of the static cache, with the same keying; emptied by Dispose.
    /// </summary>
    internal IDictionary<string, IPropertyAccessorProvider> StaticTypeAccessorCache = new Dictionary<string, IPropertyAccessorProvider>();

    /// <summary>
    /// Invoking property name to get value in the particular object.
    /// </summary>
    /// <param name="obj">The obj parameter is object of any implemented interfaces.</param>
    /// <param name="propertyName">PropertyName is a string type parameter.</param>
    /// <returns>The return type is object.</returns>
    public object GetValue(object obj, string propertyName)
    {
        if (obj == null || string.IsNullOrEmpty(propertyName))
        {
            return null;
        }

        // Same routing as FastReflectionExtension.GetValue with complex paths always enabled, but
        // against this instance's cache.
        if (propertyName.Contains('.', StringComparison.InvariantCulture))
        {
            return FastReflectionExtension.GetFieldValueForComplexProperty(propertyName, obj, StaticTypeAccessorCache);
        }

        return FastReflectionExtension.GetFieldValueForDirectProperty(propertyName, obj, StaticTypeAccessorCache);
    }

    internal string GetKeyValue(object obj, string propertyName)
    {
        if (obj == null)
        {
            return null;
        }

        Type type = obj.GetType();
        if (type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
        {
            type = Nullable.GetUnderlyingType(type);
        }

        // A null object or a null property value both give null rather than an empty string.
        var val = this.GetValue(obj, propertyName);
        if (val == null)
        {
            return null;
        }

        if (val is DateTime)
        {
            // Uses the invariant sortable pattern yyyy-MM-ddTHH:mm:ss, so the key does not depend
            // on the current culture.
            val = ((DateTime)val).ToString("s", CultureInfo.InvariantCulture);
        }

        // Other values use their own ToString, which for numbers follows the current culture.
        return val.ToString();
    }

    /// <summary>
    /// Returns false when a segment cannot be found; a found property whose value is null returns
    /// true with null, so callers can tell a missing member from an empty one.
    /// </summary>
    internal bool TryGetValue(object obj, string propertyName, bool reflectComplexProperty, out object value)
    {
        if (string.IsNullOrEmpty(propertyName) || obj == null)
        {
            value = null;
            return false;
        }

        // Direct lookup happens only when complex reflection is off and the name has no dot. Every
        // other combination goes to the path walk below, where a dotless name is a one-segment
        // path and a dotted name is always split, whatever reflectComplexProperty says.
        if (!reflectComplexProperty && !propertyName.Contains('.', StringComparison.InvariantCulture))
        {
            Type objectType = obj.GetType();
            if (typeof(IDynamicMetaObjectProvider).IsAssignableFrom(objectType))
            {
                ExpandoObject expandoObject = obj as ExpandoObject;
                if (expandoObject != null)
                {
                    // ExpandoObject stores its members in a dictionary, so a key lookup answers
                    // presence directly.
                    return ((IDictionary<string, object>)expandoObject).TryGetValue(propertyName, out value);
                }

                DynamicObject dynamicObject = obj as DynamicObject;
                if (dynamicObject != null)
                {
                    // Other DynamicObject types decide membership in their own TryGetMember
                    // override; the base DynamicObject returns false.
                    return dynamicObject.TryGetMember(
                        new DataMemberBinder(propertyName, false),
                        out value);
                }
            }

            // A dynamic object that is neither an ExpandoObject nor a DynamicObject falls through
            // to the static accessor path.
            IPropertyAccessorProvider cachedAccessor;
            if (!StaticTypeAccessorCache.TryGetValue(objectType.FullName, out cachedAccessor))
            {
                cachedAccessor = new PropertyAccessorProvider();
                StaticTypeAccessorCache.Add(objectType.FullName, cachedAccessor);
            }

            return cachedAccessor.TryGetValue(obj, propertyName, out value);
        }
        else
        {
            // Example: "Order.Customer" calls TryGetValue(obj, "Order", false), then
            // TryGetValue(order, "Customer", false); each call reads its input from value before
            // the out parameter overwrites it.
            var complexFieldNames = propertyName.Split('.', StringSplitOptions.None);
            value = obj;
            for (var i = 0; i < complexFieldNames.Length; i++)
            {
                if (!this.TryGetValue(value, complexFieldNames[i], false, out value))
                {
                    // A missing segment fails the whole path and resets value.
                    value = null;
                    return false;
                }
                else
                {
                    if (value == null)
                    {
                        // A null intermediate ends the walk early but still counts as found.
                        return true;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// SetValue will set the model class property value for the corresponding property name.
    /// </summary>
    /// <param name="obj">obj represents the model class object.</param>
    /// <param name="propertyName">ProperyName represents the model class property.</param>
    /// <param name="value">value will be assigned to the model class property.</param>
    /// <returns>Returns the status of the operation.</returns>
    public bool SetValue(object obj, string propertyName, object value)
    {
        // Writing goes through ReflectionExtension, not through this instance's accessor cache.
        return ReflectionExtension.SetValue(obj, propertyName, value, true, null);
    }

    #region IDisposable Methods
    /// <summary>
    /// Dispose the native resources used in this class.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
    }

    /// <summary>
    /// Dispose the native resources used in this class.
    /// </summary>
    /// <param name="disposing">disposing.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Only the per-instance cache is cleared; the static cache in FastReflectionExtension
            // is untouched.
            StaticTypeAccessorCache.Clear();
        }
    }
    #endregion
}

/// <summary>
/// ReflectionHelper is a optimized helper class for invoking dynamic code.
/// </summary>
/// <typeparam name="T">Type.</typeparam>
public class ReflectionHelper<T> : ReflectionHelper
{
    /// <summary>
    /// ValueAccessor holds the strongly typed property accessor for each property used in report field.
    /// </summary>
    public IPropertyAccessorProvider ValueAccessor;
    /// <summary>
    /// Set when T is object; each call is then resolved by the item's runtime type through the
    /// inherited cache.
    /// </summary>
    private bool isObjectType = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReflectionHelper{T}" /> class.
    /// </summary>
    public ReflectionHelper()
    {
        // Chooses one of three modes once. When T is object, reads use the per-type cache. A
        // dynamic T leaves ValueAccessor null and reads dynamically. Any other T gets a single
        // provider that is reused for every item.
        var isDynmicObject = typeof(IDynamicMetaObjectProvider).IsAssignableFrom(typeof(T));
        if (typeof(T) == typeof(object))
        {
            isObjectType = true;
        }
        else if (!isDynmicObject)
        {
            ValueAccessor = new PropertyAccessorProvider();
        }
    }

    /// <summary>
    /// GetValue method will fetch the field value for the given objects, based on the given property. 
    /// Uses valueAccessor Dictionary to get the cached reflected object, if not fetches the reflected 
    /// object and cache it.
    /// </summary>
    /// <param name="obj">obj represents the object containing the field value.</param>
    /// <param name="propertyName">PropertyName represents the field value column.</param>
    /// <returns>Returns the filed value.</returns>
    public object GetValue(T obj, string propertyName)
    {
        if (obj == null || string.IsNullOrEmpty(propertyName))
        {
            return null;
        }

        // For object-typed helpers even a dotless name goes through the path walker, which treats
        // it as one segment resolved by the runtime type.
        if (isObjectType || propertyName.Contains('.', StringComparison.InvariantCulture))
        {
            return FastReflectionExtension.GetFieldValueForComplexProperty(propertyName, obj, StaticTypeAccessorCache);
        }

        // ValueAccessor is null here only for a dynamic T, or after Dispose.
        if (this.ValueAccessor == null)
        {
            return ReflectionExtension.GetValueFromIDynamicMetaObject(obj, propertyName, false);
        }

        // This provider caches by property name alone, so the accessor built from the first item
        // is reused for all later items.
        return ValueAccessor.GetValue(obj, propertyName);
    }

    /// <summary>
    /// Dispose the native resources used in this class.
    /// </summary>
    /// <param name="disposing">disposing.</param>
    protected override void Dispose(bool disposing)
    {
        // Empties the typed provider's accessors before the base clears the inherited cache.
        if (ValueAccessor != null)
        {
            ValueAccessor.Dispose();
        }

        ValueAccessor = null;

        base.Dispose(disposing);
    }
}

/// <summary>
/// Keeps one accessor per property name, keyed by name only, so the type it serves is fixed by
/// whoever owns the instance.
/// </summary>
internal class PropertyAccessorProvider : IPropertyAccessorProvider, IDisposable
{
    public IDictionary<string, IPropertyAccessor> PropertyAccessors
    {
        get
        {
            return this.propertyAccessor;
        }
    }

    private ConcurrentDictionary<string, IPropertyAccessor> propertyAccessor = new ConcurrentDictionary<string, IPropertyAccessor>();

    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyAccessorProvider" /> class.
    /// </summary>
    public PropertyAccessorProvider()
    {
    }

    /// <summary>
    /// GetValue method returns the value for the given PropertyName.
    /// </summary>
    /// <param name="obj">Instance of the object.</param>
    /// <param name="propertyName">Name of the Property.</param>
    /// <returns>Returns the property value.</returns>
    public object GetValue(object obj, string propertyName)
    {
        IPropertyAccessor propertyAccess;
        // A missing property is cached as a null accessor, so later calls for that name return
        // null without repeating the reflection lookup.
        if (!propertyAccessor.TryGetValue(propertyName, out propertyAccess))
        {
            var prop = obj.GetType().GetProperty(propertyName);
            if (prop != null)
            {
                propertyAccess = FastReflectionExtension.CreateAccessor(prop);
            }

            // If another caller added the same name first, TryAdd keeps that entry, and this call
            // still uses the accessor it built.
            propertyAccessor.TryAdd(propertyName, propertyAccess);
        }

        if (propertyAccess == null)
        {
            return null;
        }

        return propertyAccess.GetValue(obj);
    }

    /// <summary>
    /// GetValue method returns true or value for the given PropertyName.
    /// </summary>
    /// <param name="obj">Instance of the object.</param>
    /// <param name="propertyName">Name of the Property.</param>
    /// <returns>Returns the property value.</returns>
    public bool TryGetValue(object obj, string propertyName, out object value)
    {
        IPropertyAccessor propertyAccess;
        if (!propertyAccessor.TryGetValue(propertyName, out propertyAccess))
        {
            var prop = obj.GetType().GetProperty(propertyName);
            // Unlike GetValue, a missing property here returns false and nothing is cached.
            if (prop == null)
            {
                value = null;
                return false;
            }

            propertyAccess = FastReflectionExtension.CreateAccessor(prop);
            propertyAccessor.TryAdd(propertyName, propertyAccess);
        }

        if (propertyAccess == null)
        {
            value = null;
            return false;
        }

        value = propertyAccess.GetValue(obj);
        return true;
    }

    /// <summary>
    /// SetValue method is used for assigning value to the corresponding object property.
    /// </summary>
    /// <param name="obj">The object to be assigned to.</param>
    /// <param name="value">The value to be assigned.</param>
    /// <param name="propertyName">The property name.</param>
    public void SetValue(object obj, object value, string propertyName)
    {
        IPropertyAccessor propertyAccess;
        if (!propertyAccessor.TryGetValue(propertyName, out propertyAccess))
        {
            propertyAccess = FastReflectionExtension.CreateAccessor(obj.GetType().GetProperty(propertyName));
            propertyAccessor.TryAdd(propertyName, propertyAccess);
        }

        // The accessor builds its setter delegate itself, on its first SetValue.
        propertyAccess.SetValue(obj, value);
    }

    /// <summary>
    /// Clears the propery accessor cache.
    /// </summary>
    public void Dispose()
    {
        // Only empties the cache; the provider stays usable and rebuilds accessors on demand.
        this.propertyAccessor.Clear();
    }
}
