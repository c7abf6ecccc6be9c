/*
 * Signs a user in from login input and loads a user by id, both returning user details.
 */
using LeadGen.Application.DTOs.Auth;

namespace LeadGen.Application.Interfaces.Services;

public interface IAuthService
{
    Task<UserDto> LoginAsync(LoginDto dto, CancellationToken ct = default);

    Task<UserDto> GetByIdAsync(int id, CancellationToken ct = default);
}
