/*
 * Exercises the country, state, LGA and city endpoints and the database seed. Each test builds its
 * own chain top-down, country then state then LGA, through helpers that post and return the new
 * id, because a state needs a country and an LGA a state. Names get a fresh Guid, so listings
 * filtered by parent or name hold only the test's own rows, apart from the seeded Nigeria check.
 * The last test bypasses the API and runs the seed against a separate, freshly migrated database.
 */
using Lanvolio.Infrastructure.Repository;
using Lanvolio.Locations.Models.Entities;
using Lanvolio.Users.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Tests;

public class LocationsTests(ServiceFixture service) : TestBase(service)
{
    private static string Name() => $"Place {Guid.NewGuid():N}";

    /// <summary>
    /// A null name means a fresh unique one; callers pass a name only when they search for it
    /// afterwards.
    /// </summary>
    private async Task<Guid> NewCountry(string token, string name = null) => (Guid)Ok(await Post("/countries", token, new { name = name ?? Name() }))["id"];

    private async Task<Guid> NewState(string token, Guid countryId) => (Guid)Ok(await Post("/states", token, new { name = Name(), countryId }))["id"];

    private async Task<Guid> NewLga(string token, Guid stateId) => (Guid)Ok(await Post("/lgas", token, new { name = Name(), stateId }))["id"];

    [Fact]
    public async Task A_country_is_added_and_found_by_name()
    {
        var user = await NewUser();
        var name = Name();

        var countryId = await NewCountry(user.Token, name);

        // The upper-cased name still finds the country, so the name filter ignores case.
        Assert.Equal(countryId, (Guid)Assert.Single(Ok(await Get($"/countries?name={name.ToUpper()}")).AsArray())["id"]);
    }

    [Fact]
    public async Task Countries_are_listed_with_their_states()
    {
        var countries = Ok(await Get("/countries?name=Nigeria")).AsArray();

        // The seed holds Nigeria with exactly one state, Lagos; the nested Single calls fail if
        // either list has another entry.
        Assert.Equal("Lagos", (string)Assert.Single(Assert.Single(countries)["states"].AsArray())["name"]);
    }

    [Fact]
    public async Task A_country_is_renamed()
    {
        var user = await NewUser();
        var countryId = await NewCountry(user.Token);
        var name = Name();

        Ok(await Put("/countries", user.Token, new { id = countryId, name }));

        Assert.Single(Ok(await Get($"/countries?name={name}")).AsArray());
        // Renaming an unknown id is refused rather than creating a country.
        Failed(await Put("/countries", user.Token, new { id = Guid.NewGuid(), name }), "Country does not exist!");
    }

    [Fact]
    public async Task A_country_is_deleted()
    {
        var user = await NewUser();
        var name = Name();
        var countryId = await NewCountry(user.Token, name);

        Ok(await Post("/countries/delete", user.Token, new { id = countryId }));

        Assert.Empty(Ok(await Get($"/countries?name={name}")).AsArray());
        // Deleting the same id again reports it as not found.
        Failed(await Post("/countries/delete", user.Token, new { id = countryId }), "Country not found");
    }

    [Fact]
    public async Task States_are_added_and_listed_by_country()
    {
        var user = await NewUser();
        var countryId = await NewCountry(user.Token);

        var stateId = await NewState(user.Token, countryId);

        Assert.Equal(stateId, (Guid)Assert.Single(Ok(await Get($"/states?countryId={countryId}")).AsArray())["id"]);
    }

    [Fact]
    public async Task A_state_is_updated_and_moved_to_another_country()
    {
        var user = await NewUser();
        // The state starts in a throwaway country and is moved to a second new one, so listing by
        // the second country can only show the moved state.
        var stateId = await NewState(user.Token, await NewCountry(user.Token));
        var countryId = await NewCountry(user.Token);

        // One request carries the state id, its new name and the target country.
        Ok(await Put("/states", user.Token, new { stateId, name = "Oyo", countryId }));

        Assert.Equal("Oyo", (string)Assert.Single(Ok(await Get($"/states?countryId={countryId}")).AsArray())["name"]);
        Failed(await Put("/states", user.Token, new { stateId = Guid.NewGuid(), name = "Oyo", countryId }), "State does not exist!");
    }

    [Fact]
    public async Task A_state_is_deleted()
    {
        var user = await NewUser();
        var countryId = await NewCountry(user.Token);
        var stateId = await NewState(user.Token, countryId);

        Ok(await Post("/states/delete", user.Token, new { stateId }));

        Assert.Empty(Ok(await Get($"/states?countryId={countryId}")).AsArray());
        // A second delete of the same state is refused as not found.
        Failed(await Post("/states/delete", user.Token, new { stateId }), "Resource not found");
    }

    [Fact]
    public async Task Lgas_are_added_and_listed_by_state_or_country()
    {
        var user = await NewUser();
        var countryId = await NewCountry(user.Token);
        var stateId = await NewState(user.Token, countryId);

        var lgaId = await NewLga(user.Token, stateId);

        Assert.Equal(lgaId, (Guid)Assert.Single(Ok(await Get($"/lgas?stateId={stateId}")).AsArray())["id"]);
        // The LGA was created with only a state id, yet the country filter finds it, so that
        // listing goes through the state.
        Assert.Equal(lgaId, (Guid)Assert.Single(Ok(await Get($"/lgas?countryId={countryId}")).AsArray())["id"]);
    }

    [Fact]
    public async Task An_lga_is_renamed()
    {
        var user = await NewUser();
        var stateId = await NewState(user.Token, await NewCountry(user.Token));
        var lgaId = await NewLga(user.Token, stateId);

        Ok(await Put("/lgas", user.Token, new { lgaId, name = "Ikeja" }));

        // Indexing the first entry rather than using Single is enough here, because the new state
        // holds only this LGA.
        Assert.Equal("Ikeja", (string)Ok(await Get($"/lgas?stateId={stateId}"))[0]["name"]);
        Failed(await Put("/lgas", user.Token, new { lgaId = Guid.NewGuid(), name = "Ikeja" }), "Lga not found");
    }

    [Fact]
    public async Task An_lga_is_deleted()
    {
        var user = await NewUser();
        var stateId = await NewState(user.Token, await NewCountry(user.Token));
        var lgaId = await NewLga(user.Token, stateId);

        Ok(await Post("/lgas/delete", user.Token, new { id = lgaId }));

        Assert.Empty(Ok(await Get($"/lgas?stateId={stateId}")).AsArray());
        Failed(await Post("/lgas/delete", user.Token, new { id = lgaId }), "Lga not found");
    }

    [Fact]
    public async Task Cities_are_added_once_per_lga_and_state_and_listed()
    {
        var user = await NewUser();
        var stateId = await NewState(user.Token, await NewCountry(user.Token));
        var lgaId = await NewLga(user.Token, stateId);

        var cityId = (Guid)Ok(await Post("/cities", user.Token, new { name = "Yaba", stateId, lgaId }))["id"];

        // Posting the same name with the same state and LGA a second time is refused.
        Failed(await Post("/cities", user.Token, new { name = "Yaba", stateId, lgaId }), "City already exist");
        Assert.Equal(cityId, (Guid)Assert.Single(Ok(await Get($"/cities?lgaId={lgaId}")).AsArray())["id"]);
        // The city is listed under its state as well as under its LGA.
        Assert.Single(Ok(await Get($"/cities?stateId={stateId}")).AsArray());
    }

    [Fact]
    public async Task A_city_is_deleted()
    {
        var user = await NewUser();
        var stateId = await NewState(user.Token, await NewCountry(user.Token));
        // No lgaId is sent, so a city can be created with a state alone.
        var cityId = (Guid)Ok(await Post("/cities", user.Token, new { name = "Yaba", stateId }))["id"];

        Ok(await Delete($"/cities/{cityId}", user.Token));

        Assert.Empty(Ok(await Get($"/cities?stateId={stateId}")).AsArray());
        Failed(await Delete($"/cities/{cityId}", user.Token), "City does not exist");
    }

    [Fact]
    public void The_seed_completes_a_partly_seeded_database_on_the_rows_it_holds()
    {
        // A dedicated database, named by appending to the fixture's connection string, keeps this
        // test off the shared one; EnsureDeleted followed by Migrate gives an empty, current
        // schema on every run, and the using declaration disposes the context at the end.
        using var context = new LanvolioContext(new DbContextOptionsBuilder<LanvolioContext>().UseNpgsql(ServiceFixture.Postgres + ";Database=lanvolio_seed_test").Options);
        context.Database.EnsureDeleted();
        context.Database.Migrate();
        // Only a country and a role exist before seeding, which is the partly seeded database the
        // test wants.
        var country = new Country { Name = "Ghana" };
        var role = new Role { Name = "Admin" };
        context.AddRange(country, role);
        context.SaveChanges();

        // The seed must build on these rows: the asserts expect exactly one state, tied to the
        // pre-added country, and exactly one user role, tied to the pre-added role.
        DbInitializer.SeedData(context);

        Assert.Equal(country.Id, context.States.Single().CountryId);
        Assert.Equal(role.Id, context.UserRoles.Single().RoleId);
    }
}
