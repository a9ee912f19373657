/*
 * Operation outcome; the default value 0 means NotImplemented, not Success.
 */
namespace Shared.Enums;

public enum ExecutionResult
{
    NotImplemented,
    Success,
    Error,
    Timeout,
    NotSupported,
}
