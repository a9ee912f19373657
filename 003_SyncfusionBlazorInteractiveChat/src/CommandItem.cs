using System;
using Syncfusion.Blazor;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents a command item. The **prompt** value is used as the chat input when a command is clicked.<br />
    /// 
    /// </summary>
    public class CommandItem
    {
        /// <summary>
        /// Specifies whether this action is disabled.
        /// </summary>
        /// <remarks>Type: <see cref="System.Boolean"/></remarks>
        /// <asptagname>Disabled</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> false</para>
        /// </example>
        public bool Disabled { get; set; }
        /// <summary>
        /// Specifies an icon class to display in this quick action item.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        /// <asptagname>IconCss</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> string.Empty</para>
        /// </example>
        public string IconCss { get; set; } = string.Empty;
        /// <summary>
        /// Specifies a quick action item for text.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        /// <asptagname>Label</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> string.Empty</para>
        /// </example>
        public string Label { get; set; } = string.Empty;
        /// <summary>
        /// Specifies the prompt to set as **Value** property, when the action is clicked.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        /// <asptagname>Prompt</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> string.Empty</para>
        /// </example>
        public string Prompt { get; set; } = string.Empty;
        /// <summary>
        /// Specifies the tooltip text to display when hover over this quick action item.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        /// <asptagname>Tooltip</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> string.Empty</para>
        /// </example>
        public string Tooltip { get; set; } = string.Empty;
        /// <summary>
        /// The group by provides a unique way to merge or split the response command items based on the property value.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        /// <asptagname>GroupBy</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> string.Empty</para>
        /// </example>
        public string GroupBy { get; set; } = string.Empty;
        /// <summary>
        /// Uniquely identifies the chat UI quick action item.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        /// <asptagname>ID</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> string.Empty</para>
        /// </example>
        public string ID { get; set; } = string.Empty;
    }
    /// <summary>
    /// Represents a response item configuration for inline toolbar and response item items in the interactive chat.
    /// It defines the visual appearance, metadata, and status properties of individual response actions.
    /// </summary>
    public class ResponseItem
    {
        /// <summary>
        /// Specifies whether this response action is disabled.
        /// </summary>
        /// <remarks>Type: <see cref="System.Boolean"/></remarks>
        /// <asptagname>Disabled</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> false</para>
        /// </example>
        public bool Disabled { get; set; }
        /// <summary>
        /// Specifies an icon class to display in this response action item.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        /// <asptagname>IconCss</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> string.Empty</para>
        /// </example>
        public string IconCss { get; set; } = string.Empty;
        /// <summary>
        /// Specifies a response item item for text.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        /// <asptagname>Label</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> string.Empty</para>
        /// </example>
        public string Label { get; set; } = string.Empty;
        /// <summary>
        /// Specifies the tooltip text to display when hover over this response item item.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        /// <asptagname>Tooltip</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> string.Empty</para>
        /// </example>
        public string Tooltip { get; set; } = string.Empty;
        /// <summary>
        /// The group by provides a unique way to merge or split the response command items based on the property value.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        /// <asptagname>GroupBy</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> string.Empty</para>
        /// </example>
        public string GroupBy { get; set; } = string.Empty;
        /// <summary>
        /// Uniquely identifies the chat UI response item item.<br />
        /// 
        /// </summary>
        /// <remarks>Type: <see cref="System.String"/></remarks>
        /// <asptagname>ID</asptagname>
        /// <example>
        /// <para><strong>Default Value:</strong> string.Empty</para>
        /// </example>
        public string ID { get; set; } = string.Empty;
    }
}
