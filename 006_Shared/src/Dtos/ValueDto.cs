/*
 * Wraps one generic Data value for the wire, like ValueRecord on the model side.
 */
namespace Shared.Dtos;

public record ValueDto<T>
{
    public T Data { get; set; } = default!;
}
