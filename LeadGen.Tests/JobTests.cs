/*
 * Drives the LeadGen web API end to end over HTTP, one test per user job, then the rules and error
 * paths those jobs depend on. Most tests share the ApiFactory given to the collection, and so
 * share one database. Each of them uses its own source names, emails and search words, so that
 * counts and lists see only its own rows. Requests go through the Api helper on that factory's
 * client. Rows the API cannot make, such as an inactive user, are written through a DI scope of
 * the same factory, and tests that need an empty database start their own factory on a freshly
 * dropped one.
 */
using System.Net.Http.Json;
using LeadGen.Application.Common;
using LeadGen.Application.DTOs.Activities;
using LeadGen.Application.DTOs.Auth;
using LeadGen.Application.DTOs.Campaigns;
using LeadGen.Application.DTOs.Dashboard;
using LeadGen.Application.DTOs.Leads;
using LeadGen.Application.DTOs.LeadSources;
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Application.Interfaces.Security;
using LeadGen.Domain.Entities;
using LeadGen.Domain.Enums;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using LeadGen.Infrastructure.Persistence;

namespace LeadGen.Tests;

/// <summary>
/// One test a job, through the running program as a user's requests go, then the rules and error
/// paths those jobs rest on.
/// </summary>
[Collection("api")]
public sealed class JobTests(ApiFactory factory)
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets a fresh Api, while the
    /// factory behind it, and with it the database, stays the same.
    /// </summary>
    private readonly Api _api = new(factory.CreateClient());

    [Fact]
    public async Task StartUp_SeedsTheAdminOnce()
    {
        // The shared factory has already started and seeded the admin, so this login shows that
        // the seeded password works.
        Assert.Equal(200, await _api.StatusAsync(HttpMethod.Post, "/api/auth/login", new LoginDto("admin", ApiFactory.AdminPassword)));

        // A second factory on the same database with the same password repeats start-up, and
        // resolving Services is enough to build its host.
        using var second = new ApiFactory(ApiFactory.TestDatabase, ApiFactory.AdminPassword);
        using var scope = second.Services.CreateScope();
        // Exactly one Admin row after the second start-up means the repeated seeding added no
        // second admin.
        Assert.Equal(1, await scope.ServiceProvider.GetRequiredService<LeadGenDbContext>().Users.CountAsync(u => u.Role == "Admin"));
    }

    [Fact]
    public async Task SignIn_AnswersTheUserAndRefusesWrongPasswordsAndInactiveUsers()
    {
        // The padded, capitalised name is sent only so the raw body can be inspected: whatever the
        // answer, it must not contain "hash" in any case.
        var response = await _api.SendAsync(HttpMethod.Post, "/api/auth/login", new LoginDto(" Admin ", ApiFactory.AdminPassword));
        Assert.DoesNotContain("hash", await response.Content.ReadAsStringAsync(), StringComparison.OrdinalIgnoreCase);
        // The typed call reads the answer as the signed-in user, and the same user fetched by id
        // must equal it.
        var user = await _api.SendAsync<UserDto>(HttpMethod.Post, "/api/auth/login", new LoginDto("admin", ApiFactory.AdminPassword));
        Assert.Equal(("admin", "Admin"), (user.Username, user.Role));
        Assert.Equal(user, await _api.GetAsync<UserDto>($"/api/users/{user.Id}"));

        // The inactive user is written straight through the repository and unit of work, in a
        // scope that ends before the sign-in requests.
        using (var scope = factory.Services.CreateScope())
        {
            var services = scope.ServiceProvider;
            // The password goes through the program's own hasher, so only IsActive = false, not a
            // bad hash, can make the later sign-in fail.
            await services.GetRequiredService<IUserRepository>().AddAsync(new User
            {
                Username = "gone", Email = "gone@leadgen.test", FullName = "Gone", Role = "Sales", IsActive = false,
                PasswordHash = services.GetRequiredService<IPasswordHasher>().Hash("Gone#1234")
            });
            await services.GetRequiredService<IUnitOfWork>().SaveChangesAsync();
        }
        var wrong = await _api.SendAsync(HttpMethod.Post, "/api/auth/login", new LoginDto("admin", "wrong"));
        var inactive = await _api.SendAsync(HttpMethod.Post, "/api/auth/login", new LoginDto("gone", "Gone#1234"));
        // A wrong password and an inactive account are both refused with 401.
        Assert.Equal((401, 401), ((int)wrong.StatusCode, (int)inactive.StatusCode));
        // Both refusals carry the same problem detail, so the answer does not tell one case from
        // the other.
        Assert.Equal(await Problem(wrong), await Problem(inactive));
    }

    [Fact]
    public async Task Leads_BrowseFiltersPagesNewestFirst()
    {
        // The search word and the source filter keep this test to its own three leads in the
        // shared database.
        var source = await _api.CreateSourceAsync("Browse source");
        var first = await _api.CreateLeadAsync(Api.NewLead("one@browse.test", source.Id));
        var second = await _api.CreateLeadAsync(Api.NewLead("two@browse.test", source.Id));
        var third = await _api.CreateLeadAsync(Api.NewLead("three@browse.test", source.Id));
        // Only the second lead becomes Contacted, for the status filter below.
        await _api.SendAsync<LeadDto>(HttpMethod.Put, $"/api/leads/{second.Id}/status", new ChangeLeadStatusDto(LeadStatus.Contacted));

        // Upper-case BROWSE still matches, so search ignores case. Three matches at pageSize 2
        // give TotalPages 2, and page one holds the two newest, third then second.
        var page = await _api.GetAsync<PagedResult<LeadDto>>($"/api/leads?search=BROWSE&leadSourceId={source.Id}&pageSize=2");
        Assert.Equal((3, 2), (page.TotalCount, page.TotalPages));
        Assert.Equal([third.Id, second.Id], page.Items.Select(l => l.Id));
        // Page 2 without the source filter still holds only the oldest lead, since only this
        // test's emails and source name contain "browse".
        var last = await _api.GetAsync<PagedResult<LeadDto>>("/api/leads?search=browse&pageSize=2&page=2");
        Assert.Equal(first.Id, Assert.Single(last.Items).Id);
        // Filtering by the status name leaves just the contacted lead.
        var contacted = await _api.GetAsync<PagedResult<LeadDto>>("/api/leads?search=browse&status=Contacted");
        Assert.Equal(second.Id, Assert.Single(contacted.Items).Id);
    }

    [Fact]
    public async Task Leads_CreateScoresUpdateRescoresDeleteRemoves()
    {
        var source = await _api.CreateSourceAsync("Scoring source");
        // A full profile with a CTO title and a 60 000 value reaches the top of the 0–100 range,
        // and the answer carries the source's name.
        var lead = await _api.CreateLeadAsync(Api.NewLead("cto@scoring.test", source.Id) with
        {
            Phone = "555", Company = "Scoring Ltd", JobTitle = "CTO", Country = "NL", EstimatedValue = 60_000m
        });
        Assert.Equal((100, "Scoring source"), (lead.Score, lead.LeadSourceName));

        // The update sends the bare lead without phone, company, title, country and value, so the
        // score is recalculated from what remains and falls to 20; UpdatedAt is now filled.
        var updated = await _api.SendAsync<LeadDto>(HttpMethod.Put, $"/api/leads/{lead.Id}", Api.NewLead("cto@scoring.test", source.Id));
        Assert.Equal(20, updated.Score);
        Assert.NotNull(updated.UpdatedAt);

        // Once delete answers 204, a read of the same id gives 404.
        Assert.Equal(204, await _api.StatusAsync(HttpMethod.Delete, $"/api/leads/{lead.Id}"));
        Assert.Equal(404, await _api.StatusAsync(HttpMethod.Get, $"/api/leads/{lead.Id}"));
    }

    [Fact]
    public async Task Leads_StatusChangeKeepsScoreAndLogsReason()
    {
        var source = await _api.CreateSourceAsync("Status source");
        // The Sales Manager title feeds the score, which the status change below must leave
        // unchanged.
        var lead = await _api.CreateLeadAsync(Api.NewLead("manager@status.test", source.Id) with { JobTitle = "Sales Manager" });

        // The second argument is the reason, and it ends up as the activity's description.
        var changed = await _api.SendAsync<LeadDto>(HttpMethod.Put, $"/api/leads/{lead.Id}/status",
            new ChangeLeadStatusDto(LeadStatus.Qualified, "Budget confirmed"));
        Assert.Equal((LeadStatus.Qualified, 40), (changed.Status, changed.Score));
        // The status change logs exactly one StatusChange activity that names the old and the new
        // status.
        var logged = Assert.Single(await _api.GetAsync<List<LeadActivityDto>>($"/api/leads/{lead.Id}/activities"));
        Assert.Equal((ActivityType.StatusChange, "Status changed from New to Qualified", "Budget confirmed"),
            (logged.Type, logged.Subject, logged.Description));

        // Rescoring on request gives the same 40, so the status plays no part in the score.
        Assert.Equal(40, (await _api.SendAsync<LeadDto>(HttpMethod.Post, $"/api/leads/{lead.Id}/score")).Score);
    }

    [Fact]
    public async Task Activities_AddListNewestFirstDeleteUnderTheirLead()
    {
        var source = await _api.CreateSourceAsync("Activity source");
        var lead = await _api.CreateLeadAsync(Api.NewLead("lead@activity.test", source.Id));
        var other = await _api.CreateLeadAsync(Api.NewLead("other@activity.test", source.Id));
        var url = $"/api/leads/{lead.Id}/activities";
        // The first activity is dated a day back. The second gives no date yet lists first, and
        // its padded subject comes back trimmed.
        var older = await _api.SendAsync<LeadActivityDto>(HttpMethod.Post, url,
            new CreateLeadActivityDto { Type = ActivityType.Call, Subject = "First call", ActivityDate = DateTime.UtcNow.AddDays(-1) });
        var newer = await _api.SendAsync<LeadActivityDto>(HttpMethod.Post, url, new CreateLeadActivityDto { Subject = " Follow-up " });

        Assert.Equal([newer.Id, older.Id], (await _api.GetAsync<List<LeadActivityDto>>(url)).Select(a => a.Id));
        Assert.Equal("Follow-up", newer.Subject);
        // Deleting through another lead's URL gives 404, so an activity is reached only under its
        // own lead; the real delete then leaves one.
        Assert.Equal(404, await _api.StatusAsync(HttpMethod.Delete, $"/api/leads/{other.Id}/activities/{older.Id}"));
        Assert.Equal(204, await _api.StatusAsync(HttpMethod.Delete, $"{url}/{older.Id}"));
        Assert.Equal(newer.Id, Assert.Single(await _api.GetAsync<List<LeadActivityDto>>(url)).Id);
    }

    [Fact]
    public async Task Campaigns_ListWithLeadCountsUpdateDeleteKeepsLeads()
    {
        var start = new DateTime(2026, 3, 1);
        // Budget is passed by name, which leaves the fourth parameter, a date used below, at its
        // default.
        var campaign = await _api.SendAsync<CampaignDto>(HttpMethod.Post, "/api/campaigns", new SaveCampaignDto("Launch", null, start, Budget: 1000m));
        var source = await _api.CreateSourceAsync("Campaign source");
        // The lead is tied to the campaign, so the listing must count it.
        var lead = await _api.CreateLeadAsync(Api.NewLead("lead@campaign.test", source.Id) with { CampaignId = campaign.Id });

        var listed = (await _api.GetAsync<List<CampaignDto>>("/api/campaigns")).Single(c => c.Id == campaign.Id);
        Assert.Equal(1, listed.LeadCount);
        var url = $"/api/campaigns/{campaign.Id}";
        // A fourth date one day before the start is refused with 422. The same date as the start
        // is accepted in the next call.
        Assert.Equal(422, await _api.StatusAsync(HttpMethod.Put, url, new SaveCampaignDto("Launch", null, start, start.AddDays(-1))));
        // The padded name is trimmed, and the lead count survives the update.
        var updated = await _api.SendAsync<CampaignDto>(HttpMethod.Put, url, new SaveCampaignDto(" Relaunch ", "Spring", start, start));
        Assert.Equal(("Relaunch", 1), (updated.Name, updated.LeadCount));

        // Deleting a campaign that still has a lead succeeds, and the lead stays with its
        // CampaignId cleared rather than being removed.
        Assert.Equal(204, await _api.StatusAsync(HttpMethod.Delete, url));
        Assert.Equal(404, await _api.StatusAsync(HttpMethod.Get, url));
        Assert.Null((await _api.GetAsync<LeadDto>($"/api/leads/{lead.Id}")).CampaignId);
    }

    [Fact]
    public async Task LeadSources_ListWithLeadCountsUpdateDeleteOnlyUnused()
    {
        var unused = await _api.CreateSourceAsync("Referral");
        var used = await _api.CreateSourceAsync("Partners");
        await _api.CreateLeadAsync(Api.NewLead("lead@source.test", used.Id));

        var listed = await _api.GetAsync<List<LeadSourceDto>>("/api/lead-sources");
        // This test's single lead gives Referral 0 and Partners 1.
        Assert.Equal((0, 1), (listed.Single(s => s.Id == unused.Id).LeadCount, listed.Single(s => s.Id == used.Id).LeadCount));
        var url = $"/api/lead-sources/{unused.Id}";
        // The third argument makes the source inactive.
        var updated = await _api.SendAsync<LeadSourceDto>(HttpMethod.Put, url, new SaveLeadSourceDto("Referral", "Friends", false));
        Assert.Equal(("Friends", false), (updated.Description, updated.IsActive));
        // " Partners " clashes with the existing name once trimmed, giving 409.
        Assert.Equal(409, await _api.StatusAsync(HttpMethod.Post, "/api/lead-sources", new SaveLeadSourceDto(" Partners ", null)));

        // A source that a lead uses can't be deleted (422). The unused one can be, and is gone
        // afterwards.
        Assert.Equal(422, await _api.StatusAsync(HttpMethod.Delete, $"/api/lead-sources/{used.Id}"));
        Assert.Equal(204, await _api.StatusAsync(HttpMethod.Delete, url));
        Assert.Equal(404, await _api.StatusAsync(HttpMethod.Get, url));
    }

    [Fact]
    public async Task Dashboard_SumsUpLeads()
    {
        // The totals need a database with no other tests' rows, so this test drops its own
        // database and starts a separate factory on it.
        const string database = "leadgen_tests_dashboard";
        ApiFactory.DropDatabase(database);
        using var own = new ApiFactory(database, ApiFactory.AdminPassword);
        var api = new Api(own.CreateClient());
        var web = await api.CreateSourceAsync("Web");
        var events = await api.CreateSourceAsync("Events");
        var leads = new List<LeadDto>();
        // Four leads: two Qualified on Web worth 10 000 and 5 000, one Lost on Events worth 7 000,
        // and one New on Web with no value.
        foreach (var (email, source, value, status) in new (string, int, decimal?, LeadStatus)[]
        {
            ("a@dash.test", web.Id, 10_000m, LeadStatus.Qualified), ("b@dash.test", web.Id, 5_000m, LeadStatus.Qualified),
            ("c@dash.test", events.Id, 7_000m, LeadStatus.Lost), ("d@dash.test", web.Id, null, LeadStatus.New)
        })
        {
            var lead = await api.CreateLeadAsync(Api.NewLead(email, source) with { EstimatedValue = value });
            // Leads start as New, so only the other three need a status change.
            if (status != LeadStatus.New)
                await api.SendAsync<LeadDto>(HttpMethod.Put, $"/api/leads/{lead.Id}/status", new ChangeLeadStatusDto(status));
            leads.Add(lead);
        }

        var summary = await api.GetAsync<DashboardDto>("/api/dashboard");
        // All four were made just now, so all four count this month. 15 000 is the two qualified
        // values: the lost lead's 7 000 is left out and the new lead has none.
        Assert.Equal((4, 4, 2, 1, 66.7, 15_000m),
            (summary.TotalLeads, summary.LeadsThisMonth, summary.QualifiedLeads, summary.LostLeads, summary.ConversionRate, summary.OpenPipelineValue));
        // Every status is listed in this order, even at a count of zero.
        Assert.Equal([new("New", 1), new("Contacted", 0), new("Qualified", 2), new("Won", 0), new("Lost", 1)], summary.LeadsByStatus);
        Assert.Equal([new NameCount("Web", 3), new NameCount("Events", 1)], summary.LeadsBySource);
        // Recent leads come newest first, the reverse of creation order.
        Assert.Equal(leads.Select(l => l.Id).Reverse(), summary.RecentLeads.Select(l => l.Id));
    }

    [Fact]
    public async Task Leads_RulesRefuseDuplicatesInactiveSourcesUnknownCampaignsAndEmptyFields()
    {
        var active = await _api.CreateSourceAsync("Rules source");
        var inactive = await _api.CreateSourceAsync("Retired source", isActive: false);
        var lead = await _api.CreateLeadAsync(Api.NewLead("dup@rules.test", active.Id));

        // The duplicate email is caught despite the leading space and the different case.
        Assert.Equal(409, await _api.StatusAsync(HttpMethod.Post, "/api/leads", Api.NewLead(" DUP@Rules.test", active.Id)));
        Assert.Equal(422, await _api.StatusAsync(HttpMethod.Post, "/api/leads", Api.NewLead("new@rules.test", inactive.Id)));
        // An existing lead may be saved with the inactive source, while creating a lead with it
        // gave 422 just above.
        Assert.Equal(200, await _api.StatusAsync(HttpMethod.Put, $"/api/leads/{lead.Id}", Api.NewLead("dup@rules.test", inactive.Id)));
        // No campaign has id int.MaxValue, so the unknown campaign gives 422, while an empty email
        // gives 400.
        Assert.Equal(422, await _api.StatusAsync(HttpMethod.Post, "/api/leads", Api.NewLead("camp@rules.test", active.Id) with { CampaignId = int.MaxValue }));
        Assert.Equal(400, await _api.StatusAsync(HttpMethod.Post, "/api/leads", Api.NewLead("", active.Id)));
    }

    [Fact]
    public async Task StartUp_WithoutAdminPasswordOnEmptyDatabaseThrowsAndCreatesNobody()
    {
        const string database = "leadgen_tests_nopassword";
        ApiFactory.DropDatabase(database);
        // An empty admin password on a fresh database must stop start-up: CreateClient builds the
        // host, which throws.
        using var own = new ApiFactory(database, "");

        Assert.Throws<InvalidOperationException>(() => own.CreateClient());
        // A context opened straight on the database then confirms that no user row was written.
        await using var context = ApiFactory.Context(database);
        Assert.False(await context.Users.AnyAsync());
    }

    /// <summary>
    /// The ?. gives null when the body reads as JSON null; otherwise it gives the problem's detail
    /// text.
    /// </summary>
    private static async Task<string?> Problem(HttpResponseMessage response) =>
        (await response.Content.ReadFromJsonAsync<ProblemDetails>())?.Detail;
}
