/*
 * Computes lead counts and pipeline totals as database-side aggregate queries over the context's
 * Leads set, with each method independent and read-only.
 */
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Domain.Entities;
using LeadGen.Domain.Enums;
using LeadGen.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace LeadGen.Infrastructure.Repositories;

public class LeadStatistics : ILeadStatistics
{
    private LeadGenDbContext _context;
    public LeadStatistics(LeadGenDbContext context)
    {
        _context = context;
    }

    /// <summary>
    /// The createdSince bound is inclusive, and without it every lead is counted.
    /// </summary>
    public Task<int> CountAsync(DateTime? createdSince = null, CancellationToken ct = default) =>
        createdSince.HasValue
            ? _context.Leads.CountAsync(l => l.CreatedAt >= createdSince, ct)
            : _context.Leads.CountAsync(ct);

    /// <summary>
    /// Statuses that have no leads do not appear as keys, so callers must treat a missing key as
    /// zero.
    /// </summary>
    public async Task<IReadOnlyDictionary<LeadStatus, int>> CountByStatusAsync(CancellationToken ct = default) =>
        await _context.Leads.GroupBy(l => l.Status)
            .Select(g => new { g.Key, Count = g.Count() })
            .ToDictionaryAsync(x => x.Key, x => x.Count, ct);

    public async Task<IReadOnlyDictionary<int, int>> CountBySourceAsync(CancellationToken ct = default) =>
        await _context.Leads.GroupBy(l => l.LeadSourceId)
            .Select(g => new { g.Key, Count = g.Count() })
            .ToDictionaryAsync(x => x.Key, x => x.Count, ct);

    /// <summary>
    /// Leads without a campaign are filtered out first, so no null key can reach the dictionary.
    /// </summary>
    public async Task<IReadOnlyDictionary<int, int>> CountByCampaignAsync(CancellationToken ct = default) =>
        await _context.Leads.Where(l => l.CampaignId != null)
            .GroupBy(l => l.CampaignId!.Value)
            .Select(g => new { g.Key, Count = g.Count() })
            .ToDictionaryAsync(x => x.Key, x => x.Count, ct);

    /// <summary>
    /// Won and Lost count as closed, and every other status is open. The ?? 0m turns a null sum
    /// into zero; for example, open leads worth 100 and null plus a Won lead of 50 give 100.
    /// </summary>
    public async Task<decimal> GetOpenPipelineValueAsync(CancellationToken ct = default) =>
        await _context.Leads
            .Where(l => l.Status != LeadStatus.Won && l.Status != LeadStatus.Lost)
            .SumAsync(l => l.EstimatedValue, ct) ?? 0m;
}
