/*
 * Authenticates users by login and password, and looks users up by id. Both operations return DTOs
 * rather than entities. A successful login stamps the last-login time and saves it through the
 * unit of work before the DTO is built.
 */
using LeadGen.Application.DTOs.Auth;
using LeadGen.Application.Exceptions;
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Application.Interfaces.Security;
using LeadGen.Application.Interfaces.Services;
using LeadGen.Application.Mappings;

namespace LeadGen.Application.Services;

public sealed class AuthService : IAuthService
{
    private readonly IUserRepository _users;
    private readonly IPasswordHasher _hasher;
    private readonly IUnitOfWork _unitOfWork;

    public AuthService(IUserRepository users, IPasswordHasher hasher, IUnitOfWork unitOfWork)
    {
        _users = users;
        _hasher = hasher;
        _unitOfWork = unitOfWork;
    }

    public async Task<UserDto> LoginAsync(LoginDto dto, CancellationToken ct = default)
    {
        // Only the login is trimmed. The password reaches the hasher exactly as entered.
        var user = await _users.FindByLoginAsync(dto.Login.Trim(), ct);

        if (user is null || !user.IsActive || !_hasher.Verify(dto.Password, user.PasswordHash))
        {
            // Deliberately vague – never reveal whether the login or the password was wrong.
            throw new UnauthorizedException("Invalid username or password.");
        }

        // The UTC timestamp is written only after all three checks pass, so a failed attempt
        // changes nothing.
        user.LastLoginAt = DateTime.UtcNow;
        await _unitOfWork.SaveChangesAsync(ct);

        return user.ToDto();
    }

    public async Task<UserDto> GetByIdAsync(int id, CancellationToken ct = default)
    {
        // A missing user raises NotFoundException with the User entity name and the id, instead of
        // returning null.
        return (await _users.GetByIdAsync(id, ct))?.ToDto()
            ?? throw new NotFoundException(nameof(Domain.Entities.User), id);
    }
}
