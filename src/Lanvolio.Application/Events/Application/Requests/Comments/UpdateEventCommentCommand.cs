/*
 * Changes the text of an event comment for its author and then announces the change. The handler
 * loads the comment and refuses unless it is active and belongs to the current user. It then sets
 * the modified date and modifier, saves, and only after a successful save publishes an
 * EventCommentUpdatedEvent through MediatR. Any exception is logged and returned as a generic
 * BadRequest failure.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvolio.Events.Application.Requests.Comments;

public class UpdateEventCommentCommand : Command
{
	public Guid CommentId { get; set; }
	public string Comment { get; set; }
	public class Handler : CommandHandler<UpdateEventCommentCommand>
	{
		private readonly UserIdentity _userIdentity;
		private readonly ILanvolioContext _context;
		private readonly ILogger _logger;
		private readonly IPublisher _publisher;

		public Handler(UserIdentity userIdentity, ILanvolioContext context, ILogger<UpdateEventCommentCommand> logger, IPublisher publisher)
		{
			_userIdentity = userIdentity;
			_logger = logger;
			_context = context;
			_publisher = publisher;
		}
		public override async Task<IResult> Handle(UpdateEventCommentCommand request, CancellationToken cancellationToken)
		{
			try
			{
				var comment = await _context.EventComments.FirstOrDefaultAsync(d => d.Id == request.CommentId);
				// When no comment matches, the null-conditional gives null, which is not Active.
				// So missing and inactive comments both get NotFound, and the code below always
				// has a real comment.
				if (comment?.RecordStatus != RecordStatus.Active)
				{
					return NotFound("Comment does not exist!");
				}
				if (comment.UserId != _userIdentity.UserId)
				{
					return NoPermission("You do not have permission to update this comment!");
				}
				comment.Comment = request.Comment;
				comment.DateModified = DateTime.UtcNow;
				comment.ModifiedBy = _userIdentity.UserId;
				var (isSaved, _) = await _context.SaveAsync(cancellationToken);
				// Publishing happens only when the save succeeds, so notification handlers never
				// hear of an edit that was not stored.
				if (isSaved)
				{
					await _publisher.Publish(new EventCommentUpdatedEvent(comment, request, _userIdentity, DateTime.UtcNow), cancellationToken);
					return Result.Success("Comment updated successfully");
				}
				return Result.Failure("Unable to update the event", ResultCode.BadRequest);
			}
			catch (Exception e)
			{
				_logger.LogError(e, e.ToString());
				return Result.Failure("Oops. An error occured. Please try again", ResultCode.BadRequest);
			}
		}
	}

}
/// <summary>
/// The notification carries the changed entity, the original command, the acting user and the time
/// of publishing.
/// </summary>
public record EventCommentUpdatedEvent(EventComment comment,
	UpdateEventCommentCommand Command, UserIdentity User, DateTime DateUpdated) : INotification;
