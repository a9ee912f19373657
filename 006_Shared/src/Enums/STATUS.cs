/*
 * Three-way status; an unset value is StatusNone, value 0.
 */
namespace Shared.Enums;

public enum STATUS
{
    StatusNone,
    StatusOk,
    StatusError
}
