/*
 * Status and user-type values; ACTIVE and Customer alias their partner's number.
 */
namespace Lanvolio.Utility.Enums;

public enum RecordStatus
{
    Active = 1,
    ACTIVE = Active,
    Deleted,
    Disabled,
    Cancelled,
    Invalidated,
    SUSPENDED
}

public enum UserType
{
    User,
    Customer = User,
    Admin,
    Owner
}
