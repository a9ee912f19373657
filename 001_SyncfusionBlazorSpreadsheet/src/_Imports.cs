/*
 * Declares namespace imports and two type aliases: DataLabelPosition for the charts LabelPosition
 * type and DialogPosition for the popups DialogPosition type. It also declares an empty _Imports
 * class in the spreadsheet namespace.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Lists;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Ribbon;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Charts;
using DataLabelPosition = Syncfusion.Blazor.Charts.LabelPosition;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Spreadsheet.Internal;
using DialogPosition = Syncfusion.Blazor.Popups.DialogPosition;
using System.Text.Json.Serialization;
using Syncfusion.XlsIO;
using System.Text.Json;
using Syncfusion.Blazor.Data;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Parser.Biff_Records;
using System.Net.Http;
using System.Linq.Expressions;
using Syncfusion.XlsIO.Implementation.XmlSerialization;
using Syncfusion.XlsIO.FormulaUtil;
using Syncfusion.XlsIO.Calculate;
using Syncfusion.XlsIO.Implementation.Security;
using Syncfusion.XlsIO.Implementation.Charts;
using Syncfusion.XlsIO.CompoundFile.DocIO.Net;
using Syncfusion.Blazor.DataVizCommon;
using Syncfusion.XlsIO.Implementation.CellStructure;
namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// These using directives and aliases apply only within this file. The class holds no state and
    /// Execute has an empty body, so nothing declared here runs or changes other code.
    /// </summary>
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
