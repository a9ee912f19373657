/*
 * Pairs a string Id, which can be set only at initialization, with a generic Data value that stays
 * mutable.
 */
namespace Shared.Records;

/// <summary>
/// Represents a pair of identifier and data.
/// </summary>
/// <typeparam name="T">generic class</typeparam>
public record PairRecord<T>
{
    public string Id { get; init; } = default!;
    public T Data { get; set; } = default!;
}
