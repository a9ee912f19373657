namespace Shared.Dtos;

/// <summary>
/// A key/value spec row of a product card.
/// </summary>
public record AssistantSpecDto(string Section, string Title, string Value);

/// <summary>
/// A catalog product card inside an assistant answer.
/// </summary>
public record AssistantProductDto(
    string Name,
    string Family,
    string Description,
    string ImageUrl,
    string ProductUrl,
    string DrawingUrl,
    string ProductGuideUrl,
    string AtrUrl,
    string[] Features,
    AssistantSpecDto[] Specs);

/// <summary>
/// A web-page match (title + URL) inside an assistant answer.
/// </summary>
public record AssistantSitePageDto(
    string Title,
    string Url,
    string Kind,
    string Snippet);

/// <summary>
/// Full response for one assistant request: a textual answer, the matched
/// catalog product cards and web pages, plus a page the user can open for more.
/// </summary>
public record AssistantAnswerDto(
    string Text,
    AssistantProductDto[] Products,
    AssistantSitePageDto[] SitePages,
    string MoreInfoUrl);
