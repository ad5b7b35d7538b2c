/*
 * Creates a state under a country. It gives the state a new Guid before saving and returns the
 * saved values as a DTO.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Locations.Models.DTO;
using Lanvolio.Locations.Models.Entities;

using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Locations.Application.Requests.States;

public class AddStateCommand: ICommand<StateDto>
{
    public string Name { get; set; }
    public Guid CountryId { get; set; }

    public class Handler : CommandHandler<AddStateCommand, StateDto>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public override async Task<IResult<StateDto>> Handle(AddStateCommand request, CancellationToken cancellationToken)
        {
            // The Id is set here, so the state's key is known before the database sees it.
            var state = new State
            {
                Id = Guid.NewGuid(),
                Name = request.Name,
                CountryId = request.CountryId
            };

            _context.States.Add(state);

            // The cancellationToken is passed through, so a cancelled request stops the save.
            if (await _context.SaveChangesAsync(cancellationToken) >= 1)
            {
                var returnValue = new StateDto
                {
                    Id = state.Id, Name = state.Name,
                    CountryId = state.CountryId 
                };
                // Success and Failed come from the CommandHandler base class, and the success
                // result carries an empty message.
                return Success("", returnValue);
            }
            return Failed<StateDto>("Failed to add state");
        }
    }
}
