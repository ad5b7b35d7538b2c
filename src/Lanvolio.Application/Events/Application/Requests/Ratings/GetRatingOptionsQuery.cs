/*
 * Returns every stored rating option as a DTO list, giving clients the allowed values for the
 * rating commands. No filtering is applied, and each option's Value is exposed as RatingValue.
 */
using Lanvolio.Events.Models.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;
using Lanvolio.Application.Repository;

namespace Lanvolio.Events.Application.Requests.Ratings
{
    public class GetRatingOptionsQuery : IQuery<List<RatingOptionDto>>
    {
        public string Type { get; set; }
    }

    public class GetRatingOptionsQueryHandler : IQueryHandler<GetRatingOptionsQuery, List<RatingOptionDto>>
    {
        private readonly ILanvolioContext _context;

        public GetRatingOptionsQueryHandler(ILanvolioContext context)
        {
            _context = context;
        }

        public async Task<IResult<List<RatingOptionDto>>> Handle(GetRatingOptionsQuery request, CancellationToken cancellationToken)
        {
            // AsNoTracking suits this read-only query, and the Select projection lets the database
            // return only the four mapped columns.
            var result = await _context.RatingOptions.AsNoTracking().Select(d => new RatingOptionDto()
            {
                Id = d.Id,
                Name = d.Name,
                Description = d.Description,
                RatingValue = d.Value

            }).ToListAsync();

            // The message is empty and the list travels as the result data.
            return Result.Success("", result);
        }
    }
}
