/*
 * Shapes for an event's reactions and comments, and for its insight counts.
 */
using Lanvolio.Events.Models.Entities;

namespace Lanvolio.Models.Events.DTO;

public class EventReactionSummaryDto
{
    /// <summary>
    /// Filled by GetEventCommentDetails. A type with no reactions has no key at all, not a zero.
    /// </summary>
    public Dictionary<ReactionType, int> Reactions { get; set; }
    public ReactionType? UserReaction { get; set; }
}

public class CommentDto
{
    public Guid Id { get; set; }
    public string Comment { get; set; }
    public DateTime DateCreated { get; set; }
    public Guid UserId { get; set; }
    public string UserName { get; set; }
    public string UserProfilePicture { get; set; }
    /// <summary>
    /// Replies nest as further CommentDto lists, so a thread forms a tree.
    /// </summary>
    public List<CommentDto> Comments { get; set; }
}

public class EventCommentSummaryDto
{
    public EventReactionSummaryDto ReactionSummary { get; set; }
    public List<CommentDto> Comments { get; set; }
}

public class EventInsightDto
{
    public Guid EventId { get; set; }
    public int TicketsSold { get; set; }
    public decimal TicketSales { get; set; }
    public int Reactions { get; set; }
    public int Comments { get; set; }
    public int Ratings { get; set; }
}
