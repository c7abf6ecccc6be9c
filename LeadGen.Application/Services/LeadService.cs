/*
 * Handles lead paging, detail fetches, creation, updates, status changes, rescoring and deletion.
 * Create and update validate the DTO against other leads' emails, the lead source and the
 * campaign. They then apply the DTO, recompute the score with the scoring service, save through
 * the unit of work and return a freshly loaded detail DTO. Single-lead reads use the repository's
 * details load, while delete uses the plain id lookup.
 */
using LeadGen.Application.Common;
using LeadGen.Application.DTOs.Leads;
using LeadGen.Application.Exceptions;
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Application.Interfaces.Services;
using LeadGen.Application.Mappings;
using LeadGen.Application.Scoring;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Services;

public sealed class LeadService : ILeadService
{
    private readonly ILeadRepository _leads;
    private readonly ILeadSourceRepository _sources;
    private readonly IRepository<Campaign> _campaigns;
    private readonly ILeadScoringService _scoring;
    private readonly IUnitOfWork _unitOfWork;

    public LeadService(
        ILeadRepository leads,
        ILeadSourceRepository sources,
        IRepository<Campaign> campaigns,
        ILeadScoringService scoring,
        IUnitOfWork unitOfWork)
    {
        _leads = leads;
        _sources = sources;
        _campaigns = campaigns;
        _scoring = scoring;
        _unitOfWork = unitOfWork;
    }

    public async Task<PagedResult<LeadDto>> GetPagedAsync(LeadQuery query, CancellationToken ct = default)
    {
        var page = await _leads.GetPagedAsync(query, ct);
        return page.Map(l => l.ToDto());
    }

    public async Task<LeadDto> GetByIdAsync(int id, CancellationToken ct = default)
    {
        var lead = await GetLeadOrThrowAsync(id, ct);
        return lead.ToDto();
    }

    public async Task<LeadDto> CreateAsync(CreateLeadDto dto, CancellationToken ct = default)
    {
        // A null id means no lead is excluded from the email check, and inactive sources are
        // refused.
        await ValidateAsync(dto, existingLeadId: null, ct);

        var lead = new Lead();
        lead.Apply(dto);
        // The score is set before AddAsync, so the first save already stores it.
        lead.SetScore(_scoring.Calculate(lead));

        await _leads.AddAsync(lead, ct);
        await _unitOfWork.SaveChangesAsync(ct);

        // Reload through the detail projection so navigation properties are populated.
        return await GetByIdAsync(lead.Id, ct);
    }

    public async Task<LeadDto> UpdateAsync(int id, UpdateLeadDto dto, CancellationToken ct = default)
    {
        // The lead is loaded first, so an unknown id fails with NotFoundException before
        // validation can raise a conflict or a rule error.
        var lead = await GetLeadOrThrowAsync(id, ct);

        // Passing the id excludes this lead from the email check and skips the inactive-source
        // rule.
        await ValidateAsync(dto, existingLeadId: id, ct);

        lead.Apply(dto);
        // Re-score so the displayed score always reflects the current lead state.
        lead.SetScore(_scoring.Calculate(lead));

        await _unitOfWork.SaveChangesAsync(ct);
        return await GetByIdAsync(id, ct);
    }

    public async Task<LeadDto> ChangeStatusAsync(int id, ChangeLeadStatusDto dto, CancellationToken ct = default)
    {
        var lead = await GetLeadOrThrowAsync(id, ct);

        // This method does not call the scoring service, so the score stays as last calculated.
        lead.ChangeStatus(dto.Status, dto.Reason);

        await _unitOfWork.SaveChangesAsync(ct);
        // The loaded entity is mapped directly with no reload, unlike in create and update.
        return lead.ToDto();
    }

    public async Task<LeadDto> RecalculateScoreAsync(int id, CancellationToken ct = default)
    {
        var lead = await GetLeadOrThrowAsync(id, ct);
        lead.SetScore(_scoring.Calculate(lead));

        await _unitOfWork.SaveChangesAsync(ct);
        return lead.ToDto();
    }

    public async Task DeleteAsync(int id, CancellationToken ct = default)
    {
        var lead = await _leads.GetByIdAsync(id, ct)
            ?? throw new NotFoundException(nameof(Lead), id);

        _leads.Remove(lead);
        await _unitOfWork.SaveChangesAsync(ct);
    }

    private async Task<Lead> GetLeadOrThrowAsync(int id, CancellationToken ct)
    {
        return await _leads.GetDetailsAsync(id, ct)
            ?? throw new NotFoundException(nameof(Lead), id);
    }

    private async Task ValidateAsync(SaveLeadDto dto, int? existingLeadId, CancellationToken ct)
    {
        // The email is trimmed for the uniqueness check, but the error message shows it as sent.
        if (await _leads.EmailExistsAsync(dto.Email.Trim(), existingLeadId, ct))
        {
            throw new ConflictException($"A lead with email '{dto.Email}' already exists.");
        }

        // A source id that matches nothing fails as a business rule rather than as not-found.
        var source = await _sources.GetByIdAsync(dto.LeadSourceId, ct)
            ?? throw new BusinessRuleException($"Lead source {dto.LeadSourceId} does not exist.");

        // Inactive sources are refused only on create, when existingLeadId is null. On update, any
        // existing source passes, active or not.
        if (!source.IsActive && existingLeadId is null)
        {
            throw new BusinessRuleException($"Lead source '{source.Name}' is inactive.");
        }

        // The campaign is optional, and only a non-null id is checked for existence.
        if (dto.CampaignId is { } campaignId
            && !await _campaigns.ExistsAsync(campaignId, ct))
        {
            throw new BusinessRuleException($"Campaign {campaignId} does not exist.");
        }
    }
}
