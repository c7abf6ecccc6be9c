/*
 * Read-only aggregates over leads: totals, counts grouped by status, source and campaign, and a
 * summed open pipeline value.
 */
using LeadGen.Domain.Enums;

namespace LeadGen.Application.Interfaces.Persistence;

public interface ILeadStatistics
{
    /// <summary>
    /// With no date given, the count carries no creation cutoff.
    /// </summary>
    Task<int> CountAsync(DateTime? createdSince = null, CancellationToken ct = default);

    Task<IReadOnlyDictionary<LeadStatus, int>> CountByStatusAsync(CancellationToken ct = default);

    /// <summary>
    /// Maps int keys to lead counts; CountByCampaignAsync returns the same shape.
    /// </summary>
    Task<IReadOnlyDictionary<int, int>> CountBySourceAsync(CancellationToken ct = default);

    Task<IReadOnlyDictionary<int, int>> CountByCampaignAsync(CancellationToken ct = default);

    Task<decimal> GetOpenPipelineValueAsync(CancellationToken ct = default);
}
