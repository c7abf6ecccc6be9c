/*
 * Builds the web API: it registers the application and infrastructure services, initializes the
 * database before serving, then maps the JSON endpoints under /api. Each endpoint binds its route
 * values, a body DTO and a scoped service from the request, and makes one service call. The
 * service's result is serialized as the response. Application exceptions raised under that call
 * are caught by a single middleware and turned into status codes, so the handlers carry no error
 * paths of their own.
 */
using System.Text.Json.Serialization;
using LeadGen.Application;
using LeadGen.Application.DTOs.Activities;
using LeadGen.Application.DTOs.Auth;
using LeadGen.Application.DTOs.Campaigns;
using LeadGen.Application.DTOs.Leads;
using LeadGen.Application.DTOs.LeadSources;
using LeadGen.Application.Exceptions;
using LeadGen.Application.Interfaces.Services;
using LeadGen.Infrastructure;
using LeadGen.Infrastructure.Persistence;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddApplication();
// Reads the database provider and the LeadGen connection string from configuration, so host
// settings must be in place before this runs, as the test factory arranges.
builder.Services.AddInfrastructure(builder.Configuration);
// DataAnnotations on the DTOs answer 400 with the problem's field errors.
builder.Services.AddValidation();
// Enums such as LeadStatus travel as their names, so a status is sent as "Qualified" rather than
// 2.
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));

var app = builder.Build();

// Checks the login, migrates and seeds the first admin; a failure stops the program.
using (var scope = app.Services.CreateScope())
    await scope.ServiceProvider.GetRequiredService<DatabaseInitializer>().InitializeAsync();

// Application exceptions become problem details with their message; anything else stays a 500.
app.Use(async (context, next) =>
{
    try
    {
        // Endpoints run at the end of the pipeline, so every handler below runs inside this try.
        await next(context);
    }
    catch (AppException e)
    {
        // The exception's type picks the status: ConflictException gives 409 and
        // BusinessRuleException 422. An AppException of any other type still reports its message,
        // with 500.
        var status = e switch
        {
            NotFoundException => StatusCodes.Status404NotFound,
            ConflictException => StatusCodes.Status409Conflict,
            BusinessRuleException => StatusCodes.Status422UnprocessableEntity,
            UnauthorizedException => StatusCodes.Status401Unauthorized,
            _ => StatusCodes.Status500InternalServerError
        };
        await Results.Problem(e.Message, statusCode: status).ExecuteAsync(context);
    }
});

// Every route below is prefixed with /api. The {id:int} constraints make a non-numeric id miss the
// route instead of reaching a service.
var api = app.MapGroup("/api");
api.MapPost("/auth/login", (LoginDto dto, IAuthService auth, CancellationToken ct) => auth.LoginAsync(dto, ct));
api.MapGet("/users/{id:int}", (int id, IAuthService auth, CancellationToken ct) => auth.GetByIdAsync(id, ct));
api.MapGet("/dashboard", (IDashboardService dashboard, CancellationToken ct) => dashboard.GetSummaryAsync(ct));

var leads = api.MapGroup("/leads");
// AsParameters binds each LeadQuery property from the query string, e.g.
// /api/leads?page=2&pageSize=10&status=Won.
leads.MapGet("/", ([AsParameters] LeadQuery query, ILeadService service, CancellationToken ct) => service.GetPagedAsync(query, ct));
leads.MapGet("/{id:int}", (int id, ILeadService service, CancellationToken ct) => service.GetByIdAsync(id, ct));
leads.MapPost("/", async (CreateLeadDto dto, ILeadService service, CancellationToken ct) =>
{
    var lead = await service.CreateAsync(dto, ct);
    // Answers 201, with a Location header naming the new lead's URL and the created lead as the
    // body.
    return Results.Created($"/api/leads/{lead.Id}", lead);
});
leads.MapPut("/{id:int}", (int id, UpdateLeadDto dto, ILeadService service, CancellationToken ct) => service.UpdateAsync(id, dto, ct));
// UpdateLeadDto has no status field, so over the API a lead's status changes only through this
// route.
leads.MapPut("/{id:int}/status", (int id, ChangeLeadStatusDto dto, ILeadService service, CancellationToken ct) =>
    service.ChangeStatusAsync(id, dto, ct));
// A POST with no body: the service recomputes the score rather than taking it from the caller.
leads.MapPost("/{id:int}/score", (int id, ILeadService service, CancellationToken ct) => service.RecalculateScoreAsync(id, ct));
leads.MapDelete("/{id:int}", async (int id, ILeadService service, CancellationToken ct) =>
{
    await service.DeleteAsync(id, ct);
    return Results.NoContent();
});

leads.MapGet("/{id:int}/activities", (int id, ILeadActivityService service, CancellationToken ct) => service.GetByLeadAsync(id, ct));
leads.MapPost("/{id:int}/activities", async (int id, CreateLeadActivityDto dto, ILeadActivityService service, CancellationToken ct) =>
{
    var activity = await service.AddAsync(id, dto, ct);
    // The Location points at the lead's activity list, since no route serves a single activity.
    return Results.Created($"/api/leads/{id}/activities", activity);
});
leads.MapDelete("/{id:int}/activities/{activityId:int}", async (int id, int activityId, ILeadActivityService service, CancellationToken ct) =>
{
    await service.DeleteAsync(id, activityId, ct);
    return Results.NoContent();
});

var campaigns = api.MapGroup("/campaigns");
campaigns.MapGet("/", (ICampaignService service, CancellationToken ct) => service.GetAllAsync(ct));
campaigns.MapGet("/{id:int}", (int id, ICampaignService service, CancellationToken ct) => service.GetByIdAsync(id, ct));
campaigns.MapPost("/", async (SaveCampaignDto dto, ICampaignService service, CancellationToken ct) =>
{
    var campaign = await service.CreateAsync(dto, ct);
    return Results.Created($"/api/campaigns/{campaign.Id}", campaign);
});
// Create and update bind the same SaveCampaignDto, so an update body carries every field. A field
// left out binds to its default, e.g. IsActive true.
campaigns.MapPut("/{id:int}", (int id, SaveCampaignDto dto, ICampaignService service, CancellationToken ct) => service.UpdateAsync(id, dto, ct));
campaigns.MapDelete("/{id:int}", async (int id, ICampaignService service, CancellationToken ct) =>
{
    await service.DeleteAsync(id, ct);
    return Results.NoContent();
});

var sources = api.MapGroup("/lead-sources");
sources.MapGet("/", (ILeadSourceService service, CancellationToken ct) => service.GetAllAsync(ct));
sources.MapGet("/{id:int}", (int id, ILeadSourceService service, CancellationToken ct) => service.GetByIdAsync(id, ct));
sources.MapPost("/", async (SaveLeadSourceDto dto, ILeadSourceService service, CancellationToken ct) =>
{
    var source = await service.CreateAsync(dto, ct);
    return Results.Created($"/api/lead-sources/{source.Id}", source);
});
sources.MapPut("/{id:int}", (int id, SaveLeadSourceDto dto, ILeadSourceService service, CancellationToken ct) => service.UpdateAsync(id, dto, ct));
sources.MapDelete("/{id:int}", async (int id, ILeadSourceService service, CancellationToken ct) =>
{
    await service.DeleteAsync(id, ct);
    return Results.NoContent();
});

app.Run();

public partial class Program;
