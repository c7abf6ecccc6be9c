/*
 * Lists, adds and deletes activities recorded against a lead. Listing and adding first confirm
 * that the lead exists, so an unknown lead id gives NotFoundException rather than an empty list or
 * an activity pointing at nothing. Deletion instead loads the activity and checks that it belongs
 * to the given lead. Changes are committed through the unit of work.
 */
using LeadGen.Application.DTOs.Activities;
using LeadGen.Application.Exceptions;
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Application.Interfaces.Services;
using LeadGen.Application.Mappings;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Services;

public sealed class LeadActivityService : ILeadActivityService
{
    private readonly ILeadRepository _leads;
    private readonly ILeadActivityRepository _activities;
    private readonly IUnitOfWork _unitOfWork;

    public LeadActivityService(
        ILeadRepository leads,
        ILeadActivityRepository activities,
        IUnitOfWork unitOfWork)
    {
        _leads = leads;
        _activities = activities;
        _unitOfWork = unitOfWork;
    }

    public async Task<IReadOnlyList<LeadActivityDto>> GetByLeadAsync(int leadId, CancellationToken ct = default)
    {
        await EnsureLeadExistsAsync(leadId, ct);

        var activities = await _activities.GetByLeadAsync(leadId, ct);
        return activities.Select(a => a.ToDto()).ToList();
    }

    public async Task<LeadActivityDto> AddAsync(int leadId, CreateLeadActivityDto dto, CancellationToken ct = default)
    {
        await EnsureLeadExistsAsync(leadId, ct);

        // The subject is trimmed but the description is stored as given. When no ActivityDate is
        // supplied, the current UTC time is used.
        var activity = new LeadActivity
        {
            LeadId = leadId,
            Type = dto.Type,
            Subject = dto.Subject.Trim(),
            Description = dto.Description,
            ActivityDate = dto.ActivityDate ?? DateTime.UtcNow
        };

        await _activities.AddAsync(activity, ct);
        await _unitOfWork.SaveChangesAsync(ct);

        return activity.ToDto();
    }

    public async Task DeleteAsync(int leadId, int activityId, CancellationToken ct = default)
    {
        // The lookup uses the activity id alone, so the LeadId comparison below is what ties the
        // activity to the requested lead.
        var activity = await _activities.GetByIdAsync(activityId, ct);

        // Only allow removal through the owning aggregate - prevents deleting
        // another lead's activity by guessing ids.
        if (activity is null || activity.LeadId != leadId)
        {
            // A mismatched lead raises the same not-found error as a missing activity, so the
            // response does not reveal that the id exists under another lead.
            throw new NotFoundException(nameof(LeadActivity), activityId);
        }

        _activities.Remove(activity);
        await _unitOfWork.SaveChangesAsync(ct);
    }

    private async Task EnsureLeadExistsAsync(int leadId, CancellationToken ct)
    {
        if (!await _leads.ExistsAsync(leadId, ct))
        {
            throw new NotFoundException(nameof(Lead), leadId);
        }
    }
}
