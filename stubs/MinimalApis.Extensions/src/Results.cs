/*
 * Stand-in for the namespace MinimalApis.Extensions.Results of the MinimalApis.Extensions package,
 * which is not served here. 009_Backend imports this namespace but uses none of its result types,
 * so the stand-in only declares the namespace with one marker type.
 */
namespace MinimalApis.Extensions.Results;

/// <summary>Marks the namespace; the package's typed results are not called by this project.</summary>
internal static class ResultsNamespace
{
}
