/*
 * EventType has two values, each with an alias of equal value.
 */
namespace Lanvolio.Events.Models.Enums;

public enum EventType
{
    Free,
    InPerson = Free,
    Ticketed,
    TicketSell = Ticketed
}

public enum FundingType;
