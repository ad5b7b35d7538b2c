/*
 * Creates one wallet per user, either when a CreateWalletCommand is sent or when a
 * UserRegisteredEvent is published, and both paths run through the same Handle method. Handle
 * refuses if the user already has a wallet, adds an active wallet row, saves, and publishes
 * WalletCreatedEvent only after a successful save. Exceptions are logged and turned into a failure
 * result instead of propagating.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Models.Payments.Entities;
using Lanvolio.Users.Requests.Users;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Application.Payments.Requests.Wallets;

internal class CreateWalletCommand : Command
{
    /// <summary>
    /// Owner of the new wallet, which can differ from the caller identity that is stored as
    /// CreatedBy.
    /// </summary>
    public Guid UserId { get; set; }
    /// <summary>
    /// Serves both as the command handler and as a listener for user registration, so a wallet can
    /// be created without an explicit command.
    /// </summary>
    public class Handler : CommandHandler<CreateWalletCommand>, INotificationHandler<UserRegisteredEvent>
    {
        private readonly ILanvolioContext _context;
        private readonly ILogger _logger;
        private readonly UserIdentity _userIdentity;
        private readonly IPublisher _publisher;

        public Handler(ILogger<CreateWalletCommand> logger, ILanvolioContext context, UserIdentity userIdentity, IPublisher publisher)
        {
            _logger = logger;
            _context = context;
            _userIdentity = userIdentity;
            _publisher = publisher;
        }

        public override async Task<IResult> Handle(CreateWalletCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Stops this handler from adding a second wallet for the same UserId by returning
                // a failure instead of inserting.
                if (await _context.Wallets.AnyAsync(d => d.UserId == request.UserId))
                {
                    return Result.Failure("Wallet already exist");
                }

                _context.Wallets.Add(new Wallet
                {
                    UserId = request.UserId,
                    Id = Guid.NewGuid(),
                    CreatedBy = _userIdentity.UserId,
                    DateCreated = DateTime.UtcNow,
                    Status = RecordStatus.Active
                });

                // Item1 of the save result acts as the success flag, and the event goes out only
                // when it is true.
                var save = await _context.SaveAsync(cancellationToken);
                if (save.Item1)
                {
                    await _publisher.Publish(new WalletCreatedEvent(request, DateTime.UtcNow, _userIdentity));
                    return Result.Success("Wallet created successfully");
                }

                return Result.Failure("Unable to create wallet. Please try again");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.ToString());
                return Result.Failure("Failed to create wallet. Please try again");
            }
        }

        /// <summary>
        /// Explicit interface implementation that builds a command from the registered user's id
        /// and reuses Handle; the returned IResult, including an already-exists failure, is
        /// discarded.
        /// </summary>
        async Task INotificationHandler<UserRegisteredEvent>.Handle(UserRegisteredEvent notification, CancellationToken cancellationToken)
        {
            await Handle(new CreateWalletCommand { UserId = notification.User.Id }, cancellationToken);
        }
    }

    /// <summary>
    /// Carries the command, the creation time and the acting identity to subscribers.
    /// </summary>
    public record WalletCreatedEvent(CreateWalletCommand Command, DateTime DateCreated, UserIdentity User) : INotification;
    
}
