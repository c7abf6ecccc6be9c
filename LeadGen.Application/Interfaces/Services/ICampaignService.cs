/*
 * Campaign operations: listing, loading one by id, creating, updating and deleting.
 */
using LeadGen.Application.DTOs.Campaigns;

namespace LeadGen.Application.Interfaces.Services;

public interface ICampaignService
{
    Task<IReadOnlyList<CampaignDto>> GetAllAsync(CancellationToken ct = default);
    Task<CampaignDto> GetByIdAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// Create and update share one input record; the update takes the target id as a separate
    /// argument.
    /// </summary>
    Task<CampaignDto> CreateAsync(SaveCampaignDto dto, CancellationToken ct = default);
    Task<CampaignDto> UpdateAsync(int id, SaveCampaignDto dto, CancellationToken ct = default);
    /// <summary>
    /// Returns no value, unlike the other operations.
    /// </summary>
    Task DeleteAsync(int id, CancellationToken ct = default);
}
