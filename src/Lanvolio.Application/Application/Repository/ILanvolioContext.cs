/*
 * Declares the data-access surface that the application handlers query, on top of the IDbContext
 * base. It holds one DbSet per entity, grouped into user tables, payment and wallet tables,
 * location tables, and event and event centre tables. Handlers such as the wallet transactions
 * query read these sets with LINQ and navigation properties, so the relationships they traverse
 * must stay mapped in the implementing context. Every set is declared with a setter, so an
 * implementation must expose settable properties.
 */
using Lanvolio.Utility.Extensions;
using Microsoft.EntityFrameworkCore;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Locations.Models.Entities;
using Lanvolio.Models.Events.Entities;
using Lanvolio.Models.Payments.Entities;
using Lanvolio.Payments.Models.Entities;
using Lanvolio.Users.Entities;
using Lanvolio.Users.Models.Entities;
using Persona = Lanvolio.Users.Models.Entities.Persona;


namespace Lanvolio.Application.Repository
{
    public interface ILanvolioContext : IDbContext
    {
        //User Tables
        DbSet<CrewMember> CrewMembers { get; set; }
        DbSet<Crew> Crews { get; set; }
        DbSet<RoleMenu> RoleMenus { get; set; }
        DbSet<RolePermission> RolePermissions { get; set; }
        DbSet<Role> Roles { get; set; }
        DbSet<UserFollower> UserFollowers { get; set; }
        DbSet<UserPasswordResetToken> UserPasswordResetTokens { get; set; }
        DbSet<UserPersona> UserPersonas { get; set; }
        DbSet<UserRegistrationConfirmationCode> UserRegistrationConfirmationCodes { get; set; }
        DbSet<UserRole> UserRoles { get; set; }
        DbSet<User> Users { get; set; }
        DbSet<UserToken> UserTokens { get; set; }

        
        /// <summary>
        /// Several property names here spell Center while their entity types spell Centre, so
        /// queries must use the property names exactly as declared.
        /// </summary>
        DbSet<EventCentreBoostPurchase> EventCenterBoostPurchases { get; set; }
        
        DbSet<Payment> Payments { get; set; }
        DbSet<PaymentProvider> PaymentProviders { get; set; }
        DbSet<PaymentProviderConfiguration> PaymentProviderConfigurations { get; set; }
        DbSet<Wallet> Wallets { get; set; }
        /// <summary>
        /// Read by the wallet transactions query, which follows Wallet.UserId for ownership and
        /// Payment.ReferenceNo for the transaction reference.
        /// </summary>
        DbSet<WalletTransaction> WalletTransactions { get; set; }
        DbSet<TicketPurchase> TicketPurchases { get; set; }
        DbSet<EventAdvertPaymentType> EventAdvertPaymentTypes { get; set; }
        DbSet<EventAdvertCoverageType> EventAdvertCoverageTypes { get; set; }

        DbSet<EventComment> EventComments { get; set; }
        DbSet<City> Cities { get; set; }
        DbSet<Country> Countries { get; set; }
        DbSet<Lga> Lgas { get; set; }
        DbSet<State> States { get; set; }
        DbSet<Town> Towns { get; set; }

        DbSet<EventCentreMedia> EventCenterMedias { get; set; }
        DbSet<EventCentreRating> EventCenterRatings { get; set; }
        DbSet<EventCentre> EventCentres { get; set; }
        DbSet<EventCentreApproval> EventCentreApprovals { get; set; }
        DbSet<EventCentreTypeMapping> EventCenterTypeMappings { get; set; }
        DbSet<EventCentreTypePersona> EventCenterTypePersonas { get; set; }
        DbSet<EventCentreType> EventCentreTypes { get; set; }
        DbSet<EventRating> EventRatings { get; set; }
        DbSet<EventReminder> EventReminders { get; set; }
        DbSet<Event> Events { get; set; }
        DbSet<EventTicket> EventTickets { get; set; }
        /// <summary>
        /// Persona resolves through the using alias to the type in Lanvolio.Users.Models.Entities.
        /// </summary>
        DbSet<Persona> Personas { get; set; }
        DbSet<RatingOption> RatingOptions { get; set; }
        DbSet<EventPersona> EventPersonas { get; set; }
        DbSet<EventReaction> EventReactions { get; set; }

    }
}
