/*
 * ToDto builds the campaign read DTO, with a lead count that the caller supplies (0 by default).
 * Apply overwrites an existing entity from a save DTO.
 */
using LeadGen.Application.DTOs.Campaigns;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Mappings;

public static partial class MappingExtensions
{
    public static CampaignDto ToDto(this Campaign c, int leadCount = 0) =>
        new(c.Id, c.Name, c.Description, c.StartDate, c.EndDate, c.Budget, c.IsActive, leadCount);

    public static void Apply(this Campaign campaign, SaveCampaignDto dto)
    {
        // Only the name is trimmed; description and the other values are stored as given.
        campaign.Name = dto.Name.Trim();
        campaign.Description = dto.Description;
        campaign.StartDate = dto.StartDate;
        campaign.EndDate = dto.EndDate;
        campaign.Budget = dto.Budget;
        campaign.IsActive = dto.IsActive;
    }
}
