/*
 * Reads a lead's activity history through the generic repository's set, newest first. Id breaks
 * ties between activities that share an ActivityDate, so the higher-Id entry lists first.
 */
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Domain.Entities;
using LeadGen.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace LeadGen.Infrastructure.Repositories;

public sealed class LeadActivityRepository(LeadGenDbContext context) : Repository<LeadActivity>(context), ILeadActivityRepository
{
    /// <summary>
    /// Returns the lead's activities, newest first.
    /// </summary>
    public async Task<IReadOnlyList<LeadActivity>> GetByLeadAsync(int leadId, CancellationToken ct = default) =>
        await Set.Where(a => a.LeadId == leadId)
            .OrderByDescending(a => a.ActivityDate).ThenByDescending(a => a.Id)
            .ToListAsync(ct);
}
