/*
 * Describes one navigation menu node. Pid holds the Id of its parent group, and MainMenuModel
 * compares that value with group ids to count a group's items.
 */
namespace Frontend.Web.Data;

public class MainMenuItem
{
    public string Id { get; set; } = "";
    public string Pid { get; set; }
    public string Name { get; set; } = "";
    public string DisplayName { get; set; }
    public bool HasChild { get; set; }
    public bool Expanded { get; set; }
    public bool Selected { get; set; }
    public string? IconCss { get; set; }
    public string? CssClass { get; set; }
    public bool Group { get; set; }
    public bool Separator { get; set; }

}
