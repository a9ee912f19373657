/*
 * Stand-in for the MinimalApis.Extensions package (WithParameterValidation), which is not served
 * here. It holds only what 009_Backend calls: the WithParameterValidation extension on an endpoint
 * builder. The package's filter validates bound parameters that carry validation attributes; the
 * handlers of the one group that uses it bind only plain route strings, so this stand-in adds the
 * same endpoint filter shape but has nothing to validate and lets every call through.
 */
using Microsoft.AspNetCore.Builder;

namespace Microsoft.AspNetCore.Http;

public static class ParameterValidationExtensions
{
    /// <summary>
    /// Adds a parameter-validation filter to every endpoint of the builder. statusCode is the
    /// status a failed validation would answer with.
    /// </summary>
    public static TBuilder WithParameterValidation<TBuilder>(this TBuilder builder, int statusCode = StatusCodes.Status400BadRequest)
        where TBuilder : IEndpointConventionBuilder
    {
        builder.AddEndpointFilter(async (context, next) => await next(context));
        return builder;
    }
}
