/*
 * Reads and writes members of dynamic objects (ExpandoObject, DynamicObject or any other dynamic
 * provider) and writes properties of plain objects by name. DataMemberBinder and
 * DataSetMemberBinder name a member for DynamicObject.TryGetMember/TrySetMember and for the
 * language binder of other dynamic providers.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Member access by name on dynamic and plain objects.
    /// </summary>
    public static class ReflectionExtension
    {
        /// <summary>
        /// The named member of a dynamic object, or null when it has none. With ignoreCase an
        /// ExpandoObject key is matched whatever its case.
        /// </summary>
        public static object GetValueFromIDynamicMetaObject(object obj, string propertyName, bool ignoreCase)
        {
            switch (obj)
            {
                case null:
                    return null;
                case IDictionary<string, object> dictionary:
                    if (dictionary.TryGetValue(propertyName, out object value))
                    {
                        return value;
                    }
                    if (ignoreCase)
                    {
                        foreach (KeyValuePair<string, object> item in dictionary)
                        {
                            if (string.Equals(item.Key, propertyName, StringComparison.OrdinalIgnoreCase))
                            {
                                return item.Value;
                            }
                        }
                    }
                    return null;
                case DynamicObject dynamicObject:
                    return dynamicObject.TryGetMember(new DataMemberBinder(propertyName, ignoreCase), out object member) ? member : null;
                default:
                    try
                    {
                        CallSite<Func<CallSite, object, object>> site = CallSite<Func<CallSite, object, object>>.Create(
                            Microsoft.CSharp.RuntimeBinder.Binder.GetMember(CSharpBinderFlags.None, propertyName, typeof(ReflectionExtension), new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null) }));
                        return site.Target(site, obj);
                    }
                    catch (RuntimeBinderException)
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Writes the named member: an ExpandoObject key (added when missing), a DynamicObject
        /// member, or a public property of a plain object, its value converted to the property's
        /// type (or to valueType when given). With ignoreCase a property is matched whatever its
        /// case. Returns whether a member was written.
        /// </summary>
        public static bool SetValue(object obj, string propertyName, object value, bool ignoreCase, Type valueType = null)
        {
            switch (obj)
            {
                case null:
                    return false;
                case IDictionary<string, object> dictionary:
                    dictionary[propertyName] = valueType != null ? DataUtil.ChangeType(value, valueType) : value;
                    return true;
                case DynamicObject dynamicObject:
                    return dynamicObject.TrySetMember(new DataSetMemberBinder(propertyName, ignoreCase), valueType != null ? DataUtil.ChangeType(value, valueType) : value);
                default:
                    BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | (ignoreCase ? BindingFlags.IgnoreCase : BindingFlags.Default);
                    PropertyInfo property = obj.GetType().GetProperty(propertyName, flags);
                    if (property == null || !property.CanWrite)
                    {
                        return false;
                    }
                    property.SetValue(obj, DataUtil.ChangeType(value, valueType ?? property.PropertyType));
                    return true;
            }
        }
    }

    /// <summary>
    /// Names a member to read from a dynamic object.
    /// </summary>
    public class DataMemberBinder : GetMemberBinder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataMemberBinder"/> class.
        /// </summary>
        public DataMemberBinder(string name, bool ignoreCase)
            : base(name, ignoreCase)
        {
        }

        /// <inheritdoc/>
        public override DynamicMetaObject FallbackGetMember(DynamicMetaObject target, DynamicMetaObject errorSuggestion)
        {
            return errorSuggestion ?? new DynamicMetaObject(
                Expression.Throw(Expression.New(typeof(MissingMemberException).GetConstructor(new[] { typeof(string) }), Expression.Constant("No member named " + Name)), typeof(object)),
                BindingRestrictions.GetTypeRestriction(target.Expression, target.LimitType));
        }
    }

    /// <summary>
    /// Names a member to write on a dynamic object.
    /// </summary>
    public class DataSetMemberBinder : SetMemberBinder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSetMemberBinder"/> class.
        /// </summary>
        public DataSetMemberBinder(string name, bool ignoreCase)
            : base(name, ignoreCase)
        {
        }

        /// <inheritdoc/>
        public override DynamicMetaObject FallbackSetMember(DynamicMetaObject target, DynamicMetaObject value, DynamicMetaObject errorSuggestion)
        {
            return errorSuggestion ?? new DynamicMetaObject(
                Expression.Throw(Expression.New(typeof(MissingMemberException).GetConstructor(new[] { typeof(string) }), Expression.Constant("No member named " + Name)), typeof(object)),
                BindingRestrictions.GetTypeRestriction(target.Expression, target.LimitType));
        }
    }
}
