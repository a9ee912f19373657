/*
 * The records of position recording: one reading (time, position, counts), the list of one
 * recording with its saved state, duration and date, and the log-file payload of the log events.
 */
using Shared.Models;

namespace Frontend.Web.Data;

public class PositionDataRecord
{
    public DateTime CurrentTime { get; set; }
    public double Value { get; set; }
    public int Counts { get; set; }
}

public class PositionDataRecordListModel : BaseModel
{
    public List<PositionDataRecord> PositionDataRecordList { get; set; } = new();
    public bool Saved { get; set; }
    /// <summary>hh:mm:ss of the recording.</summary>
    public string Duration { get; set; } = "";
    /// <summary>The date string of the saved file name.</summary>
    public string Date { get; set; } = "";
}

/// <summary>A position log file, named by the log events.</summary>
public class PositionLogFile
{
    public string FileName { get; set; } = "";
}

/// <summary>Raised when the way positions are read changes (polling or operational mode).</summary>
public class PositionNotification
{
    public event EventHandler<Shared.Enums.PositionReadingType> PositionReadingTypeChanged = delegate { };

    public void NotifyOn_PositionReadingTypeChanged(Shared.Enums.PositionReadingType value) => PositionReadingTypeChanged?.Invoke(this, value);
}

/// <summary>The steps of the connection stepper.</summary>
public enum ConnectionStep
{
    None,
    Start,
    PortSelecting,
    NcpSelecting,
    Connecting,
    Connected,
    Disconnected,
    Failed
}
