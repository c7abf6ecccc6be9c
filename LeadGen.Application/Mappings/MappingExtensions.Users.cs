/*
 * Projects a user into a UserDto holding id, username, full name, email and role.
 */
using LeadGen.Application.DTOs.Auth;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Mappings;

public static partial class MappingExtensions
{
    public static UserDto ToDto(this User u) => new(u.Id, u.Username, u.FullName, u.Email, u.Role);
}
