/*
 * Keeps AppConfig in one JSON file (by default Config/AppConfig.json in the default data folder).
 * One instance serves every circuit, so reads and writes share one lock. Load is cheap: it returns
 * a copy of the cached settings and reads the file only the first time. A missing or unreadable
 * file gives the defaults. Each caller gets its own copy, so changing it changes nothing until
 * SaveAsync.
 */
using System.Text.Json;

namespace Frontend.Web.Data;

public class ConfigService
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    private readonly object gate = new();
    private readonly string filePath;
    private AppConfig? cached;

    public ConfigService(string filePath)
    {
        this.filePath = filePath;
    }

    public static string DefaultFilePath => Path.Combine(new AppConfig().OutputFolder, "Config", "AppConfig.json");

    public string FilePath => filePath;

    public AppConfig Load()
    {
        lock (gate)
        {
            if (cached == null)
            {
                cached = new AppConfig();
                try
                {
                    if (File.Exists(filePath))
                        cached = JsonSerializer.Deserialize<AppConfig>(File.ReadAllText(filePath)) ?? new AppConfig();
                }
                catch (Exception e)
                {
                    NLog.LogManager.GetCurrentClassLogger().Warn($"Config file {filePath} could not be read, defaults used: {e.Message}");
                }
            }
            return Copy(cached);
        }
    }

    public Task<AppConfig> LoadAsync() => Task.FromResult(Load());

    public Task SaveAsync(AppConfig config)
    {
        lock (gate)
        {
            string json = JsonSerializer.Serialize(config, JsonOptions);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath))!);
            File.WriteAllText(filePath, json);
            cached = Copy(config);
        }
        return Task.CompletedTask;
    }

    private static AppConfig Copy(AppConfig config) =>
        JsonSerializer.Deserialize<AppConfig>(JsonSerializer.Serialize(config))!;
}
