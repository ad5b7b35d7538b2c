/*
 * The handler confirms the event exists and builds the comment for the current user with a UTC
 * timestamp. It then either adds the comment to the event's comment set or appends it to the
 * parent's replies, saves once and answers the new comment's id.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests.Comments;

/// <summary>
/// Comments on an event, or replies to the comment that CommentId names: a reply is held in its
/// comment's PostEventComments, so the event's listing shows it under that comment only.
/// </summary>
public class AddEventCommentCommand : Command<Guid>
{
	public Guid EventId { get; set; }
	public string Comment { get; set; }
	public Guid? CommentId { get; set; }
	public class Handler : CommandHandler<AddEventCommentCommand, Guid>
	{
		private readonly UserIdentity _userIdentity;
		private readonly ILanvolioContext _context;

		public Handler(UserIdentity userIdentity, ILanvolioContext context)
		{
			_userIdentity = userIdentity;
			_context = context;
		}
		public override async Task<IResult<Guid>> Handle(AddEventCommentCommand request, CancellationToken cancellationToken)
		{
			// Checked first, so a missing event answers not found before any comment is built or
			// attached.
			if (!await _context.Events.AnyAsync(d => d.Id == request.EventId, cancellationToken))
			{
				return Result.NotFound<Guid>("Event does not exist!");
			}
			var comment = new EventComment
			{
				UserId = _userIdentity.UserId,
				Comment = request.Comment,
				DateEntered = DateTime.UtcNow
			};
			if (request.CommentId == null)
			{
				comment.EventId = request.EventId;
				_context.EventComments.Add(comment);
			}
			else
			{
				var repliedTo = await _context.EventComments.FirstOrDefaultAsync(d => d.Id == request.CommentId, cancellationToken);
				if (repliedTo == null)
				{
					return Result.NotFound<Guid>("Comment does not exist!");
				}
				// The reply is reached through the parent loaded above, so saving relies on the
				// context tracking that parent and picking up the added child.
				repliedTo.PostEventComments.Add(comment);
			}
			var (isSaved, _) = await _context.SaveAsync(cancellationToken);
			// Id is read after saving, so it holds the stored comment's key. A failed save answers
			// BadRequest instead.
			return isSaved ? Result.Success("Comment added successfully", comment.Id) : Result.Failure<Guid>("Unable to add the comment", ResultCode.BadRequest);
		}
	}
}
