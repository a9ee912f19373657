// Stand-in helper (no vendor counterpart is called by the parts): shared code of the stand-in
// widgets — class lists, pass-through attributes and a user's own @onclick next to the widget's.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Internal
{
    internal static class WidgetHelpers
    {
        /// <summary>Joins the non-empty class names.</summary>
        internal static string Classes(params string[] names)
        {
            return string.Join(" ", names.Where(name => !string.IsNullOrWhiteSpace(name)).Select(name => name.Trim()));
        }

        /// <summary>The unmatched attributes without those the widget handles itself.</summary>
        internal static IEnumerable<KeyValuePair<string, object>> Without(IReadOnlyDictionary<string, object> attributes, params string[] names)
        {
            if (attributes == null)
            {
                return Array.Empty<KeyValuePair<string, object>>();
            }
            return attributes.Where(pair => !names.Contains(pair.Key, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>A pass-through attribute value (for example "class" or "style"), or null.</summary>
        internal static string Attribute(IReadOnlyDictionary<string, object> attributes, string name)
        {
            if (attributes == null)
            {
                return null;
            }
            foreach (var pair in attributes)
            {
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value?.ToString();
                }
            }
            return null;
        }

        /// <summary>Invokes a handler the user passed as an attribute (such as @onclick on the widget tag).</summary>
        internal static async Task InvokeAttributeHandler<TArgs>(IReadOnlyDictionary<string, object> attributes, string name, TArgs args)
        {
            if (attributes == null)
            {
                return;
            }
            object handler = null;
            foreach (var pair in attributes)
            {
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    handler = pair.Value;
                }
            }
            switch (handler)
            {
                case EventCallback<TArgs> typed:
                    await typed.InvokeAsync(args).ConfigureAwait(true);
                    break;
                case EventCallback untyped:
                    await untyped.InvokeAsync(args).ConfigureAwait(true);
                    break;
                case Func<TArgs, Task> func:
                    await func(args).ConfigureAwait(true);
                    break;
                case Action<TArgs> action:
                    action(args);
                    break;
                case Func<Task> func0:
                    await func0().ConfigureAwait(true);
                    break;
                case Action action0:
                    action0();
                    break;
                case MulticastDelegate other:
                    var result = other.DynamicInvoke(other.Method.GetParameters().Length == 0 ? Array.Empty<object>() : new object[] { args });
                    if (result is Task task)
                    {
                        await task.ConfigureAwait(true);
                    }
                    break;
            }
        }

        /// <summary>A CSS length from a number ("300" → "300px") or keeps a string as given.</summary>
        internal static string Length(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            return double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _) ? value + "px" : value;
        }
    }

    /// <summary>Renders a component's child tags (settings and item tags) without markup of their own.</summary>
    internal sealed class ChildTags : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }
    }
}
