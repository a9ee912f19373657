/*
 * Caches one ConfigurationModel per client id, built on first request from the stored AppConfig,
 * whose integer flags become booleans. Reading uses the synchronous Load and falls back to a
 * default AppConfig on any exception. Saving reloads the full stored config, replaces only the
 * expanded card list and writes it back.
 */
using System.Collections.Generic;




namespace Frontend.Web.Data;
internal sealed class ManagerConfiguration
{
    public Dictionary<string, ConfigurationModel> Dic = new();

    private readonly ConfigService configService;

    // Simple constructor  

    public ManagerConfiguration(ConfigService configService)
    {
        this.configService = configService;
    }

    public ConfigurationModel GetOrCreate(string clientId)
    {
        if (Dic.ContainsKey(clientId) == false)
        {
            // load the file once per connection
            var loaded = LoadConfig();

            Dic[clientId] = new ConfigurationModel
            {
                AutoCollapse = (loaded.AutoCollapse == 1),
                ShowLeftToRightViews = (loaded.ShowLeftToRightViews != 0),
                FullEncoderIdentification = (loaded.FullEncoderIdentification != 0),
                BuiltInTestShowDetailedInformation = (loaded.BuiltInTestShowDetailedInformation != 0),
                BuiltInTestShowOnlyUsedBits = (loaded.BuiltInTestShowOnlyUsedBits != 0),
                BuiltInTestShowErrorsOnly = (loaded.BuiltInTestShowErrorsOnly != 0),
                BuiltInTestShowDescription = (loaded.BuiltInTestShowDescription != 0),
                ExpandedPositionCards = new HashSet<string>(loaded.ExpandedPositionCards ?? new List<string>())
            };
        }
        return Dic[clientId];
    }

    public async Task SaveExpandedPositionCardsAsync(string clientId)
    {
        try
        {
            var cfg = await configService.LoadAsync();                   // keep other fields
            // GetOrCreate builds the client's entry first if it is absent, so saving works even
            // before the client has been read.
            cfg.ExpandedPositionCards = GetOrCreate(clientId).ExpandedPositionCards.ToList();
            await configService.SaveAsync(cfg);
        }
        catch { }
    }

    private AppConfig LoadConfig()
    {
        try
        {
            return configService.Load();
        }
        catch
        {
            // On any failure, fall back to a safe default
            return new AppConfig();
        }
    }
}
