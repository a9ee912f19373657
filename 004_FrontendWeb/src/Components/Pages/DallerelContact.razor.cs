/*
 * Derives the contact image size strings by dividing a fixed 174 by 221 pixel size by the divisor
 * taken from the route.
 */
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using NLog;
using System.Reflection;
using System.Threading.Tasks;

namespace Frontend.Web.Components.Pages
{
	public partial class DallerelContact
	{
		/// <summary>
		/// Divisor from the second route; the default 1 keeps the full size.
		/// </summary>
		[Parameter]
		public string imageSizeConst { get; set; } = "1";

		Logger logger = LogManager.GetCurrentClassLogger();

		int contactImageWidth = 174;
		int contactImageHeight = 221;
		string imageWidthStr = "174";
		string imageHeightStr = "221";
		protected override async Task OnInitializedAsync()
		{
			logger.Debug(MethodBase.GetCurrentMethod()?.Name);

			int imageSizeConstNum = Convert.ToInt32(imageSizeConst ?? "1");

			// Integer division: with "2", 174/2 = 87 and 221/2 = 110, since 110.5 is truncated.
			imageWidthStr = (contactImageWidth / imageSizeConstNum).ToString();
			imageHeightStr = (contactImageHeight / imageSizeConstNum).ToString();
		}
			
	}
}
