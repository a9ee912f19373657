/*
 * Runs an automatic encoder calibration as a chain of stages, and hosts a manual mode beside it.
 * Start first checks the signal amplitude and records the offset and CAA/MAA parameters as they
 * are before calibration. It then moves the shared AutoCalibrationState to AutoCalibrationStarted.
 * From there SyncUi runs one stage per call: each stage asks AutoCalibrationClient for its result
 * and, on success, schedules the next stage through SetCalibrationState, so jitter, amplitude,
 * offsets and CAA/MAA run in that order; a failure switches to the error view. A one-second timer
 * polls shaft idle time while the amplitude, offsets and CAA/MAA stages run. When the chain
 * succeeds, the after values are read and shown next to the before values; in manual mode a child
 * component reports its progress to drive the same stepper.
 */
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Shared.Code;
using Shared.Dtos;
using Shared.Models;
using Shared.Records;

namespace Frontend.Web.Components.Pages.Calibration;

/// <summary>
/// Implements IDisposable so that Dispose can stop both timers, detach the handlers attached in
/// OnInitializedAsync, clear open toasts and hide the shell buttons this page turned on.
/// </summary>
public class Calibration : ComponentBase, IDisposable
{
    /// <summary>
    /// Used only by OnAfterRenderAsync to play the audio cue through a JavaScript call.
    /// </summary>
    [Inject] private IJSRuntime JS { get; set; } = default!;

    /// <summary>
    /// Its Dic is keyed by ClientID and is read only for the encoder Family, after
    /// IsEncoderInformationExist confirms an entry for that key.
    /// </summary>
    [Inject] ManagerEncoderInformation ManagerEncoderInformation { get; set; } = default!;
    /// <summary>
    /// Supplies the persisted SkipCalibrationIntro and MuteAudioNotifications values;
    /// OnIntroContinue is the only method here that writes back.
    /// </summary>
    [Inject] ConfigService ConfigService { get; set; }
    /// <summary>
    /// The shared bus this page uses to show and hide shell buttons, retitle its container and
    /// publish calibration success or failure. Its OpenChartOptions event is how the Options dialog
    /// gets opened.
    /// </summary>
    [Inject] EventNotification EventNotification { get; set; } = null!;
    [Inject] GeneralClient GeneralClient { get; set; } = null!;
    [Inject] ToastNotification ToastNotification { get; set; } = null!;
    /// <summary>
    /// Keys every client call and every notification. Most handlers return early when it is blank,
    /// and both event handlers ignore events that carry another Id.
    /// </summary>
    [Parameter] public string? ClientID { get; set; }
    [Inject] AutoCalibrationClient AutoCalibrationClient { get; set; }
    /// <summary>
    /// Shared state holding the current stage, the last stage model, the cancel-by-user flag and
    /// the success, stale and failed flags. Its AutoCalibrationDataChanged event feeds
    /// SetCalibrationState.
    /// </summary>
    [Inject] AutoCalibrationState AutoCalibrationState { get; set; }


    /// <summary>
    /// Index matches currentStageIndex. Index 5 is the last entry and also the value that switches
    /// the workspace to the results tables. GetBlinkClass and IsStepCompleted treat the last index
    /// as the finish step.
    /// </summary>
    private readonly (int Index, string Label)[] steps = new[]
    {
        (0, "Start Calibration"),
        (1, "Jitter Test"),
        (2, "Offsets Calibration"),
        (3, "AP Calibration"),
        (4, "Results Processing"),
        (5, "Finish Calibration")
    };

    /// <summary>
    /// Stays -1 only until the first SyncUi, which sets 0; -1 shows the target icon and leaves
    /// every step inactive. SyncUi sets 1 for jitter, 2 for the amplitude stages, 3 for offsets, 4
    /// for CAA/MAA and result loading, and 5 once the results are ready.
    /// </summary>
    private int currentStageIndex = -1;
    /// <summary>
    /// Start is enabled while waiting or after success and disabled during a run. The render also
    /// disables Start while the measurement range is being written.
    /// </summary>
    private bool isStartDisabled = false;
    private bool isStopDisabled = true;
    /// <summary>
    /// Turns true at the first Start that passes the amplitude check. Until then the Start button
    /// carries an extra first-run CSS class.
    /// </summary>
    private bool hasRunOnce = false;
    /// <summary>
    /// False while the finish step shows its spinner. StartFinishBlinkTimer sets it true two
    /// seconds later, and the finish step then shows a check mark instead.
    /// </summary>
    private bool isFinishBlinkDone = false;
    /// <summary>
    /// The blinking message that last triggered a beep, or null. OnAfterRenderAsync compares it on
    /// every render so that repeated renders of the same message beep only once.
    /// </summary>
    private string lastBeepedMessage = null;
    /// <summary>
    /// Loaded from configuration at start-up. When true, OnAfterRenderAsync skips the beep but
    /// still records the message as handled.
    /// </summary>
    private bool audioNotificationsMuted = false;

    // Measurement Range of the encoder signal
    private string selectedRange = RangeFull;
    /// <summary>
    /// Set from SkipCalibrationIntro at start-up and cleared by Continue. While true and manual
    /// mode is off, the workspace shows the intro card instead of the calibration card.
    /// </summary>
    private bool showIntro = true;
    /// <summary>
    /// Drives the Options dialog. While it is false the dialog body omits Calibration_Options, so
    /// that child exists only while the dialog is open.
    /// </summary>
    private bool isOptionsDialogOpen = false;
    /// <summary>
    /// Used as the render key of Calibration_Options. HandleOpenOptions increments it on every
    /// open, so each open builds a fresh child instead of reusing an old one.
    /// </summary>
    private int optionsDialogInstanceKey = 0;
    /// <summary>
    /// A one-shot timer that ends the finish-step blink after two seconds. It is disposed whenever
    /// a new blink starts, when results are cleared and when manual mode is toggled.
    /// </summary>
    private System.Threading.Timer? finishBlinkTimer;
    /// <summary>
    /// A periodic one-second shaft-idle poll. A null value here is also the signal
    /// CheckShaftRotationAsync uses to drop a poll that finished after monitoring stopped.
    /// </summary>
    private System.Threading.Timer? rotationMonitorTimer;
    /// <summary>
    /// Re-entrancy guard. The timer ticks every second whether or not the previous GetRotationAsync
    /// call has returned, so overlapping polls are skipped instead of stacked.
    /// </summary>
    private bool isCheckingRotation = false;
    /// <summary>
    /// Tracks whether this page posted the idle warning toast. It keeps each tick from posting it
    /// again and keeps HideRotationWarning from clearing toasts when none was posted.
    /// </summary>
    private bool rotationWarningVisible = false;
    /// <summary>
    /// Both limits are compared with IdleSeconds: 5 s idle shows the warning, 30 s or more stops
    /// the calibration, and anything under 3 s hides the warning.
    /// </summary>
    private const double RotationWarningSeconds = 3;
    private const double RotationTimeoutSeconds = 30;
    private const string RotationWarningMessage = "Please continue rotating the shaft";
    private const string RotationTimeoutMessage = "Calibration stopped: the shaft was not rotated for 30 seconds";

    // Measurement Range radio values
    private const string RangeFull = "Full";
    private const string RangeLimited = "Limited";
    /// <summary>
    /// Set by LoadMeasurementRangeAsync. The Measurement Range group is rendered only when it is
    /// true, and any failure while loading the range sets it false.
    /// </summary>
    private bool measurementRangeSupported = false;
    /// <summary>
    /// True only while SetMeasurementRangeAsync is in flight. It disables Start, the manual switch
    /// and the range radios, and shows the updating status text.
    /// </summary>
    private bool isRangeUpdating = false;
    /// <summary>
    /// Two-way bound to the manual switch. It takes priority over every other workspace view and
    /// swaps the stepper to ManualSteps.
    /// </summary>
    private bool manualCalibration = false;
    /// <summary>
    /// The last progress reported by ManualCalibration, or null before the first report. It is
    /// reset to null on every toggle so the manual stepper starts from its first step.
    /// </summary>
    private ManualCalibration.Progress? manualProgress = null;

    /// <summary>
    /// One table row of the results view. Both values are already converted to display units (mV or
    /// electrical degrees) by BuildResultRows.
    /// </summary>
    private class CalibrationResultRow
    {
        public string ParameterName { get; set; }
        public double BeforeValue { get; set; }
        public double AfterValue { get; set; }
    }


    /// <summary>
    /// Builds the page without markup. The error view replaces the whole layout. Otherwise the
    /// workspace shows, in order of priority, the manual panel, the intro card, the results tables
    /// (stage index 5) or the start/stop card. The stepper column and bottom controls come next.
    /// The Options dialog and the style block are added in every case, so Options still opens from
    /// the error view. Blazor uses the fixed sequence numbers to diff renders, so each one must
    /// stay unique and constant for its call site.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<TabTitle>(0);
        __builder.CloseComponent();
        // Set by ShowErrorToast. OnReturnFromError clears it and puts the page back in the waiting
        // state.
        if (hasError)
        {
            __builder.OpenComponent<Calibration_Error>(1);
            __builder.AddComponentParameter(2, "ClientID", ClientID);
            __builder.AddComponentParameter(3, "Title", errorTitle);
            __builder.AddComponentParameter(4, "Recommendation", errorRecommendation);
            __builder.AddComponentParameter(5, "OnReturnToCalibration", EventCallback.Factory.Create(this, OnReturnFromError));
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "calibration-layout");
            __builder.OpenElement(8, "section");
            __builder.AddAttribute(9, "class", "calibration-workspace " + WorkspaceModeCss);
            // Manual mode takes priority over the intro and results views. ProgressChanged reports
            // go to OnManualProgressChanged and drive the manual stepper.
            if (manualCalibration)
            {
                __builder.OpenComponent<ManualCalibration>(10);
                __builder.AddComponentParameter(11, "ClientID", ClientID);
                __builder.AddComponentParameter(12, "ProgressChanged", EventCallback.Factory.Create<ManualCalibration.Progress>(this, OnManualProgressChanged));
                __builder.CloseComponent();
            }
            else if (showIntro)
            {
                // The intro card shown until Continue. The checkbox and Continue button together
                // decide whether it is skipped on later visits.
                __builder.OpenElement(13, "div");
                __builder.AddAttribute(14, "class", "calibration-intro-card");
                __builder.AddMarkupContent(15, "<h2 class=\"intro-title\">Before you start</h2>\n                <img class=\"intro-image\" src=\"images/StartCalibrationSweep.svg\" alt=\"Calibration\">\n                ");
                __builder.AddMarkupContent(16, "<div class=\"intro-description\"><p>Dallerel calibration optimizes the rotor-stator alignment to deliver maximum accuracy, stability, </p>\n                    <p>and repeatability in the final application.</p></div>\n                ");
                __builder.OpenElement(17, "label");
                __builder.AddAttribute(18, "class", "intro-dont-ask");
                __builder.OpenElement(19, "input");
                __builder.AddAttribute(20, "type", "checkbox");
                // A standard two-way checkbox binding: the checked attribute comes from
                // dontAskAgain, the change event writes it back, and SetUpdatesAttributeName tells
                // the renderer the browser changes checked by itself.
                __builder.AddAttribute(21, "checked", BindConverter.FormatValue(dontAskAgain));
                __builder.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, __value => dontAskAgain = __value, dontAskAgain));
                __builder.SetUpdatesAttributeName("checked");
                __builder.CloseElement();
                __builder.AddMarkupContent(23, "\n                    ");
                __builder.AddMarkupContent(24, "<span>Don't ask again</span>");
                __builder.CloseElement();
                __builder.AddMarkupContent(25, "\n                ");
                __builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(26);
                __builder.AddComponentParameter(27, "CssClass", "intro-continue-button");
                // OnIntroContinue persists the skip flag only when the box is ticked, then hides
                // the card.
                __builder.AddComponentParameter(28, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnIntroContinue));
                __builder.AddAttribute(29, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                {
                    __builder2.AddContent(30, "Continue");
                }));
                __builder.CloseComponent();
                __builder.AddMarkupContent(31, "\n                ");
                __builder.AddMarkupContent(32, "<div class=\"intro-help\"><p class=\"intro-help-title\">Need help?</p>\n                    <p class=\"intro-help-text\">You can run calibration anytime from Calibration</p></div>");
                __builder.CloseElement();
            }
            else if (currentStageIndex == 5)
            {
                // The results view, reached when SyncUi sets stage index 5 after
                // LoadCalibrationResultsAsync. Both tables render only their headers while their
                // row lists are null.
                __builder.OpenElement(33, "div");
                __builder.AddAttribute(34, "class", "calibration-results");
                __builder.AddMarkupContent(35, "<h2 class=\"results-title\">Calibration Results</h2>\n\n                ");
                __builder.AddMarkupContent(36, "<h3 class=\"results-subtitle\">Offsets [mV]</h3>\n                ");
                __builder.OpenElement(37, "table");
                __builder.AddAttribute(38, "class", "results-table");
                __builder.AddMarkupContent(39, "<thead><tr><th>Parameter</th>\n                            <th>Before Calibration</th>\n                            <th>After Calibration</th></tr></thead>\n                    ");
                __builder.OpenElement(40, "tbody");
                // Rows come from BuildResultRows, one per parameter the encoder returned after
                // calibration, in that order.
                if (offsetsResults != null)
                {
                    foreach (CalibrationResultRow row in offsetsResults)
                    {
                        __builder.OpenElement(41, "tr");
                        __builder.OpenElement(42, "td");
                        __builder.AddContent(43, row.ParameterName);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(44, "\n                                    ");
                        __builder.OpenElement(45, "td");
                        // The double values are rendered as text with default formatting. CAA
                        // values arrive rounded to two decimals, and offsets arrive in whatever
                        // precision ConvertCountToMilliVolt returns.
                        __builder.AddContent(46, row.BeforeValue);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(47, "\n                                    ");
                        __builder.OpenElement(48, "td");
                        __builder.AddContent(49, row.AfterValue);
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(50, "\n\n                ");
                __builder.AddMarkupContent(51, "<h3 class=\"results-subtitle\">CAA [Electrical Degrees]</h3>\n                ");
                __builder.OpenElement(52, "table");
                __builder.AddAttribute(53, "class", "results-table");
                __builder.AddMarkupContent(54, "<thead><tr><th>Parameter</th>\n                            <th>Before Calibration</th>\n                            <th>After Calibration</th></tr></thead>\n                    ");
                __builder.OpenElement(55, "tbody");
                if (caamaaResults != null)
                {
                    foreach (CalibrationResultRow row in caamaaResults)
                    {
                        __builder.OpenElement(56, "tr");
                        __builder.OpenElement(57, "td");
                        __builder.AddContent(58, row.ParameterName);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(59, "\n                                    ");
                        __builder.OpenElement(60, "td");
                        __builder.AddContent(61, row.BeforeValue);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(62, "\n                                    ");
                        __builder.OpenElement(63, "td");
                        __builder.AddContent(64, row.AfterValue);
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(65, "\n\n                ");
                __builder.OpenElement(66, "div");
                __builder.AddAttribute(67, "class", "results-actions");
                __builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(68);
                __builder.AddComponentParameter(69, "CssClass", "calibration-action-button recalibrate btn rounded-5");
                // OnRecalibrate clears the results and returns to the waiting state, which sets
                // stage index 0 and leaves this view.
                __builder.AddComponentParameter(70, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnRecalibrate));
                __builder.AddAttribute(71, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                {
                    __builder2.AddMarkupContent(72, "<span class=\"btn-dot\"></span>\n                        Return to Calibration\n                    ");
                }));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(73, "div");
                __builder.AddAttribute(74, "class", "calibration-card");
                // SyncUi sets srcImage whenever it sets a non-negative index, so the image has a
                // source here; the target icon covers the -1 state before the first sync.
                if (currentStageIndex >= 0)
                {
                    __builder.OpenElement(75, "img");
                    __builder.AddAttribute(76, "class", "calibration-image");
                    __builder.AddAttribute(77, "src", srcImage);
                    __builder.AddAttribute(78, "alt", "Rotate the shaft");
                    __builder.CloseElement();
                }
                else
                {
                    __builder.AddMarkupContent(79, "<div class=\"target-icon\" aria-hidden=\"true\"><span class=\"target-center\">+</span></div>");
                }
                __builder.OpenElement(80, "p");
                // The blink class uses the same message test as IsMessageBlinking, which also
                // decides when a beep plays. Because the comparison is by string value, any change
                // to these messages changes both.
                __builder.AddAttribute(81, "class", "calibration-message " + (calibrationMessage == startingMessage || calibrationMessage == rotatatingMessage ? "blinking-message" : null));
                // Rendered as raw markup so the strong tags in the fixed messages show as bold.
                __builder.AddContent(82, (MarkupString)calibrationMessage);
                __builder.CloseElement();
                __builder.AddMarkupContent(83, "\n\n                ");
                __builder.OpenElement(84, "div");
                __builder.AddAttribute(85, "class", "calibration-buttons");
                __builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(86);
                __builder.AddComponentParameter(87, "CssClass", "calibration-action-button start" + (!hasRunOnce ? " first-run" : ""));
                // Start is disabled both during a run and while the measurement range is being
                // written.
                __builder.AddComponentParameter(88, "Disabled", isStartDisabled || isRangeUpdating);
                __builder.AddComponentParameter(89, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnButtonStart));
                __builder.AddAttribute(90, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                {
                    __builder2.AddMarkupContent(91, "<span class=\"btn-dot\"></span>\n                        Start\n                    ");
                }));
                __builder.CloseComponent();
                __builder.AddMarkupContent(92, "\n                    ");
                __builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(93);
                __builder.AddComponentParameter(94, "CssClass", "calibration-action-button stop");
                __builder.AddComponentParameter(95, "Disabled", isStopDisabled);
                __builder.AddComponentParameter(96, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnButtonStop));
                __builder.AddAttribute(97, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                {
                    __builder2.AddMarkupContent(98, "\n                        Stop\n                    ");
                }));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(99, "\n    ");
            __builder.OpenElement(100, "aside");
            __builder.AddAttribute(101, "class", "calibration-steps");
            // DisplaySteps switches between the automatic steps and ManualSteps, so the same loop
            // serves both modes.
            foreach ((int Index, string Label) s in DisplaySteps)
            {
                __builder.OpenElement(102, "div");
                // GetBlinkClass may return null, which leaves only a trailing space in the class
                // string. The active class marks every step up to the current one.
                __builder.AddAttribute(103, "class", "step-card " + (IsStepActive(s.Index) ? "active" : null) + " " + GetBlinkClass(s.Index));
                __builder.OpenElement(104, "div");
                __builder.AddAttribute(105, "class", "step-item");
                // The current step's spinner takes precedence over its check mark. A finished last
                // step shows the check only after GetBlinkClass returns null, which happens once
                // isFinishBlinkDone is true.
                if (GetBlinkClass(s.Index) != null)
                {
                    __builder.OpenElement(106, "span");
                    __builder.AddAttribute(107, "class", "step-spinner");
                    __builder.OpenComponent<Syncfusion.Blazor.ProgressBar.SfProgressBar>(108);
                    __builder.AddComponentParameter(109, "Type", Syncfusion.Blazor.ProgressBar.ProgressType.Circular);
                    __builder.AddComponentParameter(110, "IsIndeterminate", true);
                    __builder.AddComponentParameter(111, "Value", 25.0);
                    __builder.AddComponentParameter(112, "Minimum", 0.0);
                    __builder.AddComponentParameter(113, "Maximum", 100.0);
                    __builder.AddComponentParameter(114, "Width", "40px");
                    __builder.AddComponentParameter(115, "Height", "40px");
                    __builder.AddComponentParameter(116, "TrackThickness", 3.0);
                    __builder.AddComponentParameter(117, "ProgressThickness", 3.0);
                    __builder.AddComponentParameter(118, "ProgressColor", "#479696");
                    __builder.AddAttribute(119, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<Syncfusion.Blazor.ProgressBar.ProgressBarAnimation>(120);
                        __builder2.AddComponentParameter(121, "Enable", true);
                        __builder2.AddComponentParameter(122, "Duration", 2000);
                        __builder2.AddComponentParameter(123, "Delay", 0);
                        __builder2.CloseComponent();
                    }));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }
                else if (IsStepCompleted(s.Index))
                {
                    // Steps before the current one, and the last step once its blink ends, get the
                    // shared static check-mark fragment.
                    __builder.AddContent(124, StepCheck);
                }
                else
                {
                    __builder.AddMarkupContent(125, "<span class=\"step-radio\"></span>");
                }
                __builder.OpenElement(126, "span");
                __builder.AddContent(127, s.Label);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.OpenElement(128, "div");
            __builder.AddAttribute(129, "class", "calibration-bottom");
            __builder.OpenElement(130, "div");
            // The manual switch is locked while a run is active (isStartDisabled) or the range is
            // updating, so the mode cannot change mid-calibration.
            __builder.AddAttribute(131, "class", "calibration-manual " + (isStartDisabled || isRangeUpdating ? "disabled" : null));
            __builder.OpenComponent<Syncfusion.Blazor.Buttons.SfSwitch<bool>>(132);
            __builder.AddComponentParameter(133, "CssClass", "calibration-manual-switch");
            __builder.AddComponentParameter(134, "Disabled", isStartDisabled || isRangeUpdating);
            __builder.AddComponentParameter(135, "Checked", manualCalibration);
            // Assigns the new value first, because OnManualCalibrationToggled reads
            // manualCalibration to choose the page title and the finish-blink state.
            __builder.AddComponentParameter(136, "CheckedChanged", EventCallback.Factory.Create<bool>(this, EventCallback.Factory.CreateInferred<bool>(this, __value =>
              {
                  manualCalibration = __value;
                  OnManualCalibrationToggled();
              }, manualCalibration)));
            __builder.AddComponentParameter(137, "CheckedExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => manualCalibration));
            __builder.CloseComponent();
            __builder.AddMarkupContent(138, "\n            ");
            __builder.AddMarkupContent(139, "<span class=\"calibration-manual-label\">Manual Calibration</span>");
            __builder.CloseElement();
            // Rendered only when the encoder reported range support. IsRangeDisabled also greys it
            // out in manual mode.
            if (measurementRangeSupported)
            {
                __builder.OpenElement(140, "div");
                __builder.AddAttribute(141, "class", "calibration-range " + (IsRangeDisabled ? "disabled" : null));
                __builder.AddMarkupContent(142, "<h3 class=\"calibration-range-title\">Measurement Range</h3>\n                ");
                __builder.OpenElement(143, "div");
                __builder.AddAttribute(144, "class", "calibration-radio-list");
                __builder.OpenComponent<Syncfusion.Blazor.Buttons.SfRadioButton<string>>(145);
                __builder.AddComponentParameter(146, "Name", "calibration-range");
                __builder.AddComponentParameter(147, "Label", "Full mechanical rotation");
                __builder.AddComponentParameter(148, "Value", RangeFull);
                // ValueChange sends the new choice to the encoder, while CheckedChanged only
                // updates selectedRange. If the write fails, UpdateMeasurementRangeAsync puts
                // selectedRange back to the previous value.
                __builder.AddComponentParameter(149, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Buttons.ChangeArgs<string>>(this, OnRangeValueChange));
                __builder.AddComponentParameter(150, "Disabled", IsRangeDisabled);
                __builder.AddComponentParameter(151, "Checked", selectedRange);
                __builder.AddComponentParameter(152, "CheckedChanged", EventCallback.Factory.Create<string>(this, EventCallback.Factory.CreateInferred<string>(this, __value => selectedRange = __value, selectedRange)));
                __builder.AddComponentParameter(153, "CheckedExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => selectedRange));
                __builder.CloseComponent();
                __builder.AddMarkupContent(154, "\n                    ");
                __builder.OpenComponent<Syncfusion.Blazor.Buttons.SfRadioButton<string>>(155);
                __builder.AddComponentParameter(156, "Name", "calibration-range");
                __builder.AddComponentParameter(157, "Label", "Limited section");
                __builder.AddComponentParameter(158, "Value", RangeLimited);
                __builder.AddComponentParameter(159, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Buttons.ChangeArgs<string>>(this, OnRangeValueChange));
                __builder.AddComponentParameter(160, "Disabled", IsRangeDisabled);
                __builder.AddComponentParameter(161, "Checked", selectedRange);
                __builder.AddComponentParameter(162, "CheckedChanged", EventCallback.Factory.Create<string>(this, EventCallback.Factory.CreateInferred<string>(this, __value => selectedRange = __value, selectedRange)));
                __builder.AddComponentParameter(163, "CheckedExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => selectedRange));
                __builder.CloseComponent();
                __builder.CloseElement();
                // Status text shown only while SetMeasurementRangeAsync is awaited.
                if (isRangeUpdating)
                {
                    __builder.AddMarkupContent(164, "<span class=\"calibration-range-status\">Updating the encoder...</span>");
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        // Sits outside the error branch, so the Options dialog can open from any view. It is modal
        // and cannot be dragged.
        __builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(165);
        __builder.AddComponentParameter(166, "Visible", isOptionsDialogOpen);
        // Keeps isOptionsDialogOpen in step with the dialog when the user closes it with the close
        // icon.
        __builder.AddComponentParameter(167, "VisibleChanged", EventCallback.Factory.Create<bool>(this, OnOptionsDialogVisibleChanged));
        __builder.AddComponentParameter(168, "Width", "420px");
        __builder.AddComponentParameter(169, "IsModal", true);
        __builder.AddComponentParameter(170, "ShowCloseIcon", true);
        __builder.AddComponentParameter(171, "AllowDragging", false);
        __builder.AddComponentParameter(172, "Closed", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.CloseEventArgs>(this, OnOptionsDialogClosed));
        __builder.AddComponentParameter(173, "CssClass", "calibration-options-dialog");
        __builder.AddAttribute(174, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(175);
            __builder2.AddAttribute(176, "Header", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.AddContent(177, "Options");
            }));
            __builder2.AddAttribute(178, "Content", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenElement(179, "div");
                __builder3.AddAttribute(180, "class", "calibration-options-dialog-content");
                // The child exists only while the dialog is open, so every close discards it and
                // every open builds it again under a new key.
                if (isOptionsDialogOpen)
                {
                    __builder3.OpenComponent<Calibration_Options>(181);
                    __builder3.AddComponentParameter(182, "ClientID", ClientID);
                    __builder3.SetKey(optionsDialogInstanceKey);
                    __builder3.CloseComponent();
                }
                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(183, "\n\n\n");
        // Inline styles for the whole page. Brand colours come from UIApparence at render time;
        // the remaining colours are fixed in the CSS text.
        __builder.OpenElement(184, "style");
        __builder.AddMarkupContent(185, "\n    .calibration-options-dialog.e-dialog {\n        border-radius: 24px !important;\n        overflow: hidden;\n    }\n\n    .calibration-options-dialog .e-dlg-header-content {\n        padding: 1.25rem 1.5rem 1rem;\n    }\n\n    .calibration-options-dialog .e-dlg-closeicon-btn {\n        width: 44px !important;\n        height: 44px !important;\n        min-width: 44px !important;\n        min-height: 44px !important;\n        padding: 0 !important;\n        border-radius: 999px !important;\n        display: inline-flex !important;\n        align-items: center;\n        justify-content: center;\n        overflow: visible !important;\n        position: relative;\n        background-color: transparent !important;\n    }\n\n    .calibration-options-dialog .e-dlg-closeicon-btn .e-btn-icon {\n        width: 16px !important;\n        height: 16px !important;\n        padding: 0 !important;\n        display: inline-flex !important;\n        align-items: center;\n        justify-content: center;\n        position: relative;\n        z-index: 1;\n        line-height: 1;\n    }\n\n    .calibration-options-dialog .e-dlg-closeicon-btn::after {\n        content: \"\";\n        position: absolute;\n        width: 38px;\n        height: 38px;\n        border-radius: 999px;\n        background-color: transparent;\n        transition: background-color 0.2s ease;\n        pointer-events: none;\n    }\n\n    .calibration-options-dialog .e-dlg-closeicon-btn:hover {\n        background-color: transparent !important;\n    }\n\n    .calibration-options-dialog .e-dlg-closeicon-btn:hover::after {\n        background-color: #f3f4f6 !important;\n    }\n\n    .calibration-options-dialog .e-dlg-content {\n        padding: 0 1.25rem 1.25rem !important;\n    }\n\n    .calibration-options-dialog-content {\n        padding-top: 0.25rem;\n    }\n\n    .calibration-workspace.intro-mode {\n        align-items: center;\n        justify-content: center;\n        padding: 24px;\n    }\n\n    .calibration-intro-card {\n        width: 100%;\n        max-width: 640px;\n        background-color: #ffffff;\n        display: flex;\n        flex-direction: column;\n        align-items: center;\n        justify-content: center;\n        padding: 24px;\n        gap: 18px;\n        font-family: 'Montserrat', \"Segoe UI\", Tahoma, Geneva, Verdana, sans-serif;\n        transform: translateY(-8px);\n    }\n\n    .intro-title {\n        font-size: 20px;\n        font-weight: 700;\n        color: #1d1d1d;\n        margin: 0;\n        text-align: center;\n    }\n\n    .intro-image {\n        width: 160px;\n        height: 160px;\n        object-fit: contain;\n    }\n\n    .intro-description {\n        margin: 0;\n        text-align: center;\n        color: #3f3f3f;\n        font-size: 15px;\n        line-height: 1.55;\n        max-width: 420px;\n        min-height: 99px;\n        display: flex;\n        flex-direction: column;\n        justify-content: center;\n    }\n\n    .intro-description p {\n        margin: 0 0 6px 0;\n    }\n\n    .intro-description p:last-child {\n        margin-bottom: 0;\n    }\n\n    .intro-dont-ask {\n        display: inline-flex;\n        align-items: center;\n        gap: 8px;\n        font-size: 14px;\n        color: #3f3f3f;\n        cursor: pointer;\n        user-select: none;\n    }\n\n    .intro-dont-ask input[type=\"checkbox\"] {\n        width: 16px;\n        height: 16px;\n        accent-color: ");
        __builder.AddContent(186, UIApparence.DallerelGeneral_BackgroundColor);
        __builder.AddMarkupContent(187, ";\n        cursor: pointer;\n    }\n\n    .intro-continue-button.e-btn,\n    .intro-continue-button.e-css.e-btn {\n        background-color: ");
        __builder.AddContent(188, UIApparence.DallerelButton_BackgroundColor);
        __builder.AddMarkupContent(189, ";\n        border-color: ");
        __builder.AddContent(190, UIApparence.DallerelButton_BackgroundColor);
        __builder.AddMarkupContent(191, ";\n        color: #ffffff;\n        border-radius: 999px;\n        min-width: 140px;\n        height: 38px;\n        font-size: 15px;\n        font-weight: 500;\n        padding: 0 22px;\n    }\n\n    .intro-continue-button.e-btn:not(:disabled):not(.e-disabled):hover,\n    .intro-continue-button.e-css.e-btn:not(:disabled):not(.e-disabled):hover {\n        background-color: ");
        __builder.AddContent(192, UIApparence.DallerelButton_HoverBackgroundColor);
        __builder.AddMarkupContent(193, ";\n        border-color: ");
        __builder.AddContent(194, UIApparence.DallerelButton_HoverBorderColor);
        __builder.AddMarkupContent(195, ";\n        color: ");
        __builder.AddContent(196, UIApparence.DallerelButton_HoverForgroundColor);
        __builder.AddMarkupContent(197, ";\n    }\n\n    .intro-help {\n        margin-top: 6px;\n        text-align: center;\n    }\n\n    .intro-help-title {\n        margin: 0 0 4px 0;\n        font-size: 13px;\n        font-weight: 700;\n        color: #3f3f3f;\n    }\n\n    .intro-help-text {\n        margin: 0;\n        font-size: 12.5px;\n        color: #9aa6c1;\n    }\n\n    .calibration-layout {\n        width: 100%;\n        height: calc(100vh - 220px);\n        min-height: 520px;\n        display: grid;\n        grid-template-columns: 1fr 240px;\n        gap: 14px;\n        padding: 0 2%;\n        box-sizing: border-box;\n    }\n\n    .calibration-workspace {\n        background-color: #FFFFFF;\n        border-radius: 14px;\n        display: flex;\n        align-items: center;\n        justify-content: center;\n        padding: 24px;\n    }\n\n    .calibration-workspace.results-mode {\n        align-items: flex-start;\n        justify-content: flex-start;\n        padding: 32px 40px;\n        overflow-y: auto;\n    }\n\n    .calibration-workspace.manual-mode {\n        align-items: stretch;\n        justify-content: flex-start;\n        padding: 32px 40px;\n        overflow-y: auto;\n    }\n\n    .calibration-results {\n        width: 100%;\n        max-width: 720px;\n        font-family: \"Segoe UI\", Tahoma, Geneva, Verdana, sans-serif;\n        color: #3f3f3f;\n    }\n\n    .results-title {\n        font-size: 22px;\n        font-weight: 600;\n        color: #4a4a4a;\n        margin: 0 0 18px 0;\n    }\n\n    .results-subtitle {\n        font-size: 13px;\n        font-weight: 700;\n        color: #4a4a4a;\n        margin: 18px 0 8px 0;\n    }\n\n    .results-table {\n        width: 100%;\n        table-layout: fixed;\n        border-collapse: collapse;\n        background-color: #ffffff;\n        border: 1px solid #e0e0e0;\n        margin-bottom: 12px;\n    }\n\n    .results-table th:nth-child(1),\n    .results-table td:nth-child(1) {\n        width: 40%;\n    }\n\n    .results-table th:nth-child(2),\n    .results-table td:nth-child(2),\n    .results-table th:nth-child(3),\n    .results-table td:nth-child(3) {\n        width: 30%;\n    }\n\n    .results-table th,\n    .results-table td {\n        text-align: left;\n        padding: 12px 16px;\n        font-size: 13px;\n        border-bottom: 1px solid #e0e0e0;\n        overflow: hidden;\n        text-overflow: ellipsis;\n        white-space: nowrap;\n    }\n\n    .results-table thead th {\n        background-color: #f5f5f5;\n        font-weight: 600;\n        color: #4a4a4a;\n    }\n\n    .results-table tbody tr:last-child td {\n        border-bottom: none;\n    }\n\n    .results-table tbody td {\n        color: #5a5a5a;\n    }\n\n    .results-actions {\n        display: flex;\n        justify-content: flex-start;\n        margin-top: 20px;\n    }\n\n    /* Dallerel green, as the Start button */\n    .calibration-action-button.recalibrate.e-btn,\n    .calibration-action-button.recalibrate.e-css.e-btn {\n        background-color: ");
        __builder.AddContent(198, UIApparence.DallerelButton_BackgroundColor);
        __builder.AddMarkupContent(199, ";\n        border-color: ");
        __builder.AddContent(200, UIApparence.DallerelButton_BackgroundColor);
        __builder.AddMarkupContent(201, ";\n        color: #fff;\n        min-width: 150px;\n        padding: 0 18px;\n        font-weight: 400 !important;\n    }\n\n    .calibration-card {\n        width: min(400px, 82%);\n        min-height: 430px;\n        border-radius: 14px;\n        background-color: #ffffff;\n        display: flex;\n        flex-direction: column;\n        align-items: center;\n        justify-content: center;\n        gap: 26px;\n        padding: 28px 22px;\n    }\n\n    .calibration-steps {\n        background-color: #ffffff;\n        border-radius: 14px;\n        padding: 20px 14px;\n        display: flex;\n        flex-direction: column;\n        gap: 10px;\n        align-items: stretch;\n    }\n\n    .step-card {\n        border: 0;\n        border-radius: 12px;\n        background-color: transparent;\n        padding: 12px 10px;\n        position: relative;\n    }\n\n    /* Connector to the next step only (the Measurement Range block follows the last step) */\n    .step-card:has(+ .step-card)::after {\n        content: \"\";\n        position: absolute;\n        left: 19px;\n        top: 35px;\n        bottom: -18px;\n        width: 2px;\n        background-color: #bdbdbd;\n        z-index: 0;\n    }\n\n    .step-item {\n        display: flex;\n        align-items: center;\n        gap: 10px;\n        color: #9d9d9d;\n        font-size: 14px;\n        font-family: \"Segoe UI\", Tahoma, Geneva, Verdana, sans-serif;\n    }\n\n    .step-item .step-radio {\n        width: 18px;\n        height: 18px;\n        min-width: 18px;\n        min-height: 18px;\n        flex: 0 0 18px;\n        aspect-ratio: 1 / 1;\n        border-radius: 50%;\n        border: 1.5px solid #9f9f9f;\n        background-color: #ffffff;\n        box-shadow: 0 0 0 4px #ffffff;\n        box-sizing: border-box;\n        position: relative;\n        z-index: 1;\n    }\n\n    .step-card.active {\n        background-color: transparent;\n        border-color: transparent;\n    }\n\n    .step-card.active .step-item {\n        color: #5a5a5a;\n    }\n\n    .step-card.active .step-radio::after {\n        content: \"\";\n        position: absolute;\n        width: 8px;\n        height: 8px;\n        border-radius: 50%;\n        background-color: #6b6b6b;\n        left: 50%;\n        top: 50%;\n        transform: translate(-50%, -50%);\n    }\n\n    .step-card.blinking .step-item,\n    .step-card.blinking-finish .step-item {\n        font-weight: 700;\n        color: #479696;\n    }\n\n    .calibration-steps .step-check {\n        width: 18px;\n        height: 18px;\n        min-width: 18px;\n        min-height: 18px;\n        flex: 0 0 18px;\n        position: relative;\n        z-index: 1;\n    }\n\n    .calibration-steps .step-spinner {\n        width: 18px;\n        height: 18px;\n        min-width: 18px;\n        min-height: 18px;\n        flex: 0 0 18px;\n        position: relative;\n        z-index: 1;\n        overflow: visible;\n    }\n\n    .calibration-steps .step-spinner > *,\n    .calibration-steps .step-spinner .e-progressbar {\n        position: absolute !important;\n        left: 50% !important;\n        top: 50% !important;\n        transform: translate(-50%, -50%) !important;\n        overflow: visible !important;\n        margin: 0 !important;\n    }\n\n    .calibration-steps .step-spinner svg {\n        overflow: visible;\n    }\n\n    /* Manual Calibration + Measurement Range: pinned to the bottom of the stepper column */\n    .calibration-bottom {\n        margin-top: auto;\n        display: flex;\n        flex-direction: column;\n        gap: 16px;\n    }\n\n    .calibration-manual {\n        padding: 16px 10px 0;\n        border-top: 1px solid #e0e0e0;\n        display: flex;\n        align-items: center;\n        gap: 8px;\n        font-family: 'Montserrat';\n    }\n\n    .calibration-manual-label {\n        font-size: 14px;\n        font-weight: 700;\n        color: #4a4a4a;\n    }\n\n    .calibration-manual.disabled .calibration-manual-label {\n        color: #b0b0b0;\n    }\n\n    .calibration-manual-switch.e-switch-wrapper {\n        border: none !important;\n        box-shadow: none !important;\n        outline: none !important;\n    }\n\n    .calibration-manual-switch.e-switch-wrapper .e-switch-inner.e-switch-active,\n    .calibration-manual-switch.e-switch-wrapper .e-switch-inner.e-switch-active .e-switch-on {\n        background-color: ");
        __builder.AddContent(202, UIApparence.DallerelButton_BackgroundColor);
        __builder.AddMarkupContent(203, " !important;\n        border-color: ");
        __builder.AddContent(204, UIApparence.DallerelButton_BackgroundColor);
        __builder.AddMarkupContent(205, " !important;\n    }\n\n    /* Measurement Range: styled as the Signal Verification page's group (sv-group / sv-radio-list) */\n    .calibration-range {\n        padding: 16px 10px 0;\n        border-top: 1px solid #e0e0e0;\n        display: flex;\n        flex-direction: column;\n        gap: 10px;\n        font-family: 'Montserrat';\n    }\n\n    .calibration-range-title {\n        font-size: 14px;\n        font-weight: 700;\n        color: #4a4a4a;\n        margin: 0 0 2px 0;\n    }\n\n    .calibration-range.disabled .calibration-range-title,\n    .calibration-range.disabled .e-radio + label,\n    .calibration-range.disabled .e-radio + label .e-label {\n        color: #b0b0b0;\n    }\n\n    .calibration-range-status {\n        font-size: 12px;\n        color: #777;\n    }\n\n    .calibration-radio-list {\n        display: flex;\n        flex-direction: column;\n        gap: 8px;\n    }\n\n    .calibration-radio-list .e-radio + label,\n    .calibration-radio-list .e-radio + label .e-label {\n        font-family: 'Montserrat';\n        font-size: 14px;\n    }\n\n    .calibration-radio-list .e-radio-wrapper {\n        transform: scale(0.92);\n        transform-origin: left center;\n    }\n\n    .calibration-radio-list .e-radio:checked + label::before,\n    .calibration-radio-list .e-radio:checked:focus + label::before,\n    .calibration-radio-list .e-radio:checked:hover + label::before {\n        border-color: #3f3f3f;\n        background-color: #ffffff;\n    }\n\n    .calibration-radio-list .e-radio:checked + label::after,\n    .calibration-radio-list .e-radio:checked:focus + label::after,\n    .calibration-radio-list .e-radio:checked:hover + label::after {\n        background-color: #3f3f3f;\n        color: #3f3f3f;\n    }\n\n    .calibration-radio-list .e-radio + label .e-ripple-element {\n        background-color: #3f3f3f;\n    }\n\n    .target-icon {\n        width: 220px;\n        height: 220px;\n        border: 1.4px solid #8f8f8f;\n        border-radius: 50%;\n        position: relative;\n        box-sizing: border-box;\n        opacity: 0.55;\n    }\n\n    .target-icon::before,\n    .target-icon::after {\n        content: \"\";\n        position: absolute;\n        inset: 27px;\n        border: 1.2px solid #909090;\n        border-radius: 50%;\n    }\n\n    .target-icon::after {\n        inset: 58px;\n    }\n\n    .target-icon .target-center {\n        position: absolute;\n        left: 50%;\n        top: 50%;\n        transform: translate(-50%, -50%);\n        width: 48px;\n        height: 48px;\n        border-radius: 50%;\n        border: 1px solid #8f8f8f;\n        color: #777;\n        display: inline-flex;\n        align-items: center;\n        justify-content: center;\n        font-size: 30px;\n        line-height: 1;\n    }\n\n    .calibration-image {\n        width: 330px;\n        height: 330px;\n        object-fit: contain;\n        background-color: #ffffff;\n    }\n\n    .calibration-message {\n        font-size: 18px;\n        color: #3f3f3f;\n        margin: 0;\n        text-align: center;\n        font-family: 'Montserrat';\n    }\n\n    .calibration-message.blinking-message {\n        animation: blink-message 1s steps(1, end) infinite;\n    }\n\n    @keyframes blink-message {\n        0%, 100% {\n            opacity: 1;\n        }\n        50% {\n            opacity: 0.2;\n        }\n    }\n\n    .calibration-buttons {\n        display: flex;\n        gap: 10px;\n        align-items: center;\n    }\n\n    .calibration-action-button.e-btn,\n    .calibration-action-button.e-css.e-btn {\n        border-radius: 999px;\n        min-width: 90px;\n        height: 34px;\n        font-size: 18px;\n        display: inline-flex;\n        align-items: center;\n        justify-content: center;\n    }\n\n    .calibration-action-button.start.e-btn,\n    .calibration-action-button.start.e-css.e-btn {\n        background-color: ");
        __builder.AddContent(206, UIApparence.DallerelButton_BackgroundColor);
        __builder.AddMarkupContent(207, ";\n        border-color: ");
        __builder.AddContent(208, UIApparence.DallerelButton_BackgroundColor);
        __builder.AddMarkupContent(209, ";\n        color: #fff;\n    }\n\n    .calibration-action-button.start.first-run.e-btn,\n    .calibration-action-button.start.first-run.e-css.e-btn {\n        background-color: ");
        __builder.AddContent(210, UIApparence.DallerelButton_BackgroundColor);
        __builder.AddMarkupContent(211, ";\n        border-color: ");
        __builder.AddContent(212, UIApparence.DallerelButton_BackgroundColor);
        __builder.AddMarkupContent(213, ";\n    }\n\n    .calibration-action-button.stop.e-btn,\n    .calibration-action-button.stop.e-css.e-btn {\n        background-color: #ffffff;\n        border: 1px solid #c5c5c5;\n        color: #3f3f3f;\n        font-size: 16px;\n        padding: 0 18px;\n    }\n\n    .calibration-action-button.e-btn:not(:disabled):not(.e-disabled):hover,\n    .calibration-action-button.e-css.e-btn:not(:disabled):not(.e-disabled):hover {\n        background-color: #E9E9F0 !important;\n        color: #171833 !important;\n    }\n\n    .calibration-action-button.e-btn:disabled,\n    .calibration-action-button.e-btn.e-disabled,\n    .calibration-action-button.e-css.e-btn:disabled,\n    .calibration-action-button.e-css.e-btn.e-disabled {\n        background-color: #efefef !important;\n        border-color: #d5d5d5 !important;\n        color: #9a9a9a !important;\n        cursor: not-allowed;\n        opacity: 1;\n    }\n\n    @media (max-width: 1100px) {\n        .calibration-layout {\n            grid-template-columns: 1fr;\n            height: auto;\n            min-height: 0;\n        }\n\n        .calibration-card {\n            min-height: 360px;\n        }\n\n        .calibration-message {\n            font-size: 25px;\n        }\n\n        .calibration-steps {\n            order: -1;\n            gap: 10px;\n        }\n    }\n");
        __builder.CloseElement();
    }

    /// <summary>
    /// Adds manual mode to the conditions that block Start, because a range change does not apply
    /// to a manual session.
    /// </summary>
    private bool IsRangeDisabled => isStartDisabled || isRangeUpdating || manualCalibration;
    // Without a CAA stage the manual stepper skips the CAA / MAA step
    private (int Index, string Label)[] ManualSteps => manualProgress?.CaaStageAvailable == false
        ? new[] { (0, "Start Calibration"), (1, "Voltage Offsets"), (2, "Finish Calibration") }
        : new[] { (0, "Start Calibration"), (1, "Voltage Offsets"), (2, "CAA / MAA"), (3, "Finish Calibration") };
    /// <summary>
    /// Maps the child's progress onto ManualSteps. Example: in the Offsets stage with
    /// OffsetsCalculated true it returns 2, which is CAA / MAA in the four-step list, or Finish
    /// Calibration in the three-step list used when no CAA stage exists. Supported false gives -1,
    /// so no step is active or checked. Done and any stage not listed fall to the last index.
    /// </summary>
    private int ManualStepIndex => manualProgress switch
    {
        null => 0,
        { Supported: false } => -1,
        { Started: false } => 0,
        { Stage: ManualCalibration.Stage.Offsets, OffsetsCalculated: true } => 2,
        { Stage: ManualCalibration.Stage.Offsets } => 1,
        { Stage: ManualCalibration.Stage.Caa } => 2,
        _ => ManualSteps.Length - 1
    };

    /// <summary>
    /// Runs after every switch change. A previous manual session's progress and any pending finish
    /// blink are discarded.
    /// </summary>
    private void OnManualCalibrationToggled()
    {
        manualProgress = null;
        finishBlinkTimer?.Dispose();
        // Returning to automatic mode while its results are shown (index 5, the last step) marks
        // the finish blink as done, so the finish step shows a check at once instead of a spinner
        // that no timer would end.
        isFinishBlinkDone = !manualCalibration && currentStageIndex == steps.Length - 1 ? true : false;
        // Retitles the hosting container so the tab shows whether the page is in manual mode.
        if (!string.IsNullOrWhiteSpace(ClientID))
            EventNotification.NotifyOn_NewContianerTitlePage(new PairRecord<string>
                { Id = ClientID, Data = manualCalibration ? "Calibration [Manual]" : "Calibration" });
    }

    /// <summary>
    /// Starts the finish blink only when the stage first becomes Done, so a repeated Done report
    /// does not restart it. Any stage other than Done cancels a pending blink and puts the spinner
    /// back.
    /// </summary>
    private void OnManualProgressChanged(ManualCalibration.Progress progress)
    {
        // Success blink starts when the manual session has just finished
        var justFinished = progress.Stage == ManualCalibration.Stage.Done && manualProgress?.Stage != ManualCalibration.Stage.Done;
        // Stored after justFinished is computed, because that test needs the previous stage.
        // Assigning first would make every Done report look like a repeat.
        manualProgress = progress;
        if (justFinished)
            StartFinishBlinkTimer();
        else if (progress.Stage != ManualCalibration.Stage.Done)
        {
            finishBlinkTimer?.Dispose();
            isFinishBlinkDone = false;
        }
    }

    // Width of the workspace area depends on which panel is shown (intro card, results table or steps card)
    private string? WorkspaceModeCss => manualCalibration ? "manual-mode" : showIntro ? "intro-mode" : currentStageIndex == 5 ? "results-mode" : null;
    /// <summary>
    /// Captured by OnButtonStart before the stages run. They are paired with the after lists read
    /// in LoadCalibrationResultsAsync.
    /// </summary>
    private List<ParameterModel>? offsetsParameterModelListBefore = null;
    private List<ParameterModel>? caamaaParameterModelListBefore = null;
    /// <summary>
    /// Null until a successful run has loaded results; OnRecalibrate sets them back to null so the
    /// next results view cannot show stale rows.
    /// </summary>
    private List<CalibrationResultRow>? offsetsResults = null;
    private List<CalibrationResultRow>? caamaaResults = null;

    // CAA / MAA is reported in counts; the engineering unit is electrical degrees
    private static double ConvertCaaMaaValue(double value, int resolution) =>
        Utilities.RoundUp(value * 360.0 / resolution, 2);

    /// <summary>
    /// When true, the render shows only the error component, using errorTitle and
    /// errorRecommendation. Start and OnReturnFromError clear it.
    /// </summary>
    private bool hasError = false;
    private string errorTitle = "Calibration Failed";
    private string errorRecommendation = "Calibration Failed";

    /// <summary>
    /// Both the blink class and the beep compare calibrationMessage with this text and with the
    /// rotating message, so these strings also act as state markers.
    /// </summary>
    private string startingMessage = "Press <strong>Start</strong> to begin the Calibration";
    private string calibrationMessage = "Press <strong>Start</strong> to begin the Calibration";
    private string rotatatingMessage = "Rotate the Shaft <strong>Contiguously</strong>";

    /// <summary>
    /// Null until the first SyncUi. SyncUi swaps it between the start, sweep and shaft images as
    /// the stages advance.
    /// </summary>
    private string srcImage;
    private string startingImage = "images/StartCalibration.svg";
    private string calibratingImage = "images/StartCalibrationSweep.svg";
    private string rotatingImage = "images/ShaftSweep.svg";

    /// <summary>
    /// The order matters. Shared state is reset and both handlers are attached, the shell is told
    /// which buttons to show, configuration decides the intro and mute settings, and SyncUi puts
    /// the page into the waiting state. The factory warning and the measurement range come last.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Reset the state left by a previous component instance, if any
        AutoCalibrationState.AutoCalibrationCanceledbyUser = false;
        AutoCalibrationState.CurrentState = Shared.Enums.AutoCalibrationStateEnums.Start;
        // Both subscriptions are removed in Dispose; without that, a disposed page would keep
        // receiving stage changes and Options requests.
        AutoCalibrationState.AutoCalibrationDataChanged += AutoCalibrationStateHasChanged;
        EventNotification.OpenChartOptions += HandleOpenOptions;

        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            EventNotification.NotifyOn_HideSettingButton(new PairRecord<string>() { Id = ClientID, Data = "Calibration" });
            EventNotification.NotifyOn_ShowBackButton(new PairRecord<string>() { Id = ClientID, Data = "Calibration" });
            EventNotification.NotifyOn_ShowHomeButton(new PairRecord<string>() { Id = ClientID, Data = "Calibration" });
            EventNotification.NotifyOn_ShowOptionsButton(new PairRecord<string>() { Id = ClientID, Data = "Calibration" });
        }

        var config = await ConfigService.LoadAsync();
        // Any non-zero SkipCalibrationIntro hides the intro and pre-ticks its checkbox.
        showIntro = config.SkipCalibrationIntro == 0;
        dontAskAgain = config.SkipCalibrationIntro != 0;
        audioNotificationsMuted = config.MuteAudioNotifications != 0;

        // Sets stage index 0, the start message and image, and enables Start. After the first
        // render, OnAfterRenderAsync sees the blinking start message and beeps, unless the intro
        // is showing.
        await SyncUi(AutoCalibrationState.CurrentState);
        ShowFactoryCalibratedWarning();
        // Runs after the waiting state is applied, because it may write the range to the encoder
        // and render the updating status while doing so.
        await LoadMeasurementRangeAsync();
    }

    /// <summary>
    /// False when ClientID is blank or the encoder is unknown. A null Family becomes an empty
    /// string and fails both tests. The comparison ignores case and surrounding spaces, and a
    /// family matches when it starts with the tested prefix plus a hyphen or equals the bare
    /// letters exactly.
    /// </summary>
    private bool IsFactoryCalibratedFamily()
    {
        if (string.IsNullOrWhiteSpace(ClientID) || !ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
            return false;
        var family = (ManagerEncoderInformation.Dic[ClientID].Family ?? "").Trim();
        return family.StartsWith("DL-", StringComparison.OrdinalIgnoreCase) || family.Equals("DL", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Only informs the user; it does not stop calibration from starting.
    /// </summary>
    private void ShowFactoryCalibratedWarning()
    {
        if (!IsFactoryCalibratedFamily())
            return;
        ToastNotification.ToastMsg = new ToastData
        {
            Content = "The encoder has already been calibrated at the factory",
            CssClass = "e-toast-warning",
            Icon = "e-warning toast-icons",
            TimeOut = 0
        };
    }

    /// <summary>
    /// Attached to OpenChartOptions, which carries a ClientID, so only this page's dialog opens.
    /// The key is bumped before rendering so a fresh options child is created. InvokeAsync moves
    /// the render onto the component's dispatcher in case the event comes from elsewhere.
    /// </summary>
    private async void HandleOpenOptions(object? sender, PairRecord<bool> value)
    {
        if (value.Id != ClientID)
            return;
        isOptionsDialogOpen = true;
        optionsDialogInstanceKey++;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Only records the visibility the dialog reports; nothing else changes on close.
    /// </summary>
    private Task OnOptionsDialogVisibleChanged(bool visible)
    {
        isOptionsDialogOpen = visible;
        return Task.CompletedTask;
    }

    private async Task OnOptionsDialogClosed(Syncfusion.Blazor.Popups.CloseEventArgs _)
    {
        isOptionsDialogOpen = false;
        var config = await ConfigService.LoadAsync();
        audioNotificationsMuted = config.MuteAudioNotifications != 0;
    }

    /// <summary>
    /// Hides the range group when ClientID is blank or the encoder does not support it. Otherwise
    /// it selects the encoder's default range and writes it only when the current setting differs.
    /// Example: default limited, current full: the Limited radio is chosen and Update(true, Full)
    /// is called; if that write fails, the radio goes back to Full. Any exception, including from
    /// the read, leaves the group hidden.
    /// </summary>
    private async Task LoadMeasurementRangeAsync()
    {
        if (string.IsNullOrEmpty(ClientID)) return;
        try
        {
            CalibrationMeasurementRangeDto? range = await AutoCalibrationClient.GetMeasurementRangeAsync(ClientID);
            measurementRangeSupported = range?.Supported ?? false;
            if (!measurementRangeSupported) return;

            // Start from the default range and apply it to the encoder when it differs
            bool limitedSection = range!.LimitedSectionByDefault;
            selectedRange = limitedSection ? RangeLimited : RangeFull;

            // The second argument is the opposite of the default, which is the range the encoder
            // actually has in this branch, so a failed write shows the real setting.
            if (range.LimitedSection != limitedSection)
                await UpdateMeasurementRangeAsync(limitedSection, limitedSection ? RangeFull : RangeLimited);
        }
        catch (Exception)
        {
            measurementRangeSupported = false;
        }
    }

    /// <summary>
    /// With only two radio values, the previous choice is always the other one. Example: picking
    /// Limited sends true and passes Full as the value to restore on failure.
    /// </summary>
    private async Task OnRangeValueChange(Syncfusion.Blazor.Buttons.ChangeArgs<string> args)
    {
        string previousRange = args.Value == RangeLimited ? RangeFull : RangeLimited;
        await UpdateMeasurementRangeAsync(args.Value == RangeLimited, previousRange);
    }

    /// <summary>
    /// Renders once before the call so the controls lock and the status text appears while the
    /// write is in flight. A false return and an exception are handled the same way: the radio
    /// reverts and an error toast closes after 5 s. The controls unlock on both paths.
    /// </summary>
    private async Task UpdateMeasurementRangeAsync(bool limitedSection, string previousRange)
    {
        if (string.IsNullOrEmpty(ClientID)) return;

        isRangeUpdating = true;
        await InvokeAsync(StateHasChanged);

        bool resetSucceeded;
        try { resetSucceeded = await AutoCalibrationClient.SetMeasurementRangeAsync(ClientID, limitedSection); }
        catch (Exception)
        {
            resetSucceeded = false;
        }

        // Cleared before the result check so Start, the switch and the radios are enabled again
        // whether or not the write worked.
        isRangeUpdating = false;

        if (!resetSucceeded)
        {
            selectedRange = previousRange;
            ToastNotification.ToastMsg = new ToastData
            {
                Content = "The measurement range could not be updated. Please reconnect the encoder and try again.",
                CssClass = "e-toast-danger",
                Icon = "e-error toast-icons",
                TimeOut = 5000
            };
        }

        await InvokeAsync(StateHasChanged);
    }

    private bool dontAskAgain = false;

    /// <summary>
    /// Only a ticked box writes to configuration, and only as 1; unticking it never writes 0 back.
    /// The card hides either way.
    /// </summary>
    private async Task OnIntroContinue()
    {
        if (dontAskAgain)
        {
            var config = await ConfigService.LoadAsync();
            config.SkipCalibrationIntro = 1;
            await ConfigService.SaveAsync(config);
        }
        showIntro = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Does nothing when ClientID is blank or the amplitude check returns an error message; the
    /// page state stays unchanged in both cases. Otherwise it clears the cancel flag and the error
    /// view, records the before parameters, and only then moves CurrentState to
    /// AutoCalibrationStarted, so the before lists are already filled when the stages begin.
    /// </summary>
    private async Task OnButtonStart()
    {
        if (string.IsNullOrWhiteSpace(ClientID))
            return;

        // Refuse to start when the amplitude check reports an error
        var amplitudeError = await AutoCalibrationClient.GetAmplitudeCheckErrorAsync(ClientID);
        // A null result means the check passed; any string is treated as the error text shown to
        // the user.
        if (amplitudeError != null)
        {
            ShowAmplitudeCheckError(amplitudeError);
            return;
        }

        // Must be cleared before the stages run, because SetCalibrationState drops every
        // non-waiting state while it is true and ShowErrorToast stays silent.
        AutoCalibrationState.AutoCalibrationCanceledbyUser = false;

        hasRunOnce = true;
        hasError = false;

        // Filled once per Start. LoadCalibrationResultsAsync compares the encoder's state after
        // calibration against these lists, and BuildResultRows treats a null list as missing
        // before values.
        offsetsParameterModelListBefore = await AutoCalibrationClient.GetOffsetParametersListAsync(ClientID);
        caamaaParameterModelListBefore = await AutoCalibrationClient.GetCaaMaaParametersListAsync(ClientID);

        AutoCalibrationState.CurrentState = Shared.Enums.AutoCalibrationStateEnums.RunAutoCalibration;
        await InvokeAsync(StateHasChanged);
    }

    private void ShowAmplitudeCheckError(string message)
    {
        // Error toast with the failing channels; closes after 8 s
        ToastNotification.ToastMsg = new ToastData
        {
            Content = message,
            CssClass = "e-toast-danger",
            Icon = "e-error toast-icons",
            TimeOut = 8000
        };
    }

    /// <summary>
    /// Clears the error view and every toast, then applies the waiting state. hasError must be
    /// false before SyncUi's render, or the error view would remain.
    /// </summary>
    private async Task OnReturnFromError()
    {
        hasError = false;
        ToastNotification.ClearAllOpenedToast(true);
        AutoCalibrationState.CurrentState = Shared.Enums.AutoCalibrationStateEnums.Start;

        await SyncUi(Shared.Enums.AutoCalibrationStateEnums.Start);
    }

    /// <summary>
    /// Disposing the blink timer keeps a pending tick from marking the next run's finish step as
    /// done; SyncUi's waiting state then sets stage index 0 and leaves the results view.
    /// </summary>
    private async Task OnRecalibrate()
    {
        ToastNotification.ClearAllOpenedToast(true);
        offsetsResults = null;
        caamaaResults = null;
        finishBlinkTimer?.Dispose();
        isFinishBlinkDone = false;
        AutoCalibrationState.CurrentState = Shared.Enums.AutoCalibrationStateEnums.Start;

        await SyncUi(Shared.Enums.AutoCalibrationStateEnums.Start);
    }


    /// <summary>
    /// The cancel flag is set before the waiting state is applied, so stage results that arrive
    /// later are dropped by SetCalibrationState and cannot overwrite the reset view. The flag stays
    /// set until the next Start, which also keeps ShowErrorToast silent. An HTTP failure while
    /// cancelling is ignored so the encoder software reset still runs.
    /// </summary>
    private async Task OnButtonStop()
    {
        AutoCalibrationState.CurrentState = Shared.Enums.AutoCalibrationStateEnums.Start;
        AutoCalibrationState.AutoCalibrationCanceledbyUser = true;
        // Reset UI immediately
        await SyncUi(Shared.Enums.AutoCalibrationStateEnums.Start);

        // Stop any calibration step still running and reset the software.
        try { await AutoCalibrationClient.CancelCalibrationStepAsync(ClientID); }
        catch (HttpRequestException) { }
        await GeneralClient.EncoderSoftwareResetAsync(ClientID);

        await InvokeAsync(StateHasChanged);
    }


    /// <summary>
    /// Forwards AutoCalibrationState change events; as an async void handler it returns to the
    /// event source without waiting for the stage to finish.
    /// </summary>
    private async void AutoCalibrationStateHasChanged(object? sender, Shared.Enums.AutoCalibrationStateEnums value) =>
        SetCalibrationState(value);

    /// <summary>
    /// Both the event handler and every successful stage in SyncUi call this to move to the next
    /// state. Being async void, the caller's SyncUi continues to its final render while the next
    /// stage's request is still pending, so the stages form a chain of calls that nothing awaits.
    /// WaitingForStart always gets through the cancel check, so a stop can always reset the view.
    /// </summary>
    private async void SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums value)
    {
        // The wait loop of the running step keeps executing after a user stop; do not let it
        // overwrite the reset UI that OnButtonStop has already applied.
        if (AutoCalibrationState.AutoCalibrationCanceledbyUser && value != Shared.Enums.AutoCalibrationStateEnums.Start)
            return;
        await SyncUi(value);
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Silent after a user stop. Otherwise it stops the idle monitor, posts a danger toast, marks
    /// calibration failed in shared state, publishes the failure, switches to the error view with
    /// the given title and recommendation, and resets the encoder software.
    /// </summary>
    private async Task ShowErrorToast(string message, string recommendation = "Please verify that the encoder is installed correctly.")
    {
        if (AutoCalibrationState.AutoCalibrationCanceledbyUser)
            return;

        StopRotationMonitor();
        var toastData = new ToastData
        {
            Content = message,
            CssClass = "e-toast-danger",
            Icon = "e-error toast-icons"
        };

        ToastNotification.ToastMsg = toastData;

        // The three flags are set as a set, mirroring the success branch, so exactly one of
        // succeeded or failed is true after a run ends.
        AutoCalibrationState.IsCalibrationSucceeded = false;
        AutoCalibrationState.IsCalibrationStale = false;
        AutoCalibrationState.IsCalibrationFailed = true;
        EventNotification.NotifyOn_TurnOnCalibration(new PairRecord<bool>() { Id = ClientID, Data = false });
        EventNotification.NotifyOn_CalibrationFailed(new PairRecord<bool>() { Id = ClientID, Data = true });
        hasError = true;
        errorTitle = message;
        errorRecommendation = recommendation;

        await GeneralClient.EncoderSoftwareResetAsync(ClientID);
    }

    /// <summary>
    /// The success toast posted when the calibration chain completes.
    /// </summary>
    private void ShowOkToast(string message)
    {
        var toastData = new ToastData
        {
            TimeOut = 0,
            Content = message,
            CssClass = "e-toast-success",
            Icon = "e-success toast-icons"
        };

        ToastNotification.ToastMsg = toastData;
    }


    /// <summary>
    /// One state per call. Every stage case stores the client's model in
    /// AutoCalibrationState.AutoCalibrationModel, queues the next state when Result is true, and
    /// calls ShowErrorToast when it is false. When the client returns null, the case only ends: no
    /// next state, no error view. Every case finishes with the same render.
    /// </summary>
    private async Task SyncUi(Shared.Enums.AutoCalibrationStateEnums value)
    {
        switch (value)
        {
            // Shared reset target for start-up, stop, error return and recalibrate. It also ends
            // the idle monitor and its warning.
            case Shared.Enums.AutoCalibrationStateEnums.Start:
                StopRotationMonitor();
                currentStageIndex = 0;
                calibrationMessage = startingMessage;
                srcImage = startingImage;
                isStartDisabled = false;
                isStopDisabled = true;

                break;

            // Leaves the start message in place and only swaps the image and buttons. Then it
            // jumps to the first jitter stage through SetCalibrationState so the cancel check
            // applies.
            case Shared.Enums.AutoCalibrationStateEnums.RunAutoCalibration:
                currentStageIndex = 1;
                isStartDisabled = true;
                isStopDisabled = false;
                srcImage = calibratingImage;
                SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums.FineJitterTest);
                break;

            #region Jitter
            case Shared.Enums.AutoCalibrationStateEnums.FineJitterTest:
                // Jitter stages run Fine, Medium, Coarse, then hand over to Fine amplitude; all
                // three keep stage index 1.
                AutoCalibrationState.AutoCalibrationModel = await AutoCalibrationClient.GetFineJitterAsync(ClientID);
                if (AutoCalibrationState.AutoCalibrationModel != null)
                {
                    if (AutoCalibrationState.AutoCalibrationModel.Result)
                        SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums.MediumJitterTest);
                    else
                        await ShowErrorToast("Fine Jitter Test Failed");
                }

                break;

            case Shared.Enums.AutoCalibrationStateEnums.MediumJitterTest:
                AutoCalibrationState.AutoCalibrationModel = await AutoCalibrationClient.GetMediumJitterAsync(ClientID);
                if (AutoCalibrationState.AutoCalibrationModel != null)
                {
                    if (AutoCalibrationState.AutoCalibrationModel.Result)
                        SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums.CoarseJitterTest);
                    else
                        await ShowErrorToast("Medium Jitter Test Failed");
                }

                break;

            case Shared.Enums.AutoCalibrationStateEnums.CoarseJitterTest:
                AutoCalibrationState.AutoCalibrationModel = await AutoCalibrationClient.GetCoarseJitterAsync(ClientID);
                if (AutoCalibrationState.AutoCalibrationModel != null)
                {
                    if (AutoCalibrationState.AutoCalibrationModel.Result)
                        SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums.FineAmplitudeCalibration);
                    else
                        await ShowErrorToast("Coarse Jitter Test Failed");
                }

                break;
            #endregion
            #region Amplitude
            // The first stage that needs the shaft turning. It shows the rotate message and image
            // (which triggers a beep) and starts the idle monitor. The monitor keeps running
            // through the offsets and CAA/MAA stages until success, an error or a stop.
            case Shared.Enums.AutoCalibrationStateEnums.FineAmplitudeCalibration:
                currentStageIndex = 2;
                calibrationMessage = rotatatingMessage;
                srcImage = rotatingImage;
                StartRotationMonitor();

                AutoCalibrationState.AutoCalibrationModel = await AutoCalibrationClient.GetFineAmplitudeCalibrationAsync(ClientID);
                if (AutoCalibrationState.AutoCalibrationModel != null)
                {
                    // Only this stage's failure passes a recommendation about mechanical
                    // installation; the other failures use ShowErrorToast's default text.
                    if (AutoCalibrationState.AutoCalibrationModel.Result)
                        SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums.MediumAmplitudeCalibration);
                    else
                        await ShowErrorToast("Fine Amplitude Calibration Failed", "1. Correct mechanical installation\n2. Add or remove shims\n3. Restart calibration.");
                }

                break;

            case Shared.Enums.AutoCalibrationStateEnums.MediumAmplitudeCalibration:
                AutoCalibrationState.AutoCalibrationModel = await AutoCalibrationClient.GetMediumAmplitudeCalibrationAsync(ClientID);
                if (AutoCalibrationState.AutoCalibrationModel != null)
                {
                    if (AutoCalibrationState.AutoCalibrationModel.Result)
                        SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums.CoarseAmplitudeCalibration);
                    else
                        await ShowErrorToast("Medium Amplitude Calibration Failed");
                }
                break;

            case Shared.Enums.AutoCalibrationStateEnums.CoarseAmplitudeCalibration:
                AutoCalibrationState.AutoCalibrationModel = await AutoCalibrationClient.GetCoarseAmplitudeCalibrationAsync(ClientID);
                if (AutoCalibrationState.AutoCalibrationModel != null)
                {
                    if (AutoCalibrationState.AutoCalibrationModel.Result)
                        SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums.FineOffsetsCalibration);
                    else
                        await ShowErrorToast("Coarse Amplitude Calibration Failed");
                }
                break;
            #endregion
            #region Offsets
            // The offsets stages move the stepper to index 3 and otherwise follow the same Fine,
            // Medium, Coarse pattern before CAA/MAA.
            case Shared.Enums.AutoCalibrationStateEnums.FineOffsetsCalibration:
                currentStageIndex = 3;

                AutoCalibrationState.AutoCalibrationModel = await AutoCalibrationClient.GetFineOffsetsAsync(ClientID);
                if (AutoCalibrationState.AutoCalibrationModel != null)
                {
                    if (AutoCalibrationState.AutoCalibrationModel.Result)
                        SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums.MediumOffsetsCalibration);
                    else
                        await ShowErrorToast("Fine Offsets Calibration Failed");
                }

                break;

            case Shared.Enums.AutoCalibrationStateEnums.MediumOffsetsCalibration:
                AutoCalibrationState.AutoCalibrationModel = await AutoCalibrationClient.GetMediumOffsetsAsync(ClientID);
                if (AutoCalibrationState.AutoCalibrationModel != null)
                {
                    if (AutoCalibrationState.AutoCalibrationModel.Result)
                        SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums.CoarseOffsetsCalibration);
                    else
                        await ShowErrorToast("Medium Offsets Calibration Failed");
                }

                break;

            case Shared.Enums.AutoCalibrationStateEnums.CoarseOffsetsCalibration:
                AutoCalibrationState.AutoCalibrationModel = await AutoCalibrationClient.GetCoarseOffsetsAsync(ClientID);
                if (AutoCalibrationState.AutoCalibrationModel != null)
                {
                    if (AutoCalibrationState.AutoCalibrationModel.Result)
                        SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums.CaaMaa);
                    else
                        await ShowErrorToast("Coarse Offsets Calibration Failed");
                }

                break;
            #endregion
            #region CAA

            // The last measuring stage, shown at index 4; success leads to CalibrationSucceeded.
            case Shared.Enums.AutoCalibrationStateEnums.CaaMaa:
                currentStageIndex = 4;

                AutoCalibrationState.AutoCalibrationModel = await AutoCalibrationClient.GetCaaMaaAsync(ClientID);
                if (AutoCalibrationState.AutoCalibrationModel != null)
                {
                    if (AutoCalibrationState.AutoCalibrationModel.Result)
                        SetCalibrationState(Shared.Enums.AutoCalibrationStateEnums.Results);
                    else
                        await ShowErrorToast("CAA/MAA Calibration Failed");
                }
                break;

            #endregion
            // Stops monitoring and shows index 4 while the after values load, then switches to the
            // results view at index 5 and starts the two-second finish blink. Task.Yield lets that
            // render go out before the success toast, the success flags, the notification and the
            // encoder software reset that follow.
            case Shared.Enums.AutoCalibrationStateEnums.Results:
                StopRotationMonitor();
                currentStageIndex = 4;
                await InvokeAsync(StateHasChanged);
                await LoadCalibrationResultsAsync();
                currentStageIndex = 5;
                isStartDisabled = false;
                isStopDisabled = true;
                StartFinishBlinkTimer();
                await InvokeAsync(StateHasChanged);
                await Task.Yield();

                ShowOkToast("Calibration Completed Successfully");
                AutoCalibrationState.IsCalibrationSucceeded = true;
                AutoCalibrationState.IsCalibrationStale = false;
                AutoCalibrationState.IsCalibrationFailed = false;
                EventNotification.NotifyOn_TurnOnCalibration(new PairRecord<bool>() { Id = ClientID, Data = true });
                await GeneralClient.EncoderSoftwareResetAsync(ClientID);
                break;
        }

        // Repeats the render for every state, including those that have already rendered.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Excludes the intro card and the results view, where the message is not on screen, so no beep
    /// plays there.
    /// </summary>
    private bool IsMessageBlinking =>
        !showIntro && currentStageIndex != 5 &&
        (calibrationMessage == startingMessage || calibrationMessage == rotatatingMessage);

    /// <summary>
    /// Runs after every render and beeps only when the blinking message changes. Example: waiting
    /// shows the start message and beeps once; the rotate message then beeps once; the results view
    /// sets the last message to null, so the next waiting state beeps again. A muted page still
    /// records the message, so unmuting does not replay it.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        var currentBlinkingMessage = IsMessageBlinking ? calibrationMessage : null;

        if (currentBlinkingMessage == lastBeepedMessage)
            return;

        lastBeepedMessage = currentBlinkingMessage;

        if (currentBlinkingMessage != null && !audioNotificationsMuted)
        {
            try
            {
                // A disconnected circuit during the JavaScript call is ignored; the message is
                // already recorded, so no retry happens.
                await JS.InvokeVoidAsync("talranorBeep.once");
            }
            catch (JSDisconnectedException)
            {
                // Component disconnected
            }
        }
    }

    // The right stepper follows the active mode: manual sessions show their own progress
    private (int Index, string Label)[] DisplaySteps => manualCalibration ? ManualSteps : steps;
    /// <summary>
    /// -1 from ManualStepIndex means no step is active or checked in manual mode.
    /// </summary>
    private int DisplayStageIndex => manualCalibration ? ManualStepIndex : currentStageIndex;

    /// <summary>
    /// Example: at index 3, steps 0 to 3 are active; at -1, none are.
    /// </summary>
    private bool IsStepActive(int index) => index <= DisplayStageIndex && DisplayStageIndex >= 0;

    /// <summary>
    /// Steps before the current one are complete. The current step is complete only when it is the
    /// last step and its finish blink has ended; any other current step shows a spinner.
    /// </summary>
    private bool IsStepCompleted(int index)
    {
        if (DisplayStageIndex < 0)
            return false;
        if (index < DisplayStageIndex)
            return true;

        int lastStageIndex = DisplaySteps.Length - 1;
        return index == DisplayStageIndex && index == lastStageIndex && isFinishBlinkDone;
    }

    /// <summary>
    /// Static so one fragment is shared by every check mark; it captures no instance state.
    /// </summary>
    private static readonly RenderFragment StepCheck = (__builder2) =>
    {
        __builder2.AddMarkupContent(214, "<span class=\"step-check\"><svg viewBox=\"0 0 20 20\" width=\"18\" height=\"18\" aria-hidden=\"true\"><circle cx=\"10\" cy=\"10\" r=\"10\" fill=\"#029993\"></circle>\n                <path d=\"M5.5 10.3l2.8 2.8 6.2-6.2\" fill=\"none\" stroke=\"#ffffff\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"></path></svg></span>");
    };

    /// <summary>
    /// Only the current step gets a class. Example: at index 5 in automatic mode, the finish step
    /// returns blinking-finish for two seconds, then null, and IsStepCompleted shows its check. In
    /// the waiting state, step 0 returns blinking and shows a spinner.
    /// </summary>
    private string? GetBlinkClass(int index)
    {
        if (DisplayStageIndex != index)
            return null;

        if (index == DisplaySteps.Length - 1)
        {
            if (!isFinishBlinkDone)
                return "blinking-finish";

            return null;
        }

        return "blinking";
    }

    /// <summary>
    /// Disposes any earlier timer first, so only one blink can end. The one-shot callback runs off
    /// the render context, so it uses InvokeAsync to render.
    /// </summary>
    private void StartFinishBlinkTimer()
    {
        finishBlinkTimer?.Dispose();
        isFinishBlinkDone = false;
        finishBlinkTimer = new System.Threading.Timer(_ =>
        {
            isFinishBlinkDone = true;
            _ = InvokeAsync(StateHasChanged);
        }, null, TimeSpan.FromSeconds(2), System.Threading.Timeout.InfiniteTimeSpan);
    }


    /// <summary>
    /// First tick after one second, then every second. Each tick only queues
    /// CheckShaftRotationAsync on the component's dispatcher, so the check runs in step with UI
    /// state changes.
    /// </summary>
    private void StartRotationMonitor()
    {
        rotationMonitorTimer?.Dispose();
        rotationMonitorTimer = new System.Threading.Timer(_ =>
        {
            _ = InvokeAsync(CheckShaftRotationAsync);
        }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
    }

    /// <summary>
    /// Setting the field to null, not just disposing it, is what makes an in-flight
    /// CheckShaftRotationAsync drop its result.
    /// </summary>
    private void StopRotationMonitor()
    {
        rotationMonitorTimer?.Dispose();
        rotationMonitorTimer = null;
        HideRotationWarning();
    }

    /// <summary>
    /// Skips the poll when monitoring has stopped, another poll is running or there is no client.
    /// The timer field is checked again after the await because a stop may happen while waiting.
    /// Any exception is swallowed, so a failed poll just waits for the next tick, and finally
    /// always releases the guard.
    /// </summary>
    private async Task CheckShaftRotationAsync()
    {
        if (rotationMonitorTimer is null || isCheckingRotation || string.IsNullOrEmpty(ClientID))
            return;

        isCheckingRotation = true;
        try
        {
            var rotation = await AutoCalibrationClient.GetRotationAsync(ClientID);
            if (rotationMonitorTimer is null || rotation?.IdleSeconds is null)
                return;

            // Example: 2 s hides any warning, 12 s shows it, and 30 s or more stops the run and
            // skips the warning logic.
            var idleSeconds = rotation.IdleSeconds.Value;
            if (idleSeconds >= RotationTimeoutSeconds)
            {
                await StopCalibrationOnRotationTimeoutAsync();
                return;
            }

            if (idleSeconds >= RotationWarningSeconds)
                ShowRotationWarning();
            else
                HideRotationWarning();
        }
        catch (Exception)
        {
        }
        finally
        {
            isCheckingRotation = false;
        }
    }

    /// <summary>
    /// Posts the warning once per idle spell. rotationWarningVisible blocks reposting until
    /// HideRotationWarning clears it.
    /// </summary>
    private void ShowRotationWarning()
    {
        if (rotationWarningVisible)
            return;

        rotationWarningVisible = true;
        ToastNotification.ToastMsg = new ToastData
        {
            Content = RotationWarningMessage,
            CssClass = "e-toast-warning",
            Icon = "e-warning toast-icons",
            TimeOut = 0
        };
    }

    /// <summary>
    /// Clears every open toast, not only the warning, and only when this page posted the warning.
    /// </summary>
    private void HideRotationWarning()
    {
        if (!rotationWarningVisible)
            return;

        rotationWarningVisible = false;
        ToastNotification.ClearAllOpenedToast(true);
    }

    /// <summary>
    /// The timeout toast is posted after OnButtonStop because the stop path clears toasts through
    /// HideRotationWarning; posting earlier would lose it.
    /// </summary>
    private async Task StopCalibrationOnRotationTimeoutAsync()
    {
        StopRotationMonitor();
        await OnButtonStop();
        ToastNotification.ToastMsg = new ToastData
        {
            Content = RotationTimeoutMessage,
            CssClass = "e-toast-danger",
            Icon = "e-error toast-icons",
            TimeOut = 0
        };
    }

    /// <summary>
    /// Reads the after lists and pairs them with the lists captured at Start. Offsets pass through
    /// ConvertCountToMilliVolt with the fixed factor given here. CAA/MAA counts go through
    /// ConvertCaaMaaValue with 32768: 8192 counts become 8192 × 360 / 32768 = 90 degrees, and 100
    /// counts are about 1.0986 before rounding to two decimals.
    /// </summary>
    private async Task LoadCalibrationResultsAsync()
    {
        var offsetsAfter = await AutoCalibrationClient.GetOffsetParametersListAsync(ClientID);
        var caamaaAfter = await AutoCalibrationClient.GetCaaMaaParametersListAsync(ClientID);

        offsetsResults = BuildResultRows(offsetsParameterModelListBefore, offsetsAfter,
            v => Utilities.ConvertCountToMilliVolt(v, 7.1806618e-05));
        caamaaResults = BuildResultRows(caamaaParameterModelListBefore, caamaaAfter,
            v => ConvertCaaMaaValue(v, 32768));
    }

    /// <summary>
    /// The after list drives the rows, so a null after list gives an empty table. Each after
    /// parameter is matched to its before value by name, then by position, else 0; with duplicate
    /// names the last before entry wins. Example: before [A=1, B=2], after [B=5, C=7] gives B 2→5,
    /// and C takes position 1's value 2.
    /// </summary>
    private static List<CalibrationResultRow> BuildResultRows(
        List<ParameterModel>? before,
        List<ParameterModel>? after,
        Func<double, double> convert)
    {
        var rows = new List<CalibrationResultRow>();
        if (after == null)
            return rows;

        // Match each parameter by name so an ordering difference cannot mix up the Before/After values
        var beforeByName = new Dictionary<string, double>();
        // Entries without a name are left out of the lookup but can still be matched by position.
        if (before != null)
            foreach (var b in before)
                if (!string.IsNullOrEmpty(b.Name))
                    beforeByName[b.Name] = b.Value;

        for (int i = 0; i < after.Count; i++)
        {
            string? name = after[i].Name;
            // A missing before value stays 0 and still goes through convert, so it shows as the
            // converted value of zero, not as a blank.
            double beforeValue = 0;
            if (!string.IsNullOrEmpty(name) && beforeByName.TryGetValue(name, out var matched))
                beforeValue = matched;
            else if (before != null && i < before.Count)
                beforeValue = before[i].Value; // fall back to the same position

            rows.Add(new CalibrationResultRow
            {
                ParameterName = name,
                BeforeValue = convert(beforeValue),
                AfterValue = convert(after[i].Value)
            });
        }
        return rows;
    }

    /// <summary>
    /// Undoes what OnInitializedAsync set up: both timers stop, both handlers detach, toasts clear,
    /// and the back, home and options buttons hide for this ClientID.
    /// </summary>
    public void Dispose()
    {
        finishBlinkTimer?.Dispose();
        rotationMonitorTimer?.Dispose();
        rotationMonitorTimer = null;
        AutoCalibrationState.AutoCalibrationDataChanged -= AutoCalibrationStateHasChanged;
        EventNotification.OpenChartOptions -= HandleOpenOptions;
        ToastNotification.ClearAllOpenedToast(true);
        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            EventNotification.NotifyOn_HideBackButton(new PairRecord<string>() { Id = ClientID, Data = "Calibration" });
            EventNotification.NotifyOn_HideHomeButton(new PairRecord<string>() { Id = ClientID, Data = "Calibration" });
            EventNotification.NotifyOn_HideOptionsButton(new PairRecord<string>() { Id = ClientID, Data = "Calibration" });
        }
    }

}
