/*
 * Stand-in of the company web site, which the back end's assistant (009 DallerelSiteSearch) searches
 * when asked online. It replaces the real site with a few local pages and answers the two requests
 * the assistant makes: the WordPress REST search (GET wp-json/wp/v2/search?search=...&per_page=N,
 * a JSON array of title and url) and a plain GET of each page, whose text sits in <main>. A page
 * matches a search when every word of it is in the page's title or text, as WordPress searches.
 * Start: dotnet run --project stubs/SiteSearchStandIn (listens on http://127.0.0.1:5400); the back
 * end's setting SiteSearch:BaseAddress points at it.
 */
var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

(string Path, string Title, string Text)[] pages =
[
    ("products/vlp-140/", "VLP-140 rotary encoder",
        "The VLP-140 is a semi-modular absolute rotary encoder for large hollow shafts. It reaches a resolution of 20 bit and an accuracy of 0.008 degrees. Its fine, medium and coarse channels are calibrated on the axis."),
    ("products/vlp-170/", "VLP-170 rotary encoder",
        "The VLP-170 suits slow, precise axes such as antenna pedestals and telescopes. It reaches a resolution of 21 bit."),
    ("products/ds-25/", "DS-25 miniature encoder",
        "The DS-25 is a miniature absolute encoder with its own bearing and a solid shaft. It weighs 18 g and runs up to 6000 rpm."),
    ("articles/calibration/", "Calibrating an encoder on the axis",
        "Auto calibration measures the offsets and amplitudes of each channel while the shaft turns. Manual calibration aligns the channels step by step."),
    ("news/new-evaluation-software/", "New evaluation software released",
        "The new encoder evaluation software connects to the encoder over USB, shows the position live and calibrates the encoder."),
    ("events/trade-fair/", "Meet us at the trade fair",
        "See the VLP and DS encoder families live at our booth at the motion control trade fair."),
];

string BaseUrl(HttpRequest request) => $"{request.Scheme}://{request.Host}/";

app.MapGet("/wp-json/wp/v2/search", (HttpRequest request, string? search, int? per_page) =>
{
    string[] words = (search ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var hits = pages
        .Where(p => words.All(w => (p.Title + " " + p.Text).Contains(w, StringComparison.OrdinalIgnoreCase)))
        .Take(per_page ?? 10)
        .Select(p => new { title = p.Title, url = BaseUrl(request) + p.Path });
    return Results.Json(hits);
});

app.MapGet("/{**path}", (HttpRequest request, string? path) =>
{
    var page = pages.FirstOrDefault(p => p.Path.TrimEnd('/') == (path ?? "").TrimEnd('/'));
    if (page.Path is null)
    {
        return Results.NotFound();
    }
    string html = $"""
        <!DOCTYPE html>
        <html><head><title>{page.Title}</title><meta name="description" content="{page.Title}"></head>
        <body><nav>Products | Articles | News | Events</nav>
        <main><h1>{page.Title}</h1><p>{page.Text}</p></main>
        <footer>Sample site</footer></body></html>
        """;
    return Results.Content(html, "text/html");
});

app.Run();
