/*
 * Lists, adds and deletes the activities of a lead, always addressed through the lead's id.
 */
using LeadGen.Application.DTOs.Activities;

namespace LeadGen.Application.Interfaces.Services;

public interface ILeadActivityService
{
    Task<IReadOnlyList<LeadActivityDto>> GetByLeadAsync(int leadId, CancellationToken ct = default);

    /// <summary>
    /// The lead id comes as an argument, because the input record carries none.
    /// </summary>
    Task<LeadActivityDto> AddAsync(int leadId, CreateLeadActivityDto dto, CancellationToken ct = default);

    /// <summary>
    /// Takes both ids, naming the lead as well as the activity.
    /// </summary>
    Task DeleteAsync(int leadId, int activityId, CancellationToken ct = default);
}
