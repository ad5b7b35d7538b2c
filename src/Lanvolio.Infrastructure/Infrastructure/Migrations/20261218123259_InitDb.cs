/*
 * Builds the PostgreSQL schema through EF Core. Up creates every table with its foreign keys, then
 * one non-unique index per foreign key column. Down drops those tables again. Tables without
 * foreign keys come first, then tables whose constraints name earlier ones, since a constraint can
 * only reference a table that already exists; Down uses the reverse dependency order. Forty of the
 * keys are uuid with no database default, so each insert supplies its Id, and only the two advert
 * lookup tables get integer identities. Many id columns have no foreign key, so the database
 * checks nothing for them.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Lanvolio.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class InitDb : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // StateId is required and LgaId optional, but neither has a foreign key. The database
            // does not check that they name existing rows, and a city survives deletion of its
            // state. Id has no default, so every insert carries its own uuid. Name is nullable
            // text with no length limit.
            migrationBuilder.CreateTable(
                name: "Cities",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    StateId = table.Column<Guid>(type: "uuid", nullable: false),
                    LgaId = table.Column<Guid>(type: "uuid", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // A primary key constraint also creates a unique index in PostgreSQL, which is
                    // why the index list at the end of Up names no Id column.
                    table.PrimaryKey("PK_Cities", x => x.Id);
                });

            // Countries is the principal of States, so deleting a country cascades to its states.
            // Name and Code are nullable text with no unique constraint, so two countries may
            // share a code.
            migrationBuilder.CreateTable(
                name: "Countries",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Code = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Countries", x => x.Id);
                });

            // IdentityByDefaultColumn makes Id GENERATED BY DEFAULT AS IDENTITY. An insert that
            // omits Id takes the next sequence value, while an insert naming an Id keeps it. The
            // sequence does not advance for explicit ids, so rows inserted with chosen ids and
            // later rows without ids can collide when the sequence reaches a used number.
            migrationBuilder.CreateTable(
                name: "EventAdvertCoverageTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventAdvertCoverageTypes", x => x.Id);
                });

            // Uses the same integer identity as the coverage types. Amount is numeric without
            // precision or scale, so PostgreSQL stores the decimal exactly as given: 1500.75 stays
            // 1500.75 with no rounding to fixed places. It is not nullable, so every row holds an
            // amount, zero included.
            migrationBuilder.CreateTable(
                name: "EventAdvertPaymentTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Amount = table.Column<decimal>(type: "numeric", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventAdvertPaymentTypes", x => x.Id);
                });

            // EventCentreId and CreatedBy are required uuids without foreign keys, so a purchase
            // row remains after its event centre is deleted. PaymentChannelId and PaymentStatus
            // are plain integers; the database attaches no meaning to them and accepts any 32-bit
            // value.
            migrationBuilder.CreateTable(
                name: "EventCenterBoostPurchases",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EventCentreId = table.Column<Guid>(type: "uuid", nullable: false),
                    ReferenceNo = table.Column<string>(type: "text", nullable: true),
                    Amount = table.Column<decimal>(type: "numeric", nullable: false),
                    PaymentChannelId = table.Column<int>(type: "integer", nullable: false),
                    PaymentStatus = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventCenterBoostPurchases", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "EventCenterMedias",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventCenterMedias", x => x.Id);
                });

            // Rating is an integer with no check constraint, so the database accepts any value,
            // negatives included. With no unique index on EventCentreId and UserId, one user can
            // hold several rows for the same centre. DateCreated is timestamp without time zone:
            // it keeps the date and clock time, and drops any offset of the value written.
            migrationBuilder.CreateTable(
                name: "EventCenterRatings",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EventCentreId = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    Rating = table.Column<int>(type: "integer", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventCenterRatings", x => x.Id);
                });

            // Pairs an EventCentreTypeId with a PersonaId, both required. Unlike
            // EventCenterTypeMappings, neither column is a foreign key, so deleting a type or a
            // persona leaves these rows in place.
            migrationBuilder.CreateTable(
                name: "EventCenterTypePersonas",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EventCentreTypeId = table.Column<Guid>(type: "uuid", nullable: false),
                    PersonaId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventCenterTypePersonas", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "EventCentreApprovals",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventCentreApprovals", x => x.Id);
                });

            // An event centre needs a UserId and a CountryId, while StateId, LgaId and TownId may
            // be null. A centre can therefore be placed at country level only. Lat and Lng are
            // nullable double precision, so a centre may have no coordinates, and Capacity is a
            // required integer. CreatedBy and DateCreated are required, while ModifiedBy and
            // DateModified may stay null. No foreign key leaves this table.
            migrationBuilder.CreateTable(
                name: "EventCentres",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Address = table.Column<string>(type: "text", nullable: true),
                    ImageUrl = table.Column<string>(type: "text", nullable: true),
                    Capacity = table.Column<int>(type: "integer", nullable: false),
                    Lat = table.Column<double>(type: "double precision", nullable: true),
                    Lng = table.Column<double>(type: "double precision", nullable: true),
                    CountryId = table.Column<Guid>(type: "uuid", nullable: false),
                    StateId = table.Column<Guid>(type: "uuid", nullable: true),
                    LgaId = table.Column<Guid>(type: "uuid", nullable: true),
                    TownId = table.Column<Guid>(type: "uuid", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<Guid>(type: "uuid", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ModifiedBy = table.Column<Guid>(type: "uuid", nullable: true),
                    DateModified = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // Target of FK_EventCenterTypeMappings_EventCentres_EventCentreId; deleting a
                    // centre removes its mapping rows through that cascade.
                    table.PrimaryKey("PK_EventCentres", x => x.Id);
                });

            // A lookup of centre types with the same Status and audit columns as EventCentres. It
            // is the second principal of EventCenterTypeMappings, so deleting a type cascades to
            // every mapping that uses it.
            migrationBuilder.CreateTable(
                name: "EventCentreTypes",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<Guid>(type: "uuid", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ModifiedBy = table.Column<Guid>(type: "uuid", nullable: true),
                    DateModified = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventCentreTypes", x => x.Id);
                });

            // Same shape as EventCenterRatings, keyed by EventId instead. EventId has no foreign
            // key, so these ratings are not reached by the cascades that remove tickets, personas
            // and purchases when an Events row is deleted.
            migrationBuilder.CreateTable(
                name: "EventRatings",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EventId = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    Rating = table.Column<int>(type: "integer", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventRatings", x => x.Id);
                });

            // ReactionType is a required integer with no constraint on its values. The table has
            // CreatedBy and a nullable ModifiedBy/DateModified pair but no DateCreated, so the
            // time a reaction was first stored is not recorded in this table.
            migrationBuilder.CreateTable(
                name: "EventReactions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EventId = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    ReactionType = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<Guid>(type: "uuid", nullable: false),
                    ModifiedBy = table.Column<Guid>(type: "uuid", nullable: true),
                    DateModified = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventReactions", x => x.Id);
                });

            // StartTime and StopTime map TimeSpan to PostgreSQL interval, a duration rather than a
            // clock reading. For example, a TimeSpan of 18:30 is stored as 18 hours 30 minutes.
            // Interval is a plain integer, and the schema records no unit for it.
            migrationBuilder.CreateTable(
                name: "EventReminders",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EventId = table.Column<Guid>(type: "uuid", nullable: false),
                    Interval = table.Column<int>(type: "integer", nullable: false),
                    StartTime = table.Column<TimeSpan>(type: "interval", nullable: false),
                    StopTime = table.Column<TimeSpan>(type: "interval", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventReminders", x => x.Id);
                });

            // EventTickets, EventPersonas and TicketPurchases all reference this table with
            // cascading deletes. StartDate and EndDate are timestamps without zone, while
            // StartTime and StopTime are intervals, so the date and the time of day sit in
            // separate columns. EventCentreId is nullable with no foreign key, and the Venue
            // columns hold location text and coordinates on the row itself. AdCoverageTypeId and
            // AdPaymentTypeId are nullable integers of the same type as the advert lookup keys,
            // but no constraint links them. MinAge, MaxAge and MaxTicketPurchase have no range or
            // order check.
            migrationBuilder.CreateTable(
                name: "Events",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    ImageUrl = table.Column<string>(type: "text", nullable: true),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    StartTime = table.Column<TimeSpan>(type: "interval", nullable: false),
                    StopTime = table.Column<TimeSpan>(type: "interval", nullable: false),
                    EventCentreId = table.Column<Guid>(type: "uuid", nullable: true),
                    Venue = table.Column<string>(type: "text", nullable: true),
                    VenueName = table.Column<string>(type: "text", nullable: true),
                    VenueLat = table.Column<double>(type: "double precision", nullable: true),
                    VenueLng = table.Column<double>(type: "double precision", nullable: true),
                    Amount = table.Column<decimal>(type: "numeric", nullable: false),
                    FundingType = table.Column<int>(type: "integer", nullable: false),
                    EventType = table.Column<int>(type: "integer", nullable: false),
                    MaxTicketPurchase = table.Column<int>(type: "integer", nullable: false),
                    MinAge = table.Column<int>(type: "integer", nullable: false),
                    MaxAge = table.Column<int>(type: "integer", nullable: false),
                    AdCoverageTypeId = table.Column<int>(type: "integer", nullable: true),
                    AdPaymentTypeId = table.Column<int>(type: "integer", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<Guid>(type: "uuid", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ModifiedBy = table.Column<Guid>(type: "uuid", nullable: true),
                    DateModified = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // The three cascading foreign keys created later in Up all target this Id.
                    table.PrimaryKey("PK_Events", x => x.Id);
                });

            // StateId is required but, as in Cities, has no foreign key. Deleting a country
            // removes its States rows while Lgas rows keep a StateId that no longer matches any
            // state.
            migrationBuilder.CreateTable(
                name: "Lgas",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    StateId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Lgas", x => x.Id);
                });

            // Holds only an id and a name; settings are rows in PaymentProviderConfigurations,
            // which cascade away with their provider.
            migrationBuilder.CreateTable(
                name: "PaymentProviders",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PaymentProviders", x => x.Id);
                });

            // Payments is the principal of TicketPurchases, with cascade, and of
            // WalletTransactions, with no action. Deleting a payment removes its ticket purchases,
            // but PostgreSQL refuses the delete while any wallet transaction still references it.
            // PaymentChannelId is text here, and UserId has no foreign key to Users.
            migrationBuilder.CreateTable(
                name: "Payments",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    Amount = table.Column<decimal>(type: "numeric", nullable: false),
                    ReferenceNo = table.Column<string>(type: "text", nullable: true),
                    Narration = table.Column<string>(type: "text", nullable: true),
                    PaymentChannelId = table.Column<string>(type: "text", nullable: true),
                    PaymentStatus = table.Column<int>(type: "integer", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    DateEntered = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Payments", x => x.Id);
                });

            // Deleting a persona cascades to UserPersonas. EventPersonas and
            // EventCenterTypePersonas store PersonaId without a foreign key, so their rows stay.
            migrationBuilder.CreateTable(
                name: "Personas",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<Guid>(type: "uuid", nullable: false),
                    ModifiedBy = table.Column<Guid>(type: "uuid", nullable: true),
                    DateModified = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Personas", x => x.Id);
                });

            // Value is a required integer. No table references RatingOptions; the rating tables
            // store their own integer Rating column.
            migrationBuilder.CreateTable(
                name: "RatingOptions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Value = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RatingOptions", x => x.Id);
                });

            // Roles is the principal of RoleMenus, RolePermissions and UserRoles, all with
            // cascading deletes. Removing a role removes its menus, its permissions and every
            // user's assignment to it in the same statement.
            migrationBuilder.CreateTable(
                name: "Roles",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<Guid>(type: "uuid", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DateModified = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Roles", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Towns",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Towns", x => x.Id);
                });

            // Both columns are required, but neither has a foreign key, an index, or a unique
            // constraint on the pair. The same pair can be stored twice, and rows outlive either
            // user. The Followers and Following integers on Users are separate columns the
            // database does not derive from these rows.
            migrationBuilder.CreateTable(
                name: "UserFollowers",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    FollowerUserId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserFollowers", x => x.Id);
                });

            // Token is nullable text with no index, so finding a row by token reads the whole
            // table. UserId has no foreign key.
            migrationBuilder.CreateTable(
                name: "UserPasswordResetTokens",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    Token = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserPasswordResetTokens", x => x.Id);
                });

            // Unlike the reset tokens, each row carries a required integer Status, so a code row
            // can change state without being deleted.
            migrationBuilder.CreateTable(
                name: "UserRegistrationConfirmationCodes",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    ConfirmationCode = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserRegistrationConfirmationCodes", x => x.Id);
                });

            // Users is the principal of Crews, EventComments, UserPersonas, UserRoles and Wallets,
            // each cascading. It is created before all of them and dropped after them. Salt and
            // Password are separate nullable text columns. MustChangePassword, YearOfBirth,
            // Followers, Following and Status are required, while UserType may be null. Email,
            // PhoneNo, UserName and Handle have no unique index, so the database allows
            // duplicates.
            migrationBuilder.CreateTable(
                name: "Users",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserName = table.Column<string>(type: "text", nullable: true),
                    FirstName = table.Column<string>(type: "text", nullable: true),
                    LastName = table.Column<string>(type: "text", nullable: true),
                    Email = table.Column<string>(type: "text", nullable: true),
                    PhoneNo = table.Column<string>(type: "text", nullable: true),
                    Handle = table.Column<string>(type: "text", nullable: true),
                    Bio = table.Column<string>(type: "text", nullable: true),
                    ProfilePicture = table.Column<string>(type: "text", nullable: true),
                    UserType = table.Column<int>(type: "integer", nullable: true),
                    Salt = table.Column<string>(type: "text", nullable: true),
                    Password = table.Column<string>(type: "text", nullable: true),
                    MustChangePassword = table.Column<bool>(type: "boolean", nullable: false),
                    YearOfBirth = table.Column<int>(type: "integer", nullable: false),
                    CountryId = table.Column<Guid>(type: "uuid", nullable: true),
                    StateId = table.Column<Guid>(type: "uuid", nullable: true),
                    LgaId = table.Column<Guid>(type: "uuid", nullable: true),
                    TownId = table.Column<Guid>(type: "uuid", nullable: true),
                    Followers = table.Column<int>(type: "integer", nullable: false),
                    Following = table.Column<int>(type: "integer", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a user cascades through Crews to CrewMembers and through Wallets to
                    // WalletTransactions. It also removes the user's comments, persona links and
                    // role assignments.
                    table.PrimaryKey("PK_Users", x => x.Id);
                });

            // RefreshToken is nullable text with no index. UserId has no foreign key, so token
            // rows remain after their user is deleted. Status and DateCreated are required.
            migrationBuilder.CreateTable(
                name: "UserTokens",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    RefreshToken = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserTokens", x => x.Id);
                });

            // Created after Countries because its foreign key names that table.
            migrationBuilder.CreateTable(
                name: "States",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    CountryId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Code = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_States", x => x.Id);
                    // Deleting a Countries row deletes its States rows in the same statement.
                    // Cities and Lgas reference states without a constraint, so this cascade does
                    // not reach them.
                    table.ForeignKey(
                        name: "FK_States_Countries_CountryId",
                        column: x => x.CountryId,
                        principalTable: "Countries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Join rows between event centres and centre types, with required EnteredBy and
            // DateEntered. No unique index covers the two ids together, so the same pairing can be
            // stored more than once.
            migrationBuilder.CreateTable(
                name: "EventCenterTypeMappings",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EventCentreId = table.Column<Guid>(type: "uuid", nullable: false),
                    EventCentreTypeId = table.Column<Guid>(type: "uuid", nullable: false),
                    EnteredBy = table.Column<Guid>(type: "uuid", nullable: false),
                    DateEntered = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventCenterTypeMappings", x => x.Id);
                    // The row is removed when either its type or its event centre is deleted. The
                    // index on each column lets PostgreSQL find matching rows for those cascades
                    // without scanning the table.
                    table.ForeignKey(
                        name: "FK_EventCenterTypeMappings_EventCentreTypes_EventCentreTypeId",
                        column: x => x.EventCentreTypeId,
                        principalTable: "EventCentreTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_EventCenterTypeMappings_EventCentres_EventCentreId",
                        column: x => x.EventCentreId,
                        principalTable: "EventCentres",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Only EventId is a foreign key here. Deleting an event removes these rows, but
            // deleting a persona leaves them with a PersonaId that matches nothing.
            migrationBuilder.CreateTable(
                name: "EventPersonas",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EventId = table.Column<Guid>(type: "uuid", nullable: false),
                    PersonaId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventPersonas", x => x.Id);
                    table.ForeignKey(
                        name: "FK_EventPersonas_Events_EventId",
                        column: x => x.EventId,
                        principalTable: "Events",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Ticket types of an event. Amount is exact numeric, and Quantity is a required
            // integer with no check, so the database accepts zero or negative values.
            migrationBuilder.CreateTable(
                name: "EventTickets",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EventId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Amount = table.Column<decimal>(type: "numeric", nullable: false),
                    Quantity = table.Column<int>(type: "integer", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<Guid>(type: "uuid", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ModifiedBy = table.Column<Guid>(type: "uuid", nullable: true),
                    DateModified = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventTickets", x => x.Id);
                    // Deleting an event deletes its tickets, which in turn cascades to
                    // TicketPurchases through the EventTicketId key.
                    table.ForeignKey(
                        name: "FK_EventTickets_Events_EventId",
                        column: x => x.EventId,
                        principalTable: "Events",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Stores each provider setting as a Field/Value text row, so a new setting needs no
            // schema change. No unique constraint stops two rows with the same Field for one
            // provider.
            migrationBuilder.CreateTable(
                name: "PaymentProviderConfigurations",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    PaymentProviderId = table.Column<Guid>(type: "uuid", nullable: false),
                    Field = table.Column<string>(type: "text", nullable: true),
                    Value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PaymentProviderConfigurations", x => x.Id);
                    // The name ends in ~ because the Npgsql provider shortened it to PostgreSQL's
                    // 63-character identifier limit. Any later migration that drops or renames
                    // this constraint has to use the shortened name exactly.
                    table.ForeignKey(
                        name: "FK_PaymentProviderConfigurations_PaymentProviders_PaymentProvi~",
                        column: x => x.PaymentProviderId,
                        principalTable: "PaymentProviders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // MenuId is text and references no table. IsDeleted is a required flag and DateEntered
            // may be null. The flag does not affect the cascade from Roles, which removes rows
            // outright.
            migrationBuilder.CreateTable(
                name: "RoleMenus",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    RoleId = table.Column<Guid>(type: "uuid", nullable: false),
                    MenuId = table.Column<string>(type: "text", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    DateEntered = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RoleMenus", x => x.Id);
                    table.ForeignKey(
                        name: "FK_RoleMenus_Roles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "Roles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same shape as RoleMenus, with PermissionCode as free text and a nullable DateDeleted
            // beside IsDeleted. No unique index stops a role from holding the same code twice.
            migrationBuilder.CreateTable(
                name: "RolePermissions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    RoleId = table.Column<Guid>(type: "uuid", nullable: false),
                    PermissionCode = table.Column<string>(type: "text", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    DateDeleted = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RolePermissions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_RolePermissions_Roles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "Roles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // UserId is the only foreign key and cascades from Users; EnteredBy and ModifiedBy are
            // plain uuids. The table is created after Users so that this constraint can be added.
            migrationBuilder.CreateTable(
                name: "Crews",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    ImageUrl = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    EnteredBy = table.Column<Guid>(type: "uuid", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ModifiedBy = table.Column<Guid>(type: "uuid", nullable: true),
                    DateModified = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Crews", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Crews_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // EventId has no foreign key, so comments outlive their event, while UserId cascades
            // from Users. EventCommentId is a nullable reference to another row of this same
            // table; null means no other comment is referenced. The status column here is named
            // RecordStatus rather than Status.
            migrationBuilder.CreateTable(
                name: "EventComments",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EventId = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    RecordStatus = table.Column<int>(type: "integer", nullable: false),
                    DateEntered = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ModifiedBy = table.Column<Guid>(type: "uuid", nullable: true),
                    DateModified = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    EventCommentId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventComments", x => x.Id);
                    // Without an onDelete the constraint is NO ACTION. PostgreSQL refuses to
                    // delete a comment while another comment's EventCommentId still points at it,
                    // unless the referencing row goes in the same statement. This also applies
                    // when the delete cascades from Users, so removing a user fails while another
                    // user's comment references one of theirs.
                    table.ForeignKey(
                        name: "FK_EventComments_EventComments_EventCommentId",
                        column: x => x.EventCommentId,
                        principalTable: "EventComments",
                        principalColumn: "Id");
                    // Cascade from Users removes every comment the user wrote, subject to the
                    // self-reference rule above.
                    table.ForeignKey(
                        name: "FK_EventComments_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Join rows between users and personas, removed by a cascade from either side. There
            // is no unique index on the pair.
            migrationBuilder.CreateTable(
                name: "UserPersonas",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    PersonaId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserPersonas", x => x.Id);
                    table.ForeignKey(
                        name: "FK_UserPersonas_Personas_PersonaId",
                        column: x => x.PersonaId,
                        principalTable: "Personas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_UserPersonas_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Assigns a role to a user with a required Status, EnteredBy and DateEntered. The row
            // cascades from both Roles and Users. Because the pair is not unique, assigning the
            // same role again stores another row.
            migrationBuilder.CreateTable(
                name: "UserRoles",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    RoleId = table.Column<Guid>(type: "uuid", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    EnteredBy = table.Column<Guid>(type: "uuid", nullable: false),
                    DateEntered = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserRoles", x => x.Id);
                    table.ForeignKey(
                        name: "FK_UserRoles_Roles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "Roles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_UserRoles_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Wallets cascade from Users, and IX_Wallets_UserId is not unique, so the schema
            // allows several wallets per user. There is no balance column; amounts are held in
            // WalletTransactions rows.
            migrationBuilder.CreateTable(
                name: "Wallets",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<Guid>(type: "uuid", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Wallets", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Wallets_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Created after Events, EventTickets and Payments, which its three foreign keys name.
            // Name, Email, Phone, TicketTypeName and Amount are stored on the purchase row itself,
            // so later edits to the ticket or user do not change them. UserId has no foreign key.
            migrationBuilder.CreateTable(
                name: "TicketPurchases",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EventId = table.Column<Guid>(type: "uuid", nullable: false),
                    EventTicketId = table.Column<Guid>(type: "uuid", nullable: false),
                    UserId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Email = table.Column<string>(type: "text", nullable: true),
                    Phone = table.Column<string>(type: "text", nullable: true),
                    TicketTypeName = table.Column<string>(type: "text", nullable: true),
                    TicketCount = table.Column<int>(type: "integer", nullable: false),
                    Amount = table.Column<decimal>(type: "numeric", nullable: false),
                    PaymentId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TicketPurchases", x => x.Id);
                    // Three cascade paths reach this table. Deleting an event removes its
                    // purchases directly and again through its tickets, and deleting a payment
                    // removes the purchases tied to it. PostgreSQL accepts several cascade paths
                    // into one table.
                    table.ForeignKey(
                        name: "FK_TicketPurchases_EventTickets_EventTicketId",
                        column: x => x.EventTicketId,
                        principalTable: "EventTickets",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TicketPurchases_Events_EventId",
                        column: x => x.EventId,
                        principalTable: "Events",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TicketPurchases_Payments_PaymentId",
                        column: x => x.PaymentId,
                        principalTable: "Payments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // MemberId is nullable text rather than a uuid, so it carries no foreign key to Users.
            // Only CrewId is checked: deleting a crew, or the user who owns it, removes its
            // members.
            migrationBuilder.CreateTable(
                name: "CrewMembers",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    CrewId = table.Column<Guid>(type: "uuid", nullable: false),
                    MemberId = table.Column<string>(type: "text", nullable: true),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CrewMembers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_CrewMembers_Crews_CrewId",
                        column: x => x.CrewId,
                        principalTable: "Crews",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Created last because it names both Wallets and Payments. PaymentId is nullable, so a
            // transaction may reference no payment. DRCR and Description are free text with no
            // constraint on their values.
            migrationBuilder.CreateTable(
                name: "WalletTransactions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    WalletId = table.Column<Guid>(type: "uuid", nullable: false),
                    PaymentId = table.Column<Guid>(type: "uuid", nullable: true),
                    Amount = table.Column<decimal>(type: "numeric", nullable: false),
                    DRCR = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreatedBy = table.Column<Guid>(type: "uuid", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WalletTransactions", x => x.Id);
                    // A nullable key with no onDelete gives NO ACTION. A null PaymentId is never
                    // checked, and a payment that a transaction references cannot be deleted. The
                    // WalletId key below cascades instead.
                    table.ForeignKey(
                        name: "FK_WalletTransactions_Payments_PaymentId",
                        column: x => x.PaymentId,
                        principalTable: "Payments",
                        principalColumn: "Id");
                    // Deleting a wallet, directly or through its user, removes its transactions.
                    table.ForeignKey(
                        name: "FK_WalletTransactions_Wallets_WalletId",
                        column: x => x.WalletId,
                        principalTable: "Wallets",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One non-unique B-tree index per foreign key column, since PostgreSQL does not index
            // referencing columns on its own. These indexes serve joins on those columns and the
            // lookups PostgreSQL makes when a referenced row is deleted or its key changes.
            migrationBuilder.CreateIndex(
                name: "IX_CrewMembers_CrewId",
                table: "CrewMembers",
                column: "CrewId");

            migrationBuilder.CreateIndex(
                name: "IX_Crews_UserId",
                table: "Crews",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_EventCenterTypeMappings_EventCentreId",
                table: "EventCenterTypeMappings",
                column: "EventCentreId");

            migrationBuilder.CreateIndex(
                name: "IX_EventCenterTypeMappings_EventCentreTypeId",
                table: "EventCenterTypeMappings",
                column: "EventCentreTypeId");

            // Lets the NO ACTION check on the self-reference find comments pointing at a deleted
            // comment without reading every comment.
            migrationBuilder.CreateIndex(
                name: "IX_EventComments_EventCommentId",
                table: "EventComments",
                column: "EventCommentId");

            migrationBuilder.CreateIndex(
                name: "IX_EventComments_UserId",
                table: "EventComments",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_EventPersonas_EventId",
                table: "EventPersonas",
                column: "EventId");

            migrationBuilder.CreateIndex(
                name: "IX_EventTickets_EventId",
                table: "EventTickets",
                column: "EventId");

            migrationBuilder.CreateIndex(
                name: "IX_PaymentProviderConfigurations_PaymentProviderId",
                table: "PaymentProviderConfigurations",
                column: "PaymentProviderId");

            migrationBuilder.CreateIndex(
                name: "IX_RoleMenus_RoleId",
                table: "RoleMenus",
                column: "RoleId");

            migrationBuilder.CreateIndex(
                name: "IX_RolePermissions_RoleId",
                table: "RolePermissions",
                column: "RoleId");

            migrationBuilder.CreateIndex(
                name: "IX_States_CountryId",
                table: "States",
                column: "CountryId");

            migrationBuilder.CreateIndex(
                name: "IX_TicketPurchases_EventId",
                table: "TicketPurchases",
                column: "EventId");

            migrationBuilder.CreateIndex(
                name: "IX_TicketPurchases_EventTicketId",
                table: "TicketPurchases",
                column: "EventTicketId");

            migrationBuilder.CreateIndex(
                name: "IX_TicketPurchases_PaymentId",
                table: "TicketPurchases",
                column: "PaymentId");

            migrationBuilder.CreateIndex(
                name: "IX_UserPersonas_PersonaId",
                table: "UserPersonas",
                column: "PersonaId");

            migrationBuilder.CreateIndex(
                name: "IX_UserPersonas_UserId",
                table: "UserPersonas",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_UserRoles_RoleId",
                table: "UserRoles",
                column: "RoleId");

            migrationBuilder.CreateIndex(
                name: "IX_UserRoles_UserId",
                table: "UserRoles",
                column: "UserId");

            // Non-unique, so this index does not limit a user to one wallet.
            migrationBuilder.CreateIndex(
                name: "IX_Wallets_UserId",
                table: "Wallets",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_WalletTransactions_PaymentId",
                table: "WalletTransactions",
                column: "PaymentId");

            migrationBuilder.CreateIndex(
                name: "IX_WalletTransactions_WalletId",
                table: "WalletTransactions",
                column: "WalletId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverses Up by dropping tables; each table's indexes and constraints go with it, so
            // no separate index or constraint drops are needed. Every referencing table is dropped
            // before any table it references. The first group holds tables nothing points at. Then
            // come the principals such as Crews, Roles and Payments, and Users is dropped last.
            migrationBuilder.DropTable(
                name: "Cities");

            migrationBuilder.DropTable(
                name: "CrewMembers");

            migrationBuilder.DropTable(
                name: "EventAdvertCoverageTypes");

            migrationBuilder.DropTable(
                name: "EventAdvertPaymentTypes");

            migrationBuilder.DropTable(
                name: "EventCenterBoostPurchases");

            migrationBuilder.DropTable(
                name: "EventCenterMedias");

            migrationBuilder.DropTable(
                name: "EventCenterRatings");

            migrationBuilder.DropTable(
                name: "EventCenterTypeMappings");

            migrationBuilder.DropTable(
                name: "EventCenterTypePersonas");

            migrationBuilder.DropTable(
                name: "EventCentreApprovals");

            migrationBuilder.DropTable(
                name: "EventComments");

            migrationBuilder.DropTable(
                name: "EventPersonas");

            migrationBuilder.DropTable(
                name: "EventRatings");

            migrationBuilder.DropTable(
                name: "EventReactions");

            migrationBuilder.DropTable(
                name: "EventReminders");

            migrationBuilder.DropTable(
                name: "Lgas");

            migrationBuilder.DropTable(
                name: "PaymentProviderConfigurations");

            migrationBuilder.DropTable(
                name: "RatingOptions");

            migrationBuilder.DropTable(
                name: "RoleMenus");

            migrationBuilder.DropTable(
                name: "RolePermissions");

            // States goes before Countries, which its foreign key references. Dropping Countries
            // first would fail while that constraint exists.
            migrationBuilder.DropTable(
                name: "States");

            // TicketPurchases goes before EventTickets, Payments and Events, the three tables it
            // references.
            migrationBuilder.DropTable(
                name: "TicketPurchases");

            migrationBuilder.DropTable(
                name: "Towns");

            migrationBuilder.DropTable(
                name: "UserFollowers");

            migrationBuilder.DropTable(
                name: "UserPasswordResetTokens");

            migrationBuilder.DropTable(
                name: "UserPersonas");

            migrationBuilder.DropTable(
                name: "UserRegistrationConfirmationCodes");

            migrationBuilder.DropTable(
                name: "UserRoles");

            migrationBuilder.DropTable(
                name: "UserTokens");

            // WalletTransactions goes before Wallets and Payments, its two principals.
            migrationBuilder.DropTable(
                name: "WalletTransactions");

            // From here on, each table was referenced by one or more tables dropped above, so its
            // dependents are already gone.
            migrationBuilder.DropTable(
                name: "Crews");

            migrationBuilder.DropTable(
                name: "EventCentreTypes");

            migrationBuilder.DropTable(
                name: "EventCentres");

            migrationBuilder.DropTable(
                name: "PaymentProviders");

            migrationBuilder.DropTable(
                name: "Countries");

            // EventTickets depends on Events and is referenced by TicketPurchases, so it sits
            // between those two in this order.
            migrationBuilder.DropTable(
                name: "EventTickets");

            migrationBuilder.DropTable(
                name: "Personas");

            migrationBuilder.DropTable(
                name: "Roles");

            migrationBuilder.DropTable(
                name: "Payments");

            // Wallets follows WalletTransactions and precedes Users, matching its place in the
            // foreign key chain.
            migrationBuilder.DropTable(
                name: "Wallets");

            migrationBuilder.DropTable(
                name: "Events");

            // Users comes last because every table with a foreign key to it has been dropped
            // above.
            migrationBuilder.DropTable(
                name: "Users");
        }
    }
}
