/*
 * Checks lead-source names for duplicates before the unique index would refuse them. excludeId
 * leaves one source out of the check; null leaves none out.
 */
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Domain.Entities;
using LeadGen.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace LeadGen.Infrastructure.Repositories;

public sealed class LeadSourceRepository(LeadGenDbContext context) : Repository<LeadSource>(context), ILeadSourceRepository
{
    public Task<bool> NameExistsAsync(string name, int? excludeId = null, CancellationToken ct = default) =>
        Set.AnyAsync(s => s.Name == name && s.Id != excludeId, ct);
}
