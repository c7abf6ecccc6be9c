/*
 * Repository for activities that adds a lookup of every activity belonging to one lead.
 */
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Interfaces.Persistence;

public interface ILeadActivityRepository : IRepository<LeadActivity>
{
    Task<IReadOnlyList<LeadActivity>> GetByLeadAsync(int leadId, CancellationToken ct = default);
}
