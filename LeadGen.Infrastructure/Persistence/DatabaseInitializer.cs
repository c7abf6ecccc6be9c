/*
 * Prepares the database at startup: it first proves the configured SQL login can connect, then
 * applies pending migrations unless configuration turns them off, and seeds one admin user only
 * when no users exist. The admin's password must come from configuration, and a missing or blank
 * one stops startup with an exception.
 */
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Application.Interfaces.Security;
using LeadGen.Domain.Entities;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace LeadGen.Infrastructure.Persistence;

/// <summary>
/// Startup bootstrap: applies pending migrations and seeds the first admin account when the
/// users table is empty. The password comes from configuration so it is never hard-coded.
/// </summary>
public sealed class DatabaseInitializer(
    LeadGenDbContext context,
    IUserRepository users,
    IPasswordHasher hasher,
    IConfiguration configuration,
    ILogger<DatabaseInitializer> logger)
{
    public async Task InitializeAsync(CancellationToken ct = default)
    {
        // Runs before migration so a bad login fails here, even when the application database does
        // not exist yet.
        await VerifyServerLoginAsync(ct);

        // A missing or unparseable value counts as true, so only an explicit false skips
        // migration.
        if (!bool.TryParse(configuration["Database:MigrateOnStartup"], out var migrate) || migrate)
            await context.Database.MigrateAsync(ct);

        if (await users.AnyAsync(ct))
            return;

        var defaults = configuration.GetSection("Auth:DefaultAdmin");
        var username = defaults["Username"] ?? "admin";
        var password = defaults["Password"];
        if (string.IsNullOrWhiteSpace(password))
            throw new InvalidOperationException(
                "Auth:DefaultAdmin:Password must be configured to create the first user.");

        // Username and email are stored lowercased to match the lowercase lookup in
        // FindByLoginAsync; with no configured email, a username of 'Ops' gives 'ops@localhost'.
        await users.AddAsync(new User
        {
            Username = username.ToLowerInvariant(),
            Email = (defaults["Email"] ?? $"{username}@localhost").ToLowerInvariant(),
            FullName = defaults["FullName"] ?? "Administrator",
            Role = "Admin",
            PasswordHash = hasher.Hash(password)
        }, ct);
        await context.SaveChangesAsync(ct);
        logger.LogWarning("Created default admin user '{Username}'. Change its password before going to production.", username);
    }

    /// <summary>Fails fast when the configured SQL login cannot connect.</summary>
    private async Task VerifyServerLoginAsync(CancellationToken ct)
    {
        // Targets master with retries and pooling off, so one failed attempt throws at once and no
        // pooled connection is kept afterwards.
        var builder = new SqlConnectionStringBuilder(context.Database.GetConnectionString())
        {
            InitialCatalog = "master",
            ConnectRetryCount = 0,
            Pooling = false
        };
        await using var connection = new SqlConnection(builder.ConnectionString);
        await connection.OpenAsync(ct);
    }
}
