/*
 * Holds the tooltip options of the flow diagram as component parameters, each backed by a private
 * field that carries its default. Every setter stores the value and calls MarkAsChanged only when
 * it differs from the stored one, so reassigning an equal value raises no change notification. The
 * node and link templates receive a SankeyNodeContext or SankeyLinkContext, whose Node or Link is
 * the item the template renders.
 */
namespace Syncfusion.Blazor.Sankey
{
	using Microsoft.AspNetCore.Components;
	using Syncfusion.Blazor.Internal;
	using System.Linq;

	/// <summary>
	/// The `TooltipSettings` component configures the tooltip behavior in the Sankey diagram chart,
	/// enabling customization of tooltip display, fill color, opacity, and text styling for enhanced
	/// data visualization and user interaction.
	/// </summary>
#pragma warning disable CA1724
	public class SankeyTooltipSettings : SankeyComponentBase
	{
#pragma warning restore CA1724
		/// <summary>
		/// Defaults: tooltip shown, empty fill and formats, 0.75 opacity, and animation on with a
		/// 300 ms move duration and a 1000 ms fade-out.
		/// </summary>
		private bool _enable = true;
		private string _fill = string.Empty;
		private double _opacity = 0.75;
		private string _nodeFormat = string.Empty;
		private string _linkFormat = string.Empty;
		private bool _enableAnimation = true;
		private double _duration = 300d;
		private double _fadeOutDuration = 1000d;

		/// <summary>
		/// This property specifies whether the tooltip should be enable or not.
		/// </summary>
		[Parameter]
		public bool Enable
		{
			get { return _enable; }
			set
			{
				if (_enable != value)
				{
					_enable = value;
					MarkAsChanged();
				}
			}
		}

		/// <summary>
		/// This property specifies the fill color for the Sankey diagram tooltip element.
		/// </summary>
		[Parameter]
		public string Fill
		{
			get { return _fill; }
			set
			{
				// String comparison is ordinal and case-sensitive, so "Red" replacing "red" counts
				// as a change, and null and empty are distinct values.
				if (_fill != value)
				{
					_fill = value;
					MarkAsChanged();
				}
			}
		}

		/// <summary>
		/// This property specifies the tooltip opacity.
		/// </summary>
		[Parameter]
		public double Opacity
		{
			get { return _opacity; }
			set
			{
				// NaN never equals itself, so assigning NaN calls MarkAsChanged on every
				// assignment.
				if (_opacity != value)
				{
					_opacity = value;
					MarkAsChanged();
				}
			}
		}

		/// <summary>
		/// Starts null until a SankeyTooltipTextStyle is assigned; that type's GetTextStyle fills
		/// unset font properties from the theme.
		/// </summary>
		private SankeyTooltipTextStyle _textStyle;

		/// <summary>
		/// This property specifies for text style of tooltip.
		/// </summary>
		public SankeyTooltipTextStyle TextStyle
		{
			get { return _textStyle; }
			set
			{
				// The comparison is by reference: a different instance with identical values
				// counts as a change, while mutating the current instance never passes through
				// this setter.
				if (_textStyle != value)
				{
					_textStyle = value;
					MarkAsChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the format string used to display the node information in the tooltip.
		/// The placeholders can be used to include dynamic data such as node name, value, color, or source/target links.
		/// If no value is specified, the tooltip uses the default format.
		/// </summary>
		[Parameter]
		public string NodeFormat
		{
			get { return _nodeFormat; }
			set
			{
				if (_nodeFormat != value)
				{
					_nodeFormat = value;
					MarkAsChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the format string used to display the link information in the tooltip.
		/// The placeholders can be used to include dynamic data such as source, target, and link value. If no value is specified, the tooltip uses the default format.
		/// If no value is specified, the tooltip uses the default format.
		/// </summary>
		[Parameter]
		public string LinkFormat
		{
			get { return _linkFormat; }
			set
			{
				if (_linkFormat != value)
				{
					_linkFormat = value;
					MarkAsChanged();
				}
			}
		}

		/// <summary>
		/// Null until a template is assigned; the field name differs from the SankeyNodeTemplate
		/// property it backs.
		/// </summary>
		private RenderFragment<SankeyNodeContext> _sankeyChartNodeTemplate;

		/// <summary>
		/// Gets or sets a custom tooltip node template that provides advanced customization of the tooltip's content and appearance for the corresponding node.
		/// </summary>
		/// <remarks>
		/// Use this callback to implement completely customized tooltip content (for example, interactive elements, complex markup, or images) instead of the default rendering.
		/// If no template is provided, the chart will fall back to the default tooltip rendering.
		/// </remarks>
		[Parameter]
		public RenderFragment<SankeyNodeContext> SankeyNodeTemplate
		{
			get { return _sankeyChartNodeTemplate; }
			set
			{
				// Delegate equality decides this check, so the same method on the same target
				// counts as unchanged.
				if (_sankeyChartNodeTemplate != value)
				{
					_sankeyChartNodeTemplate = value;
					MarkAsChanged();
				}
			}
		}

		/// <summary>
		/// Null until a template is assigned; it backs SankeyLinkTemplate and is compared by
		/// delegate equality in the same way as the node template.
		/// </summary>
		private RenderFragment<SankeyLinkContext> _sankeyChartLinkTemplate;

		/// <summary>
		/// Gets or sets a custom tooltip link template that provides advanced customization of the tooltip's content and appearance for the corresponding link.
		/// </summary>
		/// <remarks>
		/// Use this callback to implement completely customized tooltip content (for example, interactive elements, complex markup, or images) instead of the default rendering.
		/// If no template is provided, the chart will fall back to the default tooltip rendering.
		/// </remarks>
		[Parameter]
		public RenderFragment<SankeyLinkContext> SankeyLinkTemplate
		{
			get { return _sankeyChartLinkTemplate; }
			set
			{
				if (_sankeyChartLinkTemplate != value)
				{
					_sankeyChartLinkTemplate = value;
					MarkAsChanged();
				}
			}
		}

		/// <summary>
		/// This property specifies whether tooltip animation is to be enabled.
		/// </summary>
		[Parameter]
		public bool EnableAnimation
		{
			get { return _enableAnimation; }
			set
			{
				if (_enableAnimation != value)
				{
					_enableAnimation = value;
					MarkAsChanged();
				}
			}
		}

		/// <summary>
		/// This property specifies the duration, in milliseconds, for the tooltip to animate from one point to another while tracking points.
		/// </summary>
		[Parameter]
		public double Duration
		{
			get { return _duration; }
			set
			{
				// Stored as given, so zero or negative values pass through unchanged.
				if (_duration != value)
				{
					_duration = value;
					MarkAsChanged();
				}
			}
		}

		/// <summary>
		/// This property specifies the duration, in milliseconds, after which the tooltip will fade out following mouse leave or touch end.
		/// </summary>
		[Parameter]
		public double FadeOutDuration
		{
			get { return _fadeOutDuration; }
			set
			{
				if (_fadeOutDuration != value)
				{
					_fadeOutDuration = value;
					MarkAsChanged();
				}
			}
		}
	}
}
