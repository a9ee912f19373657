// Stand-in: Syncfusion.Blazor.ISyncfusionStringLocalizer and its default localizer (replace the
// vendor's resource-based localizer). With no resources here, the text is made readable from the
// key: "AIAssistView_PreviousResponse" gives "Previous Response".
using System.Resources;
using System.Text;

namespace Syncfusion.Blazor
{
    public interface ISyncfusionStringLocalizer
    {
        ResourceManager ResourceManager { get; }

        string GetText(string key);
    }

    public class SyncfusionStringLocalizer : ISyncfusionStringLocalizer
    {
        public ResourceManager ResourceManager => null;

        public string GetText(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            // The component prefix ("Grid_", "AIAssistView_") is dropped; the rest is split into words.
            int underscore = key.IndexOf('_');
            string name = underscore >= 0 && underscore < key.Length - 1 ? key.Substring(underscore + 1) : key;
            // The spreadsheet's "ChartLeft" and "ChartRight" carry "Chart" only to stay apart from AlignLeft
            // and InsertLeft: their texts are the bare sides, as the chart's legend menu reads them.
            name = name is "ChartLeft" or "ChartRight" ? name.Substring(5) : name;
            var text = new StringBuilder(name.Length + 8);
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '_')
                {
                    AppendSpace(text);
                    continue;
                }
                bool wordStart = i > 0 && char.IsUpper(c) &&
                    (char.IsLower(name[i - 1]) || char.IsDigit(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]) && char.IsUpper(name[i - 1])));
                if (wordStart)
                {
                    AppendSpace(text);
                }
                text.Append(c);
            }
            return text.Length > 0 ? char.ToUpperInvariant(text[0]) + text.ToString(1, text.Length - 1) : key;
        }

        private static void AppendSpace(StringBuilder text)
        {
            if (text.Length > 0 && text[^1] != ' ')
            {
                text.Append(' ');
            }
        }
    }
}
