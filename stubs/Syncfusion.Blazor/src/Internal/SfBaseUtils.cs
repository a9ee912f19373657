// Stand-in: Syncfusion.Blazor.Internal.SfBaseUtils (replaces the vendor's component helpers):
// ids, events, two-way binding updates, class lists and browser calls. Browser functions are
// called by name ("sfBlazor.<Component>.<function>"); before the first call of a component's
// functions its plain script wwwroot/scripts/<component, lower case>.js is imported once.
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;

namespace Syncfusion.Blazor.Internal
{
    public static partial class SfBaseUtils
    {
        /// <summary>Where the stand-in scripts are served from (the Razor class library's static assets).</summary>
        public const string ScriptBasePath = "./_content/Syncfusion.Blazor/scripts/";

        private static readonly ConditionalWeakTable<IJSRuntime, ConcurrentDictionary<string, Task>> LoadedScripts = new ConditionalWeakTable<IJSRuntime, ConcurrentDictionary<string, Task>>();

        /// <summary>A unique element id starting with <paramref name="prefix"/>.</summary>
        public static string GenerateID(string prefix = null)
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 12);
            return string.IsNullOrEmpty(prefix) ? "sf-" + id : prefix + "-" + id;
        }

        public static async Task InvokeEvent<T>(EventCallback<T> eventFn, T eventArgs)
        {
            if (eventFn.HasDelegate)
            {
                await eventFn.InvokeAsync(eventArgs).ConfigureAwait(true);
            }
        }

        public static async Task InvokeEvent(EventCallback eventFn, object eventArgs = null)
        {
            if (eventFn.HasDelegate)
            {
                await eventFn.InvokeAsync(eventArgs).ConfigureAwait(true);
            }
        }

        /// <summary>Value equality (the same reference, or Equals).</summary>
        public static new bool Equals(object oldValue, object newValue)
        {
            if (ReferenceEquals(oldValue, newValue))
            {
                return true;
            }
            if (oldValue == null || newValue == null)
            {
                return false;
            }
            return oldValue.Equals(newValue);
        }

        /// <summary>Sets <paramref name="key"/> to <paramref name="value"/> in <paramref name="dictionary"/>.</summary>
        public static Dictionary<string, object> UpdateDictionary(string key, object value, Dictionary<string, object> dictionary)
        {
            dictionary ??= new Dictionary<string, object>();
            dictionary[key] = value;
            return dictionary;
        }

        /// <summary>
        /// Two-way binding: when the value changed, raises <paramref name="eventCallback"/> with it
        /// and, for a form field, tells the EditContext; returns the new value.
        /// </summary>
        public static async Task<T> UpdateProperty<T>(T publicValue, T privateValue, EventCallback<T> eventCallback, EditContext editContext = null, Expression<Func<T>> expression = null)
        {
            if (!Equals(publicValue, privateValue))
            {
                if (eventCallback.HasDelegate)
                {
                    await eventCallback.InvokeAsync(publicValue).ConfigureAwait(true);
                }
                if (editContext != null && expression != null)
                {
                    editContext.NotifyFieldChanged(FieldIdentifier.Create(expression));
                }
            }
            return publicValue;
        }

        /// <summary>Adds a class name to a space-separated class list (once).</summary>
        public static string AddClass(string prevClass, string className)
        {
            prevClass ??= string.Empty;
            if (string.IsNullOrWhiteSpace(className))
            {
                return prevClass;
            }
            var classes = prevClass.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (string name in className.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!classes.Contains(name))
                {
                    classes.Add(name);
                }
            }
            return string.Join(" ", classes);
        }

        /// <summary>Removes class names from a space-separated class list.</summary>
        public static string RemoveClass(string prevClass, string className)
        {
            if (string.IsNullOrEmpty(prevClass) || string.IsNullOrWhiteSpace(className))
            {
                return prevClass ?? string.Empty;
            }
            var remove = className.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return string.Join(" ", prevClass.Split(' ', StringSplitOptions.RemoveEmptyEntries).Where(name => !remove.Contains(name)));
        }

        /// <summary>Calls a browser function; a missing script or function, prerendering or a closed circuit is tolerated.</summary>
        public static async Task InvokeMethod(IJSRuntime jsRuntime, string methodName, params object[] methodParams)
        {
            if (jsRuntime == null)
            {
                return;
            }
            try
            {
                await EnsureScriptAsync(jsRuntime, methodName).ConfigureAwait(true);
                await jsRuntime.InvokeVoidAsync(methodName, methodParams ?? Array.Empty<object>()).ConfigureAwait(true);
            }
            catch (Exception ex) when (IsTolerated(ex))
            {
            }
        }

        /// <summary>Calls a browser function as <see cref="InvokeMethod(IJSRuntime,string,object[])"/> but on a given scheduler's context.</summary>
        public static Task InvokeMethod(IJSRuntime jsRuntime, string methodName, object[] methodParams, TaskScheduler scheduler)
        {
            return InvokeMethod(jsRuntime, methodName, methodParams);
        }

        /// <summary>Calls a browser function and returns its result, or default when it cannot run.</summary>
        public static async Task<T> InvokeMethod<T>(IJSRuntime jsRuntime, string methodName, params object[] methodParams)
        {
            if (jsRuntime == null)
            {
                return default;
            }
            try
            {
                await EnsureScriptAsync(jsRuntime, methodName).ConfigureAwait(true);
                return await jsRuntime.InvokeAsync<T>(methodName, methodParams ?? Array.Empty<object>()).ConfigureAwait(true);
            }
            catch (Exception ex) when (IsTolerated(ex))
            {
                return default;
            }
        }

        /// <summary>
        /// Imports wwwroot/scripts/&lt;name&gt;.js once per circuit, where name is the component
        /// segment of the function name in lower case ("sfBlazor.Toast.show" → toast.js,
        /// "sfExport.print" → sfexport.js). A script that is absent is remembered as absent.
        /// </summary>
        internal static Task EnsureScriptAsync(IJSRuntime jsRuntime, string methodName)
        {
            string[] segments = (methodName ?? string.Empty).Split('.');
            if (segments.Length < 2)
            {
                return Task.CompletedTask;
            }
            string name = (segments[0] == "sfBlazor" && segments.Length > 2 ? segments[1] : segments[0]).ToLowerInvariant();
            var loaded = LoadedScripts.GetValue(jsRuntime, _ => new ConcurrentDictionary<string, Task>());
            return loaded.GetOrAdd(name, key => ImportScriptAsync(jsRuntime, key));
        }

        private static async Task ImportScriptAsync(IJSRuntime jsRuntime, string name)
        {
            try
            {
                await jsRuntime.InvokeAsync<IJSObjectReference>("import", ScriptBasePath + name + ".js").ConfigureAwait(true);
            }
            catch (Exception ex) when (IsTolerated(ex))
            {
            }
        }

        private static bool IsTolerated(Exception ex)
        {
            return ex is JSException || ex is JSDisconnectedException || ex is TaskCanceledException ||
                ex is OperationCanceledException || ex is InvalidOperationException || ex is ObjectDisposedException;
        }

        /// <summary>Writes and reads DateOnly as "yyyy-MM-dd".</summary>
        public class DateOnlyConverter : JsonConverter<DateOnly>
        {
            public override DateOnly Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                return DateOnly.Parse(reader.GetString() ?? string.Empty, System.Globalization.CultureInfo.InvariantCulture);
            }

            public override void Write(Utf8JsonWriter writer, DateOnly value, JsonSerializerOptions options)
            {
                writer.WriteStringValue(value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>Writes and reads TimeOnly as "HH:mm:ss.fff".</summary>
        public class TimeOnlyConverter : JsonConverter<TimeOnly>
        {
            public override TimeOnly Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                return TimeOnly.Parse(reader.GetString() ?? string.Empty, System.Globalization.CultureInfo.InvariantCulture);
            }

            public override void Write(Utf8JsonWriter writer, TimeOnly value, JsonSerializerOptions options)
            {
                writer.WriteStringValue(value.ToString("HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }
}
