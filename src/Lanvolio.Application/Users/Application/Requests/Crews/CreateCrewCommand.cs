/*
 * Creates a crew for the current user, optionally with an uploaded image and initial members. The
 * handler rejects a name the user already has and uploads the image if one was sent. It then adds
 * the crew and its members to the context and saves them together in one SaveChangesAsync call.
 * After a successful save it publishes CrewCreatedEvent and reads the crew back through
 * GetCrewList, so the returned CrewDto has the same shape as GetCrewQuery results.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Application.Repository.Extensions;
using Lanvolio.Users.DTO;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Lanvolio.Utility.Services.Files;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Users.Application.Requests.Crews;

public class CreateCrewCommand : ICommand<CrewDto>
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string[] MemberIds { get; set; }
    public IFormFile Image { get; set; }

    public class Handler : ICommandHandler<CreateCrewCommand, CrewDto>
    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;
        private readonly IFileUploadService _fileUploadService;
        private ILogger _logger;
        private readonly IPublisher _publisher;

        public Handler(ILanvolioContext context,
            UserIdentity userIdentity,
            IFileUploadService fileService,
            ILogger<CreateCrewCommand> logger,
            IPublisher publisher)
        {
            _context = context;
            _userIdentity = userIdentity;
            _fileUploadService = fileService;
            _logger = logger;
            _publisher = publisher;
        }

        public async Task<IResult<CrewDto>> Handle(CreateCrewCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Names are compared lower-cased and only among the caller's own crews, so "Alpha"
                // blocks "alpha" for the same user but not for a different user.
                var existingCrew = await _context.Crews.AnyAsync(
                    d => d.Name.ToLower() == request.Name.ToLower() && d.UserId == _userIdentity.UserId);
                if (existingCrew)
                {
                    return Result.Failure<CrewDto>($"Crew with name {request.Name} already exists");
                }

                string imageUrl = string.Empty;
                // A null Image makes the comparison null, which is not greater than zero, so no
                // upload is attempted and ImageUrl stays an empty string.
                if (request.Image?.Length > 0)
                {
                    // An upload failure returns before anything is added to the context, so no
                    // crew is stored.
                    var uploadResult = await _fileUploadService.Upload(request.Image, "lanvolio/uploads/crew/");
                    if (!uploadResult.IsSuccessful)
                    {
                        return Result.Failure<CrewDto>("Failed to upload crew image");
                    }

                    imageUrl = uploadResult.Path;
                }

                var crew = new Crew
                {
                    Name = request.Name,
                    Description = request.Description,
                    EnteredBy = _userIdentity.UserId,
                    DateCreated = DateTime.UtcNow,
                    ImageUrl = imageUrl,
                    UserId = _userIdentity.UserId,
                };

                _context.Crews.Add(crew);

                // Members get explicit Guid ids and are attached to the crew's collection, so they
                // are saved in the same call as the crew.
                if (request.MemberIds is { Length: > 0 })
                {
                    crew.CrewMembers.AddRange(request.MemberIds.Select(d => new CrewMember
                    {
                        Id = Guid.NewGuid(),
                        MemberId = d,
                        DateCreated = DateTime.UtcNow
                    }));
                }

                var affectedRows = await _context.SaveChangesAsync(cancellationToken);
                // The count covers every row written, so a crew with three members gives four, and
                // any positive value is taken as success.
                if (affectedRows > 0)
                {
                    await _publisher.Publish(new CrewCreatedEvent
                    {
                        Command = request,
                        CreatedBy = _userIdentity,
                        Crew = crew,
                        DateCreated = DateTime.UtcNow
                    }, cancellationToken);
                    // This handler can set GetCrewQuery.UserId, which is internal, because it sits
                    // in the same assembly. FirstOrDefault yields null if the read-back finds
                    // nothing.
                    var createdCrew = await _context.GetCrewList(new GetCrewQuery()
                    {
                        UserId = _userIdentity.UserId,
                        Id = crew.Id
                    });

                    return Result.Success("Crew created successfully", createdCrew.FirstOrDefault());
                }

                return Result.Failure<CrewDto>("Unable to create crew. Please try again", ResultCode.Error);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, exception.ToString());
                return Result.Failure<CrewDto>("An error occured. Please try again",
                    ResultCode.Error);
            }
        }
    }
}
