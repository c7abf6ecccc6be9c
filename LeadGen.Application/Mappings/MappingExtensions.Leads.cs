/*
 * Converts between lead entities and DTOs. ToDto flattens a lead and the names of its source and
 * campaign. Apply writes the editable fields of a save DTO onto an entity and normalizes text on
 * the way.
 */
using LeadGen.Application.DTOs.Leads;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Mappings;

public static partial class MappingExtensions
{
    /// <summary>
    /// LeadSourceName and CampaignName stay null when that navigation property is null.
    /// </summary>
    public static LeadDto ToDto(this Lead lead) => new()
    {
        Id = lead.Id,
        FirstName = lead.FirstName,
        LastName = lead.LastName,
        FullName = lead.FullName,
        Email = lead.Email,
        Phone = lead.Phone,
        Company = lead.Company,
        JobTitle = lead.JobTitle,
        Country = lead.Country,
        Notes = lead.Notes,
        AssignedTo = lead.AssignedTo,
        EstimatedValue = lead.EstimatedValue,
        Status = lead.Status,
        Score = lead.Score,
        LeadSourceId = lead.LeadSourceId,
        LeadSourceName = lead.LeadSource?.Name,
        CampaignId = lead.CampaignId,
        CampaignName = lead.Campaign?.Name,
        CreatedAt = lead.CreatedAt,
        UpdatedAt = lead.UpdatedAt
    };

    /// <summary>
    /// Id, Status, Score and the timestamps are left as they were.
    /// </summary>
    public static void Apply(this Lead lead, SaveLeadDto dto)
    {
        lead.FirstName = dto.FirstName.Trim();
        lead.LastName = dto.LastName.Trim();
        lead.Email = dto.Email.Trim().ToLowerInvariant();
        // Optional fields use ?., so null stays null, while a whitespace-only value becomes an
        // empty string.
        lead.Phone = dto.Phone?.Trim();
        lead.Company = dto.Company?.Trim();
        lead.JobTitle = dto.JobTitle?.Trim();
        lead.Country = dto.Country?.Trim();
        // Notes keep their whitespace, unlike the other text fields.
        lead.Notes = dto.Notes;
        lead.AssignedTo = dto.AssignedTo?.Trim();
        lead.EstimatedValue = dto.EstimatedValue;
        lead.LeadSourceId = dto.LeadSourceId;
        lead.CampaignId = dto.CampaignId;
    }
}
