/*
 * Runs a search through the site's WordPress REST search endpoint and, when the full query finds
 * nothing, retries with one term dropped at a time. SearchAsync drives the flow. SearchSiteAsync
 * returns title and URL hits on the site's own address, GetSnippetAsync downloads and strips each
 * candidate page and scores its best sentence, and KindOf labels each page that is kept. All
 * requests share the injected HttpClient and run concurrently. A failed search makes the whole
 * result null, while an unreadable page only empties its own snippet.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using NLog;
using Shared.Dtos;

namespace BackendWeb;

/// <summary>
/// Searches <see cref="SITE_URL"/> through its own WordPress REST search endpoint, which is built into any WordPress
/// site. It also pulls a snippet from every hit to show on the stage. Nothing here is company-specific beyond the
/// site's own address.
/// </summary>
public class DallerelSiteSearch
{
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    private readonly HttpClient client;

    public DallerelSiteSearch(HttpClient httpClient)
    {
        client = httpClient;
    }

    /// <summary>The site's address: the client's BaseAddress, from the setting SiteSearch:BaseAddress.</summary>
    public string SITE_URL => client.BaseAddress!.ToString();

    /// <summary>
    /// How many pages are handed back. Twice as many hits are fetched, so that pages whose text says too little
    /// about the search can be left out.
    /// </summary>
    private const int MAX_PAGES = 3;

    /// <summary>
    /// How many searches with one word left out are made when the full query finds nothing. Only a few, since the
    /// caller may search from a whole sentence.
    /// </summary>
    private const int MAX_SUBSET_SEARCHES = 5;


    /// <summary>
    /// Searches the site and hands back the best matches, each with a snippet of its own text. An empty list is
    /// returned when nothing is found and null when the search cannot be reached. The snippet is empty when its page
    /// cannot be read, rather than failing the whole search over one page.
    /// </summary>
    public async Task<List<AssistantSitePageDto>> SearchAsync(string clientId, string[] terms, CancellationToken cancellationToken)
    {
        // Returns before any request, so null is only ever returned for a failed search.
        if (terms.Length == 0)
            return new List<AssistantSitePageDto>();

        List<SearchHit> hits;
        // At 0, a page where no sentence names a term still passes after a full-query hit. Only
        // the fallback raises it.
        int minScore = 0;
        try
        {
            // First the search as given: one phrase, so every word has to be there somewhere on the page.
            hits = await SearchSiteAsync(string.Join(" ", terms), cancellationToken);

            // When that finds nothing, the search is repeated with one word left out each time, and the pages found
            // by most of those searches come first. Such a page must then say at least two of the words.
            if (hits.Count == 0 && terms.Length > 1)
            {
                // Each subset is the terms without the one at index skip. For ["red","24","60"]
                // the subsets are ["24","60"], ["red","60"] and ["red","24"]. The first is dropped
                // because neither of its terms is specific, which leaves two searches.
                List<string[]> subsets = terms.Select((a, skip) => terms.Where((_, i) => i != skip).ToArray())
                    .Where(s => s.Any(IsSpecific)).Take(MAX_SUBSET_SEARCHES).ToList();
                // If any one subset search throws, WhenAll rethrows into the catch below and the
                // whole call returns null.
                List<SearchHit>[] perSubset = await Task.WhenAll(
                    subsets.Select(s => SearchSiteAsync(string.Join(" ", s), cancellationToken)));
                // A URL found by more subsets ranks higher. GroupBy keeps first-seen order and
                // OrderByDescending is stable, so ties keep the order in which the searches
                // returned them.
                hits = perSubset.SelectMany(r => r).GroupBy(h => h.Url)
                    .OrderByDescending(g => g.Count()).Select(g => g.First()).ToList();
                // With two terms each subset holds one word, so the bar is 1 there and 2 for
                // longer queries.
                minScore = Math.Min(2, terms.Length - 1);
            }

            // Up to six distinct candidates are fetched, so that up to three can survive the score
            // filter.
            List<SearchHit> candidates = hits.DistinctBy(h => h.Url).Take(MAX_PAGES * 2).ToList();
            (string Snippet, int Score)[] snippets = await Task.WhenAll(
                candidates.Select(h => GetSnippetAsync(clientId, h.Url, terms, cancellationToken)));

            // WhenAll returns results in input order, so snippets[i] belongs to candidates[i].
            // Filtering before Take keeps the search's ranking among the pages that pass.
            return candidates.Select((h, i) => new { Hit = h, Page = snippets[i] })
                .Where(x => x.Page.Score >= minScore)
                .Take(MAX_PAGES).Select(x => new AssistantSitePageDto(x.Hit.Title, x.Hit.Url, KindOf(x.Hit.Url), x.Page.Snippet)).ToList();
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            // Cancellation and timeouts arrive as TaskCanceledException and are logged and turned
            // into null here, like network and JSON failures.
            logger.Warn($"{clientId}: Dallerel site search for \"{string.Join(" ", terms)}\" failed: {ex.GetType().Name}: {ex.Message}");
            return null;
        }
    }


    /// <summary>One search of the site by its own search.</summary>
    private async Task<List<SearchHit>> SearchSiteAsync(string query, CancellationToken cancellationToken)
    {
        // per_page matches the candidate count, and _fields limits each result to its title and
        // url.
        string url = SITE_URL
            + "wp-json/wp/v2/search?per_page=" + (MAX_PAGES * 2)
            + "&_fields=title,url&search=" + Uri.EscapeDataString(query);
        // GetStringAsync throws HttpRequestException on a non-success status, which SearchAsync
        // catches.
        string json = await client.GetStringAsync(url, cancellationToken);

        List<SearchHit> hits = new List<SearchHit>();
        using JsonDocument document = JsonDocument.Parse(json);
        foreach (JsonElement element in document.RootElement.EnumerateArray())
        {
            // Entities in the title are decoded so it displays as plain text.
            string title = WebUtility.HtmlDecode(element.GetProperty("title").GetString() ?? "");
            // A null url becomes empty, fails the prefix check below and is dropped.
            string hitUrl = element.GetProperty("url").GetString() ?? "";
            // Only the site's own pages are wanted.
            if (hitUrl.StartsWith(SITE_URL, StringComparison.OrdinalIgnoreCase))
                hits.Add(new SearchHit(title, hitUrl));
        }
        return hits;
    }

    /// <summary>Pulls the visible words out of a page and returns the sentence saying most of the search terms,
    /// shortened to something readable, together with how many terms that sentence said. Score 0 when there is
    /// nothing to say.</summary>
    private async Task<(string Snippet, int Score)> GetSnippetAsync(string clientId, string url, string[] terms, CancellationToken cancellationToken)
    {
        string html;
        try
        {
            // Only HttpRequestException is handled here. Cancellation still propagates and fails
            // the whole search.
            html = await client.GetStringAsync(url, cancellationToken);
        }
        catch (HttpRequestException ex)
        {
            logger.Warn($"{clientId}: Dallerel site page {url} could not be read: {ex.Message}");
            return ("", 0);
        }

        // Only the part with the words in it: the menu, the footer and everything WordPress wraps around them are
        // the same on every page and would otherwise be the whole snippet. Blocks become line breaks, so that the
        // sentences come out readable rather than run together into one long line. The page's title is left out on
        // purpose: it would always be the sentence chosen, saying what the page is called and nothing about it.
        Match main = MainRegex.Match(html);
        // Without a main element the whole page is used, minus the hidden parts.
        string text = HiddenPartsRegex.Replace(main.Success ? main.Value : html, " ");
        // Block ends become newlines before the remaining tags are removed, because once the tags
        // are gone the block boundaries can no longer be found.
        text = BlockEndRegex.Replace(text, "\n");
        text = TagRegex.Replace(text, " ");
        // Decoding comes before collapsing, so a decoded non-breaking space is collapsed too.
        // Newlines are not in the class and survive as sentence breaks.
        text = SpaceRegex.Replace(WebUtility.HtmlDecode(text), " ");

        // Each term is also recognised in its plural, "handle" in "handles" as well.
        List<Regex> termRegexes = terms.Select(t => new Regex(@"\b" + Regex.Escape(t) + "(s|es)?\\b", RegexOptions.IgnoreCase)).ToList();
        // Sentences of 20 to 600 characters are ranked by how many terms they match, then by
        // whether they are at least 60 characters, then by position. For terms ["brass","handle"],
        // "Brass handles fit most doors." matches both terms and wins.
        var sentences = SentenceEndRegex.Split(text)
            .Select(s => s.Trim())
            .Where(s => s.Length >= 20 && s.Length <= 600)
            .Select((s, i) => new { Sentence = s, Order = i, Wanted = termRegexes.Count(r => r.IsMatch(s)) })
            .Where(x => x.Wanted > 0)
            .OrderByDescending(x => x.Wanted).ThenByDescending(x => x.Sentence.Length >= 60).ThenBy(x => x.Order)
            .FirstOrDefault();
        // With no matching sentence, the meta description is used with score 0. If there is no
        // meta description either, the snippet is empty.
        string found = sentences?.Sentence ?? WebUtility.HtmlDecode(MetaDescriptionRegex.Match(html).Groups[1].Value);

        // A 400-character sentence keeps its first 320 characters, trailing whitespace is trimmed,
        // and "…" is appended.
        return (found.Length <= MAX_SNIPPET_LENGTH
            ? found
            : found.Substring(0, MAX_SNIPPET_LENGTH).TrimEnd() + "…", sentences?.Wanted ?? 0);
    }

    // A term worth steering a search back to: not a number reached by splitting a decimal point apart ("24" and
    // "60" out of "24.60") and not a word too short to mean anything on its own.
    private static bool IsSpecific(string term) => term.Length >= 3 && !term.All(char.IsDigit);

    /// <summary>"Product", "Article", "News", "Event" or "Page", from where on the site a page is, so the stage can
    /// label it.</summary>
    private static string KindOf(string url)
    {
        // "/products/x/" gives "products", which maps to "Product". The root path gives an empty
        // string, which maps to "Page".
        string firstFolder = new Uri(url).AbsolutePath.Trim('/').Split('/')[0].ToLowerInvariant();
        return firstFolder switch
        {
            "products" => "Product",
            "articles" => "Article",
            "news" => "News",
            "events" => "Event",
            _ => "Page",
        };
    }

    private record SearchHit(string Title, string Url);

    private const int MAX_SNIPPET_LENGTH = 320;
    private static readonly Regex MainRegex = new Regex(@"<main\b.*?</main>",
        RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// The \1 backreference makes each opening tag end at the first closing tag of the same name.
    /// </summary>
    private static readonly Regex HiddenPartsRegex = new Regex(@"<(script|style|noscript|svg|header|footer|nav|form|h1)\b[^>]*>.*?</\1>",
        RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex BlockEndRegex = new Regex(@"</(p|div|li|h[1-6]|td|th|tr|section|article)>|<br\s*/?>",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex TagRegex = new Regex(@"<[^>]+>", RegexOptions.Compiled);
    private static readonly Regex SpaceRegex = new Regex(@"[ \t\r\f\v\u00A0]+", RegexOptions.Compiled);
    /// <summary>
    /// The lookbehind keeps the punctuation with its sentence, and a split happens only before a
    /// capital letter or digit.
    /// </summary>
    private static readonly Regex SentenceEndRegex = new Regex(@"\n|(?<=[.!?])\s+(?=[A-Z0-9])", RegexOptions.Compiled);
    /// <summary>
    /// Matches only a double-quoted description whose name attribute comes before content.
    /// </summary>
    private static readonly Regex MetaDescriptionRegex = new Regex(@"<meta\s+name=""description""\s+content=""([^""]*)""",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
}
