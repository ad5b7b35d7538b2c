/*
 * StatusEnum has one member, Active, which is also its zero default.
 */
namespace Lanvolio.Models.Enums;

public enum StatusEnum
{
    Active
}
