/*
 * Supplies the string Id that several models inherit and share.
 */
namespace Shared.Models;

public class BaseModel
{
    public string Id { get; set; } = default!;
}
