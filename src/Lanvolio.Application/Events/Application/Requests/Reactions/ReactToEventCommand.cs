/*
 * Toggles the current user's reaction to an event and returns a refreshed reaction summary. The
 * handler loads the event, then looks up the reaction row for this user and event: no row adds
 * one, a different type updates it, and the same type deletes it. After a successful save it
 * publishes an EventReactionEvent carrying the request, user and event. It then reads the summary
 * through the GetEventCommentDetails context extension. A missing event gives a NotFound result,
 * and a failed save gives a Failure result.
 */
using FluentValidation;
using Lanvolio.Application.Repository;
using Lanvolio.Application.Repository.Extensions;
using Lanvolio.Events.Application.Events;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Models.Events.DTO;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvolio.Events.Application.Requests.Reactions
{
    /// <summary>
    /// Only the event and the reaction type come from the request; the reacting user comes from the
    /// injected UserIdentity.
    /// </summary>
    public class ReactToEventCommand : Command<EventReactionSummaryDto>
    {
       public Guid EventId { get; set; }
        public ReactionType ReactionType { get; set; }

        public class Handler : CommandHandler<ReactToEventCommand, EventReactionSummaryDto>
        {
            private readonly ILanvolioContext _context;
            private readonly IPublisher _publisher;
            private readonly ILogger _logger;
            private readonly UserIdentity _userIdentity;
            public Handler(ILogger<ReactToEventCommand> logger
                , IPublisher publisher
                , ILanvolioContext context
                , UserIdentity userIdentity)
            {

                this._logger = logger;
                this._publisher = publisher;
                _context = context;
                this._userIdentity = userIdentity;
            }

            public override async Task<IResult<EventReactionSummaryDto>> Handle(ReactToEventCommand request, CancellationToken cancellationToken)
            {

                // Checked first so that no reaction is written for an event id that does not
                // exist; the loaded entity also goes into the published notification.
                var evt= await _context.Events.FirstOrDefaultAsync(d => d.Id == request.EventId);
                if (evt == null)
                {
                    return Result.NotFound<EventReactionSummaryDto>("Event does not exist");
                }



                // SingleOrDefaultAsync throws if more than one row matches, so this step relies on
                // there being at most one reaction per user and event.
                var reaction = await _context.EventReactions
                    .Where(d => d.UserId == _userIdentity.UserId && d.EventId == request.EventId).SingleOrDefaultAsync();
                if (reaction == null)
                {
                    // For example, a user with no row who sends a given type gets a new row with
                    // that type, and sending the same type again reaches the removal branch.
                    reaction = new EventReaction()
                    {
                        Id = Guid.NewGuid(),
                        EventId = request.EventId,
                        UserId = _userIdentity.UserId,
                        ReactionType = request.ReactionType,
                        CreatedBy = _userIdentity.UserId,
                    };
                    _context.EventReactions.Add(reaction);


                }

                else if (reaction.ReactionType != request.ReactionType)
                {
                    /// if the reaction exist, it means the user changed their mind about the reaction they want to give to the event
                    reaction.ReactionType = request.ReactionType;
                    reaction.ModifiedBy = _userIdentity.UserId;
                    reaction.DateModified = DateTime.UtcNow;


                }
                else
                {
                    /// remove the reaction because the user tapped on the same reaction twice, meaning they no longer want to have that reaction
                    _context.EventReactions.Remove(reaction);
                    Console.WriteLine("Removing the reaction");
                }


                // The add, the update and the removal all wait on this save, and the notification
                // is published only when the save reports success.
                var saveResult = await _context.SaveAsync(cancellationToken);
                if (saveResult.Item1)
                {
                    await _publisher.Publish(new EventReactionEvent(request, _userIdentity, DateTime.UtcNow, evt), cancellationToken);


                    // Read after the save so that the summary reflects the change just made,
                    // including a removal.
                    var reactionSummary = await _context.GetEventCommentDetails(request.EventId, _userIdentity.UserId);
                    await _context.SaveChangesAsync();
                    return Result.Success("", reactionSummary);
                }


                return Result.Failure<EventReactionSummaryDto>("Oops. Something went wrong", ResultCode.Invalid);
            }
        }


    }
}
