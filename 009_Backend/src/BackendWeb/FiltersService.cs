/*
 * The bandwidth filters offered on the Evaluation Options page. The built-in filters are fixed here;
 * the additional filters are read from a JSON file (an array of FilterDto objects) whose path is the
 * setting Filters:AdditionalFiltersFile, relative to the content root. A missing file gives no
 * additional filters. The file is read on every GetFilters, so edits show without a restart.
 * The bandwidth is a number of kHz without its unit (the page prints "kHz" beside it); the
 * velocity, noise and delay columns are printed as they are, so they carry their unit.
 */
using System.Text.Json;
using Shared.Dtos;

namespace BackendWeb;

public class FiltersService
{
    private const string DefaultFilePath = "Data/AdditionalFilters.json";

    private static readonly FilterDto[] BuiltInFilters =
    [
        new FilterDto("default", "", "1.1", "3000 rpm", "0.8 counts", "", "150 µs", "130 µs"),
        new FilterDto("bw-2200", "", "2.2", "6000 rpm", "1.6 counts", "", "75 µs", "65 µs"),
        new FilterDto("bw-550", "", "0.55", "1500 rpm", "0.4 counts", "", "300 µs", "260 µs"),
    ];

    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

    private readonly string filePath;

    public FiltersService(IConfiguration configuration, IWebHostEnvironment environment)
    {
        filePath = Path.Combine(environment.ContentRootPath, configuration["Filters:AdditionalFiltersFile"] ?? DefaultFilePath);
    }

    public string GetFilePath() => filePath;

    public FiltersDto GetFilters()
    {
        FilterDto[] additional = [];
        if (File.Exists(filePath))
        {
            additional = JsonSerializer.Deserialize<FilterDto[]>(File.ReadAllText(filePath), JsonOptions) ?? [];
        }
        return new FiltersDto(BuiltInFilters, additional);
    }
}
