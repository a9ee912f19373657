/*
 * Hosts the back end in memory for the tests, on a SQLite file of its own in the temp folder, and
 * gives its site-search client a local stand-in of the company site (SiteStandInHandler).
 */
using BackendWeb;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;

namespace Backend.Tests;

public class BackendFactory : WebApplicationFactory<Program>
{
    private readonly string dbPath = Path.Combine(Path.GetTempPath(), $"eec-test-{Guid.NewGuid():N}.db");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:EEC_DB", $"Data Source={dbPath};Pooling=False");
        builder.UseSetting("SiteSearch:BaseAddress", SiteStandInHandler.BaseAddress);
        builder.ConfigureTestServices(services =>
            services.AddHttpClient<DallerelSiteSearch>().ConfigurePrimaryHttpMessageHandler(() => new SiteStandInHandler()));
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        File.Delete(dbPath);
    }
}

/// <summary>
/// Answers the site search (a JSON list of title and url) and the page requests with a few fixed
/// pages, as the company site's search does.
/// </summary>
public class SiteStandInHandler : HttpMessageHandler
{
    public const string BaseAddress = "http://127.0.0.1:5400/";

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        string path = request.RequestUri!.AbsolutePath;
        string body = path.StartsWith("/wp-json/wp/v2/search")
            ? $$"""[{"title":"VLP-140 rotary encoder","url":"{{BaseAddress}}products/vlp-140/"}]"""
            : "<html><main><p>The VLP-140 rotary encoder reaches a resolution of 20 bit on large hollow shafts.</p></main></html>";
        return Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = new StringContent(body) });
    }
}
