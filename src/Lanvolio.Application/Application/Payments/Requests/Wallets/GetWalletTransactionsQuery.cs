/*
 * Returns one page of the signed-in user's wallet transactions as DTOs, narrowed by optional
 * filters on the request. The nested Handler builds one EF Core query from the context's
 * WalletTransactions set. It scopes the query to wallets whose UserId matches the injected
 * UserIdentity, passes each optional filter through If, projects to WalletTransactionDto and pages
 * the result with the request's Page and PageSize. Any exception is logged and turned into an
 * unsuccessful empty page instead of propagating.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Models.Payments.DTO;

namespace Lanvolio.Application.Payments.Requests.Wallets
{
    public class GetWalletTransactionsQuery : PaginatedQuery<WalletTransactionDto>
    {
        /// <summary>
        /// Ownership is checked before this filter, so a WalletId belonging to another user yields
        /// an empty page, not an error.
        /// </summary>
        public Guid? WalletId { get; set; }

        public DateTime? FromDate { get; set; }
        /// <summary>
        /// Compared with &lt;= against DateCreated, so a ToDate at midnight excludes transactions
        /// later that same day.
        /// </summary>
        public DateTime? ToDate { get; set; }
        public string Description { get; set; }
        public string DrCr { get; set; }


        public class Handler : PaginatedQueryHandler<GetWalletTransactionsQuery, WalletTransactionDto>
        {
            private readonly ILanvolioContext _context;
            private readonly ILogger _logger;
            private readonly UserIdentity _userIdentity;

            public Handler(ILanvolioContext context, ILogger<GetWalletTransactionsQuery> logger,
                UserIdentity userIdentity)
            {
                _context        = context;
                _logger         = logger;
                _userIdentity   = userIdentity;
            }

            public override async Task<PagedResult<WalletTransactionDto>> Handle(GetWalletTransactionsQuery request,
                CancellationToken cancellationToken)
            {
                try
                {
                    // The owner scope is applied unconditionally, and each If pairs a filter with
                    // the check that its request value is set. The Contains on Description becomes
                    // a database substring match whose case sensitivity follows the column
                    // collation.
                    var events = await _context.WalletTransactions
                        .Where(s => s.Wallet.UserId == _userIdentity.UserId)
                        .If(request.WalletId.HasValue, d => d.WalletId == request.WalletId!.Value)
                        .If(request.FromDate.HasValue, d => d.DateCreated >= request.FromDate!.Value)
                        .If(request.ToDate.HasValue, d => d.DateCreated <= request.ToDate!.Value)
                        .If(!string.IsNullOrEmpty(request.DrCr),d=>d.DRCR == request.DrCr)
                        .If(!string.IsNullOrEmpty(request.Description), d=>d.Description.Contains(request.Description))
                        .Select(d=> new WalletTransactionDto
                        {
                            Amount = d.Amount,
                            Description = d.Description,
                            DrCr = d.DRCR,
                            Id = d.Id,
                            TransactionDate = d.DateCreated,
                            TransactionRef = d.Payment.ReferenceNo
                        })
                        .AsNoTracking()
                        .AsPaginatedList(request.Page, request.PageSize);

                    return new PagedResult<WalletTransactionDto>(events);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.ToString());

                    // The failure result pairs an empty item array and zero with the requested
                    // page and page size, so callers still receive a well-formed page and must
                    // check IsSuccess to tell it apart from no data.
                    return new PagedResult<WalletTransactionDto>(
                        new PaginatedList<WalletTransactionDto>(
                            Array.Empty<WalletTransactionDto>(),
                            0, request.Page, request.PageSize
                        )) { IsSuccess = false, Message = "Unable to fetch wallet transactions" };
                }
            }
        }
    }
}
