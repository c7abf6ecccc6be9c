/*
 * Builds the dashboard summary from several statistics queries, the lead source list and the five
 * most recent leads. Each query is awaited before the next one starts. The raw counts are then
 * shaped into totals, a conversion rate and name/count lists for display.
 */
using LeadGen.Application.DTOs.Dashboard;
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Application.Interfaces.Services;
using LeadGen.Application.Mappings;
using LeadGen.Domain.Enums;

namespace LeadGen.Application.Services;

public sealed class DashboardService : IDashboardService
{
    private readonly ILeadStatistics _statistics;
    private readonly ILeadRepository _leads;
    private readonly ILeadSourceRepository _sources;

    public DashboardService(
        ILeadStatistics statistics,
        ILeadRepository leads,
        ILeadSourceRepository sources)
    {
        _statistics = statistics;
        _leads = leads;
        _sources = sources;
    }

    public async Task<DashboardDto> GetSummaryAsync(CancellationToken ct = default)
    {
        var now = DateTime.UtcNow;
        // Midnight UTC on the first day of the current month. It is passed to the count query for
        // the month figure, while null is passed for the overall total.
        var monthStart = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);

        var totalLeads = await _statistics.CountAsync(null, ct);
        var leadsThisMonth = await _statistics.CountAsync(monthStart, ct);
        var byStatus = await _statistics.CountByStatusAsync(ct);
        var bySource = await _statistics.CountBySourceAsync(ct);
        var pipelineValue = await _statistics.GetOpenPipelineValueAsync(ct);

        // Every source in this list appears in the result, with 0 when it has no entry in
        // bySource, ordered by count with the largest first.
        var sources = await _sources.ListAsync(ct);
        var recent = await _leads.GetRecentAsync(5, ct);

        int qualified = byStatus.GetValueOrDefault(LeadStatus.Qualified);
        int lost = byStatus.GetValueOrDefault(LeadStatus.Lost);
        // Only qualified and lost leads count as closed. Leads in any other status are left out of
        // the conversion rate.
        int closed = qualified + lost;

        // The conversion rate is the qualified share of closed leads as a percentage to one
        // decimal place. For example, 3 qualified and 4 lost gives 300/7 = 42.857…, which rounds
        // to 42.9. With no closed leads the rate is 0, which avoids dividing by zero.
        return new DashboardDto(
            totalLeads,
            leadsThisMonth,
            qualified,
            lost,
            closed == 0 ? 0 : Math.Round(qualified * 100.0 / closed, 1),
            pipelineValue,
            // Always list all statuses, even empty ones, so charts stay stable
            Enum.GetValues<LeadStatus>()
                .Select(s => new NameCount(s.ToString(), byStatus.GetValueOrDefault(s)))
                .ToList(),
            sources
                .Select(s => new NameCount(s.Name, bySource.GetValueOrDefault(s.Id)))
                .OrderByDescending(x => x.Count)
                .ToList(),
            recent.Select(l => l.ToDto()).ToList());
    }
}
