/*
 * Exercises wallet funding and crediting, ticket purchase and confirmation, payment confirmation,
 * cancellation and history, and venue boosts. The payment provider is faked by the shared fixture:
 * a new payment answers a link under the fake's base URL, and a reference counts as paid only once
 * a test puts it, with its amount, into Service.FlutterWave.Paid. Most tests therefore follow one
 * order: create a pending payment, show that confirming or crediting it fails, mark it paid,
 * confirm it, then show that a repeat is refused. Results are checked both in the JSON answers and
 * in rows read back through Db.
 */
using System.Text.Json.Nodes;
using Lanvolio.Models.Payments.Entities;
using Lanvolio.Payments.Models.Enums;

namespace Lanvolio.Tests;

public class PaymentsTests(ServiceFixture service) : TestBase(service)
{
    /// <summary>
    /// Starts a funding and returns its reference; nothing is marked paid, so the payment stays
    /// pending.
    /// </summary>
    private async Task<string> Fund(TestUser user, decimal amount = 2500) =>
        (string)Ok(await Post("/wallets/fund", user.Token, new { amount }))["reference"];

    /// <summary>
    /// A wallet funding that FlutterWave reports paid, applied to the wallet.
    /// </summary>
    private async Task<string> Credited(TestUser user, decimal amount = 2500)
    {
        var referenceNo = await Fund(user, amount);
        // This is the amount the fake reports as paid for the reference, and it has to be set
        // before the credit call or the credit is refused.
        Service.FlutterWave.Paid[referenceNo] = amount;
        Ok(await Post("/wallets/credit", user.Token, new { referenceNo }));
        return referenceNo;
    }

    private async Task<JsonNode> Buy(TestUser user, Guid eventId, string name = "Ada Obi", int ticketCount = 1, Guid? ticketTypeId = null)
    {
        // With no type given, the first ticket type listed for the event is bought.
        ticketTypeId ??= (Guid)Ok(await Get($"/events/{eventId}/ticket-types", user.Token))[0]["id"];
        return await Post("/tickets/buy", user.Token, new { eventId, ticketTypeId, ticketCount, name, email = user.Email, phoneNo = "0801" });
    }

    private async Task<Guid> Hangout(TestUser user)
    {
        // Uses the first listed venue type, so at least one must exist.
        var type = (Guid)Ok(await Get("/hangouts/types", user.Token))[0]["id"];
        var venue = new { name = $"Spot {Guid.NewGuid():N}", countryId = Db(c => c.Countries.First().Id), eventCenterTypes = new[] { type } };
        return (Guid)Ok(await Post("/hangouts", user.Token, venue))["id"];
    }

    /// <summary>
    /// Single fails the test if no payment, or more than one, carries the reference.
    /// </summary>
    private PaymentStatus Status(string referenceNo) => Db(c => c.Payments.Single(d => d.ReferenceNo == referenceNo).PaymentStatus);

    [Fact]
    public async Task Funding_the_wallet_answers_the_flutterwave_link_and_records_a_pending_payment()
    {
        var user = await NewUser();

        var funding = Ok(await Post("/wallets/fund", user.Token, new { amount = 2500 }));

        var reference = (string)funding["reference"];
        // The link is the fake provider's base address with /pay/ and the reference appended.
        Assert.Equal($"http://flutterwave.test/pay/{reference}", (string)funding["paymentUrl"]);
        Assert.Equal(Db(c => c.Wallets.Single(d => d.UserId == user.Id).Id), (Guid)funding["walletId"]);
        var payment = Db(c => c.Payments.Single(d => d.ReferenceNo == reference));
        // Compared as one tuple, so a mismatch shows all four fields; only the date part of
        // DateEntered is checked, against today in UTC.
        Assert.Equal((user.Id, 2500m, PaymentStatus.Pending, DateTime.UtcNow.Date), (payment.UserId, payment.Amount, payment.PaymentStatus, payment.DateEntered.Date));
    }

    [Fact]
    public async Task A_paid_funding_credits_the_wallet_once()
    {
        var user = await NewUser();
        var referenceNo = await Fund(user);

        // Before the fake reports the reference as paid, crediting is refused.
        Failed(await Post("/wallets/credit", user.Token, new { referenceNo }), "Invalid payment record!");
        Service.FlutterWave.Paid[referenceNo] = 2500;
        // Once paid, a request from another user is refused with the same message as an unknown
        // reference.
        Failed(await Post("/wallets/credit", (await NewUser()).Token, new { referenceNo }), "Invalid payment");
        Ok(await Post("/wallets/credit", user.Token, new { referenceNo }));
        // A second credit of the same reference is refused, so a payment reaches the wallet only
        // once.
        Failed(await Post("/wallets/credit", user.Token, new { referenceNo }), "Payment has already been applied");
        Failed(await Post("/wallets/credit", user.Token, new { referenceNo = "unknown" }), "Invalid payment");

        // Single proves the refused calls added no transaction; the one credit is CR for the full
        // 2500.
        var credit = Db(c => c.WalletTransactions.Single(d => d.Wallet.UserId == user.Id));
        Assert.Equal(("CR", 2500m), (credit.DRCR, credit.Amount));
    }

    [Fact]
    public async Task Wallet_details_answer_the_balance_and_transactions()
    {
        var user = await NewUser();
        var reference = await Credited(user);
        var walletId = Db(c => c.Wallets.Single(d => d.UserId == user.Id).Id);
        // A 500 debit with no reference is written straight to the database, so the balance must
        // net it: 2500 credited minus 500 debited gives 2000.
        Db(c => c.Add(new WalletTransaction { Id = Guid.NewGuid(), WalletId = walletId, Amount = 500, DRCR = "DR", Description = "Ticket", DateCreated = DateTime.UtcNow }).Context.SaveChanges());

        var wallet = Ok(await Get("/wallets", user.Token));

        Assert.Equal(walletId, (Guid)wallet["id"]);
        Assert.Equal(2000m, (decimal)wallet["balance"]);
        // The debit has no transactionRef, so it reads as null and sorts before the funding
        // reference.
        Assert.Equal([null, reference], wallet["transactions"].AsArray().Select(d => (string)d["transactionRef"]).Order());
    }

    [Fact]
    public async Task Wallet_details_show_the_latest_transactions()
    {
        var user = await NewUser();
        // Ten credits of 100 come before the one the test tracks; the balance sums all eleven, 11
        // × 100 = 1100, while the listing only has to include the latest reference.
        for (var i = 0; i < 10; i++)
        {
            await Credited(user, 100);
        }

        var latest = await Credited(user, 100);

        var wallet = Ok(await Get("/wallets", user.Token));
        Assert.Equal(1100m, (decimal)wallet["balance"]);
        Assert.Contains(latest, wallet["transactions"].AsArray().Select(d => (string)d["transactionRef"]));
    }

    [Fact]
    public async Task Wallet_transactions_are_paged_and_filtered()
    {
        var user = await NewUser();
        await Credited(user, 1000);
        await Credited(user, 2000);
        var walletId = Db(c => c.Wallets.Single(d => d.UserId == user.Id).Id);

        // With every filter at once and page 1 of size 1, both credits match, so totalCount is 2
        // while the page holds one item.
        var page = Ok(await Get($"/wallets/transactions?drCr=CR&description=funding&walletId={walletId}&fromDate={Day(0)}&toDate={Day(1)}&page=1&pageSize=1", user.Token));

        Assert.Equal(2, (int)page["totalCount"]);
        Assert.Single(page["items"].AsArray());
        // Each filter alone must leave out both credits: the other direction, a description they
        // don't carry, another wallet, or a date bound that excludes the rows just written.
        foreach (var filter in new[] { "drCr=DR", "description=refund", $"walletId={Guid.NewGuid()}", $"fromDate={Day(1)}", $"toDate={Day(-1)}" })
        {
            Assert.Equal(0, (int)Ok(await Get($"/wallets/transactions?{filter}", user.Token))["totalCount"]);
        }
    }

    [Fact]
    public async Task Buying_a_ticket_links_paid_events_to_flutterwave_and_settles_free_ones()
    {
        var user = await NewUser();
        var paid = await NewEvent(user.Token);
        // The second event is the free one the test name refers to.
        var free = await NewEvent(user.Token, 0, startDay: 5);

        var ticket = Ok(await Buy(user, paid, ticketCount: 2));
        var reference = (string)ticket["referenceNo"];
        Assert.Equal($"http://flutterwave.test/pay/{reference}", (string)ticket["paymentUrl"]);
        // Two tickets come to 1000, 500 each, the same 500 that the confirmation test marks as
        // paid for one ticket.
        Assert.Equal(1000m, (decimal)ticket["amount"]);
        Assert.Equal(PaymentStatus.Pending, Status(reference));

        var settled = Ok(await Buy(user, free));
        // A free purchase answers an empty link and is settled at once as Success, with no
        // provider step.
        Assert.Equal("", (string)settled["paymentUrl"]);
        Assert.Equal(PaymentStatus.Success, Status((string)settled["referenceNo"]));
    }

    [Fact]
    public async Task A_ticket_is_priced_by_the_type_bought_and_an_unknown_type_is_refused()
    {
        var user = await NewUser();
        var eventId = await NewEvent(user.Token);
        // A second ticket type at 2000 makes the loop below buy at two different prices.
        Ok(await Post("/events/ticket-types", user.Token, new { eventId, name = "VIP", amount = 2000 }));

        // A ticket type id that exists nowhere is refused.
        Failed(await Buy(user, eventId, ticketTypeId: Guid.NewGuid()), "Invalid event or ticket");
        foreach (var type in Ok(await Get($"/events/{eventId}/ticket-types", user.Token)).AsArray())
        {
            var ticket = Ok(await Buy(user, eventId, ticketTypeId: (Guid)type["id"]));
            Assert.Equal((decimal)type["amount"], (decimal)ticket["amount"]);
            // The purchase row, found by the returned purchase id, keeps the name of the type
            // bought.
            Assert.Equal((string)type["name"], Db(c => c.TicketPurchases.Single(d => d.Id == (Guid)ticket["ticketPurchaseId"]).TicketTypeName));
        }
    }

    [Fact]
    public async Task Ticket_purchase_rules_refuse_the_request()
    {
        var user = await NewUser();
        var eventId = await NewEvent(user.Token, eventType: 0);
        // With a cap of 3 set on the row: 2 sold, 2 more would make 4 and are refused, 1 more
        // makes 3 and is allowed, and any further ticket would make 4.
        Db(c => { c.Events.Find(eventId).MaxTicketPurchase = 3; return c.SaveChanges(); });

        Failed(await Buy(user, Guid.NewGuid(), ticketTypeId: Guid.NewGuid()), "Invalid event or ticket");
        // A ticket count of zero is refused.
        Failed(await Buy(user, eventId, ticketCount: 0), "Invalid ticket count");
        Ok(await Buy(user, eventId, "Ada", 2));
        Failed(await Buy(user, eventId, "Bisi", 2), "Tickets sold out");
        Ok(await Buy(user, eventId, "Bisi"));
        Failed(await Buy(user, eventId, "Chidi"), "Tickets sold out");

        // The same holder name in another case, after the event is full, gets the already-part
        // message rather than sold out, and Ok yields null for that answer.
        var again = await Buy(user, eventId, "ADA");
        Assert.Equal("You're already part of this hangout", (string)again["message"]);
        Assert.Null(Ok(again));
    }

    [Fact]
    public async Task A_ticket_purchase_is_confirmed_once_flutterwave_has_it_paid()
    {
        var user = await NewUser();
        var eventId = await NewEvent(user.Token);
        var referenceNo = (string)Ok(await Buy(user, eventId))["referenceNo"];

        // Confirming before the fake reports the payment as paid is refused.
        Failed(await Post("/tickets/confirm", user.Token, new { referenceNo }), "Invalid payment entry");
        Service.FlutterWave.Paid[referenceNo] = 500;
        Ok(await Post("/tickets/confirm", user.Token, new { referenceNo }));
        Assert.Equal(PaymentStatus.Success, Status(referenceNo));
        // A second confirm of the settled purchase is refused.
        Failed(await Post("/tickets/confirm", user.Token, new { referenceNo }), "Invalid action. Please try again");

        // Buying again on the same event with the default holder name is then refused as already
        // purchased.
        var again = await Buy(user, eventId);
        Assert.Equal("Ticket already purchased", (string)again["message"]);
        Assert.Null(Ok(again));
    }

    [Fact]
    public async Task Event_payment_details_answer_the_ticket_type_until_capacity_is_reached()
    {
        var user = await NewUser();
        var eventId = await NewEvent(user.Token);
        var ticketTypeId = (Guid)Ok(await Get($"/events/{eventId}/ticket-types", user.Token))[0]["id"];
        var path = $"/payments/event-details?eventId={eventId}&ticketTypeId={ticketTypeId}&ticketCount=1";

        var details = Ok(await Get(path, user.Token));
        // The details are expected to carry a cap of 100 for a new event.
        Assert.Equal(100, (int)details["maxTicketPurchase"]);
        Assert.Equal(ticketTypeId, (Guid)Assert.Single(details["ticketTypes"].AsArray())["id"]);
        Assert.Equal("http://flutterwave.test", (string)details["paymentProviders"][0]["baseUrl"]);

        Ok(await Buy(user, eventId, ticketCount: 2));
        var vip = (Guid)Ok(await Post("/events/ticket-types", user.Token, new { eventId, name = "VIP" }))["id"];
        // The new VIP type reports 0 purchases although two tickets of the first type were bought,
        // so counts are kept per type.
        Assert.Equal(0, (int)Ok(await Get(path.Replace($"{ticketTypeId}", $"{vip}"), user.Token))["ticketTypes"][0]["purchaseCount"]);
        Db(c => { c.Events.Find(eventId).MaxTicketPurchase = 2; return c.SaveChanges(); });
        // With the cap lowered to 2 and 2 already sold, one more ticket would make 3, so the
        // details are refused.
        Failed(await Get(path, user.Token), "Capacity exceeded");
    }

    [Fact]
    public async Task A_payment_is_confirmed_only_by_its_owner_once_paid()
    {
        var user = await NewUser();
        var referenceNo = await Fund(user);

        // Another user's token is refused with the permission message even before the payment is
        // paid, so ownership is checked first.
        Failed(await Post("/payments/confirm", (await NewUser()).Token, new { referenceNo }), "You do not have permission to cancel this payment");
        Failed(await Post("/payments/confirm", user.Token, new { referenceNo }), "Invalid payment");
        Service.FlutterWave.Paid[referenceNo] = 2500;
        Ok(await Post("/payments/confirm", user.Token, new { referenceNo }));
        Assert.Equal(PaymentStatus.Confirmed, Status(referenceNo));
        // Once the status is Confirmed, confirming again is refused.
        Failed(await Post("/payments/confirm", user.Token, new { referenceNo }), "Purchase has already been confirmed");
    }

    [Fact]
    public async Task A_pending_payment_is_cancelled_but_a_confirmed_one_is_not()
    {
        var user = await NewUser();
        var pending = await Fund(user);
        // The ticket bought here is expected to be Confirmed already, which makes it the payment
        // that cannot be cancelled.
        var settled = (string)Ok(await Buy(user, await NewEvent(user.Token, eventType: 0)))["referenceNo"];

        // Cancel takes the payment id rather than the reference, so the id is looked up by
        // reference in the database.
        Ok(await Post("/payments/cancel", user.Token, new { paymentId = Db(c => c.Payments.Single(d => d.ReferenceNo == pending).Id) }));
        Assert.Equal(PaymentStatus.Cancelled, Status(pending));
        Failed(await Post("/payments/cancel", user.Token, new { paymentId = Db(c => c.Payments.Single(d => d.ReferenceNo == settled).Id) }), "Payment has already been confirmed");
        Assert.Equal(PaymentStatus.Confirmed, Status(settled));
    }

    [Fact]
    public async Task Payment_history_is_paged_and_filtered()
    {
        var user = await NewUser();
        var eventId = await NewEvent(user.Token);
        string[] references = [(string)Ok(await Buy(user, eventId, "Ada"))["referenceNo"], (string)Ok(await Buy(user, eventId, "Bisi"))["referenceNo"]];

        // Page 2 of size 1 holds one of the two purchases; either reference is accepted since the
        // test sets no order.
        var page = Ok(await Get($"/payments/history?userId={user.Id}&fromDate={Day(0)}&toDate={Day(1)}&page=2&pageSize=1", user.Token));

        Assert.Equal(2, (int)page["totalCount"]);
        Assert.Contains((string)Assert.Single(page["items"].AsArray())["referenceNo"], references);
        // Either date bound alone must leave out both purchases made just now.
        foreach (var filter in new[] { $"fromDate={Day(1)}", $"toDate={Day(-1)}" })
        {
            Assert.Equal(0, (int)Ok(await Get($"/payments/history?userId={user.Id}&{filter}", user.Token))["totalCount"]);
        }
    }

    [Fact]
    public async Task A_hangout_boost_is_logged_once_and_answers_its_reference()
    {
        var user = await NewUser();
        var boost = new { eventCentreId = await Hangout(user), paymentChannelId = 1, amount = 300 };

        // The boost answer is the reference string itself rather than an object.
        var referenceNo = (string)Ok(await Post("/hangouts/boost", user.Token, boost));

        var purchase = Db(c => c.EventCenterBoostPurchases.Single(d => d.ReferenceNo == referenceNo));
        Assert.Equal((user.Id, boost.eventCentreId, 300m, PaymentStatus.Pending), (purchase.CreatedBy, purchase.EventCentreId, purchase.Amount, purchase.PaymentStatus));
        // While one boost is still pending, the same request is refused.
        Failed(await Post("/hangouts/boost", user.Token, boost), "You already have a pending boost payment.\nPlease complete the existing payment or cancel to proceed");
    }

    [Fact]
    public async Task A_hangout_boost_is_confirmed_once_flutterwave_has_it_paid()
    {
        var user = await NewUser();
        var referenceNo = (string)Ok(await Post("/hangouts/boost", user.Token, new { eventCentreId = await Hangout(user), paymentChannelId = 1, amount = 300 }));

        // An unpaid reference and an unknown one are refused with different messages.
        Failed(await Post("/hangouts/boost/confirm", user.Token, new { referenceNo }), "Invalid transaction reference");
        Failed(await Post("/hangouts/boost/confirm", user.Token, new { referenceNo = "unknown" }), "Invalid purchase");
        Service.FlutterWave.Paid[referenceNo] = 300;
        Ok(await Post("/hangouts/boost/confirm", user.Token, new { referenceNo }));

        // After the fake reports the boost as paid, confirming it moves the row to Confirmed.
        Assert.Equal(PaymentStatus.Confirmed, Db(c => c.EventCenterBoostPurchases.Single(d => d.ReferenceNo == referenceNo).PaymentStatus));
    }
}
