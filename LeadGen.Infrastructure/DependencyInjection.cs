using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Application.Interfaces.Security;
using LeadGen.Infrastructure.Persistence;
using LeadGen.Infrastructure.Repositories;
using LeadGen.Infrastructure.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace LeadGen.Infrastructure;

/// <summary>
/// Registers the database context, the repositories, the password hasher and the start-up
/// initializer. The context is the scope's unit of work.
/// </summary>
public static class DependencyInjection
{
    public static IServiceCollection AddInfrastructure(this IServiceCollection services, IConfiguration configuration)
    {
        var connectionString = configuration.GetConnectionString("LeadGen");
        // PostgreSQL stands in for SQL Server on machines that have none; it stores DateTimes of
        // any kind as SQL Server's datetime2 does.
        var postgreSql = string.Equals(configuration["Database:Provider"], "PostgreSql", StringComparison.OrdinalIgnoreCase);
        if (postgreSql)
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        services.AddDbContext<LeadGenDbContext>(options =>
        {
            if (postgreSql)
                options.UseNpgsql(connectionString);
            else
                options.UseSqlServer(connectionString);
        });

        services.AddScoped<IUnitOfWork>(sp => sp.GetRequiredService<LeadGenDbContext>());
        services.AddScoped(typeof(IRepository<>), typeof(Repository<>));
        services.AddScoped<ILeadRepository, LeadRepository>();
        services.AddScoped<ILeadSourceRepository, LeadSourceRepository>();
        services.AddScoped<ILeadActivityRepository, LeadActivityRepository>();
        services.AddScoped<IUserRepository, UserRepository>();
        services.AddScoped<ILeadStatistics, LeadStatistics>();
        services.AddSingleton<IPasswordHasher, PasswordHasher>();
        services.AddScoped<DatabaseInitializer>();

        return services;
    }
}
