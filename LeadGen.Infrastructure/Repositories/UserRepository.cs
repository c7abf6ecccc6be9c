/*
 * Looks up users by a login that may be either a username or an email, and reports whether any
 * user exists.
 */
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Domain.Entities;
using LeadGen.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace LeadGen.Infrastructure.Repositories;

public class UserRepository(LeadGenDbContext context) : Repository<User>(context), IUserRepository
{
    public Task<User?> FindByLoginAsync(string login, CancellationToken ct = default)
    {
        // Lowercasing matches the lowercase values the initializer stores, so 'Admin' finds
        // 'admin'; a null login throws here.
        var normalized = login.ToLowerInvariant();
        return Set.FirstOrDefaultAsync(u => u.Username == normalized || u.Email == normalized, ct);
    }

    public Task<bool> AnyAsync(CancellationToken ct = default) => Set.AnyAsync(ct);
}
