namespace Syncfusion.Blazor.Sankey
{
	/// <summary>
	/// Represents the context for a custom tooltip node template.
	/// </summary>
	public class SankeyNodeContext
	{
		/// <summary>
		/// Gets the data node associated with the tooltip context.
		/// </summary>
		public SankeyDataNode Node { get; internal set; }
	}

	/// <summary>
	/// Represents the context for a custom tooltip links template.
	/// </summary>
	public class SankeyLinkContext
	{
		/// <summary>
		/// Gets the data links associated with the tooltip context.
		/// </summary>
		public SankeyDataLink Link { get; internal set; }
	}
}
