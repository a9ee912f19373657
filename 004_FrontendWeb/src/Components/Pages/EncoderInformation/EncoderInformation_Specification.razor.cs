/*
 * Builds an encoder specification page as a server-interactive Blazor component whose markup is
 * written directly in BuildRenderTree. On initialization it resolves the client's instance id and
 * raises navigation-button events. It then reads the protocol and fetches general, mechanical,
 * electrical and environmental text for the catalog number, turning each text into label/value
 * rows with ParseSpecItems. The header values are read from ManagerEncoderInformation on every
 * render and fall back to fixed strings when nothing is stored for the client. GeneralItems and
 * SpecSections change only after their fetches finish, and toasts go through the shared
 * ToastNotification only while the disposed flag is unset.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NLog;
using Shared.Enums;
using Syncfusion.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Frontend.Web.Components.Pages.EncoderInformation
{
    /// <summary>
    /// Applies the nested attribute declared below, whose Mode override always returns
    /// InteractiveServer, so the page renders with server interactivity.
    /// </summary>
    [EncoderInformation_Specification.InteractiveServerRenderMode]
    public class EncoderInformation_Specification : ComponentBase, IDisposable
    {
        // ────────────────────────────────────────────────
        // Inner records
        // ────────────────────────────────────────────────

        private sealed record SpecificationSection(string Title, IReadOnlyList<SpecificationItem> Items);

        /// <summary>
        /// One row on a card, with Label shown small above Value; both are written with AddContent,
        /// so any markup in them is encoded as text rather than rendered.
        /// </summary>
        private sealed record SpecificationItem(string Label, string Value);

        private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
        }

        // ────────────────────────────────────────────────
        // Static data (reusable lists)
        // ────────────────────────────────────────────────

        private static readonly char[] GeneralSeparators = ['\r', '\n', ';', '|'];
        /// <summary>
        /// Fallback rows for the mechanical card, used by SpecSections before loading and returned
        /// by ParseSpecItems when the fetched text gives no rows. As declared, these lists hold no
        /// rows, so a card that falls back to one shows only its title.
        /// </summary>
        private static readonly IReadOnlyList<SpecificationItem> MechanicalSpecItems =
        [
        ];

        /// <summary>
        /// Fallback rows for the electrical card, used in the same way as the mechanical ones.
        /// </summary>
        private static readonly IReadOnlyList<SpecificationItem> ElectricalSpecItems =
        [
        ];
        /// <summary>
        /// Fallback rows for the environmental card, used in the same way as the mechanical ones.
        /// </summary>
        private static readonly IReadOnlyList<SpecificationItem> EnvironmentalSpecItems =
        [
        ];

        private static readonly IReadOnlyList<SpecificationItem> DefaultSpecItems =
        [
        ];
        
        /// <summary>
        /// Fallback for the General card when the general text is blank or parses to nothing.
        /// </summary>
        private static readonly IReadOnlyList<SpecificationItem> DefaultGeneralItems =
        [
           
        ];

        /// <summary>
        /// Emitted as raw markup at the end of every render. The card grid has four columns, drops
        /// to two at 1460px and below, and to one at 960px and below, where card bodies scroll past
        /// half the viewport height.
        /// </summary>
        private const string PageStyle = """
            <style>
                .technical-data-wrapper {
                    width: 100%;
                    min-height: 100%;
                    height: 100%;
                    background: transparent;
                    padding: 8px 2%;
                    box-sizing: border-box;
                    display: flex;
                    flex-direction: column;
                    min-height: 0;
                }

                .technical-overview-card {
                    flex: 0 0 auto;
                    display: flex;
                    flex-direction: column;
                    align-items: flex-start;
                    gap: 6px;
                    border-radius: 12px;
                    border: 1px solid #d4d4de;
                    background: #FFFFFF;
                    padding: 12px 18px;
                    margin-bottom: 14px;
                    min-height: 130px;
                }

                .technical-overview-card .technical-item {
                    width: 100%;
                    margin-bottom: 0;
                }

                .technical-overview-card .technical-item-label {
                    margin-top: 0;
                }

                .technical-overview-image-wrap {
                    width: 220px;
                    min-width: 220px;
                    display: flex;
                    justify-content: center;
                    align-items: center;
                }

                .technical-overview-image {
                    max-width: 210px;
                    max-height: 165px;
                    width: auto;
                    height: auto;
                    object-fit: contain;
                }

                .technical-overview-text {
                    color: #232323;
                    font-size: 16px;
                    line-height: 1.15;
                    font-family: 'Montserrat';
                    font-weight: 400;
                    max-width: 760px;
                }

                .technical-overview-maintext {
                    margin-bottom: 10px;
                }

                .technical-overview-subtext {
                    margin-top: 6px;
                }

                .technical-data-page {
                    flex: 1 1 auto;
                    min-height: 0;
                    display: grid;
                    grid-template-columns: repeat(4, minmax(280px, 1fr));
                    gap: 14px;
                    width: 100%;
                }

                .technical-card {
                    border-radius: 12px;
                    border: 1px solid #d4d4de;
                    background: #FFFFFF;
                    padding: 14px 16px 16px;
                    display: grid;
                    grid-template-rows: auto minmax(0, 1fr);
                    min-height: 0;
                    height: 100%;
                    overflow: hidden;
                }

                .technical-card-general {
                    align-self: start;
                }

                .technical-card .technical-card-body-scroll {
                    min-height: 0;
                    max-height: clamp(220px, 52vh, 720px);
                    overflow-y: auto;
                    overflow-x: hidden;
                    padding-right: 4px;
                }

                .technical-card-title {
                    margin: 0 0 10px;
                    color: #232323;
                    font-size: 18px;
                    font-family: 'Montserrat';
                    font-weight: 700;
                    line-height: 1.15;
                }

                .technical-item {
                    margin-bottom: 10px;
                }

                .technical-item:last-child {
                    margin-bottom: 0;
                }

                .technical-item-label {
                    color: #9f9cb7;
                    font-size: 12px;
                    font-family: 'Montserrat';
                    font-weight: 500;
                    line-height: 1.2;
                    margin-bottom: 2px;
                    margin-top: 20px;
                }

                .technical-item-value {
                    color: #222;
                    font-size: 16px;
                    font-family: 'Montserrat';
                    font-weight: 500;
                    line-height: 1.2;
                }

                @media (max-width: 1460px) {
                    .technical-data-page {
                        grid-template-columns: repeat(2, minmax(280px, 1fr));
                    }

                    .technical-overview-text {
                        font-size: 15px;
                        max-width: 100%;
                    }

                }

                @media (max-width: 960px) {
                    .technical-overview-card {
                        flex-direction: column;
                        align-items: flex-start;
                    }

                    .technical-overview-image-wrap {
                        width: 180px;
                        min-width: 180px;
                    }

                    .technical-data-page {
                        grid-template-columns: 1fr;
                    }

                    .technical-card .technical-card-body-scroll {
                        max-height: 50dvh;
                    }
                }
            </style>
            """;
        
        [Inject]
        private ConfigService ConfigService { get; set; } = null!;
        
        /// <summary>
        /// Shared toast state: assigning ToastMsg is how this page raises a toast, and
        /// OutdatedDataToastShown keeps the outdated-data warning from repeating while it stays
        /// true.
        /// </summary>
        [Inject]
        private ToastNotification ToastNotification { get; set; } = null!;

        /// <summary>
        /// Supplies the four specification texts, each requested by clientID and catalog number.
        /// </summary>
        [Inject]
        private Clients.EncoderInfoClient EncoderInfoClient { get; set; } = null!;
        
        /// <summary>
        /// Receives button-visibility events, each tagged with clientID.
        /// </summary>
        [Inject]
        private EventNotification EventNotification { get; set; } = null!;

        /// <summary>
        /// Holds per-client encoder data reached through Dic[clientID]; the header properties read
        /// it on every render.
        /// </summary>
        [Inject]
        private ManagerEncoderInformation ManagerEncoderInformation { get; set; } = null!;
        
        /// <summary>
        /// Used only by ReadProtocol, which catches and logs its exceptions.
        /// </summary>
        [Inject]
        private Clients.EvaluationOptionsClient EvaluationOptionsClient { get; set; } = null!;

        /// <summary>
        /// Provides InstanceId, the key for every lookup and event on this page.
        /// </summary>
        [Inject]
        private ClientIdentityProvider ClientIdentityProvider { get; set; } = null!;

        /// <summary>
        /// Used only for the warning logged when reading the protocol fails.
        /// </summary>
        private NLog.Logger logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Stays null until ReadProtocol succeeds; while it is null, Communication renders as an
        /// empty string.
        /// </summary>
        private Shared.Enums.ProtocolType? protocol = null;
        
        /// <summary>
        /// Set by the IDisposable implementation; it blocks toasts raised after disposal.
        /// </summary>
        bool disposed = false;
        
        /// <summary>
        /// Empty until OnInitializedAsync resolves it, so any render before then falls back through
        /// HasEncoderInformation.
        /// </summary>
        private string clientID { get; set; } = "";
        
        /// <summary>
        /// Starts empty, so the General card renders without rows until the general text has been
        /// parsed.
        /// </summary>
        private IReadOnlyList<SpecificationItem> GeneralItems { get; set; } = [];
        
        /// <summary>
        /// Starts with the static fallback lists and is replaced as a whole only when all three
        /// texts are non-empty.
        /// </summary>
        private IReadOnlyList<SpecificationSection> SpecSections { get; set; } =
        [
            new("Mechanical", MechanicalSpecItems),
            new("Electrical", ElectricalSpecItems),
            new("Environmental", EnvironmentalSpecItems)
        ];

        // ────────────────────────────────────────────────
        // Layout
        // ────────────────────────────────────────────────

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The tab title component takes sequence 0 ahead of the page body.
            builder.OpenComponent<Common.TabTitle>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "technical-data-wrapper");

            // Overview card
            builder.OpenElement(3, "section");
            builder.AddAttribute(4, "class", "technical-overview-card");
            // Each AddItem call opens its own region at the given sequence (5 to 9 here), so the
            // numbers used inside AddItem restart at 0 without colliding with these.
            AddItem(builder, 5, "Catalog Number", CatalogNumber);
            AddItem(builder, 6, "Resolution", Resolution);
            AddItem(builder, 7, "Serial Number", SerialNumber);
            AddItem(builder, 8, "FW", FirmwareVersion);
            AddItem(builder, 9, "Communication", Communication);
            builder.CloseElement();

            // Grid container for the General card and the specification cards; its column count
            // comes from PageStyle.
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "technical-data-page");

            // General card
            builder.OpenElement(12, "section");
            // The extra class sets align-self to start, so the General card keeps its own height
            // instead of stretching to its grid row.
            builder.AddAttribute(13, "class", "technical-card technical-card-general");
            builder.AddMarkupContent(14, "<h3 class=\"technical-card-title\">General</h3>");
            // AddItemList wraps the rows in a scrolling div inside a region at sequence 15.
            AddItemList(builder, 15, GeneralItems);
            builder.CloseElement();

            // Specification cards
            foreach (SpecificationSection section in SpecSections)
            {
                // Every section reuses sequences 16 to 21. Because these come from one place in
                // code, the diff matches cards by their order in SpecSections.
                builder.OpenElement(16, "section");
                builder.AddAttribute(17, "class", "technical-card");
                builder.OpenElement(18, "h3");
                builder.AddAttribute(19, "class", "technical-card-title");
                builder.AddContent(20, section.Title);
                builder.CloseElement();
                AddItemList(builder, 21, section.Items);
                builder.CloseElement();
            }

            // Closes the grid first, then the outer wrapper opened at sequence 1.
            builder.CloseElement();
            builder.CloseElement();

            // The style block follows the wrapper, so it is part of every render of this
            // component.
            builder.AddMarkupContent(22, PageStyle);
        }

        /// <summary>
        /// Renders a scrolling list of rows inside one region, so each call can pass a single outer
        /// sequence number. Rows inside the loop all use sequence 2 and are matched by position; an
        /// empty list yields an empty scrolling div.
        /// </summary>
        private static void AddItemList(RenderTreeBuilder builder, int sequence, IReadOnlyList<SpecificationItem> items)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "technical-card-body-scroll");
            foreach (SpecificationItem item in items)
                AddItem(builder, 2, item.Label, item.Value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one label/value pair as nested divs inside a region. The region lets callers
        /// reuse it from loops and from several fixed sequence slots.
        /// </summary>
        private static void AddItem(RenderTreeBuilder builder, int sequence, string label, string value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "technical-item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "technical-item-label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "technical-item-value");
            builder.AddContent(7, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Runs the load steps in order: identity, navigation events, protocol, general text, then
        /// the other three texts, and finally the offline check. An early return on missing section
        /// data skips both the SpecSections update and the outdated-data warning.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            ToastNotification.ClearAllOpenedToast(true);

            // Must come first, because every event, lookup and fetch below is keyed by clientID.
            clientID = (await ClientIdentityProvider.GetAsync()).InstanceId;
            // Sends the page name as Data for the hidden setting button and the back button, so the
            // Description page's hide does not reach this back button; the home event carries the
            // tag "EncoderInformation_TechnicalData". Dispose sends both tags again to hide them.
            EventNotification.NotifyOn_HideSettingButton(new() { Id = clientID, Data = nameof(EncoderInformation_Specification) });
            EventNotification.NotifyOn_ShowBackButton(new() { Id = clientID, Data = nameof(EncoderInformation_Specification) });
            EventNotification.NotifyOn_ShowHomeButton(new() { Id = clientID, Data = "EncoderInformation_TechnicalData" });

            // A null catalog number is sent to the backend as an empty string rather than as null.
            string catalogNumber = HasEncoderInformation ? ManagerEncoderInformation.Dic[clientID].CatalogNumber ?? "" : "";
            // Awaited before any fetch, so Communication has its value by the time the data
            // renders; failures are only logged.
            await ReadProtocol();
            string encoderGeneral = await EncoderInfoClient.GetEncoderInfoGeneralAsync(clientID, catalogNumber);

            // Assigned before the other fetches, so the General card keeps its parsed rows even if
            // the early return below happens.
            GeneralItems = ParseSpecItems(encoderGeneral, DefaultGeneralItems);

            // The three fetches run one after another, not in parallel.
            string encoderMechanical = await EncoderInfoClient.GetEncoderInfoMechanicalAsync(clientID, catalogNumber);
            string encoderElectrical = await EncoderInfoClient.GetEncoderInfoElectricalAsync(clientID, catalogNumber);
            string encoderEnvironmental = await EncoderInfoClient.GetEncoderInfoEnvironmentalAsync(clientID, catalogNumber);

            // Only an exact empty string counts as missing here; whitespace-only text passes this
            // check and then gets the fallback list inside ParseSpecItems.
            if (encoderMechanical == "" || encoderElectrical == "" || encoderEnvironmental == "")
            {
                ShowToast(ToastNotification.GetInformationNotFoundToastData());
                return;
            }

            // A new list replaces the old one, so the next render builds the cards from the parsed
            // rows.
            SpecSections =
            [
                new("Mechanical", ParseSpecItems(encoderMechanical, MechanicalSpecItems)),
                new("Electrical", ParseSpecItems(encoderElectrical, ElectricalSpecItems)),
                new("Environmental", ParseSpecItems(encoderEnvironmental, EnvironmentalSpecItems))
            ];
            
            var config = await ConfigService.LoadAsync();
            // The warning is shown only when ForceOfflineInternetConnection equals 1.
            if (config.ForceOfflineInternetConnection == 1)
            {
                // The flag is stored on the shared ToastNotification, so once set it suppresses
                // this warning on later loads too; the disposed check mirrors ShowToast.
                if( !ToastNotification.OutdatedDataToastShown && !disposed)
                {
                    ToastNotification.OutdatedDataToastShown = true;
                    // The warning stays for 10000 milliseconds and uses the warning CSS classes.
                    ToastNotification.ToastMsg = new()
                    {
                        Title = "Data may be outdated",
                        Content = "Connect to the internet to get the latest updates",
                        TimeOut = 10000,
                        CssClass = "e-toast-warning",
                        Icon = "e-warning toast-icons",
                    };
                }
            }
        }

        /// <summary>
        /// Guards every Dic[clientID] lookup in the properties below; it is false before clientID
        /// is set.
        /// </summary>
        private bool HasEncoderInformation =>
            !string.IsNullOrWhiteSpace(clientID) && ManagerEncoderInformation.IsEncoderInformationExist(clientID!);

        /// <summary>
        /// Returns the stored catalog number when present and non-blank, otherwise the fixed
        /// default string; Resolution, SerialNumber and FirmwareVersion follow the same pattern.
        /// </summary>
        private string CatalogNumber =>
            HasEncoderInformation && !string.IsNullOrWhiteSpace(ManagerEncoderInformation.Dic[clientID!].CatalogNumber)
                ? ManagerEncoderInformation.Dic[clientID!].CatalogNumber!
                : "VLX-100-XXX-XXX-EVL";
        private string Resolution =>
            HasEncoderInformation && !string.IsNullOrWhiteSpace(ManagerEncoderInformation.Dic[clientID!].Resolution)
                ? ManagerEncoderInformation.Dic[clientID!].Resolution!
                : "262144 CPR (18 bit)";

        private string SerialNumber =>
            HasEncoderInformation && !string.IsNullOrWhiteSpace(ManagerEncoderInformation.Dic[clientID!].SerialNumber)
                ? ManagerEncoderInformation.Dic[clientID!].SerialNumber!
                : "250800589";
            
        private string FirmwareVersion =>
            HasEncoderInformation && !string.IsNullOrWhiteSpace(ManagerEncoderInformation.Dic[clientID!].FW_Version)
                ? ManagerEncoderInformation.Dic[clientID!].FW_Version!
                : "5.5.0";

        /// <summary>
        /// Yields the enum name of the read protocol, or an empty string when no protocol was read.
        /// </summary>
        private string Communication => protocol switch
        {
            ProtocolType.SSi => ProtocolType.SSi.ToString(),
            _ => protocol?.ToString() ?? string.Empty
        };

        /// <summary>
        /// Leaves protocol null when no encoder information exists for the client, or when the
        /// request throws.
        /// </summary>
        private async Task ReadProtocol()
        {
            if (!HasEncoderInformation)
                return;

            try
            {
                // The local variable shadows the field, so the assignment uses this.protocol to
                // store into the field.
                var protocol = await EvaluationOptionsClient.GetProtocolAsync(clientID);
                this.protocol = protocol;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, as a warning, and the page carries on
                // without a protocol.
                logger.Warn($"{clientID}: Read protocol failed: {ex.Message}");
            }
        }
        
        /// <summary>
        /// Converts the stored image path with ToWebPath, or uses the fixed default path when no
        /// image name is stored.
        /// </summary>
        private string EncoderImageSrc =>
            HasEncoderInformation && !string.IsNullOrWhiteSpace(ManagerEncoderInformation.Dic[clientID!].ImageName)
                ? ToWebPath(ManagerEncoderInformation.Dic[clientID!].ImageName!)
                : "/encoders-lib/VLP/VLP-100/VLP-100.webp";

        /// <summary>
        /// Turns a stored file path into a root-relative web path. For example,
        /// "C:\app\wwwroot\img\a.webp" becomes "C:/app/wwwroot/img/a.webp", is cut after "wwwroot/"
        /// to "img/a.webp", and is returned as "/img/a.webp".
        /// </summary>
        private static string ToWebPath(string storedPath)
        {
            // Normalize and strip "…wwwroot/" segment if present
            string normalized = storedPath.Trim().Replace('\\', '/');
            // The match ignores case and uses the first occurrence of "wwwroot/", so a path
            // containing it twice keeps the second one.
            int wwwRoot = normalized.IndexOf("wwwroot/", StringComparison.OrdinalIgnoreCase);
            if (wwwRoot >= 0)
                normalized = normalized[(wwwRoot + "wwwroot/".Length)..];
            // Paths without a wwwroot segment are still made root-relative, so "img/a.png" becomes
            // "/img/a.png".
            if (!normalized.StartsWith('/'))
                normalized = "/" + normalized;
            return normalized;
        }
            
        /// <summary>
        /// The stored text is trimmed; when nothing is stored, an empty string is returned.
        /// EncoderDescription2 works the same way.
        /// </summary>
        private string EncoderDescription1 =>
            HasEncoderInformation && !string.IsNullOrWhiteSpace(ManagerEncoderInformation.Dic[clientID!].Description1)
                ? ManagerEncoderInformation.Dic[clientID!].Description1!.Trim()
                : "";
            
        private string EncoderDescription2 =>
            HasEncoderInformation && !string.IsNullOrWhiteSpace(ManagerEncoderInformation.Dic[clientID!].Description2)
                ? ManagerEncoderInformation.Dic[clientID!].Description2!.Trim()
                : "";
        
        // ────────────────────────────────────────────────
        // Helper methods
        // ────────────────────────────────────────────────
        public void Dispose()
        {
            // Sends hide events for the back and home buttons with the same Data tag used when
            // showing them, and does nothing if clientID was never resolved.
            if (!string.IsNullOrWhiteSpace(clientID))
            {
                EventNotification.NotifyOn_HideBackButton(new() { Id = clientID, Data = nameof(EncoderInformation_Specification) });
                EventNotification.NotifyOn_HideHomeButton(new() { Id = clientID, Data = "EncoderInformation_TechnicalData" });
            }
        }

        void IDisposable.Dispose()
        {
            // This runs when the component is disposed through IDisposable; it sets the flag read
            // by ShowToast and the outdated-data check, then hides the back and home buttons.
            disposed = true;
            Dispose();
        }

        private void ShowToast(ToastData toastData)
        {
            // A toast requested after disposal is dropped rather than assigned.
            if (!disposed)
                ToastNotification.ToastMsg = toastData;
        }
        
        /// <summary>
        /// Parses free text into label/value rows. For example, "Shaft•10 mm;Weight|50 g" becomes
        /// "Shaft\n10 mm;Weight|50 g", splits into Shaft, 10 mm, Weight, 50 g, and gives the rows
        /// (Shaft, 10 mm) and (Weight, 50 g).
        /// </summary>
        private static IReadOnlyList<SpecificationItem> ParseSpecItems(string? raw, IReadOnlyList<SpecificationItem> fallback)
        {
            // Null, empty or whitespace-only text returns the caller's fallback unchanged.
            if (string.IsNullOrWhiteSpace(raw))
                return fallback;

            // Bullet characters are treated as line breaks; the tokens are then
            // read as alternating label / value pairs.
            string normalized = raw
                .Replace("•", "\n", StringComparison.Ordinal)
                .Replace("●", "\n", StringComparison.Ordinal)
                .Replace("·", "\n", StringComparison.Ordinal)
                .Replace("✓", "\n", StringComparison.Ordinal);

            List<SpecificationItem> parsedItems = new();
            // Splitting drops empty tokens and trims the rest, so blank lines and doubled
            // separators never shift the label/value pairing.
            string[] tokens = normalized.Split(GeneralSeparators, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

            // Tokens are taken two at a time, so any extra or missing token shifts every later
            // pair.
            for (int i = 0; i < tokens.Length; i += 2)
            {
                // Leading asterisks and colons are removed; a token made only of these becomes
                // empty.
                string label = tokens[i].Trim().TrimStart('*', ':');
                // Skipping also discards the value token that follows, since i still advances by
                // two.
                if (string.IsNullOrWhiteSpace(label))
                    continue;

                // With an odd token count, the last label gets an empty value; for example,
                // "A;B;C" gives (A, B) and (C, "").
                string value = i + 1 < tokens.Length
                    ? tokens[i + 1].Trim().TrimStart('*', ':')
                    : "";
                // Rows are later merged on "Label|Value", ignoring case, with the first kept.
                // Because '|' is a split separator and can never appear in a token, that key
                // cannot mix up two different pairs.
                parsedItems.Add(new(label, value));
            }

            // Remove duplicate rows while preserving the first occurrence.
            List<SpecificationItem> uniqueItems = parsedItems
                .GroupBy(item => $"{item.Label}|{item.Value}", StringComparer.OrdinalIgnoreCase)
                .Select(group => group.First())
                .ToList();

            // The list is empty only when every label was made of asterisks and colons alone; for
            // example, "*;x" gives the tokens "*" and "x", the pair is skipped, and the fallback
            // is returned.
            if (uniqueItems.Count > 0)
                return uniqueItems;

            return fallback;
        }
    }
}
