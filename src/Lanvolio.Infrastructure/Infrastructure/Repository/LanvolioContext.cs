/*
 * Entity Framework Core context for the whole application. It exposes one DbSet per stored entity
 * across users, crews, roles, locations, events, hangouts and payments, and implements
 * ILanvolioContext so handlers can query and save through it. SaveAsync turns the affected row
 * count and any DbUpdateException into a success flag and a message. Save only reports whether any
 * row was written.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Locations.Models.Entities;
using Lanvolio.Models.Events.Entities;
using Lanvolio.Models.Payments.Entities;
using Lanvolio.Payments.Models.Entities;
using Lanvolio.Users.Entities;
using Lanvolio.Users.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Infrastructure.Repository;

/// <summary>
/// Options arrive through the primary constructor, so the database provider and connection are
/// chosen where the context is registered, not here.
/// </summary>
public class LanvolioContext(DbContextOptions<LanvolioContext> options) : DbContext(options), ILanvolioContext
{
    public DbSet<CrewMember> CrewMembers { get; set; }
    public DbSet<Crew> Crews { get; set; }
    public DbSet<RoleMenu> RoleMenus { get; set; }
    public DbSet<RolePermission> RolePermissions { get; set; }
    public DbSet<Role> Roles { get; set; }
    public DbSet<UserFollower> UserFollowers { get; set; }
    public DbSet<UserPasswordResetToken> UserPasswordResetTokens { get; set; }
    public DbSet<UserPersona> UserPersonas { get; set; }
    public DbSet<UserRegistrationConfirmationCode> UserRegistrationConfirmationCodes { get; set; }
    public DbSet<UserRole> UserRoles { get; set; }
    public DbSet<User> Users { get; set; }
    public DbSet<UserToken> UserTokens { get; set; }
    public DbSet<EventCentreBoostPurchase> EventCenterBoostPurchases { get; set; }
    public DbSet<Payment> Payments { get; set; }
    public DbSet<PaymentProvider> PaymentProviders { get; set; }
    public DbSet<PaymentProviderConfiguration> PaymentProviderConfigurations { get; set; }
    public DbSet<Wallet> Wallets { get; set; }
    public DbSet<WalletTransaction> WalletTransactions { get; set; }
    public DbSet<TicketPurchase> TicketPurchases { get; set; }
    public DbSet<EventAdvertPaymentType> EventAdvertPaymentTypes { get; set; }
    public DbSet<EventAdvertCoverageType> EventAdvertCoverageTypes { get; set; }
    public DbSet<EventComment> EventComments { get; set; }
    public DbSet<City> Cities { get; set; }
    public DbSet<Country> Countries { get; set; }
    public DbSet<Lga> Lgas { get; set; }
    public DbSet<State> States { get; set; }
    public DbSet<Town> Towns { get; set; }
    public DbSet<EventCentreMedia> EventCenterMedias { get; set; }
    public DbSet<EventCentreRating> EventCenterRatings { get; set; }
    public DbSet<EventCentre> EventCentres { get; set; }
    public DbSet<EventCentreApproval> EventCentreApprovals { get; set; }
    public DbSet<EventCentreTypeMapping> EventCenterTypeMappings { get; set; }
    public DbSet<EventCentreTypePersona> EventCenterTypePersonas { get; set; }
    public DbSet<EventCentreType> EventCentreTypes { get; set; }
    public DbSet<EventRating> EventRatings { get; set; }
    public DbSet<EventReminder> EventReminders { get; set; }
    public DbSet<Event> Events { get; set; }
    public DbSet<EventTicket> EventTickets { get; set; }
    public DbSet<Persona> Personas { get; set; }
    public DbSet<RatingOption> RatingOptions { get; set; }
    public DbSet<EventPersona> EventPersonas { get; set; }
    public DbSet<EventReaction> EventReactions { get; set; }

    /// <summary>
    /// Database write errors come back as a result instead of an exception. Cancellation and
    /// exceptions other than DbUpdateException still propagate to the caller.
    /// </summary>
    public async Task<(bool isSuccess, string message)> SaveAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            var affectedRows = await SaveChangesAsync(cancellationToken);
            // Zero affected rows counts as a failure: when nothing tracked has changed, the answer
            // is (false, "No changes saved"), so a handler that saves an unchanged entity sees
            // isSuccess false.
            return (affectedRows > 0, affectedRows > 0 ? "Changes saved" : "No changes saved");
        }
        catch (DbUpdateException e)
        {
            // The inner exception usually carries the database provider's own error, such as a
            // constraint violation, so its message is preferred over the outer wrapper's text.
            return (false, e.InnerException?.Message ?? e.Message);
        }
    }

    /// <summary>
    /// Synchronous counterpart with no error handling: a DbUpdateException reaches the caller, and
    /// false means no rows were written.
    /// </summary>
    public bool Save() => SaveChanges() > 0;
}
