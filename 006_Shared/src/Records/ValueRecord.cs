/*
 * Holds one generic Data value, and record equality compares that value.
 */
namespace Shared.Records;

/// <summary>
/// Wraps a single data value.
/// </summary>
/// <typeparam name="T">generic class</typeparam>
public record ValueRecord<T>
{
    public T Data { get; set; } = default!;
}
