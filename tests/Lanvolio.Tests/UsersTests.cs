/*
 * Checks the user, authentication and role endpoints through HTTP on the shared service, looking
 * at the response envelope, the database rows and the SMS and mail captured by the fixture. Each
 * test makes its own users with random emails, or roles with random names, so tests can share one
 * database without clashing. Work that the service finishes after answering, such as sending
 * notifications, is awaited with Eventually. Admin actions log in as the account named admin.
 */
using Lanvolio.Utility.Enums;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Tests;

public class UsersTests(ServiceFixture service) : TestBase(service)
{
    [Fact]
    public async Task Registration_creates_the_user_and_its_wallet_and_sends_the_code_and_welcome()
    {
        // NewUser registers with the first three personas and the first country, then logs in with
        // the shared password.
        var user = await NewUser();

        Assert.True(Db(c => c.Wallets.Any(d => d.UserId == user.Id)));
        // Registration's default countryId comes from the same First() query, so the stored
        // CountryId must equal it.
        Assert.Equal(Db(c => c.Countries.First().Id), Db(c => c.Users.Find(user.Id).CountryId));
        var code = Db(c => c.UserRegistrationConfirmationCodes.Single(d => d.UserId == user.Id).ConfirmationCode);
        // Eventually polls every 100 ms up to 50 times, because the SMS is sent after the register
        // call has answered.
        await Eventually(() => Service.Sms.Messages.Any(d => d.Contains($"Your confirmation code is {code}")));
        // Exactly two mails go to the new address: one carries the confirmation code and the other
        // is the welcome mail.
        await Eventually(() => Service.Smtp.Messages.Count(d => d.Contains(user.Email)) == 2);
        Assert.Contains(Service.Smtp.Messages, d => d.Contains(user.Email) && d.Contains(code));
    }

    [Fact]
    public async Task Registration_rules_refuse_the_request()
    {
        var email = $"{Guid.NewGuid():N}@mail.example";
        // Six ids let the slices cover too few (2), too many (6) and a set containing one unknown
        // id.
        var personas = Db(c => c.Personas.Select(d => d.Id).Take(6).ToArray());

        // A birth year ten years back gives an age of 10. Every refused request reuses the same
        // email, so none of them may create a user, or the registration at 339 would count as a
        // duplicate.
        Failed(await Post("/users/register", null, Registration(email, DateTime.UtcNow.Year - 10)), "You must over 18 years to register!");
        Failed(await Post("/users/register", null, Registration(email, personas: personas[..2])), "Please select at least 3 types");
        Failed(await Post("/users/register", null, Registration(email, personas: personas)), "You can only select up to 5 personas");
        // Two real ids plus a random Guid make three, which meets the minimum, so the unknown id
        // is what gets refused.
        Failed(await Post("/users/register", null, Registration(email, personas: [.. personas[..2], Guid.NewGuid()])), "Invalid personas or not found");
        Failed(await Post("/users/register", null, Registration(email, countryId: Guid.NewGuid())), "Invalid countryId");
        Ok(await Post("/users/register", null, Registration(email)));
        Failed(await Post("/users/register", null, Registration(email)), "User already exist");
    }

    [Fact]
    public async Task A_new_confirmation_code_is_sent_and_confirms_the_registration()
    {
        var user = await NewUser();

        // The user now has two codes, the one from registration and a new one, and the test takes
        // the second entry as the new code.
        Ok(await Post("/users/confirmation-code", user.Token, new { userId = user.Id }));
        var code = Db(c => c.UserRegistrationConfirmationCodes.Where(d => d.UserId == user.Id).Select(d => d.ConfirmationCode).ToList());
        Assert.Equal(2, code.Count);
        // Checked without Eventually, so the SMS and the mail must already be recorded when the
        // endpoint answers.
        Assert.Contains(Service.Sms.Messages, d => d.Contains(code[1]));
        Assert.Contains(Service.Smtp.Messages, d => d.Contains(code[1]));

        Failed(await Post("/users/confirm", user.Token, new { confirmationCode = "x" }), "Invalid confirmation code");
        Ok(await Post("/users/confirm", user.Token, new { confirmationCode = code[1] }));
        // Reusing a code that has already confirmed the registration is refused.
        Failed(await Post("/users/confirm", user.Token, new { confirmationCode = code[1] }), "Unable to confirm registration. Please try again");
    }

    [Fact]
    public async Task Login_answers_tokens_and_refresh_and_logout_act_on_the_refresh_token()
    {
        var user = await NewUser();
        Failed(await Post("/auth/login", null, new { userName = "nobody@mail.example", password = "x" }), "Invalid UserName Or Password");

        // The accessToken node carries userId, the access token and the refresh token.
        var login = Ok(await Post("/auth/login", null, new { userName = user.Email, password = "secret", rememberMe = true }))["accessToken"];
        Assert.Equal(user.Id, (Guid)login["userId"]);
        // Refresh answers a new access token directly in data, and using it on a protected
        // endpoint proves it is valid.
        var refreshed = Ok(await Post("/auth/refresh", null, new { refreshToken = (string)login["refreshToken"] }));
        Ok(await Get($"/users/{user.Id}", (string)refreshed["accessToken"]));

        // Logout with the original access token revokes that login's refresh token, so the refresh
        // at 371 is refused.
        Ok(await Post("/auth/logout", (string)login["accessToken"]));
        Failed(await Post("/auth/refresh", null, new { refreshToken = (string)login["refreshToken"] }), "Invalid UserName or Password");
    }

    [Fact]
    public async Task Endpoints_that_act_for_a_user_need_the_bearer_token()
    {
        // Uses the raw client because Send would throw on the 401 before any envelope could be
        // read.
        var response = await Service.Client.GetAsync($"/api/users/{Guid.NewGuid()}");

        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, response.StatusCode);
    }

    [Fact]
    public async Task Profile_holds_wallet_personas_and_hosted_events()
    {
        var user = await NewUser();
        // One event and the three personas from registration give the counts asserted below.
        await NewEvent(user.Token);

        var profile = Ok(await Get($"/users/{user.Id}", user.Token));

        Assert.Equal(3, profile["personas"].AsArray().Count);
        Assert.Equal(Db(c => c.Wallets.Single(d => d.UserId == user.Id).Id), (Guid)profile["walletId"]);
        Assert.Equal(1, (int)profile["hostedEvents"]);
    }

    [Fact]
    public async Task Update_changes_names_email_and_phone()
    {
        var user = await NewUser();

        // The email is sent unchanged, while the names and phone are replaced.
        Ok(await Put("/users", user.Token, new { userId = user.Id, firstName = "Bisi", lastName = "Ade", email = user.Email, phoneNo = "0809" }));

        var profile = Ok(await Get($"/users/{user.Id}", user.Token));
        Assert.Equal("Bisi", (string)profile["firstName"]);
        Assert.Equal("0809", (string)profile["phoneNo"]);
    }

    [Fact]
    public async Task Follow_then_follow_again_unfollows_and_keeps_the_counters()
    {
        var user = await NewUser();
        var follower = await NewUser();

        // The first POST follows the user; the same POST at 418 toggles back. The counters are
        // followers on the followed user and following on the follower.
        var followed = Ok(await Post($"/users/{user.Id}/follow", follower.Token));
        Assert.True((bool)followed["isFollowing"]);
        Assert.Equal(1, (int)followed["followers"]);
        Assert.Equal(1, (int)Ok(await Get($"/users/{follower.Id}", follower.Token))["following"]);

        var unfollowed = Ok(await Post($"/users/{user.Id}/follow", follower.Token));
        Assert.False((bool)unfollowed["isFollowing"]);
        Assert.Equal(0, (int)Ok(await Get($"/users/{user.Id}", user.Token))["followers"]);
    }

    [Fact]
    public async Task Personas_are_replaced_and_an_empty_set_is_refused()
    {
        var user = await NewUser();
        // Four ids taken after the first three, so the replacement set differs from the
        // registration set and falls within the limit of five.
        var personas = Db(c => c.Personas.Select(d => d.Id).Skip(3).Take(4).ToArray());

        Ok(await Put("/users/personas", user.Token, new { userId = user.Id, personaIds = personas }));
        // The refused empty set leaves the four personas in place, which the profile check then
        // confirms. Both sides are sorted because the profile does not define an order.
        Failed(await Put("/users/personas", user.Token, new { userId = user.Id, personaIds = Array.Empty<Guid>() }), "'Persona Ids' must not be empty.");

        var profile = Ok(await Get($"/users/{user.Id}", user.Token));
        Assert.Equal(personas.Order(), profile["personas"].AsArray().Select(d => (Guid)d["id"]).Order());
    }

    [Fact]
    public async Task A_user_deletes_only_their_own_profile()
    {
        var user = await NewUser();
        var other = await NewUser();

        // Another user may not delete this profile. After the owner deletes it, its status is
        // Deleted and a second attempt is refused as inactive.
        Failed(await Post("/users/profile/delete", other.Token, new { userId = user.Id }), "Permission error!");
        Ok(await Post("/users/profile/delete", user.Token, new { userId = user.Id }));

        Assert.Equal(RecordStatus.Deleted, Db(c => c.Users.Find(user.Id).Status));
        Failed(await Post("/users/profile/delete", user.Token, new { userId = user.Id }), "User profile not active");
    }

    [Fact]
    public async Task Delete_profile_message_suspends_and_tells_the_owner()
    {
        var user = await NewUser();
        // The phone is read from the database because Registration makes a random number.
        var phone = Db(c => c.Users.Find(user.Id).PhoneNo);

        Ok(await Post("/users/profile/delete-message", await Admin(), new { userId = user.Id }));

        Assert.Equal(RecordStatus.SUSPENDED, Db(c => c.Users.Find(user.Id).Status));
        // The SMS text says 90days and the mail text says 90 days, so each check uses its own
        // channel's wording.
        await Eventually(() => Service.Sms.Messages.Any(d => d.Contains(phone) && d.Contains("deleted in 90days")));
        await Eventually(() => Service.Smtp.Messages.Any(d => d.Contains(user.Email) && d.Contains("deleted in 90 days")));
    }

    [Fact]
    public async Task Users_are_listed_by_page_and_name()
    {
        var user = await NewUser();

        // The email is unique, so filtering by it must yield exactly one user.
        var page = Ok(await Get($"/users?userName={user.Email}&page=1&pageSize=5", user.Token));

        Assert.Equal(1, (int)page["totalCount"]);
        Assert.Equal(user.Id, (Guid)page["items"][0]["id"]);
        // At least the admin and this user exist, so a page size of 2 returns two items.
        Assert.Equal(2, Ok(await Get("/users?page=0&pageSize=2", user.Token))["items"].AsArray().Count);
    }

    [Fact]
    public async Task A_deleted_user_is_hidden_from_the_requests_on_active_profiles()
    {
        var user = await NewUser();

        // Another user is refused, but the owner may delete their own account; afterwards both
        // delete and update treat the account as missing.
        Failed(await Post("/users/delete", (await NewUser()).Token, new { userId = user.Id }), "You do not have permission to carry out this operation");
        Ok(await Post("/users/delete", user.Token, new { userId = user.Id }));

        Failed(await Post("/users/delete", user.Token, new { userId = user.Id }), "Invalid user profile");
        Failed(await Put("/users", user.Token, new { userId = user.Id, firstName = "X" }), "User profile does not exist!");
    }

    [Fact]
    public async Task Only_an_admin_disables_and_enables_a_profile()
    {
        var user = await NewUser();
        var admin = await Admin();

        Failed(await Post("/users/status", user.Token, new { userId = user.Id, value = false }), "");
        // A value of false sets Disabled and true restores Active.
        Ok(await Post("/users/status", admin, new { userId = user.Id, value = false }));
        Assert.Equal(RecordStatus.Disabled, Db(c => c.Users.Find(user.Id).Status));
        Ok(await Post("/users/status", admin, new { userId = user.Id, value = true }));
        Assert.Equal(RecordStatus.Active, Db(c => c.Users.Find(user.Id).Status));
    }

    [Fact]
    public async Task Only_an_admin_resets_a_password()
    {
        var user = await NewUser();

        Failed(await Post("/users/reset-password", user.Token, new { userName = user.Email }), "You do not have permission to carry out this operation");
        // An admin reset flags the user to change password and stores a reset token row.
        Ok(await Post("/users/reset-password", await Admin(), new { userName = user.Email }));

        Assert.True(Db(c => c.Users.Find(user.Id).MustChangePassword));
        Assert.True(Db(c => c.UserPasswordResetTokens.Any(d => d.UserId == user.Id)));
    }

    [Fact]
    public async Task Roles_are_added_updated_listed_and_deleted()
    {
        var admin = await Admin();
        var name = $"Role {Guid.NewGuid():N}";

        var roleId = (Guid)Ok(await Post("/roles", admin, new { name, description = "d" }));
        // The upper-cased name is still refused, so the duplicate check ignores case.
        Failed(await Post("/roles", admin, new { name = name.ToUpper() }), "Role already exist");
        Ok(await Put("/roles", admin, new { roleId, name = name + " 2", description = "d2" }));

        // Filtering by the old name still finds "name 2", so the name filter matches part of the
        // name and not only an exact name.
        var page = Ok(await Get($"/roles?name={name}&page=1&pageSize=5", admin));
        Assert.Equal(name + " 2", (string)page["items"][0]["name"]);

        // After deletion, a listing by id finds nothing and an update reports the role missing.
        Ok(await Post("/roles/delete", admin, new { roleId }));
        Assert.Equal(0, (int)Ok(await Get($"/roles?id={roleId}", admin))["totalCount"]);
        Failed(await Put("/roles", admin, new { roleId, name }), "Role does not exist");
    }

    [Fact]
    public async Task Role_permissions_and_menus_are_set()
    {
        var admin = await Admin();
        var roleId = (Guid)Ok(await Post("/roles", admin, new { name = $"Role {Guid.NewGuid():N}" }));

        Ok(await Put("/roles/permissions", admin, new { roleId, permissionCode = new[] { "EVENTS_EDIT", "EVENTS_VIEW" } }));
        Ok(await Put("/roles/menus", admin, new { roleId, menuIds = new[] { "events", "wallets" } }));
        // The second Put replaces the first, so the earlier entries are marked deleted and exactly
        // one row per role is left undeleted, which Single checks.
        Ok(await Put("/roles/permissions", admin, new { roleId, permissionCode = new[] { "EVENTS_EDIT" } }));
        Ok(await Put("/roles/menus", admin, new { roleId, menuIds = new[] { "events" } }));

        Assert.Equal("EVENTS_EDIT", Db(c => c.RolePermissions.Single(d => d.RoleId == roleId && !d.IsDeleted).PermissionCode));
        Assert.Equal("events", Db(c => c.RoleMenus.Single(d => d.RoleId == roleId && !d.IsDeleted).MenuId));
    }

    [Fact]
    public async Task User_roles_are_set_and_read()
    {
        var user = await NewUser();
        var admin = await Admin();
        var roleId = (Guid)Ok(await Post("/roles", admin, new { name = $"Role {Guid.NewGuid():N}" }));
        var oldRoleId = (Guid)Ok(await Post("/roles", admin, new { name = $"Role {Guid.NewGuid():N}" }));

        // Setting one role after two replaces the set, so only roleId remains.
        Ok(await Put("/users/roles", admin, new { userId = user.Id, roleIds = new[] { oldRoleId, roleId } }));
        Ok(await Put("/users/roles", admin, new { userId = user.Id, roleIds = new[] { roleId } }));

        var roles = Ok(await Get($"/users/{user.Id}/roles", admin)).AsArray();
        Assert.Equal(roleId, (Guid)Assert.Single(roles)["roleId"]);
    }
}
