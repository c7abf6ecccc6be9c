/*
 * Registers the application-layer services with the dependency container through one extension
 * method, which returns the same collection so that calls can be chained. The lead, campaign,
 * source, dashboard and auth services are scoped, so there is one instance for each container
 * scope.
 */
using LeadGen.Application.Interfaces.Services;
using LeadGen.Application.Scoring;
using LeadGen.Application.Services;
using Microsoft.Extensions.DependencyInjection;

namespace LeadGen.Application;

public static class DependencyInjection
{
    public static IServiceCollection AddApplication(this IServiceCollection services)
    {
        services.AddScoped<ILeadService, LeadService>();
        services.AddScoped<ILeadActivityService, LeadActivityService>();
        services.AddScoped<ICampaignService, CampaignService>();
        services.AddScoped<ILeadSourceService, LeadSourceService>();
        services.AddScoped<IDashboardService, DashboardService>();
        services.AddScoped<IAuthService, AuthService>();

        // Scoring rules are registered as singletons.
        services.AddSingleton<ILeadScoringRule, ProfileCompletenessRule>();
        // The four rules share the ILeadScoringRule interface, so a consumer that asks for
        // IEnumerable<ILeadScoringRule> receives all of them in registration order.
        services.AddSingleton<ILeadScoringRule, BusinessEmailRule>();
        services.AddSingleton<ILeadScoringRule, SeniorityRule>();
        services.AddSingleton<ILeadScoringRule, DealValueRule>();
        services.AddSingleton<ILeadScoringService, LeadScoringService>();

        return services;
    }
}
