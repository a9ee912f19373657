using System;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Holds information about the arguments used during the PromptRequested event.
    /// function request<br />
    /// 
    /// </summary>
    public class PromptRequestedEventArgs
    {
        /// <summary>
        /// When set to <c>true</c>, cancels the default response process.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.Boolean"/></remarks>
        public bool Cancel { get; set; }
        /// <summary>
        /// Contains the prompt that triggered the response event.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        public string Prompt { get; set; } = string.Empty;
        /// <summary>
        /// Contains the generated response text from the AI chat.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        public string Response { get; set; } = string.Empty;
    }
    /// <summary>
    /// Holds information about the arguments used during the CommandSelect event.
    /// </summary>
    public class CommandItemSelectEventArgs
    {
        /// <summary>
        /// Returns the command item data.
        /// </summary>
        /// <remarks>Type: <see cref="Syncfusion.Blazor.InteractiveChat.CommandItem"/></remarks>
        public CommandItem Command { get; set; }
        /// <summary>
        /// When set to true, cancels the action and prevents further processing.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.Boolean"/></remarks>
        public bool Cancel { get; set; }
    }
    /// <summary>
    /// Holds information about the arguments used during the ResponseItemSelect event.
    /// </summary>
    public class ResponseItemSelectEventArgs
    {
        /// <summary>
        /// Returns the response item data.
        /// </summary>
        /// <remarks>Type: <see cref="Syncfusion.Blazor.InteractiveChat.ResponseItem"/></remarks>
        public ResponseItem Item { get; set; }
        /// <summary>
        /// When set to true, cancels the action and prevents further processing.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.Boolean"/></remarks>
        public bool Cancel { get; set; }
    }
    /// <summary>
    /// Holds information about the arguments used during the ToolbarItemClick event.
    /// </summary>
    public class ToolbarItemClickEventArgs
    {
        /// <summary>
        /// Returns the toolbar item data.
        /// </summary>
        /// <remarks>Type: <see cref="Syncfusion.Blazor.InteractiveChat.InlineToolbarItem"/></remarks>
        public InlineToolbarItem Item { get; set; }
        /// <summary>
        /// When set to true, cancels the action and prevents further processing.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.Boolean"/></remarks>
        public bool Cancel { get; set; }
        /// <summary>
        /// Returns the event.
        /// </summary>
        /// <remarks>Type: <see cref="Microsoft.AspNetCore.Components.Web.MouseEventArgs"/></remarks>
        public MouseEventArgs Event { get; set; }
    }
}
