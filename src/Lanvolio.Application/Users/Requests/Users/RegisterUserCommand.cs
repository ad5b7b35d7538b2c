/*
 * Creates a user account from a registration request and announces it. RegisterUserValidator holds
 * the field rules. The handler checks the database: no user may already have the email as user
 * name, there may be up to five personas and all must exist, and the country, state and LGA ids
 * must be known. It then hashes the password with BCrypt, saves the user with persona links, and
 * publishes UserRegisteredEvent through MediatR only after the save reports written rows.
 */
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Lanvolio.Utility.Services;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Locations.Models.Entities;

namespace Lanvolio.Users.Requests.Users;

public class RegisterUserCommand : Command<Guid>
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Password { get; set; }
    public string? ConfirmPassword { get; set; }
    public string Email { get; set; }
    public string PhoneNo { get; set; }
    public int YearOfBirth { get; set; }
    public Guid[] Personas { get; set; } = [];
    public Guid? StateId { get; set; }
    public Guid? TownId { get; set; }
    public Guid? LgaId { get; set; }
    public Guid? CountryId { get; set; }
    public bool AgreeToTermsAndConditions { get; set; } = true;
}

public class RegisterUserCommandHandler : CommandHandler<RegisterUserCommand, Guid>
{
    private readonly ILanvolioContext _context;
    private readonly IMediator _mediator;

    public RegisterUserCommandHandler(ILanvolioContext userContext, IMediator mediator)
    {
        _context = userContext;
        _mediator = mediator;
    }

    public override async Task<IResult<Guid>> Handle(RegisterUserCommand request, CancellationToken cancellationToken)
    {
        // The email doubles as the user name, so the duplicate test compares UserName with the
        // request's Email.
        if (await _context.Users.AnyAsync(d => d.UserName == request.Email))
            return Result.Failure<Guid>("User already exist");
        if (request.Personas.Length != 0)
        {
            if (request.Personas.Length > 5)
            {
                return Result.Failure<Guid>("You can only select up to 5 personas");
            }

            // This counts distinct matching rows, so repeated ids fail the check: [A, A, B] gives
            // a count of 2 against a length of 3.
            int countPersonas = await _context.Personas.CountAsync(d => request.Personas.Contains(d.Id));
            if (countPersonas != request.Personas.Length)
            {
                return Result.Failure<Guid>("Invalid personas or not found");
            }
        }

        // Unlike the state and LGA checks, this check runs even when CountryId is null.
        if (!await _context.Countries.AnyAsync(d => d.Id == request.CountryId)) {
            return Result.Failure<Guid>("Invalid countryId");
        }
        if (request.StateId != null) {
            if (!await _context.States.AnyAsync(d => d.Id == request.StateId))
            {
                return Result.Failure<Guid>("Invalid StateId");
            }
        }

        if (request.LgaId != null)
        {
            if (! await _context.Lgas.AnyAsync(d => d.Id == request.LgaId))
            {
                return Result.Failure<Guid>("Invalid LGA or District");
            }
        }

        // BCrypt embeds the generated salt in the hash, and the salt is also stored separately on
        // the user.
        var salt = BCrypt.Net.BCrypt.GenerateSalt();
        var hashedPassword = BCrypt.Net.BCrypt.HashPassword(request.Password, salt);
        var newUser = new User()
        {
            UserName = request.Email,
            FirstName = request.FirstName,
            LastName = request.LastName,
            Email = request.Email,
            PhoneNo = request.PhoneNo,
            UserType = UserType.User,
            Salt = salt,
            Password = hashedPassword,
            DateCreated = DateTime.UtcNow,
            YearOfBirth = request.YearOfBirth,
            CountryId = request.CountryId,
            StateId = request.StateId,
            TownId = request.TownId,
            LgaId = request.LgaId,
            UserPersonas = request.Personas?.Select(d => new UserPersona
            {
                Id = Guid.NewGuid(),
                PersonaId = d
            }).ToList()
        };
        _context.Users.Add(newUser);
        // The event is published only when the save wrote at least one row. A zero count returns
        // the failure below without publishing anything.
        if (await _context.SaveChangesAsync(cancellationToken) > 0)
        {
            await _mediator.Publish(new UserRegisteredEvent(newUser), cancellationToken);
            return Result.Success("Your profile has been created successfully", newUser.Id);
        }

        return Result.Failure<Guid>("Unable to create your profile at this time. Please try again!");
    }
}

public class RegisterUserValidator : AbstractValidator<RegisterUserCommand>
{
    public RegisterUserValidator()
    {
        RuleFor(d => d.FirstName).NotEmpty();
        RuleFor(d => d.Email).NotEmpty();
        RuleFor(d => d.Password).NotEmpty();
        // ConfirmPassword is optional: it is compared with Password only when it is supplied.
        RuleFor(d => d.ConfirmPassword).Equal(d => d.Password).When(d => d.ConfirmPassword != null).WithMessage("Passwords do not match");
        RuleFor(d => d.YearOfBirth).NotEmpty().Must(d =>
        {
            // The test is strictly greater than 18, so a year difference of 19 passes and 18
            // fails, whatever the birth month.
            return (DateTime.UtcNow.Year - d) > 18;
        }).WithMessage("You must over 18 years to register!");

        // Requires at least three personas, while the handler caps them at five.
        RuleFor(d => d.Personas).Must(d => d.Length >= 3).WithMessage("Please select at least 3 types");
    }
}
