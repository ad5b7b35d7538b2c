/*
 * Exercises the venue ("hangout"), venue type and persona endpoints end to end. Each test makes
 * its own user through the shared test base, drives the HTTP API, and checks both the JSON answers
 * and the rows read back through Db. The helpers create a venue, type or persona and return the
 * new id from the response, so a test can build on it. Each name made here carries a fresh Guid,
 * so tests neither collide with each other nor with rows left by earlier runs on the same
 * database, while seeded types and personas are looked up by their fixed names.
 */
using Lanvolio.Utility.Enums;

namespace Lanvolio.Tests;

public class HangoutsTests(ServiceFixture service) : TestBase(service)
{
    /// <summary>
    /// The Guid in "N" format is 32 hex digits with no dashes, which keeps names unique and free of
    /// characters that would need escaping in the query strings below.
    /// </summary>
    private static string Name() => $"Name {Guid.NewGuid():N}";

    /// <summary>
    /// Takes the first country and up to two venue types straight from the database, so the seed
    /// must hold at least one of each.
    /// </summary>
    private async Task<Guid> NewVenue(TestUser user, string name) => (Guid)Ok(await Post("/hangouts", user.Token, new
    {
        name, countryId = Db(c => c.Countries.First().Id), eventCenterTypes = Db(c => c.EventCentreTypes.Select(d => d.Id).Take(2).ToArray())
    }))["id"];

    private async Task<Guid> NewType(string token, string name) =>
        (Guid)Ok(await Post("/hangouts/types", token, new { name, description = "Open air" }))["id"];

    private async Task<Guid> NewPersona(string token, string name) =>
        (Guid)Ok(await Post("/personas", token, new { name, description = "Loves jazz" }))["id"];

    [Fact]
    public async Task A_venue_is_created_with_its_types_once_per_country()
    {
        var user = await NewUser();
        var name = Name();
        var types = Db(c => c.EventCentreTypes.Take(2).ToDictionary(d => d.Id, d => d.Name));

        // The address is sent only in this request, and the check below reads it back from the
        // stored row rather than from the response.
        var venue = Ok(await Post("/hangouts", user.Token, new { name, address = "12 Bode Thomas St", countryId = Db(c => c.Countries.First().Id), eventCenterTypes = types.Keys }));

        Assert.Equal("12 Bode Thomas St", Db(c => c.EventCentres.Find((Guid)venue["id"]).Address));
        // Both sides are sorted because the response need not list the types in the order they
        // were sent.
        Assert.Equal(types.Values.Order(), venue["eventCenterTypes"].AsArray().Select(d => (string)d["name"]).Order());
        // The same name in the same country a second time is refused, even without an address.
        Failed(await Post("/hangouts", user.Token, new { name, countryId = Db(c => c.Countries.First().Id), eventCenterTypes = types.Keys }), "Event location already exist!");
    }

    [Fact]
    public async Task Only_its_creator_deletes_a_venue_and_its_name_is_free_again()
    {
        var user = await NewUser();
        var name = Name();
        var venueId = await NewVenue(user, name);

        // A second user is made only to hold a token that does not own the venue.
        Failed(await Post("/hangouts/delete", (await NewUser()).Token, new { id = venueId }), "You do not have permission to delete this location!.");
        Ok(await Post("/hangouts/delete", user.Token, new { id = venueId }));

        Assert.Equal(RecordStatus.Deleted, Db(c => c.EventCentres.Find(venueId).Status));
        // Creating it again under the same name succeeds because the deleted venue no longer
        // counts against the name, although its row stays with status Deleted.
        await NewVenue(user, name);
    }

    [Fact]
    public async Task A_venue_type_is_added_once_and_listed()
    {
        var user = await NewUser();
        var name = Name();

        var typeId = await NewType(user.Token, name);

        // The name is unique, so the name filter must return exactly this one type.
        Assert.Equal(typeId, (Guid)Assert.Single(Ok(await Get($"/hangouts/types?name={name}")).AsArray())["id"]);
        Failed(await Post("/hangouts/types", user.Token, new { name }), "Type already exist");
    }

    [Fact]
    public async Task A_venue_type_is_updated_by_its_id_unless_another_type_holds_the_name()
    {
        var user = await NewUser();
        var typeId = await NewType(user.Token, Name());
        var name = Name();

        Ok(await Put("/hangouts/types", user.Token, new { typeId, name, description = "Indoor" }));
        // Saving the same name a second time on the same type succeeds, so the clash check leaves
        // out the type being updated.
        Ok(await Put("/hangouts/types", user.Token, new { typeId, name, description = "Indoor bar" }));

        Assert.Equal("Indoor bar", (string)Assert.Single(Ok(await Get($"/hangouts/types?name={name}")).AsArray())["description"]);
        // "Beach" is a seeded type, so taking its name is refused.
        Failed(await Put("/hangouts/types", user.Token, new { typeId, name = "Beach" }), "EventCenterType already exist");
        Failed(await Put("/hangouts/types", user.Token, new { typeId = Guid.NewGuid(), name = Name() }), "EventCenterType not found!");
    }

    [Fact]
    public async Task A_venue_type_is_deleted()
    {
        var user = await NewUser();
        var name = Name();
        var typeId = await NewType(user.Token, name);

        Ok(await Delete($"/hangouts/types/{typeId}", user.Token));

        Assert.Empty(Ok(await Get($"/hangouts/types?name={name}")).AsArray());
        // A second delete of the same id reports the type as not found.
        Failed(await Delete($"/hangouts/types/{typeId}", user.Token), "Hangout type not found!");
    }

    [Fact]
    public async Task The_seeded_venue_types_are_listed()
    {
        var types = Ok(await Get("/hangouts/types")).AsArray().Select(d => (string)d["name"]);

        Assert.Contains("Beach", types);
        Assert.Contains("Sports Bar", types);
    }

    [Fact]
    public async Task Personas_are_set_on_a_venue_type()
    {
        var user = await NewUser();
        var typeId = await NewType(user.Token, Name());
        var personas = Db(c => c.Personas.Select(d => d.Id).Take(2).ToArray());

        Ok(await Put("/hangouts/types/personas", user.Token, new { eventCenterTypeId = typeId, personaIds = personas.Take(1) }));
        // The second call sends both personas, including the one already set; the check below
        // expects exactly those two, so the first is not stored twice.
        Ok(await Put("/hangouts/types/personas", user.Token, new { eventCenterTypeId = typeId, personaIds = personas }));

        Assert.Equal(personas.Order(), Db(c => c.EventCenterTypePersonas.Where(d => d.EventCentreTypeId == typeId).Select(d => d.PersonaId).ToList()).Order());
    }

    [Fact]
    public async Task A_persona_is_created_once_whatever_the_case()
    {
        var user = await NewUser();
        var name = Name();

        var personaId = await NewPersona(user.Token, name);

        Assert.Equal(personaId, (Guid)Assert.Single(Ok(await Get($"/personas?name={name}")).AsArray())["id"]);
        Assert.Equal(user.Id, Db(c => c.Personas.Find(personaId).CreatedBy));
        // Only the letter case differs, so the duplicate check ignores case.
        Failed(await Post("/personas", user.Token, new { name = name.ToUpper() }), "Persona already exist!. Please try again");
    }

    [Fact]
    public async Task A_persona_is_updated_unless_another_holds_the_name()
    {
        var user = await NewUser();
        var personaId = await NewPersona(user.Token, Name());
        var name = Name();

        Ok(await Put("/personas", user.Token, new { personaId, name, description = "Loves highlife" }));

        Assert.Equal("Loves highlife", (string)Assert.Single(Ok(await Get($"/personas?name={name}")).AsArray())["description"]);
        // "Beach Bum" is a seeded persona, so renaming to it is refused.
        Failed(await Put("/personas", user.Token, new { personaId, name = "Beach Bum" }), "Persona already exist");
    }

    [Fact]
    public async Task A_persona_is_deleted()
    {
        var user = await NewUser();
        var name = Name();
        var personaId = await NewPersona(user.Token, name);

        Ok(await Delete($"/personas/{personaId}", user.Token));

        Assert.Empty(Ok(await Get($"/personas?name={name}")).AsArray());
        Failed(await Delete($"/personas/{personaId}", user.Token), "Persona does not exist");
    }

    [Fact]
    public async Task The_seeded_personas_are_listed_by_any_part_of_the_name_in_any_case()
    {
        // Lower-case "beach" finds the seeded "Beach Bum", so the filter matches part of the name
        // in any case; Single also requires that no other persona contains it.
        var personas = Ok(await Get("/personas?name=beach")).AsArray();

        Assert.Equal("Beach Bum", (string)Assert.Single(personas)["name"]);
    }
}
