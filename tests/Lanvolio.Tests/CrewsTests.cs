/*
 * Integration tests for the crew endpoints, run over HTTP against the service with fresh users in
 * each test. They cover creation from form data with an image, owner-only listing, renaming,
 * deletion and member changes.
 */
namespace Lanvolio.Tests;

public class CrewsTests(ServiceFixture service) : TestBase(service)
{
    /// <summary>
    /// Creates a crew with members m1 and m2 through the form endpoint and returns its id. The Guid
    /// in the default name keeps names unique, since a duplicate name is refused.
    /// </summary>
    private async Task<Guid> NewCrew(TestUser user, string name = null) =>
        (Guid)Ok(await Form("/crews", user.Token, new() { ["name"] = name ?? $"Crew {Guid.NewGuid():N}", ["memberIds"] = new[] { "m1", "m2" } }))["id"];

    [Fact]
    public async Task A_crew_is_created_with_its_image_and_members()
    {
        var user = await NewUser();
        var name = $"Crew {Guid.NewGuid():N}";

        var crew = Ok(await Form("/crews", user.Token, new()
        {
            ["name"] = name, ["description"] = "Friends", ["memberIds"] = new[] { "m1", "m2" }, ["image"] = new byte[] { 1, 2, 3 }
        }));

        // Members are sorted before comparing, so the check does not depend on the order the
        // response lists them.
        Assert.Equal(["m1", "m2"], crew["members"].AsArray().Select(d => (string)d["memberId"]).Order());
        // Fetching the image URL must return exactly the bytes uploaded.
        Assert.Equal([1, 2, 3], await Service.Client.GetByteArrayAsync((string)crew["imageUrl"]));
        // The duplicate-name rule ignores case: the same name in upper case is refused.
        Failed(await Form("/crews", user.Token, new() { ["name"] = name.ToUpper() }), $"Crew with name {name.ToUpper()} already exists");
    }

    [Fact]
    public async Task Crews_are_listed_for_their_owner_only()
    {
        var user = await NewUser();
        var crewId = await NewCrew(user);
        // A crew owned by another user must not appear in this user's list.
        await NewCrew(await NewUser());

        var crews = Ok(await Get("/crews", user.Token)).AsArray();

        Assert.Equal(crewId, (Guid)Assert.Single(crews)["id"]);
        // Listed member ids must equal the ids of the CrewMember rows whose CrewId is this crew.
        Assert.Equal(Db(c => c.CrewMembers.Where(d => d.CrewId == crewId).Select(d => d.Id).ToList()).Order(), crews[0]["members"].AsArray().Select(d => (Guid)d["id"]).Order());
    }

    [Fact]
    public async Task Only_the_owner_renames_a_crew()
    {
        var user = await NewUser();
        var crewId = await NewCrew(user);

        Failed(await Put("/crews", (await NewUser()).Token, new { crewId, name = "Mine" }), "You do not have permissison to update this group");
        Ok(await Put("/crews", user.Token, new { crewId, name = "Weekend crew" }));

        Assert.Equal("Weekend crew", (string)Ok(await Get($"/crews?id={crewId}", user.Token))[0]["name"]);
    }

    [Fact]
    public async Task One_or_many_crews_are_deleted()
    {
        var user = await NewUser();
        var crewIds = new[] { await NewCrew(user), await NewCrew(user), await NewCrew(user) };

        Ok(await Post("/crews/delete", user.Token, new { crewId = crewIds[0] }));
        // Deletion takes either a single crewId or a crewIds array; here the last two crews go in
        // one call.
        Ok(await Post("/crews/delete", user.Token, new { crewIds = crewIds[1..] }));

        Assert.Empty(Ok(await Get("/crews", user.Token)).AsArray());
        // A crew already deleted counts as missing for a second delete.
        Failed(await Post("/crews/delete", user.Token, new { crewId = crewIds[0] }), "Crew does not exist");
    }

    [Fact]
    public async Task Members_are_added_to_a_crew()
    {
        var user = await NewUser();
        var crewId = await NewCrew(user);

        var added = Ok(await Post("/crews/members", user.Token, new { crewId, memberIds = new[] { "m3" } }));

        Assert.Equal("m3", (string)Assert.Single(added.AsArray())["memberId"]);
        // Three members: m1 and m2 from creation plus m3.
        Assert.Equal(3, Ok(await Get($"/crews?id={crewId}", user.Token))[0]["members"].AsArray().Count);
        // Another user adding members gets the same answer as for a missing crew.
        Failed(await Post("/crews/members", (await NewUser()).Token, new { crewId, memberIds = new[] { "m4" } }), "Crew does not exist. Please try again");
    }

    [Fact]
    public async Task Members_are_removed_from_a_crew()
    {
        var user = await NewUser();
        var crewId = await NewCrew(user);

        Ok(await Post("/crews/members/delete", user.Token, new { crewId, memberIds = new[] { "m1" } }));

        Assert.Equal("m2", (string)Assert.Single(Ok(await Get($"/crews?id={crewId}", user.Token))[0]["members"].AsArray())["memberId"]);
    }
}
