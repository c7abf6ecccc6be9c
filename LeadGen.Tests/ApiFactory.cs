using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using LeadGen.Application.DTOs.Leads;
using LeadGen.Application.DTOs.LeadSources;
using LeadGen.Infrastructure.Persistence;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;

namespace LeadGen.Tests;

/// <summary>
/// Runs the real program on the PostgreSQL stand-in (started by stubs/start), on a database of the
/// tests' own. The parameterless form is the shared fixture: it drops its database first, so
/// start-up seeds the admin afresh.
/// </summary>
public sealed class ApiFactory : WebApplicationFactory<Program>
{
    public const string TestDatabase = "leadgen_tests";
    public const string AdminPassword = "Admin#Tests1";

    private readonly string _database;
    private readonly string _adminPassword;

    public ApiFactory() : this(TestDatabase, AdminPassword) => DropDatabase(TestDatabase);

    internal ApiFactory(string database, string adminPassword)
    {
        _database = database;
        _adminPassword = adminPassword;
    }

    public static string ConnectionString(string database) =>
        $"Server=127.0.0.1;Database={database};User ID=leadgen;" +
        $"Password={Environment.GetEnvironmentVariable("LEADGEN_DB_PASSWORD") ?? "leadgen"};Trust Server Certificate=true";

    public static LeadGenDbContext Context(string database)
    {
        // Npgsql reads this switch once, so it is set here too, before a test's first connection.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        return new LeadGenDbContext(new DbContextOptionsBuilder<LeadGenDbContext>()
            .UseNpgsql(ConnectionString(database)).Options);
    }

    public static void DropDatabase(string database)
    {
        using var context = Context(database);
        context.Database.EnsureDeleted();
    }

    // Program reads these before it builds, so they are host settings.
    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("Database:Provider", "PostgreSql");
        builder.UseSetting("ConnectionStrings:LeadGen", ConnectionString(_database));
        builder.UseSetting("Auth:DefaultAdmin:Password", _adminPassword);
    }
}

[CollectionDefinition("api")]
public sealed class ApiCollection : ICollectionFixture<ApiFactory>;

/// <summary>
/// JSON requests to the program, read back as the application's DTOs.
/// </summary>
public sealed class Api(HttpClient client)
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() }
    };

    public Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, object? body = null) =>
        client.SendAsync(new HttpRequestMessage(method, url)
        {
            Content = body is null ? null : JsonContent.Create(body, body.GetType(), options: Json)
        });

    public async Task<int> StatusAsync(HttpMethod method, string url, object? body = null) =>
        (int)(await SendAsync(method, url, body)).StatusCode;

    public async Task<T> SendAsync<T>(HttpMethod method, string url, object? body = null)
    {
        var response = await SendAsync(method, url, body);
        Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
        return (await response.Content.ReadFromJsonAsync<T>(Json))!;
    }

    public Task<T> GetAsync<T>(string url) => SendAsync<T>(HttpMethod.Get, url);

    public Task<LeadSourceDto> CreateSourceAsync(string name, bool isActive = true) =>
        SendAsync<LeadSourceDto>(HttpMethod.Post, "/api/lead-sources", new SaveLeadSourceDto(name, null, isActive));

    public Task<LeadDto> CreateLeadAsync(CreateLeadDto lead) => SendAsync<LeadDto>(HttpMethod.Post, "/api/leads", lead);

    public static CreateLeadDto NewLead(string email, int sourceId) =>
        new() { FirstName = "Ada", LastName = "Lovelace", Email = email, LeadSourceId = sourceId };
}
