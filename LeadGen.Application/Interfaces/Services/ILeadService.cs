/*
 * Lead use cases: paged querying, single load, creation, editing, status change, score
 * recalculation and deletion.
 */
using LeadGen.Application.Common;
using LeadGen.Application.DTOs.Leads;

namespace LeadGen.Application.Interfaces.Services;

public interface ILeadService
{
    /// <summary>
    /// Takes the same query type as the repository's paged listing.
    /// </summary>
    Task<PagedResult<LeadDto>> GetPagedAsync(LeadQuery query, CancellationToken ct = default);

    Task<LeadDto> GetByIdAsync(int id, CancellationToken ct = default);

    /// <summary>
    /// Creation and editing take different input records.
    /// </summary>
    Task<LeadDto> CreateAsync(CreateLeadDto dto, CancellationToken ct = default);

    Task<LeadDto> UpdateAsync(int id, UpdateLeadDto dto, CancellationToken ct = default);

    /// <summary>
    /// Status changes have their own input record apart from general editing.
    /// </summary>
    Task<LeadDto> ChangeStatusAsync(int id, ChangeLeadStatusDto dto, CancellationToken ct = default);

    /// <summary>
    /// Needs only the lead id and returns the lead with its score.
    /// </summary>
    Task<LeadDto> RecalculateScoreAsync(int id, CancellationToken ct = default);

    Task DeleteAsync(int id, CancellationToken ct = default);
}
