/*
 * Builds the read queries over events for a given viewer. SelectEventDto is the shared projection:
 * GetEventDetails narrows it to one id, and GetEventListing first narrows by the request's
 * optional filters, then orders by start date and pages the projected rows. Each method uses the
 * viewer's id only to set IsOwner, so the same event can come back as owned for one caller and not
 * for another. GetEventCommentDetails runs two separate queries on the reaction table, one for the
 * counts and one for the caller's own row.
 */
using Lanvolio.Events.Application.Requests;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Models.Events.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Application.Repository.Extensions;

public static class EventQueryExtension
{
    /// <summary>
    /// The one projection of an event that details, listing and feed answer.
    /// </summary>
    public static IQueryable<EventDto> SelectEventDto(this IQueryable<Event> events, Guid userId)
    {
        // Written as one Select so the query provider can translate it, nested ticket list
        // included. PurchaseCount counts purchase rows per ticket type, not tickets: one purchase
        // with TicketCount 3 adds 1.
        return events.Select(d => new EventDto
        {
            Id = d.Id,
            Title = d.Title,
            Description = d.Description,
            ImageUrl = d.ImageUrl,
            Venue = d.Venue,
            VenueName = d.VenueName,
            VenueId = d.EventCentreId,
            StartDate = d.StartDate,
            EndDate = d.EndDate,
            EventType = d.EventType,
            Amount = d.Amount,
            MaxTicketPurchase = d.MaxTicketPurchase,
            Status = d.Status,
            UserId = d.UserId,
            IsOwner = d.UserId == userId,
            TicketTypes = d.EventTickets.Select(s => new TicketTypeDto
            {
                Id = s.Id,
                EventId = s.EventId,
                Name = s.Name,
                Description = s.Description,
                Amount = s.Amount,
                Quantity = s.Quantity,
                PurchaseCount = s.TicketPurchases.Count
            }).ToList()
        });
    }

    public static Task<EventDto> GetEventDetails(this ILanvolioContext context, Guid eventId, Guid userId)
    {
        // Returns null when no event has that id, because FirstOrDefaultAsync yields the default
        // for an empty result. AsNoTracking keeps the loaded rows out of the change tracker.
        return context.Events.AsNoTracking().Where(d => d.Id == eventId).SelectEventDto(userId).FirstOrDefaultAsync();
    }

    /// <summary>
    /// Applies the filters that the event model holds: event, owner, dates, type, personas and a
    /// search in title and description.
    /// </summary>
    public static Task<PaginatedList<EventDto>> GetEventListing(this ILanvolioContext context, GetEventsQuery request, Guid userId)
    {
        // Both date predicates are inclusive: StartDate keeps events starting on or after it, and
        // EndDate keeps events ending on or before it. A null PersonaIds makes the lifted
        // comparison false. Persona ids are compared as strings against PersonaId.ToString().
        // Ordering comes before the projection and paging, so every page follows start-date order.
        return context.Events.AsNoTracking()
            .If(request.EventId.HasValue, d => d.Id == request.EventId)
            .If(request.UserId.HasValue, d => d.UserId == request.UserId)
            .If(request.StartDate.HasValue, d => d.StartDate >= request.StartDate)
            .If(request.EndDate.HasValue, d => d.EndDate <= request.EndDate)
            .If(request.EventType.HasValue, d => d.EventType == request.EventType)
            .If(request.PersonaIds?.Length > 0, d => d.EventPersonas.Any(p => request.PersonaIds.Contains(p.PersonaId.ToString())))
            .If(!string.IsNullOrWhiteSpace(request.SearchQuery),
                d => d.Title.Contains(request.SearchQuery) || d.Description.Contains(request.SearchQuery))
            .OrderBy(d => d.StartDate)
            .SelectEventDto(userId)
            .AsPaginatedList(request.Page, request.PageSize);
    }

    /// <summary>
    /// Counts the event's reactions by type, with the caller's own reaction.
    /// </summary>
    public static async Task<EventReactionSummaryDto> GetEventCommentDetails(this ILanvolioContext context, Guid eventId, Guid userId)
    {
        // Reactions has keys only for types with at least one reaction, so a missing key means
        // zero. The cast to a nullable type makes FirstOrDefaultAsync give null when the caller
        // has not reacted, instead of the enum's zero value.
        return new EventReactionSummaryDto
        {
            Reactions = await context.EventReactions.Where(d => d.EventId == eventId)
                .GroupBy(d => d.ReactionType)
                .ToDictionaryAsync(g => g.Key, g => g.Count()),
            UserReaction = await context.EventReactions.Where(d => d.EventId == eventId && d.UserId == userId)
                .Select(d => (ReactionType?)d.ReactionType)
                .FirstOrDefaultAsync()
        };
    }
}
