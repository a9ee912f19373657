/*
 * Builds an encoder product page by hand through the render tree instead of markup. On
 * initialization it resolves the client instance id, announces which header buttons to show or
 * hide, and fetches the feature text and the unique-value text for the selected catalog number.
 * Both texts are parsed into lists. The picture and the two descriptions are read from the
 * per-client encoder record each time the page renders. If nothing at all is available, the page
 * shows a not-found toast and keeps its panels hidden. If only the fetched lists are empty, or the
 * configuration forces offline mode, it shows an outdated-data warning, at most once, through the
 * shared toast flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Records;

namespace Frontend.Web.Components.Pages.EncoderInformation
{
    /// <summary>
    /// Uses the nested attribute below, so the component runs in interactive server mode without a
    /// separate render-mode declaration.
    /// </summary>
    [EncoderInformation_Description.InteractiveServerRenderMode]
    public class EncoderInformation_Description : ComponentBase, IDisposable
    {
        [Inject]
        private ConfigService ConfigService { get; set; }

        [Inject]
        EncoderInfoClient EncoderInfoClient { get; set; }
        [Inject]
        ToastNotification ToastNotification { get; set; }
        [Inject]
        EventNotification EventNotification { get; set; }
        [Inject]
        ManagerEncoderInformation ManagerEncoderInformation { get; set; }
        [Inject]
        ClientIdentityProvider ClientIdentityProvider { get; set; }

        /// <summary>
        /// Stays empty until OnInitializedAsync resolves the identity, so HasEncoderInformation and
        /// the public Dispose treat a blank id as "not initialized" and skip any lookup or
        /// notification.
        /// </summary>
        string clientID { get; set; } = "";

        /// <summary>
        /// Stays false through the awaits in OnInitializedAsync, so only the tab title and styles
        /// render at first. It stays false for good when the not-found branch returns early.
        /// </summary>
        bool showData = false;
        /// <summary>
        /// Set by the explicit IDisposable.Dispose. Toast writes check it because the component can
        /// be disposed while an await in OnInitializedAsync is pending.
        /// </summary>
        bool disposed = false;

        IReadOnlyList<string> Features { get; set; } = Array.Empty<string>();
        IReadOnlyList<UniqueValueItem> UniqueValues { get; set; } = Array.Empty<UniqueValueItem>();
        /// <summary>
        /// Split characters shared by both parsers. Line breaks, semicolons and pipes all start a
        /// new entry.
        /// </summary>
        static readonly char[] FeatureSeparators = new[] { '\r', '\n', ';', '|' };
        /// <summary>
        /// Bullet glyphs that each parser turns into line breaks before splitting, so "• A • B"
        /// becomes two entries.
        /// </summary>
        static readonly string[] FeatureBullets = new[] { "•", "●", "·", "✓" };
        /// <summary>
        /// Both parsers return these empty lists when they produce no entries, so the render loops
        /// never see null.
        /// </summary>
        static readonly IReadOnlyList<string> DefaultFeatures = Array.Empty<string>();
        static readonly IReadOnlyList<UniqueValueItem> DefaultUniqueValues = Array.Empty<UniqueValueItem>();
        static readonly IReadOnlyList<SpecificationItem> DefaultSpecItems = Array.Empty<SpecificationItem>();

        /// <summary>
        /// One tile in the unique-values grid. Icon is either a short code, an /images/ path, or
        /// initials built by BuildIcon.
        /// </summary>
        sealed record UniqueValueItem(string Icon, string Label);
        sealed record SpecificationSection(string Title, IReadOnlyList<SpecificationItem> Items);
        sealed record SpecificationItem(string Label, string Value);

        /// <summary>
        /// Supplies RenderMode.InteractiveServer to the class-level attribute above.
        /// </summary>
        private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
        }

        /// <summary>
        /// Raw string literal emitted as markup on every render. It gives two columns, one column
        /// under 960px, a four-column unique-values grid, and a two-column grid under 560px.
        /// </summary>
        const string PageStyles = """
            <style>
                .technical-data-wrapper {
                    width: 100%;
                    height: calc(100vh - 190px);
                    height: calc(100dvh - 190px);
                    max-height: calc(100vh - 190px);
                    max-height: calc(100dvh - 190px);
                    min-height: 0;
                    background: transparent;
                    padding: 8px 2%;
                    box-sizing: border-box;
                    display: grid;
                    grid-template-columns: repeat(2, minmax(0, 1fr));
                    gap: 18px;
                    align-items: stretch;
                    font-family: 'Montserrat', sans-serif;
                    overflow: hidden;
                }

                .technical-overview-card,
                .feature-values-panel {
                    border-radius: 8px;
                    border: 1px solid #d8d9e3;
                    background: #ffffff;
                    box-sizing: border-box;
                    min-width: 0;
                    min-height: 0;
                    scrollbar-gutter: stable;
                }

                .technical-overview-card {
                    display: flex;
                    flex-direction: column;
                    align-items: stretch;
                    padding: 22px 26px 28px;
                    height: 100%;
                    max-height: 100%;
                    overflow-y: auto;
                    overflow-x: hidden;
                }

                .technical-overview-image-wrap {
                    min-height: 245px;
                    width: 100%;
                    display: flex;
                    justify-content: center;
                    align-items: center;
                    margin-bottom: 18px;
                }

                .technical-overview-image {
                    max-width: 100%;
                    max-height: 240px;
                    width: auto;
                    height: auto;
                    object-fit: contain;
                }

                .technical-overview-text {
                    color: #111111;
                    font-family: 'Montserrat', sans-serif;
                    font-size: 16px;
                    line-height: 1.22;
                    font-weight: 400;
                    max-width: 100%;
                }

                .technical-overview-maintext {
                    margin-bottom: 14px;
                    line-height: 1.8;
                }

                .technical-overview-subtext {
                    margin-top: 0;
                    line-height: 1.8;
                }

                .feature-values-panel {
                    padding: 34px 38px 30px;
                    color: #111111;
                    overflow: hidden;
                    height: 100%;
                    max-height: 100%;
                }

                .feature-section {
                    margin-bottom: 36px;
                }

                .feature-values-title {
                    margin: 0 0 16px;
                    color: #111111;
                    font-family: 'Montserrat', sans-serif;
                    font-size: 16px;
                    font-weight: 700;
                    line-height: 1.2;
                    letter-spacing: 0;
                }

                .feature-list {
                    list-style: disc;
                    margin: 0;
                    padding-left: 14px;
                    display: flex;
                    flex-direction: column;
                    gap: 10px;
                }

                .feature-list li {
                    font-family: 'Montserrat', sans-serif;
                    font-size: 16px;
                    font-weight: 400;
                    line-height: 1.28;
                    color: #111111;
                    padding-left: 2px;
                }

                .feature-list li::marker {
                    font-size: 0.55em;
                    color: #111111;
                }

                .unique-values-grid {
                    display: grid;
                    grid-template-columns: repeat(4, minmax(112px, 132px));
                    gap: 18px 26px;
                    justify-content: start;
                    align-items: start;
                }

                .unique-value-item {
                    display: flex;
                    flex-direction: column;
                    align-items: center;
                    text-align: center;
                    min-width: 0;
                }

                .unique-value-icon {
                    width: 110px;
                    height: 110px;
                    border-radius: 999px;
                    border: 2px dotted #111111;
                    color: #0c9ba4;
                    background: #ffffff;
                    display: inline-flex;
                    align-items: center;
                    justify-content: center;
                    font-size: 30px;
                    font-weight: 600;
                    margin-bottom: 8px;
                }

                .unique-value-image-wrap {
                    width: 110px;
                    height: 110px;
                    display: inline-flex;
                    align-items: center;
                    justify-content: center;
                    margin-bottom: 7px;
                }

                .unique-value-image {
                    width: 110px;
                    height: 110px;
                    object-fit: contain;
                }

                .unique-value-label {
                    font-family: 'Montserrat', sans-serif;
                    font-size: 16px;
                    font-weight: 400;
                    line-height: 1.2;
                    color: #111111;
                    overflow-wrap: anywhere;
                }

                @media (max-width: 960px) {
                    .technical-data-wrapper {
                        grid-template-columns: 1fr;
                        overflow-y: auto;
                    }

                    .technical-overview-card {
                        height: auto;
                        max-height: none;
                    }

                    .feature-values-panel {
                        padding: 24px 24px 28px;
                    }

                    .unique-values-grid {
                        grid-template-columns: repeat(4, minmax(112px, 132px));
                    }
                }

                @media (max-width: 560px) {
                    .technical-data-wrapper {
                        padding: 6px;
                        gap: 12px;
                    }

                    .technical-overview-card,
                    .feature-values-panel {
                        padding: 18px;
                    }

                    .unique-values-grid {
                        grid-template-columns: repeat(2, minmax(70px, 1fr));
                    }
                }
            </style>
            """;

        /// <summary>
        /// Opens an element and adds its class, using two sequence numbers: sequence and sequence +
        /// 1. That is why callers advance by 2 after each call. The caller must close the element
        /// itself.
        /// </summary>
        static void OpenWithClass(RenderTreeBuilder builder, int sequence, string elementName, string cssClass)
        {
            builder.OpenElement(sequence, elementName);
            builder.AddAttribute(sequence + 1, "class", cssClass);
        }

        /// <summary>
        /// Sequence numbers are fixed literals, so the diff can match frames between renders. Every
        /// OpenElement or OpenWithClass below has a matching CloseElement, and the nesting follows
        /// the indentation of the calls.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The tab title renders whether or not data is shown.
            builder.OpenComponent<TabTitle>(0);
            builder.CloseComponent();

            if (showData)
            {
                // The wrapper holds two sections: the image and description card, and the features
                // and unique-values panel. The last CloseElement before the styles closes it.
                OpenWithClass(builder, 1, "div", "technical-data-wrapper");

                OpenWithClass(builder, 3, "section", "technical-overview-card");
                OpenWithClass(builder, 5, "div", "technical-overview-image-wrap");
                builder.OpenElement(7, "img");
                // Read through the property, so the source is recomputed from the client's encoder
                // record on each render. An empty string means no image name was stored.
                builder.AddAttribute(8, "src", EncoderImageSrc);
                builder.AddAttribute(9, "alt", "Encoder image");
                builder.AddAttribute(10, "class", "technical-overview-image");
                builder.CloseElement();
                builder.CloseElement();

                OpenWithClass(builder, 11, "div", "technical-overview-text");
                OpenWithClass(builder, 13, "div", "technical-overview-maintext");
                builder.AddContent(15, EncoderDescription1);
                builder.CloseElement();
                OpenWithClass(builder, 16, "div", "technical-overview-subtext");
                builder.AddContent(18, EncoderDescription2);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                OpenWithClass(builder, 19, "section", "feature-values-panel");
                OpenWithClass(builder, 21, "div", "feature-section");
                OpenWithClass(builder, 23, "h3", "feature-values-title");
                builder.AddContent(25, "Features");
                builder.CloseElement();
                OpenWithClass(builder, 26, "ul", "feature-list");
                // Each iteration reuses sequence numbers 28 and 29. With no key set, list items
                // are diffed by position.
                foreach (var feature in Features)
                {
                    builder.OpenElement(28, "li");
                    builder.AddContent(29, feature);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                OpenWithClass(builder, 30, "div", "unique-values-section");
                OpenWithClass(builder, 32, "h3", "feature-values-title");
                builder.AddContent(34, "Unique Values");
                builder.CloseElement();
                OpenWithClass(builder, 35, "div", "unique-values-grid");
                // Each tile shows either an image or a dotted circle with the text icon, followed
                // by the label.
                foreach (var item in UniqueValues)
                {
                    OpenWithClass(builder, 37, "div", "unique-value-item");
                    // Returns false only when no rule in TryGetUniqueValueImageSrc matches. The
                    // else branch then shows item.Icon as text, for example "AB" built from a
                    // label such as "Alpha beta".
                    if (TryGetUniqueValueImageSrc(item, out var uniqueValueImageSrc))
                    {
                        OpenWithClass(builder, 39, "div", "unique-value-image-wrap");
                        builder.OpenElement(41, "img");
                        builder.AddAttribute(42, "src", uniqueValueImageSrc);
                        builder.AddAttribute(43, "alt", item.Label);
                        builder.AddAttribute(44, "class", "unique-value-image");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        OpenWithClass(builder, 45, "div", "unique-value-icon");
                        builder.AddContent(47, item.Icon);
                        builder.CloseElement();
                    }
                    OpenWithClass(builder, 48, "div", "unique-value-label");
                    // Labels that are exactly "15" or "30" are shown as "MTBF 15" or "MTBF 30".
                    builder.AddContent(50, GetUniqueValueDisplayLabel(item));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            // Added outside the showData branch, so the style block is always present, even when
            // nothing else renders.
            builder.AddMarkupContent(51, PageStyles);
        }

        protected override async Task OnInitializedAsync()
        {
            // Clears toasts left open by earlier pages before this page may post its own.
            ToastNotification.ClearAllOpenedToast(true);

            // Must finish before anything else, because every notification and lookup below is
            // keyed by this instance id.
            var identity = await ClientIdentityProvider.GetAsync();
            clientID = identity.InstanceId;

            // Each notification carries this client's id, so only the matching session's controls
            // react. Each also carries a page name as its data.
            EventNotification.NotifyOn_HideSettingButton(new PairRecord<string>() { Id = clientID, Data = "EncoderInformation_Description" });
            EventNotification.NotifyOn_ShowBackButton(new PairRecord<string>() { Id = clientID, Data = "EncoderInformation_TechnicalData" });
            EventNotification.NotifyOn_ShowHomeButton(new PairRecord<string>() { Id = clientID, Data = "EncoderInformation_TechnicalData" });

            // A missing catalog number becomes an empty string before the two backend calls.
            var catalogNumber = HasEncoderInformation ? (ManagerEncoderInformation.Dic[clientID].CatalogNumber ?? "") : "";
            // The two fetches run one after the other. Each raw string is parsed right away into
            // the field that the render loops read.
            var encoderFeatures = await EncoderInfoClient.GetEncoderInfoFeaturesAsync(clientID, catalogNumber);
            Features = ParseFeatures(encoderFeatures);
            var encoderUniqueValues = await EncoderInfoClient.GetEncoderInfoUniqueValuesAsync(clientID, catalogNumber);
            UniqueValues = ParseUniqueValues(encoderUniqueValues);

            // Both raw responses must be exactly empty strings for this branch to run.
            // Whitespace-only responses still parse to empty lists, but they skip the warning
            // logic.
            if (encoderFeatures == "" && encoderUniqueValues == "")
            {
                // All three record-backed values are also empty, so there is nothing to show. The
                // not-found toast is posted and the method returns with showData still false.
                if (EncoderImageSrc == "" && EncoderDescription1 == "" && EncoderDescription2 == "")
                {
                    ShowToast(ToastNotification.GetInformationNotFoundToastData());
                    return;
                }

                // The component may have been disposed during the fetches. In that case no warning
                // is written to the shared toast service.
                if (disposed)
                    return;

                // Sets the shared flag first, so the forced-offline check below does not post the
                // same warning a second time.
                ToastNotification.OutdatedDataToastShown = true;

                ToastNotification.ToastMsg = new ToastData()
                {
                    Title = "Data may be outdated",
                    Content = "Connect to the internet to get the latest updates",
                    TimeOut = 10000,
                    CssClass = "e-toast-warning",
                    Icon = "e-warning toast-icons"
                };
            }

            // Reached both when lists were fetched and when only record data exists. In the second
            // case the panels render with empty lists under the warning.
            showData = true;

            // Loaded after the page is made visible. A forced-offline setting of 1 only adds a
            // warning; it does not change what is shown.
            var config = await ConfigService.LoadAsync();

            // Warns only if no outdated warning was already shown, either by the branch above or
            // earlier through the shared toast service, and only if the component is still alive.
            if (config.ForceOfflineInternetConnection == 1 && !ToastNotification.OutdatedDataToastShown && !disposed)
            {
                ToastNotification.OutdatedDataToastShown = true;

                ToastNotification.ToastMsg = new ToastData()
                {
                    Title = "Data may be outdated",
                    Content = "Connect to the internet to get the latest updates",
                    TimeOut = 10000,
                    CssClass = "e-toast-warning",
                    Icon = "e-warning toast-icons"
                };
            }
        }

        /// <summary>
        /// Guards every access to the per-client record below. With an empty id or no stored
        /// record, the image and description properties return empty strings instead of indexing.
        /// </summary>
        bool HasEncoderInformation => !string.IsNullOrWhiteSpace(clientID) && ManagerEncoderInformation.IsEncoderInformationExist(clientID);

        string EncoderImageSrc
        {
            get
            {
                if (!HasEncoderInformation)
                    return "";

                // Uses the stored image name only when it is non-null and not blank.
                if (ManagerEncoderInformation.Dic[clientID].ImageName is { } img && !string.IsNullOrWhiteSpace(img))
                    return ToWebPath(img);

                return "";
            }
        }

        /// <summary>
        /// Turns a stored file path into a site-relative URL. For example,
        /// "C:\app\wwwroot\images\enc.png" becomes "C:/app/wwwroot/images/enc.png". The text up to
        /// and including "wwwroot/" (any case) is then dropped, giving "/images/enc.png". A path
        /// without wwwroot, such as "images/a.png", only gains a leading slash: "/images/a.png".
        /// </summary>
        static string ToWebPath(string storedPath)
        {
            var normalized = storedPath.Trim().Replace('\\', '/');
            var rootIndex = normalized.IndexOf("wwwroot/", StringComparison.OrdinalIgnoreCase);

            if (rootIndex >= 0)
                normalized = normalized[(rootIndex + "wwwroot/".Length)..];

            return normalized.StartsWith('/') ? normalized : "/" + normalized;
        }

        /// <summary>
        /// Returns the trimmed first description. Null or whitespace-only text gives "", which also
        /// counts toward the not-found check.
        /// </summary>
        string EncoderDescription1 =>
            HasEncoderInformation &&
            ManagerEncoderInformation.Dic[clientID].Description1 is { } description1 &&
            !string.IsNullOrWhiteSpace(description1.Trim())
                ? description1.Trim()
                : "";

        string EncoderDescription2 =>
            HasEncoderInformation &&
            ManagerEncoderInformation.Dic[clientID].Description2 is { } description2 &&
            !string.IsNullOrWhiteSpace(description2.Trim())
                ? description2.Trim()
                : "";

        /// <summary>
        /// Public member that hides the back and home controls for this client. It does nothing
        /// when the id was never resolved.
        /// </summary>
        public void Dispose()
        {
            if (!string.IsNullOrWhiteSpace(clientID))
            {
                EventNotification.NotifyOn_HideBackButton(new PairRecord<string>() { Id = clientID, Data = "EncoderInformation_TechnicalData" });
                EventNotification.NotifyOn_HideHomeButton(new PairRecord<string>() { Id = clientID, Data = "EncoderInformation_TechnicalData" });
            }
        }

        /// <summary>
        /// Explicit interface implementation. It raises the disposed flag that guards the toast
        /// writes and then runs the public Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            disposed = true;
            Dispose();
        }

        /// <summary>
        /// Posts a toast only while the component is alive, since ToastMsg lives on a shared
        /// injected service.
        /// </summary>
        void ShowToast(ToastData toastData)
        {
            if (!disposed)
                ToastNotification.ToastMsg = toastData;
        }

        /// <summary>
        /// Example: "• Fast;-Robust|fast" becomes "\n Fast;-Robust|fast" and splits into "Fast",
        /// "-Robust" and "fast". Leading dashes, asterisks or colons are stripped, giving "Robust".
        /// The case-insensitive Distinct keeps the first spelling, so the result is "Fast",
        /// "Robust". Null, blank or all-separator input returns the shared empty list.
        /// </summary>
        static IReadOnlyList<string> ParseFeatures(string encoderFeatures)
        {
            if (string.IsNullOrWhiteSpace(encoderFeatures))
                return DefaultFeatures;

            var normalizedFeatures = encoderFeatures;

            foreach (var bullet in FeatureBullets)
                normalizedFeatures = normalizedFeatures.Replace(bullet, "\n", StringComparison.Ordinal);

            var features = normalizedFeatures
                .Split(FeatureSeparators, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                .Select(feature => feature.Trim().TrimStart('-', '*', ':'))
                .Where(feature => !string.IsNullOrWhiteSpace(feature))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            return features.Count > 0 ? features : DefaultFeatures;
        }

        static IReadOnlyList<UniqueValueItem> ParseUniqueValues(string encoderUniqueValues)
        {
            if (string.IsNullOrWhiteSpace(encoderUniqueValues))
                return DefaultUniqueValues;

            // Same bullet replacement as in ParseFeatures, so either format of input splits the
            // same way.
            var normalized = encoderUniqueValues
                .Replace("•", "\n", StringComparison.Ordinal)
                .Replace("●", "\n", StringComparison.Ordinal)
                .Replace("·", "\n", StringComparison.Ordinal)
                .Replace("✓", "\n", StringComparison.Ordinal);

            var values = new List<UniqueValueItem>();
            var parts = normalized.Split(FeatureSeparators, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);

            foreach (var part in parts)
            {
                // Leading colons are stripped here, so a colon found below is never at index 0. An
                // equals sign can still be at index 0.
                var cleaned = part.Trim().TrimStart('-', '*', ':');

                if (string.IsNullOrWhiteSpace(cleaned))
                    continue;

                var icon = "";
                var label = cleaned;
                // A colon wins over an equals sign. "HP: High precision" gives icon "HP" and label
                // "High precision", and "RE=Repeatability" gives icon "RE".
                var separatorIndex = cleaned.IndexOf(':');

                if (separatorIndex < 0)
                    separatorIndex = cleaned.IndexOf('=');

                // Needs at least one character before the separator. "=x" therefore falls through
                // to the space-split branch.
                if (separatorIndex > 0)
                {
                    icon = cleaned[..separatorIndex].Trim();
                    label = cleaned[(separatorIndex + 1)..].Trim();
                }
                else
                {
                    // Without a separator, the first word becomes the icon only if it looks like a
                    // code. "LP Low profile" gives icon "LP", while "Hollow shaft" keeps the whole
                    // text as the label.
                    var iconLabelParts = cleaned.Split(' ', 2, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);

                    if (iconLabelParts.Length == 2 && IsLikelyIcon(iconLabelParts[0]))
                    {
                        icon = iconLabelParts[0];
                        label = iconLabelParts[1];
                    }
                }

                // Entries with no icon get initials from the label. For example, "Hollow shaft"
                // gets "HS" and "Durable" gets "DU".
                if (string.IsNullOrWhiteSpace(icon))
                    icon = BuildIcon(label);

                values.Add(new UniqueValueItem(icon, label));
            }

            // Drops entries whose icon and label match earlier ones, ignoring case. Only the first
            // occurrence is kept, in input order.
            var uniqueValues = values
                .GroupBy(item => item.Icon + "|" + item.Label, StringComparer.OrdinalIgnoreCase)
                .Select(group => group.First())
                .ToList();

            return uniqueValues.Count > 0 ? uniqueValues : DefaultUniqueValues;
        }

        /// <summary>
        /// Rules are checked top to bottom and the first match wins. An icon that is already an
        /// /images/ path is used as is. Otherwise a substring of the label (any case) or an exact
        /// icon code picks a fixed image. For example, "High precision, low profile" matches the
        /// low-profile rule first. Any label containing "15", such as "150 mm", matches the MTBF15
        /// rule before "30" is checked. With no match, imageSrc is null and the caller shows the
        /// text icon.
        /// </summary>
        static bool TryGetUniqueValueImageSrc(UniqueValueItem item, out string imageSrc)
        {
            if (item.Icon.StartsWith("/images/", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = item.Icon;
                return true;
            }

            if (item.Label.Contains("low profile", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("LP", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/LowProfile.png";
                return true;
            }

            if (item.Label.Contains("wide mounting", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("WM", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/WideMounting.png";
                return true;
            }

            if (item.Label.Contains("high precision", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("HP", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/HighPrecision.png";
                return true;
            }

            if (item.Label.Contains("contactless", StringComparison.OrdinalIgnoreCase) ||
                item.Label.Contains("contact less", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("CL", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/ContactLess.png";
                return true;
            }

            if (item.Label.Contains("hollow shaft", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("HS", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/HollowShaft.png";
                return true;
            }

            if (item.Label.Contains("repeatability", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("RE", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/Repeatability.png";
                return true;
            }

            if (item.Label.Contains("space tested", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("ST", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/SpaceTested.png";
                return true;
            }

            if (item.Label.Contains("resistance to shock", StringComparison.OrdinalIgnoreCase) ||
                item.Label.Contains("Ressitance to shock", StringComparison.OrdinalIgnoreCase) ||
                item.Label.Contains("shock resistance", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("RS", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/RessitanceToShock.png";
                return true;
            }

            if (item.Label.Contains("lightweight", StringComparison.OrdinalIgnoreCase) ||
                item.Label.Contains("light weight", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("SZ", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("LW", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/LightWeigth.png";
                return true;
            }

            if (item.Label.Contains("scaled precision", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("SP", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/ScaledPrecision.png";
                return true;
            }

            if (item.Label.Contains("Small Size", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("SS", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/SmallSize.png";
                return true;
            }

            if (item.Label.Contains("15", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("MTBF15", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/MTBF15.png";
                return true;
            }

            if (item.Label.Contains("30", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("MTBF30", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/MTBF30.png";
                return true;
            }

            if (item.Label.Contains("durability", StringComparison.OrdinalIgnoreCase) ||
                item.Label.Contains("durable", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("Durability", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("DU", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/Durability.png";
                return true;
            }

            if (item.Label.Contains("extended temp range", StringComparison.OrdinalIgnoreCase) ||
                item.Label.Contains("extended temperature range", StringComparison.OrdinalIgnoreCase) ||
                item.Label.Contains("extendedtemprange", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("ExtendedTempRange", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("ETR", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("EX", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("ET", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/ExtendedTempRange.png";
                return true;
            }

            if (item.Label.Contains("multi turn", StringComparison.OrdinalIgnoreCase) ||
                item.Label.Contains("multiturn", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("MultiTurn", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("MT", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/MultiTurn.png";
                return true;
            }

            if (item.Label.Contains("immunity to magnetic", StringComparison.OrdinalIgnoreCase) ||
                item.Icon.Equals("IM", StringComparison.OrdinalIgnoreCase))
            {
                imageSrc = "/images/ImmunityToMagnetic.png";
                return true;
            }

            imageSrc = null;
            return false;
        }

        /// <summary>
        /// Only exact labels "15" and "30" are expanded. Other labels are returned unchanged.
        /// </summary>
        static string GetUniqueValueDisplayLabel(UniqueValueItem item)
        {
            if (item.Label.Equals("15", StringComparison.OrdinalIgnoreCase))
                return "MTBF 15";

            if (item.Label.Equals("30", StringComparison.OrdinalIgnoreCase))
                return "MTBF 30";

            return item.Label;
        }

        /// <summary>
        /// True for 2 to 4 letters or digits with no lowercase. "ETR" and "A1" qualify, and so does
        /// "15", because digits are unchanged by upper-casing. "Lp" and "MTBF15" do not qualify.
        /// </summary>
        static bool IsLikelyIcon(string value)
        {
            var length = value.Length;
            return length >= 2 && length <= 4 && value.All(char.IsLetterOrDigit) && value.Equals(value.ToUpperInvariant(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Splits the label on spaces. No words gives "?". One word gives its first two characters
        /// upper-cased, so "durable" becomes "DU" and "x" becomes "X". Two or more words give the
        /// first letters of the first two words, so "wide mounting area" becomes "WM".
        /// </summary>
        static string BuildIcon(string label)
        {
            var words = label.Split(' ', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);

            if (words.Length == 0)
                return "?";

            if (words.Length == 1)
            {
                var word = new string(words[0].Take(2).ToArray());
                return word.ToUpperInvariant();
            }

            var c1 = char.ToUpperInvariant(words[0][0]);
            var c2 = char.ToUpperInvariant(words[1][0]);
            // Builds the two-letter result on the stack before copying it into the returned
            // string.
            Span<char> chars = stackalloc char[2] { c1, c2 };

            return new string(chars);
        }
    }
}
