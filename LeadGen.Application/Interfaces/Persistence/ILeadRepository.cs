/*
 * Lead repository that adds a detailed single-lead load, filtered paged listing, an e-mail
 * uniqueness check and a recent-leads list.
 */
using LeadGen.Application.Common;
using LeadGen.Application.DTOs.Leads;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Interfaces.Persistence;

public interface ILeadRepository : IRepository<Lead>
{
    Task<Lead?> GetDetailsAsync(int id, CancellationToken ct = default);

    Task<PagedResult<Lead>> GetPagedAsync(LeadQuery query, CancellationToken ct = default);

    /// <summary>
    /// The optional id lets one lead be left out of the uniqueness check.
    /// </summary>
    Task<bool> EmailExistsAsync(string email, int? excludeLeadId = null, CancellationToken ct = default);

    /// <summary>
    /// The count sets how many leads come back.
    /// </summary>
    Task<IReadOnlyList<Lead>> GetRecentAsync(int count, CancellationToken ct = default);
}
