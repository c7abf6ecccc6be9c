/*
 * ToDto takes the lead count from the caller, as LeadSourceService computes it separately. Apply
 * overwrites the name (trimmed), description and active flag.
 */
using LeadGen.Application.DTOs.LeadSources;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Mappings;

public static partial class MappingExtensions
{
    public static LeadSourceDto ToDto(this LeadSource s, int leadCount = 0) =>
        new(s.Id, s.Name, s.Description, s.IsActive, leadCount);

    public static void Apply(this LeadSource source, SaveLeadSourceDto dto)
    {
        source.Name = dto.Name.Trim();
        source.Description = dto.Description;
        source.IsActive = dto.IsActive;
    }
}
