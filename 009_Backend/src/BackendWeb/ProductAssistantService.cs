/*
 * Answers a free-text question about encoders from the catalog list the caller passes in,
 * optionally adding pages from a site search. AnswerAsync splits the question into lowercase words
 * and matches them against spec topics, feature words, product names and family codes. It then
 * picks one handler: help, catalog listing, named products, families or a keyword search. Specs
 * come from semicolon-separated title;value strings in four section fields, which GetSpecs turns
 * into spec DTOs. When online, SiteSearchTerms builds the query and Combine merges the returned
 * pages into the catalog answer or reports them alone. The class keeps no per-call state; all
 * shared data is static and read-only.
 */
using System.Text.RegularExpressions;
using Shared.Dtos;
using Shared.DB;

namespace BackendWeb;

public class ProductAssistantService
{
    /// <summary>
    /// Also the base of every search link that SiteSearchUrl builds by appending a "?s=" query.
    /// </summary>
    public const string DallerelSiteUrl = "https://netzerprecision.com/";

    /// <summary>
    /// Caps the encoders shown in a family answer; the family message counts only the encoders
    /// kept.
    /// </summary>
    private const int MaxListedProducts = 12;
    /// <summary>
    /// Caps the encoders shown from a keyword search; the message still reports how many matched in
    /// total.
    /// </summary>
    private const int MaxSearchResults = 5;

    /// <summary>
    /// GetSpecs labels its four section strings by index, so this order must match the array built
    /// there; AnswerForProducts filters on "General".
    /// </summary>
    private static readonly string[] SpecSections = ["General", "Mechanical", "Electrical", "Environmental"];

    /// <summary>
    /// Matches 2–3 letters, an optional hyphen or spaces, then 2–3 digits as a whole word, so
    /// "VLP-170", "vlp 170" and "ds25" all match; group 1 holds the letters and group 2 the digits.
    /// </summary>
    private static readonly Regex ProductNameRegex = new Regex(
        @"\b([a-z]{2,3})\s*-?\s*(\d{2,3})\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Hyphens and punctuation split words, so "VLP-170" becomes "vlp" and "170", while "IP67"
    /// stays one token.
    /// </summary>
    private static readonly Regex WordRegex = new Regex(
        @"[a-z0-9]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    // What a customer can ask about -> the words that name it in the specification lists.
    private static readonly (string[] asked, string[] stored, string label)[] SpecTopics =
    [
        (["resolution", "bit", "bits"], ["resolution"], "resolution"),
        (["accuracy", "accurate", "error", "precision", "repeatability"], ["error", "accuracy", "repeatability"], "accuracy"),
        (["speed", "rpm", "velocity"], ["speed"], "speed"),
        (["weight", "weigh", "mass", "heavy"], ["weight"], "weight"),
        (["diameter", "size", "dimension", "dimensions", "od", "id", "profile", "shaft", "bore", "hollow", "height", "thickness"],
            ["diameter", "ø", "profile", "shaft", "bore", "height"], "dimensions"),
        (["mounting", "mount", "tolerance", "eccentricity", "gap", "installation"], ["mounting", "tolerance", "eccentricity", "air gap"], "mounting tolerances"),
        (["material", "materials"], ["material"], "materials"),
        (["direction", "cw", "ccw"], ["direction"], "rotation direction"),
        (["turn", "turns", "multiturn", "range"], ["measurement range", "turn"], "measurement range"),
        (["torque"], ["torque"], "torque"),
        (["inertia"], ["inertia"], "inertia"),
        (["voltage", "supply", "power"], ["supply", "voltage"], "supply voltage"),
        (["current", "consumption"], ["current"], "current consumption"),
        (["interface", "protocol", "communication", "ssi", "biss", "spi", "output"], ["interface", "output", "communication", "protocol"], "interface"),
        (["temperature", "temp", "heat", "cold"], ["temperature"], "temperature range"),
        (["ip", "protection", "sealing", "waterproof", "dust"], ["protection"], "protection"),
        (["emc", "emi"], ["emc"], "EMC"),
        (["shock"], ["shock"], "shock"),
        (["vibration"], ["vibration"], "vibration"),
        (["humidity"], ["humidity"], "humidity"),
        (["life", "lifetime", "mtbf", "reliability"], ["life", "mtbf"], "lifetime"),
        (["connector", "cable", "wiring"], ["connector", "cable"], "connection"),
        (["radiation", "space", "vacuum", "outgassing"], ["radiation", "vacuum", "outgassing"], "space rating"),
    ];

    /// <summary>
    /// Any one of these words anywhere in the question adds the product's feature list to the
    /// answer.
    /// </summary>
    private static readonly HashSet<string> FeatureKeywords = ["feature", "features", "advantage", "advantages", "benefit", "benefits"];

    /// <summary>
    /// These words trigger the help answer only when the question has at most two words.
    /// </summary>
    private static readonly HashSet<string> GreetingKeywords = ["hi", "hello", "hey", "help", "shalom"];

    /// <summary>
    /// Used only when the question names no product, family or spec topic; otherwise the more
    /// specific handler wins.
    /// </summary>
    private static readonly HashSet<string> ListKeywords = ["list", "all", "products", "catalog", "families", "family", "models", "range"];

    /// <summary>
    /// Filters only keyword search and site search terms. Topic detection ignores this set, so
    /// "current" still selects the current-consumption topic.
    /// </summary>
    private static readonly HashSet<string> StopWords =
    [
        "the", "a", "an", "is", "are", "was", "what", "which", "who", "how", "does", "do", "did",
        "of", "for", "to", "in", "on", "at", "by", "with", "and", "or", "not", "encoder", "encoders",
        "dallerel", "me", "tell", "about", "can", "could", "i", "you", "my", "your", "have", "has", "had",
        "it", "its", "this", "that", "these", "those", "show", "give", "please", "there", "any", "some",
        "get", "want", "need", "know", "from", "be", "will", "would", "should", "much", "many", "more",
        "most", "than", "then", "one", "ones", "use", "used", "using", "connected", "current", "our", "we", "us", "is", "if", "so", "as", "all", "list"
    ];

    /// <summary>
    /// The order is fixed: help check, topic and name detection, connected-encoder fallback,
    /// catalog listing, then one catalog handler and, only when online, the site search.
    /// </summary>
    public async Task<AssistantAnswerDto> AnswerAsync(string clientId, string question,
                                                      string connectedCatalogNumber,
                                                      IReadOnlyList<EncoderProduct> catalog,
                                                      DallerelSiteSearch siteSearch,
                                                      bool online,
                                                      CancellationToken cancellationToken)
    {
        // A null question becomes empty, has no words and gets the help answer.
        question = question?.Trim() ?? "";
        // "What is the resolution of VLP-170?" gives what, is, the, resolution, of, vlp, 170.
        var words = WordRegex.Matches(question.ToLowerInvariant()).Select(m => m.Value).ToArray();

        if (words.Length == 0 || (words.Length <= 2 && words.Any(GreetingKeywords.Contains)))
            return HelpAnswer();

        // Topic words must equal a word exactly, so "resolutions" selects no topic.
        var topics = SpecTopics.Where(t => words.Any(t.asked.Contains)).ToList();
        var askedFeatures = words.Any(FeatureKeywords.Contains);

        // Uses the raw question so that the hyphen and spacing variants of a name are all
        // recognized; names absent from the catalog yield nothing.
        var named = FindNamedProducts(question, catalog);
        // In "VLP-170" the word "vlp" also names a family, so both lists can be filled; named
        // products take priority below.
        var families = FindNamedFamilies(words, catalog);

        // Questions like "which encoders ..." ask about the whole catalog, not the connected encoder.
        var tellMeAboutIt = words.Contains("which") || words.Contains("encoders") || words.Contains("any");
        var usingConnected = false;
        // "What is the max speed?" names nothing but asks the speed topic, so the connected
        // encoder becomes the subject.
        if (named.Count == 0 && families.Count == 0 && !tellMeAboutIt &&
            ((topics.Count > 0 | askedFeatures) && !string.IsNullOrWhiteSpace(connectedCatalogNumber)))
        {
            // The connected catalog number goes through the same name regex. If it does not match
            // a catalog name, usingConnected stays false and the question falls through to keyword
            // search.
            named = FindNamedProducts(connectedCatalogNumber, catalog);
            usingConnected = named.Count > 0;
        }

        // "List all products" gives the listing, while "List the VLX encoders" names a family and
        // goes to AnswerForFamilies.
        if (named.Count == 0 && families.Count == 0 &&
            (words.Any(ListKeywords.Contains) && topics.Count == 0))
            return CatalogAnswer(catalog);

        // Only SearchCatalog can return null, which means the catalog had no answer.
        var fromCatalog =
            named.Count > 0 ? AnswerForProducts(named, topics, askedFeatures, usingConnected) :
            families.Count > 0 ? AnswerForFamilies(families, topics, askedFeatures, catalog) :
            SearchCatalog(question, words, catalog);

        // Offline, the site is never searched, so a null catalog result becomes the stay-offline
        // message.
        if (!online)
            return fromCatalog ?? new AssistantAnswerDto(
                "Not found in the product catalog. netzerprecision.com was not searched because Encoder Studio is set to Stay Offline.",
                [], [], "");

        // Only the connected encoder's name is prepended to the terms. Names typed in the question
        // are extracted by SiteSearchTerms itself.
        var htmlQuestion = usingConnected ? named : new List<EncoderProduct>();
        string[] terms = SiteSearchTerms(question, htmlQuestion, catalog);
        // Combine treats a null result as an unreachable site and an empty list as a search that
        // found nothing.
        var sitePages = await siteSearch.SearchAsync(clientId, terms, cancellationToken);

        return Combine(question, fromCatalog, sitePages);
    }

    /// <summary>
    /// Catalog results always take precedence, and site pages are attached beside them. Site pages
    /// stand alone only when the catalog had nothing.
    /// </summary>
    private static AssistantAnswerDto Combine(string question, AssistantAnswerDto fromCatalog, List<AssistantSitePageDto> sitePages)
    {
        if (sitePages == null)
            return fromCatalog ?? new AssistantAnswerDto(
                "Not found in the product catalog, and netzerprecision.com could not be reached to search it. " +
                "Please check the internet connection and try again.",
                [], [], SiteSearchUrl(question));

        if (fromCatalog != null)
        {
            // Drops site pages that repeat a product page already in the answer, comparing
            // case-insensitively with trailing slashes removed. ToProductDto never leaves
            // ProductUrl null.
            var linked = fromCatalog.Products.Select(p => p.ProductUrl.TrimEnd('/')).ToHashSet(StringComparer.OrdinalIgnoreCase);
            return fromCatalog with
            {
                SitePages = sitePages.Where(s => !linked.Contains(s.Url.TrimEnd('/'))).ToArray()
            };
        }

        if (sitePages.Count > 0)
            return new AssistantAnswerDto(
                "This is what I found on netzerprecision.com:",
                [], sitePages.ToArray(), SiteSearchUrl(question));

        return new AssistantAnswerDto(
            "Sorry, the information you requested could not be found. " +
            "I can help with information about Dallerel Precision’s products and news.",
            [], [], "");
    }

    /// <summary>
    /// Terms are ordered as connected names, then names found in the question, then remaining
    /// words. They are de-duplicated case-insensitively and capped at six.
    /// </summary>
    private static string[] SiteSearchTerms(string question, List<EncoderProduct> connected, IReadOnlyList<EncoderProduct> catalog)
    {
        var familyCodes = catalog.Select(FamilyOf).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var names = new List<string>();
        // Only matches whose letters are a known family code are rewritten to "VLP-170" form and
        // cut from the text, so their digits don't become separate terms. Other matches are left
        // in place.
        var stripped = ProductNameRegex.Replace(question, m =>
        {
            if (!familyCodes.Contains(m.Groups[1].Value)) return m.Value;
            names.Add($"{m.Groups[1].Value.ToUpperInvariant()}-{m.Groups[2].Value}");
            return " ";
        });

        // "max speed of vlp 170" with family VLP gives VLP-170, then max and speed.
        var words = WordRegex.Matches(stripped.ToLowerInvariant())
            .Select(m => m.Value)
            .Where(w => !StopWords.Contains(w) && w.Length >= 2);

        return connected.Select(p => p.EncoderName)
            .Concat(names)
            .Concat(words)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Take(6)
            .ToArray();
    }

    // ---------------------------------------------------------------- HANDLERS

    private static AssistantAnswerDto HelpAnswer() => new(
        "Hi! I answer from netzerprecision.com: its product catalog and its pages. Ask me about an encoder " +
        "model or family, for example \"What is the resolution of VLP-170?\", \"Compare DS-25 and DS-37\", " +
        "\"Which encoders are rated IP 67?\" or \"List the VLX encoders\". When you are connected to an encoder, you " +
        "can also ask \"What is the max speed?\".",
        [], [], DallerelSiteUrl);

    private static AssistantAnswerDto AnswerForProducts(List<EncoderProduct> products,
                                                        List<(string[] asked, string[] stored, string label)> topics,
                                                        bool askedFeatures,
                                                        bool usingConnected)
    {
        // The connected encoder is named in the reply so the user can see which encoder was
        // assumed.
        var names = JoinNames(products.Select(p => p.EncoderName));
        var subject = usingConnected ? $"your connected encoder ({names})" : names;

        // With no topic and no features asked, each encoder gets its description, its features and
        // only its General specs.
        if (topics.Count == 0 && !askedFeatures)
        {
            var overview = products.Select(p => ToProductDto(p, p.Description(products.Count == 1), true,
                GetSpecs(p).Where(s => s.Section == "General").ToArray())).ToArray();
            return new AssistantAnswerDto($"Here is an overview of {subject}:", overview, [], MoreInfoUrl(products));
        }

        // Topic answers carry no description, only matched specs plus features if asked.
        var productDtos = products.Select(p => ToProductDto(p, "", askedFeatures, MatchSpecs(GetSpecs(p), topics))).ToArray();

        // Labels follow SpecTopics order, then "features"; asking for resolution and features
        // yields "resolution and features".
        var asked = topics.Select(t => t.label).Concat(askedFeatures ? ["features"] : []);
        var found = JoinNames(asked);
        // The not-found message is used only when every encoder has neither matching specs nor
        // features.
        var message = productDtos.All(d => d.Specs.Length == 0 && d.Features.Length == 0)
            ? $"I couldn't find the {found} of {subject} in the product catalog. The product page on the Dallerel site may have it."
            : products.Count > 1
                ? $"Comparing the {found} of {subject}:"
                : $"The {found} of {subject}:";

        return new AssistantAnswerDto(message, productDtos, [], MoreInfoUrl(products));
    }

    // A family code like "VLP" matches every encoder of that family.
    private static AssistantAnswerDto AnswerForFamilies(List<string> families,
                                                        List<(string[] asked, string[] stored, string label)> topics,
                                                        bool askedFeatures,
                                                        IReadOnlyList<EncoderProduct> catalog)
    {
        // Encoders are kept in catalog order, and the case-insensitive match uses FamilyOf, so one
        // family code covers every model of that family.
        var products = catalog.Where(p => families.Contains(FamilyOf(p), StringComparer.OrdinalIgnoreCase))
            .Take(MaxListedProducts).ToList();
        var subject = JoinNames(families);

        if (topics.Count > 0 || askedFeatures)
        {
            var productDtos = products.Select(p => ToProductDto(p, "", askedFeatures, MatchSpecs(GetSpecs(p), topics))).ToArray();
            var found = JoinNames(topics.Select(t => t.label).Concat(askedFeatures ? ["features"] : []));
            return new AssistantAnswerDto($"The {found} of the {subject} encoders:", productDtos, [], SiteSearchUrl(subject));
        }

        var dtos = products.Select(p => ToProductDto(p, p.Description(false), false, [])).ToArray();
        // One family with three encoders reads "The DS family has 3 encoders in the catalog:".
        var message = $"The {subject} {(families.Count == 1 ? "family has" : "families have")} {dtos.Length} encoder{(dtos.Length == 1 ? "" : "s")} in the catalog:";
        return new AssistantAnswerDto(message, dtos, [], SiteSearchUrl(subject));
    }

    private static AssistantAnswerDto CatalogAnswer(IReadOnlyList<EncoderProduct> catalog)
    {
        // Families appear in the order of their first encoder in the catalog; the count in the
        // message is the whole catalog.
        var groups = catalog.GroupBy(FamilyOf)
            .Select(g => $"{g.Key}: {string.Join(", ", g.Select(p => p.EncoderName))}");

        return new AssistantAnswerDto(
            $"The catalog has {catalog.Count} encoders:\n{string.Join("\n", groups)}\nAsk about any of them for details.",
            [], [], DallerelSiteUrl);
    }

    // Keyword search over the whole catalog for questions that name no product.
    private static AssistantAnswerDto SearchCatalog(string question, string[] words, IReadOnlyList<EncoderProduct> catalog)
    {
        // Joins a short letter word with the number after it, so "ip 67" also yields "ip67".
        var pairs = LetterNumberPairs(words)
            .Where(p => !StopWords.Contains(new string(p.TakeWhile(char.IsLetter).ToArray()))).ToArray();
        // Keeps words of at least three letters or with a digit, and drops a bare number that ends
        // a pair. "Which encoders are rated IP 67?" keeps rated and ip67.
        var keywords = words.Where(w => !StopWords.Contains(w) && (w.Length >= 3 || w.Any(char.IsDigit)))
            .Where(w => !w.All(char.IsDigit) || !pairs.Any(p => p.EndsWith(w, StringComparison.Ordinal)))
            .Concat(pairs).Distinct().ToArray();
        if (keywords.Length == 0) return null;

        var scored = catalog
            .Select(p => (product: p, score: Score(p, keywords)))
            .Where(x => x.score > 0)
            .ToList();

        var best = scored.Count > 0 ? scored.Max(x => x.score) : 0;
        // The best encoder must match at least half the keywords; with three keywords a score of 1
        // is rejected, because 1 × 2 < 3.
        if (best * 2 < keywords.Length || best == 0) return null;

        // Only encoders tied at the best score are shown.
        var matches = scored.Where(x => x.score == best).Select(x => x.product).ToList();
        var chosen = matches.Take(MaxSearchResults).ToList();
        var dtos = chosen.Select(p => ToProductDto(p, p.Description(false), false, MatchingSpecs(p, keywords))).ToArray();
        var message = chosen.Count == 1
            ? "This encoder matches your question:"
            : matches.Count > chosen.Count
                ? $"{matches.Count} encoders match your question. The first {chosen.Count}:"
                : "These encoders match your question:";

        return new AssistantAnswerDto(message, dtos, [], SiteSearchUrl(question));
    }

    // Every keyword that holds a digit (a model number) has to match.
    private static int Score(EncoderProduct product, string[] keywords)
    {
        // All text and spec fields are searched together, so a keyword may match in any of them.
        var text = string.Join(" ",
            product.EncoderName, product.EncoderDescription1, product.EncoderDescription2,
            product.EncoderFeatures, product.EncoderUniqueValues, product.EncoderGeneral,
            product.EncoderMechanical, product.EncoderElectrical, product.EncoderEnvironmental);

        var tokens = Tokens(text);
        // If any digit-bearing keyword is missing, the score is zero no matter how many words
        // match, so a wrong model number never ranks.
        if (keywords.Where(k => k.Any(char.IsDigit)).Any(k => !Matches(tokens, k))) return 0;
        // Each keyword counts once however often it occurs.
        return keywords.Count(k => Matches(tokens, k));
    }

    private static AssistantSpecDto[] MatchingSpecs(EncoderProduct product, string[] keywords)
    {
        // Lists at most four specs whose title or value contains a keyword, so the user sees why
        // the encoder matched.
        return GetSpecs(product)
            .Where(s =>
            {
                var tokens = Tokens(s.Title + " " + s.Value);
                return keywords.Any(k => Matches(tokens, k));
            })
            .Take(4).ToArray();
    }

    // "vlp 150" also yields the joined token "vlp150".
    private static List<string> Tokens(string text)
    {
        var words = WordRegex.Matches(text.ToLowerInvariant()).Select(m => m.Value).ToArray();
        // Pairs are appended after the plain words, so both "vlp" and "vlp150" can match.
        return [.. words, .. LetterNumberPairs(words)];
    }

    /// <summary>
    /// Pairs each word with the next; the first must be at most three letters and the second all
    /// digits, so "ds 25" gives "ds25".
    /// </summary>
    private static IEnumerable<string> LetterNumberPairs(string[] words) =>
        words.Zip(words.Skip(1), (a, b) => (a, b))
            .Where(p => p.a.Length <= 3 && p.a.All(char.IsLetter) && p.b.All(char.IsDigit))
            .Select(p => p.a + p.b);

    private static bool Matches(List<string> tokens, string keyword)
    {
        // Word keywords of four or more letters match as prefixes, so "vibr" finds "vibration";
        // shorter or digit-bearing keywords must equal a token.
        var prefixAllowed = keyword.Length >= 4 && !keyword.Any(char.IsDigit);
        return tokens.Any(t => prefixAllowed ? t.StartsWith(keyword, StringComparison.Ordinal) : t == keyword);
    }

    private static AssistantSpecDto[] MatchSpecs(List<AssistantSpecDto> specs,
                                                 List<(string[] asked, string[] stored, string label)> topics)
    {
        // A substring test on titles, so a title such as "Max speed" matches the stored word
        // "speed".
        return specs.Where(s => topics.Any(t => t.stored.Any(w => s.Title.Contains(w, StringComparison.OrdinalIgnoreCase)))).ToArray();
    }

    // ---------------------------------------------------------------- NAMES

    private static List<EncoderProduct> FindNamedProducts(string text, IReadOnlyList<EncoderProduct> catalog)
    {
        // A name key is letters plus digits in upper case; the catalog name is compared with
        // hyphens and spaces removed, so "VLP-170" is compared as "VLP170".
        var keys = ProductNameRegex.Matches(text)
            .Select(m => (m.Groups[1].Value + m.Groups[2].Value).ToUpperInvariant()).ToHashSet();
        return catalog.Where(p => keys.Contains(p.EncoderName.Replace("-", "").Replace(" ", "").ToUpperInvariant())).ToList();
    }

    private static List<string> FindNamedFamilies(string[] words, IReadOnlyList<EncoderProduct> catalog)
    {
        var families = catalog.Select(FamilyOf).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        // Words are runs of letters and digits, so a family code holding other characters can
        // never match here.
        return families.Where(f => words.Contains(f.ToLowerInvariant())).ToList();
    }

    /// <summary>
    /// Falls back to the text before the first hyphen, so "DS-25" gives "DS"; a name without a
    /// hyphen, or one that starts with a hyphen, is used whole.
    /// </summary>
    private static string FamilyOf(EncoderProduct product)
    {
        if (!string.IsNullOrWhiteSpace(product.FamilyCode))
            return product.FamilyCode.Trim();
        var hyphen = product.EncoderName.IndexOf('-');
        return hyphen > 0 ? product.EncoderName[..hyphen] : product.EncoderName;
    }

    // ---------------------------------------------------------------- DATA SHAPES

    private static List<AssistantSpecDto> GetSpecs(EncoderProduct product)
    {
        var result = new List<AssistantSpecDto>();
        string[] sections = [product.EncoderGeneral, product.EncoderMechanical, product.EncoderElectrical, product.EncoderEnvironmental];
        for (var s = 0; s < sections.Length; s++)
        {
            var items = SplitList(sections[s]);
            // Items are read as title, value pairs; "Resolution;20 bit;Weight;30 g" gives two
            // specs, and an odd trailing item is dropped.
            for (var i = 0; i + 1 < items.Length; i += 2)
                result.Add(new AssistantSpecDto(SpecSections[s], items[i], items[i + 1]));
        }
        return result;
    }

    /// <summary>
    /// Blank input gives no items; empty pieces are removed and the rest trimmed.
    /// </summary>
    private static string[] SplitList(string value) =>
        string.IsNullOrWhiteSpace(value) ? [] : value.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>
    /// Null link fields become empty strings, and features are split only when requested.
    /// </summary>
    private static AssistantProductDto ToProductDto(EncoderProduct product, string description, bool features, AssistantSpecDto[] specs) => new(
        product.EncoderName,
        FamilyOf(product),
        description,
        product.EncoderImage ?? "",
        product.ProductUrl ?? "",
        product.EncoderDrawing ?? "",
        product.ProductGuide ?? "",
        product.EncoderATR ?? "",
        features ? SplitList(product.EncoderFeatures) : [],
        specs);

    /// <summary>
    /// Links to the single encoder's own page when it has one; otherwise to a site search for all
    /// the names.
    /// </summary>
    private static string MoreInfoUrl(List<EncoderProduct> products) =>
        products.Count == 1 && !string.IsNullOrWhiteSpace(products[0].ProductUrl)
            ? products[0].ProductUrl
            : SiteSearchUrl(string.Join(" ", products.Select(p => p.EncoderName)));

    /// <summary>
    /// Escaping keeps spaces and symbols in the query from breaking the link.
    /// </summary>
    private static string SiteSearchUrl(string query) => DallerelSiteUrl + "?s=" + Uri.EscapeDataString(query);

    /// <summary>
    /// Joins as "a, b and c"; one name is returned alone and none gives an empty string.
    /// </summary>
    private static string JoinNames(IEnumerable<string> names)
    {
        var list = names.ToList();
        return list.Count switch
        {
            0 => "",
            1 => list[0],
            _ => string.Join(", ", list.Take(list.Count - 1)) + " and " + list[^1],
        };
    }
}
