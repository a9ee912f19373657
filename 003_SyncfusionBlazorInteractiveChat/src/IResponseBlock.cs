/*
 * Declares the contract shared by the response blocks (text, thinking and tool blocks) and the
 * upload progress record the assist view keeps per attached file, keyed by the file's Id.
 */
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// One block of a structured response; BlockType tells which concrete block it is.
    /// </summary>
    public interface IResponseBlock
    {
        BlockType BlockType { get; set; }
    }

    /// <summary>
    /// Upload state of one attachment: its progress in percent and whether it failed or finished.
    /// A new entry is at 0% and neither failed nor successful.
    /// </summary>
    public class AttachmentDetails
    {
        public double ProgressPercent { get; set; }

        public bool IsFailed { get; set; }

        public bool IsUploadSuccess { get; set; }
    }
}
