/*
 * Integration tests for the event, ticket-type, reminder, invitation, reaction, comment and rating
 * endpoints, driven over HTTP against the running service. Each test makes its own users and
 * events. It then checks either the data of a successful answer or the exact message of a refusal.
 * Ended moves an event into the past so that rules needing a finished event can be exercised at
 * once.
 */
using System.Text.Json.Nodes;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility.Enums;

namespace Lanvolio.Tests;

public class EventsTests(ServiceFixture service) : TestBase(service)
{
    /// <summary>
    /// Sets the event's EndDate to one hour ago and saves, so an event just created counts as
    /// ended.
    /// </summary>
    private void Ended(Guid eventId) => Db(c => { c.Events.Find(eventId).EndDate = DateTime.UtcNow.AddHours(-1); return c.SaveChanges(); });

    [Fact]
    public async Task Create_event_stores_it_at_the_venue_with_a_regular_ticket_type_and_its_image()
    {
        var user = await NewUser();
        var form = EventForm();
        form["image"] = new byte[] { 137, 80, 78, 71 };

        var created = await Form("/events", user.Token, form);

        // A new event is answered with a message that it goes to review before it is published.
        Assert.Equal("Event created successfully. Your event will be reviewed and published shortly", (string)created["message"]);
        var evt = Ok(created);
        Assert.Equal("Event Center one", (string)evt["venueName"]);
        Assert.Equal(100, (int)evt["maxTicketPurchase"]);
        // A new event comes back with exactly one ticket type, named Regular.
        Assert.Equal("Regular", (string)Assert.Single(evt["ticketTypes"].AsArray())["name"]);
        // The image is stored under /uploads/events/ and served by the static file middleware, so
        // fetching the URL must return the four uploaded bytes.
        Assert.StartsWith("/uploads/events/", (string)evt["imageUrl"]);
        Assert.Equal([137, 80, 78, 71], await Service.Client.GetByteArrayAsync((string)evt["imageUrl"]));
    }

    [Fact]
    public async Task Event_creation_rules_refuse_the_request()
    {
        var user = await NewUser();
        // This first event makes the plain EventForm() below clash with an existing event in the
        // same period.
        await NewEvent(user.Token);
        // The venue cases use EventForm(5), so what refuses them is the venue rule, not the
        // same-period clash met by the plain EventForm().
        var invalidVenue = EventForm(5);
        invalidVenue["venueId"] = Guid.NewGuid();
        var noVenue = EventForm(5);
        noVenue.Remove("venueId");

        // Each rule answers with its own message: a past date, an overlapping event, an unknown
        // venue id, no venue at all, and more tickets than the venue holds.
        Failed(await Form("/events", user.Token, EventForm(-3)), "You can not create or update event for past dates");
        Failed(await Form("/events", user.Token, EventForm()), "You already have an existing event slated for the same period");
        Failed(await Form("/events", user.Token, invalidVenue), "Invalid venue");
        Failed(await Form("/events", user.Token, noVenue), "Please select a valid venue");
        Failed(await Form("/events", user.Token, EventForm(5, 0, 501)), "Tickets exceed centre capacity");
    }

    [Fact]
    public async Task Update_event_changes_it_for_its_owner_only()
    {
        var user = await NewUser();
        var other = await NewUser();
        var eventId = await NewEvent(user.Token);
        var form = EventForm(3, title: "Garden party");
        form["eventId"] = eventId;

        Failed(await Form("/events/update", other.Token, form), "You do not have permission to update this event");
        var updated = Ok(await Form("/events/update", user.Token, form));

        Assert.Equal("Garden party", (string)updated["title"]);
        Assert.Equal(100, (int)updated["maxTicketPurchase"]);
        // The stored start date equals Day(3), matching the 3 the update form was built with.
        Assert.Equal(DateTime.Parse(Day(3)), (DateTime)Ok(await Get($"/events/{eventId}", user.Token))["startDate"]);
        // An empty venue id is accepted on update and leaves the event at Venue().
        form["venueId"] = Guid.Empty;
        Ok(await Form("/events/update", user.Token, form));
        Assert.Equal(Venue(), Db(c => c.Events.Find(eventId).EventCentreId));
    }

    [Fact]
    public async Task Cancel_event_is_for_its_owner_and_hides_it_from_updates()
    {
        var user = await NewUser();
        var other = await NewUser();
        var eventId = await NewEvent(user.Token);
        var form = EventForm();
        form["eventId"] = eventId;

        // A user who does not own the event cannot cancel it.
        Failed(await Post("/events/cancel", other.Token, new { eventId, reason = "x" }), "You do not have permission to delete this event!");
        Ok(await Post("/events/cancel", user.Token, new { eventId, reason = "Rain" }));

        // Cancelling sets the status to Cancelled; the row itself stays.
        Assert.Equal(RecordStatus.Cancelled, Db(c => c.Events.Find(eventId).Status));
        // Update no longer finds a cancelled event.
        Failed(await Form("/events/update", user.Token, form), "Event does not exist");
    }

    [Fact]
    public async Task Event_details_tell_the_caller_whether_they_own_it()
    {
        var user = await NewUser();
        var other = await NewUser();
        var eventId = await NewEvent(user.Token);
        var unknown = Guid.NewGuid();

        // isOwner is worked out per caller: true for the creator, false for anyone else reading
        // the same event.
        Assert.True((bool)Ok(await Get($"/events/{eventId}", user.Token))["isOwner"]);
        var details = Ok(await Get($"/events/{eventId}", other.Token));
        Assert.False((bool)details["isOwner"]);
        Assert.Equal("Launch party", (string)details["title"]);
        // An unknown id is refused with that id in the message.
        Failed(await Get($"/events/{unknown}", user.Token), $"Event with Id {unknown} not found");
    }

    [Fact]
    public async Task Events_are_listed_by_page_and_filters()
    {
        var user = await NewUser();
        var title = $"Picnic {Guid.NewGuid():N}";
        var persona = Db(c => c.Personas.First().Id);
        var first = await NewEvent(user.Token);
        var form = EventForm(5, 0, title: title);
        form["personas"] = persona;
        var second = (Guid)Ok(await Form("/events", user.Token, form))["id"];
        // Lists event ids for a query string. The listing is a GET, so each filter is copied from
        // the query string onto the request's properties.
        async Task<Guid[]> Ids(string query) => Ok(await Get("/events?" + query, user.Token))["items"].AsArray().Select(d => (Guid)d["id"]).ToArray();

        // With this user's two events and a page size of 1, totalCount is 2; page 1 holds the
        // first event and page 2 the second.
        var page = Ok(await Get($"/events?userId={user.Id}&page=1&pageSize=1", user.Token));
        Assert.Equal(2, (int)page["totalCount"]);
        Assert.Equal(first, (Guid)Assert.Single(page["items"].AsArray())["id"]);
        Assert.Equal([second], await Ids($"userId={user.Id}&page=2&pageSize=1"));
        // The date filters split the two: startDate=Day(3) keeps only the second event, and
        // endDate=Day(2) only the first.
        Assert.Equal([second], await Ids($"userId={user.Id}&startDate={Day(3)}"));
        Assert.Equal([first], await Ids($"userId={user.Id}&endDate={Day(2)}"));
        Assert.Equal([second], await Ids($"userId={user.Id}&eventType=0"));
        // The Guid in the title keeps the search from matching any other event in the database;
        // this search runs without a userId.
        Assert.Equal([second], await Ids($"searchQuery={title}"));
        Assert.Equal([first], await Ids($"eventId={first}"));
        // Only the second event was given this persona, so the persona filter returns it alone.
        Assert.Equal([second], await Ids($"userId={user.Id}&personaIds={persona}"));
    }

    [Fact]
    public async Task Feed_pages_every_event_filled_as_the_listing()
    {
        var user = await NewUser();
        var eventId = await NewEvent(user.Token);
        await NewEvent(user.Token, startDay: 3);

        // The feed spans every event, not just this user's, so its total must equal the count of
        // all Events rows; a page size of 1000 is used to find this user's event among them.
        var feed = Ok(await Get("/events/feed?page=1&pageSize=1000", user.Token));

        Assert.Equal(Db(c => c.Events.Count()), (int)feed["totalCount"]);
        var item = feed["items"].AsArray().Single(d => (Guid)d["id"] == eventId);
        Assert.True((bool)item["isOwner"]);
        // Feed items carry the same isOwner flag and ticket types as the listing.
        Assert.Equal("Regular", (string)item["ticketTypes"][0]["name"]);
        // With at least two events in the database, page 2 of size 1 holds exactly one item.
        Assert.Single(Ok(await Get("/events/feed?page=2&pageSize=1", user.Token))["items"].AsArray());
    }

    [Fact]
    public async Task Insight_counts_paid_tickets_and_the_reactions_comments_and_ratings()
    {
        var user = await NewUser();
        var buyer = await NewUser();
        var eventId = await NewEvent(user.Token);
        var ticketTypeId = Db(c => c.EventTickets.Single(d => d.EventId == eventId).Id);
        // Two tickets are bought and paid, then three more are bought but never confirmed.
        var paid = Ok(await Post("/tickets/buy", buyer.Token, new { eventId, ticketTypeId, ticketCount = 2, name = "Ada" }));
        // Recording 1000 against the reference in Service.FlutterWave.Paid lets the confirm call
        // see the purchase as paid.
        Service.FlutterWave.Paid[(string)paid["referenceNo"]] = 1000;
        Ok(await Post("/tickets/confirm", buyer.Token, new { referenceNo = (string)paid["referenceNo"] }));
        Ok(await Post("/tickets/buy", buyer.Token, new { eventId, ticketTypeId, ticketCount = 3, name = "Obi" }));
        Ok(await Post("/events/reactions", buyer.Token, new { eventId, reactionType = 1 }));
        // The event must have ended before it can be rated.
        Ended(eventId);
        Ok(await Post("/events/ratings", buyer.Token, new { eventId, rating = 4 }));
        Ok(await Post("/events/comments", buyer.Token, new { eventId, comment = "Nice" }));

        var insight = Ok(await Get($"/events/{eventId}/insight", user.Token));

        // Only the confirmed purchase counts: 2 tickets for 1000, while the 3 unconfirmed tickets
        // are left out.
        Assert.Equal(2, (int)insight["ticketsSold"]);
        Assert.Equal(1000m, (decimal)insight["ticketSales"]);
        Assert.Equal(1, (int)insight["reactions"]);
        Assert.Equal(1, (int)insight["comments"]);
        Assert.Equal(1, (int)insight["ratings"]);
        Failed(await Get($"/events/{Guid.NewGuid()}/insight", user.Token), "Event does not exist");
    }

    [Fact]
    public async Task Ticket_types_are_added_updated_listed_and_deleted()
    {
        var user = await NewUser();
        var eventId = await NewEvent(user.Token);

        // A new type is added with an eventId; the update finds it by ticketId alone.
        var id = (Guid)Ok(await Post("/events/ticket-types", user.Token, new { eventId, name = "VIP", amount = 2000, quantity = 50 }))["id"];
        Ok(await Put("/events/ticket-types", user.Token, new { ticketId = id, name = "VIP Gold", amount = 3000, quantity = 40 }));

        var vip = Ok(await Get($"/events/{eventId}/ticket-types", user.Token)).AsArray().Single(d => (Guid)d["id"] == id);
        Assert.Equal("VIP Gold", (string)vip["name"]);
        Assert.Equal(3000m, (decimal)vip["amount"]);
        Assert.Equal(40, (int)vip["quantity"]);

        Ok(await Delete($"/events/ticket-types/{id}", user.Token));
        // After the deletion, only the Regular type made with the event remains.
        Assert.Equal("Regular", (string)Assert.Single(Ok(await Get($"/events/{eventId}/ticket-types", user.Token)).AsArray())["name"]);
    }

    [Fact]
    public async Task Ticket_type_rules_refuse_the_request()
    {
        var user = await NewUser();
        var other = await NewUser();
        var eventId = await NewEvent(user.Token);
        // Together with Regular, these three bring the event to four ticket types.
        foreach (var name in new[] { "Silver", "Gold", "VIP" })
        {
            Ok(await Post("/events/ticket-types", user.Token, new { eventId, name }));
        }

        // The name check ignores case, so vip clashes with VIP.
        Failed(await Post("/events/ticket-types", user.Token, new { eventId, name = "vip" }), "Ticket type already exist!");
        // Other users cannot add, update or delete this event's ticket types.
        Failed(await Post("/events/ticket-types", other.Token, new { eventId, name = "Table" }), "You are not the owner of this event");
        // Table is the fifth type and the last allowed; Booth would be the sixth and is refused.
        var fifth = (Guid)Ok(await Post("/events/ticket-types", user.Token, new { eventId, name = "Table" }))["id"];
        Failed(await Post("/events/ticket-types", user.Token, new { eventId, name = "Booth" }), "You can only create up to 5 ticket types");
        Failed(await Put("/events/ticket-types", other.Token, new { ticketId = fifth, name = "Mine" }), "You are not the owner of this event");
        Failed(await Delete($"/events/ticket-types/{fifth}", other.Token), "You are not the owner of this event");
        // None of the refused calls changed anything: five types remain.
        Assert.Equal(5, Db(c => c.EventTickets.Count(d => d.EventId == eventId)));
    }

    [Fact]
    public async Task A_ticket_type_with_purchases_cannot_be_deleted()
    {
        var user = await NewUser();
        var eventId = await NewEvent(user.Token, eventType: 0);
        var ticketTypeId = Db(c => c.EventTickets.Single(d => d.EventId == eventId).Id);

        // One ticket is bought and never confirmed, and even that purchase blocks deleting the
        // type.
        Ok(await Post("/tickets/buy", (await NewUser()).Token, new { eventId, ticketTypeId, ticketCount = 1, name = "Ada" }));

        Failed(await Delete($"/events/ticket-types/{ticketTypeId}", user.Token), "Tickets have already been purchased and cannot be deleted");
        // The type survives and reports a purchaseCount of 1.
        Assert.Equal(1, (int)Assert.Single(Ok(await Get($"/events/{eventId}/ticket-types", user.Token)).AsArray())["purchaseCount"]);
    }

    [Fact]
    public async Task A_reminder_is_set_and_soft_deleted()
    {
        var user = await NewUser();
        var eventId = await NewEvent((await NewUser()).Token);

        // The reminder endpoint answers with the new id itself, and the time strings are stored as
        // TimeSpan values.
        var id = (Guid)Ok(await Post("/events/reminders", user.Token, new { eventId, interval = 30, startTime = "09:00:00", stopTime = "18:00:00" }));
        Assert.Equal(TimeSpan.FromHours(9), Db(c => c.EventReminders.Find(id).StartTime));
        // Another user has no reminder for this event, so their delete finds none.
        Failed(await Post("/events/reminders/delete", (await NewUser()).Token, new { eventId }), "Reminder does not exist");
        Ok(await Post("/events/reminders/delete", user.Token, new { eventId }));

        // Deleting marks the reminder Deleted instead of removing the row.
        Assert.Equal(RecordStatus.Deleted, Db(c => c.EventReminders.Find(id).Status));
        // A second delete fails, and the row stays Deleted.
        Assert.False((bool)(await Post("/events/reminders/delete", user.Token, new { eventId }))["isSuccess"]);
        Assert.Equal(RecordStatus.Deleted, Db(c => c.EventReminders.Find(id).Status));
    }

    [Fact]
    public async Task Invitations_reach_each_contact_by_sms_and_email()
    {
        var user = await NewUser();
        var eventId = await NewEvent(user.Token);
        // Random phone numbers and fresh email addresses let each message be matched to its
        // contact among those sent by other tests.
        var contacts = new[] { "Ada", "Obi" }.Select(d => new { firstName = d, lastName = "Eze", phoneNo = "080" + Random.Shared.Next(10000000, 99999999), email = $"{Guid.NewGuid():N}@mail.example" }).ToArray();

        Ok(await Post("/events/invite", user.Token, new { eventId, contacts }));

        foreach (var contact in contacts)
        {
            // Each contact must get both an SMS and an email. Each check goes through Eventually,
            // since the messages need not have arrived when the invite call answers.
            await Eventually(() => Service.Sms.Messages.Any(d => d.Contains(contact.phoneNo) && d.Contains($"Dear {contact.firstName} Eze. You are invited to Launch party")));
            await Eventually(() => Service.Smtp.Messages.Any(d => d.Contains(contact.email) && d.Contains("Invitation to Launch party")));
        }
    }

    [Fact]
    public async Task Reacting_again_changes_the_reaction_and_the_same_again_removes_it()
    {
        var eventId = await NewEvent((await NewUser()).Token);
        var user = await NewUser();
        var other = await NewUser();
        Task<JsonNode> React(TestUser by, int reactionType) => Post("/events/reactions", by.Token, new { eventId, reactionType });

        // Another user's type 1 reaction means the count for type 1 differs from the user's own
        // flag.
        Ok(await React(other, 1));
        var reacted = Ok(await React(user, 1));
        // Counts are keyed by reaction type: two users now hold type 1.
        Assert.Equal(2, (int)reacted["reactions"]["1"]);
        Assert.Equal(1, (int)reacted["userReaction"]);

        // A different type moves the user's reaction: type 1 drops to 1 and type 2 rises to 1.
        var changed = Ok(await React(user, 2));
        Assert.Equal(1, (int)changed["reactions"]["1"]);
        Assert.Equal(1, (int)changed["reactions"]["2"]);
        Assert.Equal(2, (int)changed["userReaction"]);

        // Repeating the current type removes it: type 2 disappears from the counts and
        // userReaction becomes null.
        var removed = Ok(await React(user, 2));
        Assert.Null(removed["reactions"]["2"]);
        Assert.Null(removed["userReaction"]);
    }

    [Fact]
    public async Task Comments_are_read_with_their_replies_and_the_reaction_summary()
    {
        var user = await NewUser();
        var eventId = await NewEvent(user.Token);
        // The comment endpoint answers with the new comment's id itself; passing it as commentId
        // makes the next comment a reply.
        var commentId = (Guid)Ok(await Post("/events/comments", user.Token, new { eventId, comment = "Great" }));
        Ok(await Post("/events/comments", user.Token, new { eventId, comment = "Thanks", commentId }));
        Ok(await Post("/events/reactions", user.Token, new { eventId, reactionType = 3 }));
        // A missing event and a missing parent comment are each refused with their own message.
        Failed(await Post("/events/comments", user.Token, new { eventId = Guid.NewGuid(), comment = "x" }), "Event does not exist!");
        Failed(await Post("/events/comments", user.Token, new { eventId, comment = "x", commentId = Guid.NewGuid() }), "Comment does not exist!");

        var comments = Ok(await Get($"/events/comments?eventId={eventId}", user.Token));

        // Replies are nested under their parent's comments array, so the top level holds only
        // Great.
        var comment = Assert.Single(comments["comments"].AsArray());
        Assert.Equal("Great", (string)comment["comment"]);
        Assert.Equal("Thanks", (string)Assert.Single(comment["comments"].AsArray())["comment"]);
        // The reaction summary counts type 3 once and reports it as this user's reaction.
        Assert.Equal(1, (int)comments["reactionSummary"]["reactions"]["3"]);
        Assert.Equal(3, (int)comments["reactionSummary"]["userReaction"]);
    }

    [Fact]
    public async Task Only_an_active_comment_is_updated()
    {
        var user = await NewUser();
        var eventId = await NewEvent(user.Token);
        var active = new EventComment { EventId = eventId, UserId = user.Id, Comment = "Great", DateEntered = DateTime.UtcNow };
        var deleted = new EventComment { EventId = eventId, UserId = user.Id, Comment = "Old", DateEntered = DateTime.UtcNow, RecordStatus = RecordStatus.Deleted };
        // The comments are inserted directly so that one can already be marked Deleted; their Ids
        // are read after the save.
        Db(c => { c.EventComments.AddRange(active, deleted); return c.SaveChanges(); });

        Failed(await Put("/events/comments", (await NewUser()).Token, new { commentId = active.Id, comment = "Mine" }), "You do not have permission to update this comment!");
        Ok(await Put("/events/comments", user.Token, new { commentId = active.Id, comment = "Superb" }));
        // A deleted comment is treated as missing, even for its owner.
        Failed(await Put("/events/comments", user.Token, new { commentId = deleted.Id, comment = "New" }), "Comment does not exist!");

        Assert.Equal("Superb", Db(c => c.EventComments.Find(active.Id).Comment));
    }

    [Fact]
    public async Task An_event_is_rated_once_after_it_has_ended_with_a_rating_option()
    {
        var user = await NewUser();
        var started = await NewEvent(user.Token);
        Ended(started);
        var later = await NewEvent(user.Token, startDay: 3);

        // An event that has not ended cannot be rated.
        Failed(await Post("/events/ratings", user.Token, new { eventId = later, rating = 4 }), "Invalid attempt to rate event when not ended");
        // 6 is outside the rating options 1 to 5.
        Failed(await Post("/events/ratings", user.Token, new { eventId = started, rating = 6 }), "Invalid rating value");
        Ok(await Post("/events/ratings", user.Token, new { eventId = started, rating = 4 }));
        // A user rates an event once: the second rating is refused and the first stays at 4.
        Failed(await Post("/events/ratings", user.Token, new { eventId = started, rating = 5 }), "You have already rated this event");

        Assert.Equal(4, Db(c => c.EventRatings.Single(d => d.EventId == started).Rating));
    }

    [Fact]
    public async Task A_hangout_is_rated_once_a_day_with_a_rating_option()
    {
        var user = await NewUser();
        var eventCenterId = Venue();

        // 0 is outside the options, and a second rating by the same user is refused.
        Failed(await Post("/hangouts/ratings", user.Token, new { eventCenterId, rating = 0 }), "Invalid rating value");
        Ok(await Post("/hangouts/ratings", user.Token, new { eventCenterId, rating = 5 }));
        Failed(await Post("/hangouts/ratings", user.Token, new { eventCenterId, rating = 3 }), "You have already rated this hangout");

        Assert.Equal(5, Db(c => c.EventCenterRatings.Single(d => d.UserId == user.Id).Rating));
    }

    [Fact]
    public async Task Rating_options_are_public()
    {
        // Read without a token, since the endpoint is on the open group.
        var options = Ok(await Get("/ratings/options")).AsArray();

        // The options are the values 1 through 5, one of them named Excellent.
        Assert.Equal([1, 2, 3, 4, 5], options.Select(d => (int)d["ratingValue"]).Order());
        Assert.Contains(options, d => (string)d["name"] == "Excellent");
    }
}
