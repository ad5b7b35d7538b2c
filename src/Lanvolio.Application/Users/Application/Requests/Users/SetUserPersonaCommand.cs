/*
 * Replaces a user's entire persona set with the Ids in the request, loading the existing links
 * first so they can be cleared. Missing users and users whose status is not active are both
 * reported as not found. When the save writes no rows, the handler returns a failure message.
 */
using Microsoft.EntityFrameworkCore;
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Users.Requests.Users;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;

using MediatR;

namespace Lanvolio.Users.Application.Requests.Users
{
	public class SetUserPersonaCommand : ICommand
	{
		public Guid UserId { get; set; }

		public Guid[] PersonaIds { get; set; } = default!;

		public class Handler(ILanvolioContext context) : ICommandHandler<SetUserPersonaCommand>
		{
			private readonly ILanvolioContext _context = context;

			public async Task<IResult> Handle(SetUserPersonaCommand request, CancellationToken cancellationToken)
			{
				var userProfile = await _context.Users
				.Include(d => d.UserPersonas)
				.FirstOrDefaultAsync(d => d.Id == request.UserId);

				if (userProfile == null || userProfile.Status != RecordStatus.ACTIVE)
				{
					return Result.NotFound("Invalid user profile");
				}

				// Clearing before adding makes this a full replacement rather than a merge.
				// Duplicate Ids in PersonaIds are passed through as separate links.
				userProfile.UserPersonas.Clear();
				userProfile.UserPersonas.AddRange(request.PersonaIds.Select(d => new UserPersona() { PersonaId = d }));

				var affectedRows = await _context.SaveChangesAsync(cancellationToken);

				if (affectedRows > 0)
				{
					return Result.Success("Persona applied successfully");
				}

				return Result.Failure("Unable to assign persona at this time. Please try again");
			}
		}
	}
}
