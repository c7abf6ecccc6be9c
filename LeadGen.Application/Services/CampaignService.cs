/*
 * Manages campaigns by listing, fetching, creating, updating and deleting them. Each returned DTO
 * carries the campaign's lead count from the statistics service. Writes go through the repository
 * and are committed by a SaveChangesAsync call on the unit of work. Create and update check the
 * date range before touching storage, and lookups that miss throw NotFoundException.
 */
using LeadGen.Application.DTOs.Campaigns;
using LeadGen.Application.Exceptions;
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Application.Interfaces.Services;
using LeadGen.Application.Mappings;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Services;

public sealed class CampaignService : ICampaignService
{
    private readonly IRepository<Campaign> _campaigns;
    private readonly ILeadStatistics _statistics;
    private readonly IUnitOfWork _unitOfWork;

    public CampaignService(
        IRepository<Campaign> campaigns,
        ILeadStatistics statistics,
        IUnitOfWork unitOfWork)
    {
        _campaigns = campaigns;
        _statistics = statistics;
        _unitOfWork = unitOfWork;
    }

    public async Task<IReadOnlyList<CampaignDto>> GetAllAsync(CancellationToken ct = default)
    {
        var campaigns = await _campaigns.ListAsync(ct);
        // Counts come back as a map keyed by campaign id. A campaign with no entry in the map gets
        // 0 from GetValueOrDefault.
        var counts = await _statistics.CountByCampaignAsync(ct);

        return campaigns
            .OrderByDescending(c => c.StartDate)
            .Select(c => c.ToDto(counts.GetValueOrDefault(c.Id)))
            .ToList();
    }

    public async Task<CampaignDto> GetByIdAsync(int id, CancellationToken ct = default)
    {
        var campaign = await GetOrThrowAsync(id, ct);
        // The count query takes no id, so the whole map is fetched and only this campaign's entry
        // is read.
        var counts = await _statistics.CountByCampaignAsync(ct);
        return campaign.ToDto(counts.GetValueOrDefault(id));
    }

    public async Task<CampaignDto> CreateAsync(SaveCampaignDto dto, CancellationToken ct = default)
    {
        Validate(dto);

        var campaign = new Campaign();
        campaign.Apply(dto);

        await _campaigns.AddAsync(campaign, ct);
        await _unitOfWork.SaveChangesAsync(ct);

        // A newly created campaign has no leads, so its count is set to 0 without a query.
        return campaign.ToDto(0);
    }

    public async Task<CampaignDto> UpdateAsync(int id, SaveCampaignDto dto, CancellationToken ct = default)
    {
        Validate(dto);

        var campaign = await GetOrThrowAsync(id, ct);
        campaign.Apply(dto);

        await _unitOfWork.SaveChangesAsync(ct);

        // Update re-reads through GetByIdAsync so the result carries the current lead count. This
        // loads the campaign a second time.
        return await GetByIdAsync(id, ct);
    }

    public async Task DeleteAsync(int id, CancellationToken ct = default)
    {
        var campaign = await GetOrThrowAsync(id, ct);
        _campaigns.Remove(campaign);
        await _unitOfWork.SaveChangesAsync(ct);
    }

    private async Task<Campaign> GetOrThrowAsync(int id, CancellationToken ct)
    {
        return await _campaigns.GetByIdAsync(id, ct)
            ?? throw new NotFoundException(nameof(Campaign), id);
    }

    private static void Validate(SaveCampaignDto dto)
    {
        // The end date is optional, so a null end passes. Equal dates also pass, since only end <
        // start fails: start day 10 with end day 10 is allowed, while end day 9 throws.
        if (dto.EndDate is { } end && end < dto.StartDate)
        {
            throw new BusinessRuleException("Campaign end date cannot be before its start date.");
        }
    }
}
