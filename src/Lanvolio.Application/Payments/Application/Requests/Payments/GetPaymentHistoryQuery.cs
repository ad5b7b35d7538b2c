/*
 * Returns one page of payment history. Each optional filter is paired with whether it was
 * supplied. Rows are projected to PaymentHistoryDto and paged using the request's Page and
 * PageSize.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Payments.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Payments.Application.Requests.Payments;

public class GetPaymentHistoryQuery : IPaginatedQuery<PaginatedList<PaymentHistoryDto>>
{
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    public Guid? UserId { get; set; }

    public int Page { get; set; }

    public int PageSize { get; set; }

    public class Handler(ILanvolioContext context) : IPaginatedQueryHandler<GetPaymentHistoryQuery, PaginatedList<PaymentHistoryDto>>
    {
        public async Task<IResult<PaginatedList<PaymentHistoryDto>>> Handle(GetPaymentHistoryQuery request, CancellationToken cancellationToken)
        {
            // The date predicates use >= and <=, so both bounds are inclusive, and each predicate
            // is passed together with whether its filter has a value.
            IQueryable<Payment> query = context.Payments.If(request.FromDate.HasValue, d => d.DateEntered >= request.FromDate)
                .If(request.ToDate.HasValue, d => d.DateEntered <= request.ToDate)
                .If(request.UserId.HasValue, d => d.UserId == request.UserId);

            // Narration is exposed as Description and DateEntered as DatePaid, and paging is
            // applied to the projected query with the request's cancellation token.
            var result = await query.Select(d =>  new PaymentHistoryDto
            {
                Id =  d.Id,
                Amount = d.Amount,
                DatePaid =  d.DateEntered,
                Description = d.Narration,
                ReferenceNo =  d.ReferenceNo,
            }).AsPaginatedList(request.Page, request.PageSize, cancellationToken);

            // The paginated list is wrapped in a PagedResult for the caller.
            return new PagedResult<PaymentHistoryDto>(result);
        }
    }
}
