/*
 * Pairs a parameter name with a double value.
 */
namespace Shared.Models;

public class ParameterModel
{
    public string Name { get; set; } = default!;
    public double Value { get; set; } = default!;
}
