/*
 * Removes an event centre type from the database by id and reports whether the delete was saved,
 * returning NotFound when no type has that id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;


namespace Lanvolio.Events.Application.Requests.Hangouts.Types
{
    public class DeleteEventCenterTypeCommand : ICommand
    {

        public Guid Id { get; }
        public DeleteEventCenterTypeCommand(Guid id)
        {
            Id = id;
        }


        public class Handler : ICommandHandler<DeleteEventCenterTypeCommand>
        {
            private readonly ILanvolioContext _context;

            public Handler(ILanvolioContext context)
            {

                _context = context;
            }

            public async Task<IResult> Handle(DeleteEventCenterTypeCommand request, CancellationToken cancellationToken)
            {
                // The type is looked up regardless of status, so inactive types can also be
                // deleted.
                var type = await _context.EventCentreTypes.FirstOrDefaultAsync(d => d.Id == request.Id);
                if (type is null)
                {
                    return Result.NotFound("Hangout type not found!");
                }

                // Unlike centres, types are removed outright rather than marked Deleted, so the
                // row is gone after the save.
                _context.EventCentreTypes.Remove(type);
                // A positive count means the row was deleted; zero leads to the failure message.
                var isSave = await _context.SaveChangesAsync() > 0;

                return isSave
                    ? Result.Success("Hangout type deleted successfully")
                    : Result.Failure("Unable to delete the type. Please try again!");
            }
        }
    }
}
