/*
 * Lead source operations: listing, loading one by id, creating, updating and deleting.
 */
using LeadGen.Application.DTOs.LeadSources;

namespace LeadGen.Application.Interfaces.Services;

public interface ILeadSourceService
{
    Task<IReadOnlyList<LeadSourceDto>> GetAllAsync(CancellationToken ct = default);
    Task<LeadSourceDto> GetByIdAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// Create and update share one input record; the update takes the target id as a separate
    /// argument.
    /// </summary>
    Task<LeadSourceDto> CreateAsync(SaveLeadSourceDto dto, CancellationToken ct = default);
    Task<LeadSourceDto> UpdateAsync(int id, SaveLeadSourceDto dto, CancellationToken ct = default);
    Task DeleteAsync(int id, CancellationToken ct = default);
}
