/*
 * Rejects the command when UserId is the empty Guid or when PersonaIds is null or has no elements.
 */
using FluentValidation;

namespace Lanvolio.Users.Application.Requests.Users
{
	public class SetUserPersonaCommandValidator : AbstractValidator<SetUserPersonaCommand>
	{
		public SetUserPersonaCommandValidator()
		{
			RuleFor(d => d.UserId).NotEmpty();
			RuleFor(d => d.PersonaIds).NotEmpty();
		}
	}
}
