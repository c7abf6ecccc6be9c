using LeadGen.Application.DTOs.Leads;

namespace LeadGen.Application.DTOs.Dashboard;

public sealed record NameCount(string Name, int Count);

/// <summary>
/// The dashboard summary; the conversion rate is a percentage of the closed leads.
/// </summary>
public sealed record DashboardDto(
    int TotalLeads,
    int LeadsThisMonth,
    int QualifiedLeads,
    int LostLeads,
    double ConversionRate,
    decimal OpenPipelineValue,
    IReadOnlyList<NameCount> LeadsByStatus,
    IReadOnlyList<NameCount> LeadsBySource,
    IReadOnlyList<LeadDto> RecentLeads);
