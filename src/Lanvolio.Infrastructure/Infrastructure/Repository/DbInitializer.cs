/*
 * Seeds a database with reference and starter data: a location chain, ten personas, an admin role
 * and admin user, event centre types, one sample event centre, advert payment and coverage types,
 * and five rating options. Each set is added only when its table is empty. A second run on a
 * seeded database therefore stages nothing new, though it still builds fresh objects and ids that
 * are then dropped. All staged rows go out through one Save call at the end, and any exception is
 * printed to the console rather than passed to the caller.
 */
using System.Linq;
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Locations.Models.Entities;
using Lanvolio.Payments.Models.Entities;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility.Enums;
using EventAdvertCoverageType = Lanvolio.Payments.Models.Entities.EventAdvertCoverageType;

namespace Lanvolio.Infrastructure.Repository;

public static class DbInitializer
{
    /// <summary>
    /// The context's tables may be empty or partly filled; existing rows are only read, and new
    /// rows go only into tables that hold none.
    /// </summary>
    public static void SeedData(ILanvolioContext context)
    {
        try
        {
            // One id is made up front so the admin user built further down can carry it. Every
            // seeded row marks that same id as CreatedBy or EnteredBy, so personas and the role
            // reference it before the user object exists.
            var userId = Guid.NewGuid();
            
            // The location chain is built before any table check because the admin user and the
            // sample venue take these ids. A table that already holds rows gives its first row
            // instead. The links run country to state to lga, and the city refers to both state
            // and lga.
            var country = context.Countries.FirstOrDefault() ?? new Country
            {
                Id = Guid.NewGuid(),
                Code = "NG",
                Name = "Nigeria"
            };
            var state = context.States.FirstOrDefault() ?? new State
            {
                Id = Guid.NewGuid(),
                Code = "LA",
                Name = "Lagos",
                CountryId = country.Id
            };
            var lga = context.Lgas.FirstOrDefault() ?? new Lga
            {
                Id = Guid.NewGuid(),
                Name = "Surulere",
                StateId = state.Id
            };
            // The city is always new rather than taken from an existing row, since nothing below
            // takes its id; it is added only when the Cities table is empty.
            var city = new City
            {
                Id = Guid.NewGuid(),
                Name = "Bode Thomas",
                StateId = state.Id,
                LgaId = lga.Id
            };
            
            // Each table is checked on its own, so a partly filled chain mixes old and new rows.
            // Example: Countries holds one row and States is empty, so the existing country is not
            // added again, and the new Lagos state goes in with that country's id as CountryId.
            if (!context.Countries.Any())
            {
                context.Countries.Add(country);
            }
            if (!context.States.Any())
            {
                context.States.Add(state);
            }
            if (!context.Lgas.Any())
            {
                context.Lgas.Add(lga);
            }
            if (!context.Cities.Any())
            {
                context.Cities.Add(city);
            }

            // The ten personas go in as a group only when no persona exists, so a single existing
            // persona keeps the whole list out.
            if (!context.Personas.Any())
            {
                var personas = new List<Persona>
                {
                    new Persona
                    {
                        Id = Guid.NewGuid(), Name = "Buka Boss",
                        Description = "I like orishirishi and things", CreatedBy = userId
                    },
                    new Persona
                    {
                        Id = Guid.NewGuid(), Name = "Beach Bum",
                        Description = "sand, water and me…the perfect combination", CreatedBy = userId
                    },
                    new Persona
                    {
                        Id = Guid.NewGuid(), Name = "Beer Baron",
                        Description = "a drinking experience is a pleasing experience", CreatedBy = userId
                    },
                    new Persona
                    {
                        Id = Guid.NewGuid(), Name = "Lounge Lord",
                        Description = "I don’t do noise with my Hennessey", CreatedBy = userId
                    },
                    new Persona
                    {
                        Id = Guid.NewGuid(), Name = "Nightclub Ninja", Description = "I love to boogie woogie",
                        CreatedBy = userId
                    },
                    new Persona
                    {
                        Id = Guid.NewGuid(), Name = "Outdoor Oga", Description = "boat rides, mountain climbing",
                        CreatedBy = userId
                    },
                    new Persona
                    {
                        Id = Guid.NewGuid(), Name = "Party Pimp", Description = "I party non-stop", CreatedBy = userId
                    },
                    new Persona
                    {
                        Id = Guid.NewGuid(), Name = "Pub Pharaoh", Description = "I only do big boy pubs",
                        CreatedBy = userId
                    },
                    new Persona
                    {
                        Id = Guid.NewGuid(), Name = "Restaurant Rex", Description = "I live for good food",
                        CreatedBy = userId
                    },
                    new Persona
                    {
                        Id = Guid.NewGuid(), Name = "Waka Wizard",
                        Description = "I like to travel within Nigeria", CreatedBy = userId
                    }
                };
                
                context.Personas.AddRange(personas);
            }


            // The admin role is built, or the first existing role taken, whether or not it is
            // added, because the user's role link below takes role.Id.
            var role = context.Roles.FirstOrDefault() ?? new Role
            {
                Id = Guid.NewGuid(),
                Name = "Admin",
                Status = RecordStatus.Active,
                DateCreated = DateTime.UtcNow,
                CreatedBy = userId
            };
            // Like the location rows, the role is added only when the table is empty; otherwise
            // role.Id is the id of whichever role FirstOrDefault returned.
            if (!context.Roles.Any())
            {
                context.Roles.Add(role);
            }

            // The admin user is built on every run but added only when Users is empty. Its one
            // UserRole row sits inside UserRoles instead of being added to a table of its own, so
            // it goes in with the user and points at the role chosen above.
            var user = new User
            {
                Id = userId,
                FirstName = "System",
                LastName = "Admin",
                UserName = "admin",
                DateCreated = DateTime.UtcNow,
                Email = "admin@mail.example",
                LgaId = lga.Id,
                StateId = state.Id,
                CountryId = country.Id,
                Handle = "@admin",
                PhoneNo = "08000000000",
                UserType = UserType.Admin,
                MustChangePassword = true,
                UserRoles = new List<UserRole>
                {
                    new UserRole
                    {
                        RoleId = role.Id,
                        UserId = userId,
                        DateEntered = DateTime.UtcNow,
                        Id = Guid.NewGuid(),
                        EnteredBy = userId
                    }
                }
            };
            
            if (!context.Users.Any())
            {
                context.Users.Add(user);
            }

            // Eleven centre types, added as a group only when the table has none, each stamped
            // with the seed user's id.
            if (!context.EventCentreTypes.Any())
            {
                var centreTypes = new List<EventCentreType>
                {
                    new EventCentreType {Id = Guid.NewGuid(), Name = "Beach", CreatedBy = userId},
                    new EventCentreType {Id = Guid.NewGuid(), Name = "Bear Parlour", CreatedBy = userId},
                    new EventCentreType {Id = Guid.NewGuid(), Name = "Bukateria", CreatedBy = userId},
                    new EventCentreType {Id = Guid.NewGuid(), Name = "Hotels", CreatedBy = userId},
                    new EventCentreType {Id = Guid.NewGuid(), Name = "Music Lounge", CreatedBy = userId},
                    new EventCentreType {Id = Guid.NewGuid(), Name = "Night Club", CreatedBy = userId},
                    new EventCentreType {Id = Guid.NewGuid(), Name = "Outdoor Adventure Place", CreatedBy = userId},
                    new EventCentreType {Id = Guid.NewGuid(), Name = "OutDoor Bar", CreatedBy = userId},
                    new EventCentreType {Id = Guid.NewGuid(), Name = "Posh Pub", CreatedBy = userId},
                    new EventCentreType {Id = Guid.NewGuid(), Name = "Sports Bar", CreatedBy = userId},
                    new EventCentreType {Id = Guid.NewGuid(), Name = "Resturant", CreatedBy = userId}
                };
                
                context.EventCentreTypes.AddRange(centreTypes);
            }

            // A single sample venue in the country, state and lga chosen above, with the seed user
            // as its creator.
            if (!context.EventCentres.Any())
            {
                var centres = new List<EventCentre>
                {
                    new EventCentre
                    {
                        Id = Guid.NewGuid(), Name = "Event Center one", Address = "Event Center one address", Capacity = 500,
                        CountryId = country.Id, CreatedBy = user.Id, ImageUrl = "https://placehold.co/100x100.png",
                        DateCreated = DateTime.Now, Description = "Place for relaxation to hangout with friends", LgaId = lga.Id, StateId = state.Id
                        
                    }
                };
                
                context.EventCentres.AddRange(centres);
            }

            // Advert payment types take fixed integer ids 1 and 2 rather than generated Guids, so
            // every run that seeds them gives the same ids; both carry an Amount of 100.
            if (!context.EventAdvertPaymentTypes.Any())
            {
                var paymentTypes = new List<EventAdvertPaymentType>
                {
                    new EventAdvertPaymentType {Id = 1, Name = "Generali", Amount = 100},
                    new EventAdvertPaymentType {Id = 2, Name = "Personali", Amount = 100},
                };
                
                context.EventAdvertPaymentTypes.AddRange(paymentTypes);
            }

            if (!context.EventAdvertCoverageTypes.Any())
            {
                // EventAdvertCoverageType here is the Payments entity, picked by the alias in the
                // usings, and its rows also keep ids 1 and 2.
                var coverageTypes = new List<EventAdvertCoverageType>
                {
                    new EventAdvertCoverageType {Id = 1, Name = "AreaCode", Description = "Area Codes for your location"},
                    new EventAdvertCoverageType {Id = 2, Name = "Town Crier", Description = "To be shown to all users of registered"},
                };
                
                context.EventAdvertCoverageTypes.AddRange(coverageTypes);
            }
            
            if (!context.RatingOptions.Any())
            {
                // Value runs from 1 for Poor to 5 for Excellent, matching the star count in each
                // description.
                var ratingOptions = new List<RatingOption>
                {
                    new RatingOption {Id = Guid.NewGuid(), Name = "Poor", Description = "One star", Value = 1},
                    new RatingOption {Id = Guid.NewGuid(), Name = "Fair", Description = "Two stars", Value = 2},
                    new RatingOption {Id = Guid.NewGuid(), Name = "Good", Description = "Three stars", Value = 3},
                    new RatingOption {Id = Guid.NewGuid(), Name = "Very Good", Description = "Four stars", Value = 4},
                    new RatingOption {Id = Guid.NewGuid(), Name = "Excellent", Description = "Five stars", Value = 5},
                };

                context.RatingOptions.AddRange(ratingOptions);
            }

            // Everything staged above is written by this one Save call; its boolean result only
            // chooses which message is printed.
            if (context.Save())
            {
                Console.WriteLine("Database seed completed successfully");
            }
            else
            {
                Console.WriteLine("Unable to seed the database. Please try again!");
            }
        }
        catch (Exception e)
        {
            // Any exception from the queries or the save is printed and then swallowed, so
            // SeedData returns normally and a caller sees the failure only on the console.
            Console.WriteLine(e.ToString());
            Console.WriteLine("Data seeding failed. Please try again");
        }
    }
}
