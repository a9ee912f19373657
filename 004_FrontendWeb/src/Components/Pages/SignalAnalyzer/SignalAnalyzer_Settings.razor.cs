/*
 * Holds the chosen review channel as a string that the radio buttons bind to two-way and that
 * label clicks set through SelectChannel. Every real change passes through the setter, which maps
 * the string to a ChannelType and notifies the host page.
 */
#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Shared.Enums;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.SignalAnalyzer
{
    /// <summary>
    /// Settings panel for the Signal Analyzer page - just the review-channel selector now.
    ///
    /// Session-only default: a plain field initializer resets this to "Fine" every time the
    /// component is recreated.
    /// </summary>
    public partial class SignalAnalyzer_Settings
    {
        /// <summary>
        /// When false the Medium option is hidden entirely.
        /// </summary>
        [Parameter] public bool MediumChannelAvailable { get; set; } = false;

        /// <summary>
        /// Raised when the user picks Fine/Medium/Coarse.
        /// </summary>
        [Parameter] public EventCallback<ChannelType> ChannelChanged { get; set; }

        /// <summary>
        /// Kept as a plain string (not an enum) and mapped to a <see cref="ChannelType"/> when it changes;
        /// anything other than "Medium" or "Coarse" counts as Fine.
        /// </summary>
        private string channelSetting
        {
            get => _channelSetting;
            set
            {
                // Returns early on the current value, so re-selecting a channel never raises
                // ChannelChanged twice.
                if (_channelSetting == value) return;
                // Stored before notifying, so a same-value set triggered by the host's re-render
                // stops at the guard.
                _channelSetting = value;
                ChannelChanged.InvokeAsync(value switch
                {
                    "Medium" => ChannelType.Medium,
                    "Coarse" => ChannelType.Coarse,
                    _        => ChannelType.Fine
                });
            }
        }
        /// <summary>
        /// This default checks the Fine radio on first render, and no ChannelChanged is raised for
        /// it.
        /// </summary>
        private string _channelSetting = "Fine";

        /// <summary>Lets a channel's label switch channels directly, beside its radio button.</summary>
        private void SelectChannel(string channelKey) => channelSetting = channelKey;
    }
}
