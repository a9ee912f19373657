namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents the Image class.
    /// </summary>
    public class Image
    {
        /// <summary>
        /// Gets or sets the id. 
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Gets or sets the Source.
        /// </summary>
        public string Src { get; set; }

        /// <summary>
        /// Gets or sets the Top of Image.
        /// </summary>
        public double Top { get; set; }

        /// <summary>
        /// Gets or sets the Width of Image.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the Height of Image.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Gets or sets the Left of Image.
        /// </summary>
        public double Left { get; set; }

    }
}
