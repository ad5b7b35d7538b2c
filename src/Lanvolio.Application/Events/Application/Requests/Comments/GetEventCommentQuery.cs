/*
 * Returns all comments on an event, each with its replies and its author's name and profile
 * picture, along with a reaction summary for the event. The handler makes two database reads in
 * turn: first the comment projection, then GetEventCommentDetails for the reactions. It returns
 * both in one successful result.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Application.Repository.Extensions;
using Lanvolio.Models.Events.DTO;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvolio.Events.Application.Requests.Comments;

public class GetEventCommentQuery : IQuery<EventCommentSummaryDto>
{
    public class Handler
		(ILanvolioContext context, UserIdentity userIdentity) : IQueryHandler<GetEventCommentQuery, EventCommentSummaryDto>
    {
        public async Task<IResult<EventCommentSummaryDto>> Handle(GetEventCommentQuery request, CancellationToken cancellationToken)
        {
            // The Select projection becomes part of the query, so the author fields are read
            // through the User navigation. Replies from PostEventComments are mapped only one
            // level deep and leave their own Comments unset.
            var eventComments = await context.EventComments.Where(d => d.EventId == request.EventId).Select(d => new CommentDto
            {
                Id = d.Id,
                Comment = d.Comment,
                DateCreated = d.DateEntered,
                UserId = d.UserId,
				UserName = d.User.UserName,
				UserProfilePicture = d.User.ProfilePicture,
				Comments = d.PostEventComments.Select(c => new CommentDto
				{
					Id = c.Id,
					Comment = c.Comment,
					DateCreated = c.DateEntered,
					UserId = c.UserId,
					UserName = c.User.UserName,
					UserProfilePicture = c.User.ProfilePicture,
				}).ToList(),
			}).ToListAsync();
			// The current user's id is passed here along with the event id.
			var eventCommentReactionSummary = await context.GetEventCommentDetails(request.EventId, userIdentity.UserId);
			return Result.Success("", new EventCommentSummaryDto
			{
                ReactionSummary = eventCommentReactionSummary,
                Comments = eventComments
			});
        }
    }
    public Guid EventId { get; set; }
    public int Page { get; set; }
    public int PageSize { get; set; }
}
