/*
 * Renders a page at /eectemplate that hosts one Syncfusion toast pinned to the top-right corner,
 * followed by a style block whose colours are read from the injected UIApparence service each time
 * the page renders. BuildRenderTree emits the toast and stores its instance in
 * eecTemplateToastObj. It then writes CSS that themes the e-toast-info, e-toast-success,
 * e-toast-danger and e-toast-warning classes and ties icon classes to glyphs of an embedded font.
 * ShowToast builds a ToastModel for each call and passes it to the stored instance, so it works
 * only after the first render has filled that reference. HideToast closes every toast of that
 * instance, and OnButtonHHH shows how an info message with an icon is raised.
 */
using System.Threading.Tasks;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NLog;
using Syncfusion.Blazor.Notifications;

namespace Frontend.Web.Components.Pages
{
    // Au moins il y a un exemple de l'usage des Toasts
    [Route ("/eectemplate")]
    [EECTemplate.InteractiveServerMode]
    public class EECTemplate : ComponentBase
    {
        /// <summary>
        /// Default title, content, class and timeout are bound as toast parameters at render time.
        /// Each message raised through ShowToast carries its own values in a ToastModel instead.
        /// </summary>
        private string toastTitle = "";
        private string toastContent = "";
        private string toastCssClass = "";
        /// <summary>
        /// Timeout is in milliseconds, so 5000 keeps an untouched toast open for five seconds
        /// unless it is closed first.
        /// </summary>
        private int toastTimeOut = 5000;

        private double[] Spacing = [5, 5];
        /// <summary>
        /// Stays null until the reference capture in BuildRenderTree runs during the first render.
        /// ShowToast and HideToast dereference it with the null-forgiving operator, so calling them
        /// earlier throws.
        /// </summary>
        private SfToast? eecTemplateToastObj;

        protected override void OnInitialized()
        {
        }

        #region Variables

            #nullable disable
            /// <summary>
            /// Supplies every colour written into the style block and the title used by
            /// OnButtonHHH. BuildRenderTree reads it with no null check, so it relies on injection
            /// having set it before the first render.
            /// </summary>
            [Inject]
            private UIApparence? UIApparence { get; set; }

            private Syncfusion.Blazor.Theme? Theme { get; set; }

            [Inject]
            private NavigationManager? NavigationManager { get; set; }
            #nullable enable
        #endregion

        #region Rendu

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The title component is opened and closed with no parameters, so it renders with its
            // own defaults.
            builder.OpenComponent<Common.TabTitle>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n\r\n\r\n\r\n\r\n");

            // Each parameter below is pushed again on every render. Changing the backing fields
            // and re-rendering therefore updates the defaults without recreating the toast.
            builder.OpenComponent<SfToast>(2);
            builder.AddComponentParameter(3, "ID", "autoCalibrationToast");
            builder.AddComponentParameter(4, "Title", toastTitle);
            builder.AddComponentParameter(5, "Content", toastContent);
            builder.AddComponentParameter(6, "CssClass", toastCssClass);
            builder.AddComponentParameter(7, "ShowCloseButton", true);
            builder.AddComponentParameter(8, "Timeout", toastTimeOut);
            // Position is given as child content rather than as a parameter, so the top-right
            // placement applies to every toast this instance shows.
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(positionBuilder =>
            {
                positionBuilder.OpenComponent<ToastPosition>(10);
                positionBuilder.AddComponentParameter(11, "X", "Right");
                positionBuilder.AddComponentParameter(12, "Y", "Top");
                positionBuilder.CloseComponent();
            }));
            // Runs after the toast is created and replaces eecTemplateToastObj with the live
            // instance, which is the only way the methods below can reach it.
            builder.AddComponentReferenceCapture(13, toast => eecTemplateToastObj = (SfToast)toast);
            builder.CloseComponent();
            builder.AddMarkupContent(14, "\r\n\r\n\r\n\t\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n");

            // The CSS is assembled piece by piece: literal markup up to a property name, then a
            // UIApparence value as text, then markup starting with the closing semicolon. For
            // example, the info rule becomes "background-color: " + Toast_Info_BackgroundColor +
            // ";". Keeping each sequence number fixed per call lets Blazor diff only the values
            // that changed.
            builder.OpenElement(15, "style");
            builder.AddMarkupContent(16, "\r\n\t\r\n\t#borderHome {\r\n\t\tborder: 1px solid inset;\r\n\t\tpadding-right: 60px;\r\n\t\tpadding-left: 20px;\r\n\t\tborder-radius: 25px;\r\n\t\tborder-style: groove;\r\n\t\tmargin-top: 10px;\r\n\t}\r\n\t\r\n\t#eecTemplateTitle {\r\n\t\tfont-weight: bold;\r\n\t\ttext-decoration: underline;\r\n\t\tfont-size: large;\r\n\t\tmargin-left: 2vw;\t\t\r\n\t}\r\n\r\n\t#homeDashboard {\r\n\t\tpadding: 10px;\r\n\t\tmargin: 10px;\r\n\t\tbackground-color: cyan;\r\n\t\t/* background-color: var(--primary-color); */\r\n\t\tborder-radius: 25px;\r\n\t\t/* width: 800px;\r\n\t\theight: 500px; */\r\n\r\n\t}\r\n\r\n\t#panelEmptyFull {\r\n\t\tbackground-color: aquamarine;\r\n\t\tborder-color: aquamarine;\r\n\t\tbox-shadow: 1px 1px ");
            // The panel rules reuse AutCalibration_BackgroundColor for box shadows and borders, so
            // one setting recolours all of those panels at once.
            builder.AddContent(17, UIApparence.AutCalibration_BackgroundColor);
            builder.AddMarkupContent(18, ";\r\n\t}\r\n\t#panelEmpty1 {\r\n\t\tbackground-color: ");
            builder.AddContent(19, UIApparence.AutCalibration_BackgroundColor);
            builder.AddMarkupContent(20, ";\r\n\t\tborder-color: ");
            builder.AddContent(21, UIApparence.AutCalibration_BackgroundColor);
            builder.AddMarkupContent(22, ";\r\n\t\tbox-shadow: 1px 1px ");
            builder.AddContent(23, UIApparence.AutCalibration_BackgroundColor);
            builder.AddMarkupContent(24, ";\r\n\t}\r\n\r\n\t#panelEmpty2 {\r\n\t\tbackground-color: coral;\r\n\t\tborder-color: ");
            builder.AddContent(25, UIApparence.AutCalibration_BackgroundColor);
            builder.AddMarkupContent(26, ";\r\n\t\tbox-shadow: 1px 1px ");
            builder.AddContent(27, UIApparence.AutCalibration_BackgroundColor);
            builder.AddMarkupContent(28, ";\r\n\t}\r\n\r\n\t#panelEmpty3 {\r\n\t\tbackground-color: coral;\r\n\t\tborder-color: ");
            builder.AddContent(29, UIApparence.AutCalibration_BackgroundColor);
            builder.AddMarkupContent(30, ";\r\n\t\tbox-shadow: 1px 1px ");
            builder.AddContent(31, UIApparence.AutCalibration_BackgroundColor);
            // Each toast type gets a background rule plus title, content and icon colour rules. A
            // ToastModel whose CssClass contains e-toast-info, for example, picks up the info
            // background and foreground colours.
            builder.AddMarkupContent(32, ";\r\n\t}\r\n\r\n\r\n\t/*Toast Start*/\r\n\r\n\t.e-toast .e-toast-info {\r\n\t\tbackground-color: ");
            builder.AddContent(33, UIApparence.Toast_Info_BackgroundColor);
            builder.AddMarkupContent(34, ";\r\n\t}\r\n\r\n\t\t.e-toast .e-toast-info .e-toast-title {\r\n\t\t\tcolor: ");
            builder.AddContent(35, UIApparence.Toast_Info_ForgroundColor);
            builder.AddMarkupContent(36, ";\r\n\t\t}\r\n\r\n\t\t.e-toast .e-toast-info .e-toast-content {\r\n\t\t\tcolor: ");
            builder.AddContent(37, UIApparence.Toast_Info_ForgroundColor);
            builder.AddMarkupContent(38, ";\r\n\t\t}\r\n\r\n\t\t.e-toast .e-toast-info .e-toast-icon {\r\n\t\t\tcolor: ");
            builder.AddContent(39, UIApparence.Toast_Info_ForgroundColor);
            builder.AddMarkupContent(40, ";\r\n\t\t}\r\n\r\n\r\n\t.e-toast .e-toast-success {\r\n\t\tbackground-color: ");
            builder.AddContent(41, UIApparence.Toast_Success_BackgroundColor);
            builder.AddMarkupContent(42, ";\r\n\t}\r\n\r\n\t\t.e-toast .e-toast-success .e-toast-title {\r\n\t\t\tcolor: ");
            builder.AddContent(43, UIApparence.Toast_Success_ForgroundColor);
            builder.AddMarkupContent(44, ";\r\n\t\t}\r\n\r\n\t\t.e-toast .e-toast-success .e-toast-content {\r\n\t\t\tcolor: ");
            builder.AddContent(45, UIApparence.Toast_Success_ForgroundColor);
            builder.AddMarkupContent(46, ";\r\n\t\t}\r\n\r\n\t\t.e-toast .e-toast-success .e-toast-icon {\r\n\t\t\tcolor: ");
            builder.AddContent(47, UIApparence.Toast_Success_ForgroundColor);
            // The error colours are written under the e-toast-danger class, so an error message
            // must pass "e-toast-danger" as its CSS class for these colours to apply.
            builder.AddMarkupContent(48, ";\r\n\t\t}\r\n\r\n\r\n\t.e-toast .e-toast-danger {\r\n\t\tbackground-color: ");
            builder.AddContent(49, UIApparence.Toast_Error_BackgroundColor);
            builder.AddMarkupContent(50, ";\r\n\t}\r\n\r\n\t\t.e-toast .e-toast-danger .e-toast-title {\r\n\t\t\tcolor: ");
            builder.AddContent(51, UIApparence.Toast_Error_ForgroundColor);
            builder.AddMarkupContent(52, ";\r\n\t\t}\r\n\r\n\t\t.e-toast .e-toast-danger .e-toast-content {\r\n\t\t\tcolor: ");
            builder.AddContent(53, UIApparence.Toast_Error_ForgroundColor);
            builder.AddMarkupContent(54, ";\r\n\t\t}\r\n\r\n\t\t.e-toast .e-toast-danger .e-toast-icon {\r\n\t\t\tcolor: ");
            builder.AddContent(55, UIApparence.Toast_Error_ForgroundColor);
            builder.AddMarkupContent(56, ";\r\n\t\t}\r\n\r\n\r\n\t.e-toast .e-toast-warning {\r\n\t\tbackground-color: ");
            builder.AddContent(57, UIApparence.Toast_Warning_BackgroundColor);
            builder.AddMarkupContent(58, ";\r\n\t}\r\n\r\n\t\t.e-toast .e-toast-warning .e-toast-title {\r\n\t\t\tcolor: ");
            builder.AddContent(59, UIApparence.Toast_Warning_ForgroundColor);
            builder.AddMarkupContent(60, ";\r\n\t\t}\r\n\r\n\t\t.e-toast .e-toast-warning .e-toast-content {\r\n\t\t\tcolor: ");
            builder.AddContent(61, UIApparence.Toast_Warning_ForgroundColor);
            builder.AddMarkupContent(62, ";\r\n\t\t}\r\n\r\n\t\t.e-toast .e-toast-warning .e-toast-icon {\r\n\t\t\tcolor: ");
            builder.AddContent(63, UIApparence.Toast_Warning_ForgroundColor);
            // The font is embedded inline as a data URL, so no separate font file has to be
            // served. The .toast-icons rule selects that font, and each .toast-icons.e-success,
            // .e-error, .e-info or .e-warning pseudo-element picks a fixed glyph from it. An icon
            // string like "e-info toast-icons" therefore needs both classes to display.
            builder.AddMarkupContent(64, ";\r\n\t\t}\r\n\r\n\r\n\t@font-face {\r\n\t\tfont-family: 'Toast_icons';\r\n\t\tsrc: url(data:application/x-font-ttf;charset=utf-8;base64,AAEAAAAKAIAAAwAgT1MvMj0gSRkAAAEoAAAAVmNtYXDnM+eRAAABsAAAAEpnbHlmzVnmlwAAAhgAAAZAaGVhZBEYIl8AAADQAAAANmhoZWEHlgN3AAAArAAAACRobXR4LvgAAAAAAYAAAAAwbG9jYQnUCGIAAAH8AAAAGm1heHABHQBcAAABCAAAACBuYW1lfUUTYwAACFgAAAKpcG9zdAxfTDgAAAsEAAAAggABAAADUv9qAFoEAAAAAAAD6AABAAAAAAAAAAAAAAAAAAAADAABAAAAAQAACcU5MF8PPPUACwPoAAAAANcI7skAAAAA1wjuyQAAAAAD6APoAAAACAACAAAAAAAAAAEAAAAMAFAABwAAAAAAAgAAAAoACgAAAP8AAAAAAAAAAQPqAZAABQAAAnoCvAAAAIwCegK8AAAB4AAxAQIAAAIABQMAAAAAAAAAAAAAAAAAAAAAAAAAAAAAUGZFZABA5wDnCgNS/2oAWgPoAJYAAAABAAAAAAAABAAAAAPoAAAD6AAAA+gAAAPoAAAD6AAAA+gAAAPoAAAD6AAAA+gAAAPoAAAD6AAAAAAAAgAAAAMAAAAUAAMAAQAAABQABAA2AAAABAAEAAEAAOcK//8AAOcA//8AAAABAAQAAAABAAIAAwAEAAUABgAHAAgACQAKAAsAAAAAAAAAQgB8AMIA4gEcAZQCBgJwAo4DAAMgAAAAAwAAAAADlAOUAAsAFwAjAAABFwcXNxc3JzcnBycFDgEHLgEnPgE3HgEFHgEXPgE3LgEnDgEBTXh4L3h4L3h4L3h4AbwDt4qKtwMDt4qKt/0eBeuxsesFBeuxsesCbHh4L3h4L3h4L3h4p4q3AwO3ioq3AwO3irHrBQXrsbHrBQXrAAAAAwAAAAADlAOUAAUAEQAdAAABJwcXAScXDgEHLgEnPgE3HgEFHgEXPgE3LgEnDgEBr2UylwEbMqADt4qKtwMDt4qKt/0eBeuxsesFBeuxsesBrGQylgEcMqKKtwMDt4qKtwMDt4qx6wUF67Gx6wUF6wAAAAAFAAAAAAOUA5cABQARAB0AIQAlAAABFzcnNSMFDgEHLgEnPgE3HgEFHgEXPgE3LgEnDgElFzcnBRc3JwHKxiCnPwFOA6V8fKUDA6V8fKX9aATToJ/UBATUn5/UAh7ANsD9fja/NQGedzNj29F8pAMDpHx8pQMDpXyf1AQE1J+g0wQE0/GhQKGhQKFAAAQAAAAAA74DfgADAAcACgANAAAlMzUjNTM1IwEhCQEhAQHLUlJSUgFj/YwBOv42A5T+NuZUUqf+igIc/ZADFgAEAAAAAAOUA5QAAwAHABMAHwAAATM1IzUzNSMFDgEHLgEnPgE3HgEFHgEXPgE3LgEnDgEBylRUVFQBbgO3ioq3AwO3ioq3/R4F67Gx6wUF67Gx6wEk+lNT0Iq3AwO3ioq3AwO3irHrBQXrsbHrBQXrAAAAAAcAAAAAA+gDMQALABUAJQAuADcAQQBLAAABFhcVITUmJz4BMxYFFhcVITU+ATcWJQYHFSE1LgEjIgYHLgEjIgEWFAYiJjQ2MgUWFAYiJjQ2MiUGFBYXPgE0JiIFBhQWFz4BNCYiA1xEBP6sAxUeRiRX/qxEBP45BIlXV/7xZQsD6AvKUypvMzNvKlMCKxozTTMzTP6CGTNMNDRMAQItWUREWlqI/jstWkREWVmIAWMbFjc3IBgKDwQcGxY3NxY3BAQjJUt7e0tKFxgYFwEMGU01NU0zGhlNNTVNMxYthloCAlqGWy4thloCAlqGWwAAAAQAAAAAA5wCxwAIABQANABFAAABFBYyNjQmIgYXDgEHLgEnPgE3HgEfAQcOAQ8BNz4BNS4BJw4BBxQWHwEnLgEvATc+ATc2FiUOAQ8BFx4BNz4BPwEnJiciAb8fLR4eLR+wAkU0NEUBAUU0NEX8BgEemG0FBB8kAlZBQFcBKyUCCkeVTAYBH76RVMP+3bDPBwcKZclcu/AGCwrM2AoBxxYfHy0eHhc0RQEBRTQ1RQEBRSgEARpWGAECFUIoQVcCAldBLEYUAQEIQkAGASJsBwFCoRbFFAoJW0sBCo8LCgztAQAAAAIAAAAAA4ADbAA4AEEAAAEEJCcmDgEWFx4BHwEVFAYHDgEnJg4BFhcWNjc2Fx4BBx4BFzc+ASc2JicmJzUzPgE3PgEnJicjIiUUFjI2NCYiBgNM/tz+pwwMGxEDDAaMfAcSETKEQw8WBg8Og80hNSg4JwICEw0FDhECAjFJEBICPYhKDQgGChQCB/5dMUgxMUgxAuB/ZRcIAxgbCQdHEQGTGi8TOVgKAw8dFwMNuDUFHTGDCA0QAQECFQ8Mnz8LCasJKiUHGg0SATMkMDBJMDAAAAAAAgAAAAAC/QMkAAMADQAAAQchJxMeATMhMjY3EyEC2x3+bB0kBCQZAQQZJARH/ewDBuDg/fcZICAZAicAAwAAAAACzwPoACwAQwBPAAABERQfARYfAzMVHgE7ATI2NRE0JisBNTEWOwEyNjQmJyMiJi8BLgErAQ4BAxUzNTQ2NzMeARcVMzUuAScjIgcjESM1HgEXPgE3LgEnDgEBVQEBAwQCCAjXARENOg0REQ2zDROVExoaE2UQGAQfAxAKYg0RPR8RDZcNEQEeASIalxANAR8CTTo6TQEBTTo6TQJ8/nYEBQIGBAIFArYNERENARENEUoNGicZARMPfQoNARH98Hl5DREBARENeXkaIgEIAe3FOk0CAk06Ok0BAU0AAAAAAgAAAAAC5gMyAAkAEQAAJRQWMyEyNjURITcjFSE1IycjASApHgEaHin+WFBuAeR+JLD8HigoHgGfeT09HgAAAAAAEgDeAAEAAAAAAAAAAQAAAAEAAAAAAAEAEgABAAEAAAAAAAIABwATAAEAAAAAAAMAEgAaAAEAAAAAAAQAEgAsAAEAAAAAAAUACwA+AAEAAAAAAAYAEgBJAAEAAAAAAAoALABbAAEAAAAAAAsAEgCHAAMAAQQJAAAAAgCZAAMAAQQJAAEAJACbAAMAAQQJAAIADgC/AAMAAQQJAAMAJADNAAMAAQQJAAQAJADxAAMAAQQJAAUAFgEVAAMAAQQJAAYAJAErAAMAAQQJAAoAWAFPAAMAAQQJAAsAJAGnIEZpbmFsIFRvYXN0IE1ldHJvcFJlZ3VsYXJGaW5hbCBUb2FzdCBNZXRyb3BGaW5hbCBUb2FzdCBNZXRyb3BWZXJzaW9uIDEuMEZpbmFsIFRvYXN0IE1ldHJvcEZvbnQgZ2VuZXJhdGVkIHVzaW5nIFN5bmNmdXNpb24gTWV0cm8gU3R1ZGlvd3d3LnN5bmNmdXNpb24uY29tACAARgBpAG4AYQBsACAAVABvAGEAcwB0ACAATQBlAHQAcgBvAHAAUgBlAGcAdQBsAGEAcgBGAGkAbgBhAGwAIABUAG8AYQBzAHQAIABNAGUAdAByAG8AcABGAGkAbgBhAGwAIABUAG8AYQBzAHQAIABNAGUAdAByAG8AcABWAGUAcgBzAGkAbwBuACAAMQAuADAARgBpAG4AYQBsACAAVABvAGEAcwB0ACAATQBlAHQAcgBvAHAARgBvAG4AdAAgAGcAZQBuAGUAcgBhAHQAZQBkACAAdQBzAGkAbgBnACAAUwB5AG4AYwBmAHUAcwBpAG8AbgAgAE0AZQB0AHIAbwAgAFMAdAB1AGQAaQBvAHcAdwB3AC4AcwB5AG4AYwBmAHUAcwBpAG8AbgAuAGMAbwBtAAAAAAIAAAAAAAAACgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADAECAQMBBAEFAQYBBwEIAQkBCgELAQwBDQAFRXJyb3IHU3VjY2VzcwVBbGFybQdXYXJuaW5nBEluZm8HTWVldGluZwVCbGluawdTdHJldGNoA1NpcANTaXQFVHJhc2gAAAAA) format('truetype');\r\n\t\tfont-weight: normal;\r\n\t\tfont-style: normal;\r\n\t}\r\n\r\n\t#toast_types button {\r\n\t\tmargin: 5px;\r\n\t\tmin-width: 160px;\r\n\t\tmax-width: 160px;\r\n\t}\r\n\r\n\t.toast-icons {\r\n\t\tfont-family: 'Toast_icons' !important;\r\n\t\tspeak: none;\r\n\t\tfont-size: 55px;\r\n\t\tfont-style: normal;\r\n\t\tfont-weight: normal;\r\n\t\tfont-variant: normal;\r\n\t\ttext-transform: none;\r\n\t\tline-height: 1;\r\n\t\t-webkit-font-smoothing: antialiased;\r\n\t\t-moz-osx-font-smoothing: grayscale;\r\n\t}\r\n\r\n\t#toast_type .e-toast-icon.e-icons {\r\n\t\theight: auto;\r\n\t\tfont-size: 30px;\r\n\t}\r\n\r\n\t.bootstrap5 #toast_type .e-toast-icon.e-icons,\r\n\t.bootstrap5-dark #toast_type .e-toast-icon.e-icons {\r\n\t\theight: 25px;\r\n\t}\r\n\r\n\t.toast-icons.e-success::before {\r\n\t\tcontent: \"\\e701\";\r\n\t}\r\n\r\n\t.toast-icons.e-error::before {\r\n\t\tcontent: \"\\e700\";\r\n\t}\r\n\r\n\t.toast-icons.e-info::before {\r\n\t\tcontent: \"\\e704\";\r\n\t}\r\n\r\n\t.toast-icons.e-warning::before {\r\n\t\tcontent: \"\\e703\";\r\n\t}\r\n\r\n\t#toast_types {\r\n\t\ttext-align: center;\r\n\t}\r\n\r\n\r\n\t/*Toast End*/\r\n\r\n\r\n\r\n\r\n");
            builder.CloseElement();
        }

        #endregion Rendu

        #region Methods

        /// <summary>
        /// Appends " rounded-4" to the caller's class, so "e-toast-info" becomes "e-toast-info
        /// rounded-4" and still matches the themed rules above. The model also sets its own close
        /// button and timeout, so the toast's default parameters do not apply to this message.
        /// </summary>
        private async Task ShowToast(string title, string content, string cssClass, int timeOut = 5000, string icon = "")
        {
            ToastModel toastModel = new ()
            {
                Title = title,
                Content = content,
                CssClass = cssClass + " rounded-4",
                Icon = icon,
                ShowCloseButton = true,
                Timeout = timeOut
            };
            // Every call waits 100 ms before the toast is asked to show, so a message appears at
            // least that long after it is requested.
            await Task.Delay(100);
            await eecTemplateToastObj!.ShowAsync(toastModel);
        }

        private async Task HideToast()
        {
            // The "All" argument closes every toast currently shown by this instance, not just the
            // most recent one.
            await eecTemplateToastObj!.HideAsync("All");
        }

        /// <summary>
        /// Shows an info message for 2000 ms with the title taken from UIApparence. The icon string
        /// "e-info toast-icons" matches the .toast-icons.e-info rule in the style block, so the
        /// glyph comes from the embedded font.
        /// </summary>
        private async void OnButtonHHH() {
            await ShowToast (UIApparence!.Toast_Info_Title, $"HHH was pressed", "e-toast-info", 2000, "e-info toast-icons");
        }

        #endregion Methods

        /// <summary>
        /// Applied to the page class so it renders in interactive server mode. Event handlers such
        /// as OnButtonHHH run on the server over the live connection, and the toast calls update
        /// the browser through it.
        /// </summary>
        private sealed class InteractiveServerModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
        }
    }
}
