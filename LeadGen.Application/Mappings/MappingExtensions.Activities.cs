/*
 * Converts an activity entity into its DTO, passing six fields in constructor order.
 */
using LeadGen.Application.DTOs.Activities;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Mappings;

public static partial class MappingExtensions
{
    public static LeadActivityDto ToDto(this LeadActivity a) =>
        new(a.Id, a.LeadId, a.Type, a.Subject, a.Description, a.ActivityDate);
}
