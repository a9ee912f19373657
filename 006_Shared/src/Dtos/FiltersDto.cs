namespace Shared.Dtos
{
    /// <summary>
    /// Represents a collection of built-in and/or additional filters.
    /// </summary>
    public record FiltersDto(FilterDto[] BuiltIn, FilterDto[] Additional);
}
