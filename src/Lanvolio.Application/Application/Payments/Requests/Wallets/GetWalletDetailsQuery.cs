/*
 * Loads one wallet's details: the owner's name, a balance computed from its transactions, and its
 * ten most recent transactions. The nullable WalletId is the condition given to If, which chooses
 * between a filter on that id and a filter on the current user's id from the injected
 * UserIdentity. Errors are logged and returned as a failure result instead of being thrown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Models.Payments.DTO;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Application.Payments.Requests.Wallets
{
    public class GetWalletDetailsQuery :IQuery<WalletDetailsDto>
    {
        public Guid? WalletId { get; set; } 

        public class Handler : IQueryHandler<GetWalletDetailsQuery, WalletDetailsDto>
        {
            private readonly ILanvolioContext _context;
            private readonly ILogger _logger;
            private readonly UserIdentity _userIdentity;

            public Handler(ILanvolioContext context, ILogger<GetWalletDetailsQuery> logger, UserIdentity userIdentity)
            {
                _context = context;
                _logger = logger;
                _userIdentity = userIdentity;
            }

            public async Task<IResult<WalletDetailsDto>> Handle(GetWalletDetailsQuery request, CancellationToken cancellationToken)
            {
                try
                {
                    // Balance adds every "CR" amount and subtracts any other, so CR 100 and DR 30
                    // give 70. It covers all transactions, not just the ten listed.
                    var details = await _context.Wallets.Include(d => d.WalletTransactions)
                        .If(request.WalletId.HasValue, d => d.Id == request.WalletId.Value, s => s.UserId == _userIdentity.UserId)
                        .Select(d => new WalletDetailsDto
                        {
                            Id = d.Id,
                            Name = d.User.FullName,
                            Balance = d.WalletTransactions.Sum( s => s.DRCR == "CR" ? s.Amount : -s.Amount),
                            Transactions = d.WalletTransactions.Select( s => new WalletTransactionDto
                            {
                                Id = s.Id,
                                Amount = s.Amount,
                                Description = s.Description,
                                DrCr = s.DRCR,
                                TransactionDate = s.DateCreated,
                                TransactionRef = s.Payment.ReferenceNo,
                            }).OrderByDescending(d => d.TransactionDate).Take(10).ToList()
                        }).FirstOrDefaultAsync();
                    // If no wallet matches, details is null and is still returned as a success.
                    return Result.Success<WalletDetailsDto>("",  details);
                }
                catch (Exception e)
                {
                    // The full exception goes to the log, while the caller gets only a generic
                    // message.
                    _logger.LogError(e, e.ToString());
                    return Result.Failure<WalletDetailsDto>("Failed to fetch wallet details");
                }
            }
        }       
    }
}
