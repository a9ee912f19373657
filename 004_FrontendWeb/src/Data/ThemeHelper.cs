/*
 * The component theme a page asks for: a "theme" query value in the page address names it (for
 * example ?theme=fluent2), anything else gives the default theme.
 */
using Syncfusion.Blazor;

namespace Frontend.Web.ThemeHelper;

public static class ThemeHelper
{
    public const Theme DefaultTheme = Theme.Bootstrap5;

    public static Theme GetCurrentTheme(string uri)
    {
        string query = uri.Contains('?') ? uri[(uri.IndexOf('?') + 1)..] : "";
        foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = pair.Split('=', 2);
            if (parts.Length == 2 && parts[0].Equals("theme", StringComparison.OrdinalIgnoreCase)
                && Enum.TryParse(Uri.UnescapeDataString(parts[1]), true, out Theme theme))
                return theme;
        }
        return DefaultTheme;
    }
}
