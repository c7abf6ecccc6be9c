/*
 * User repository that finds a user by one login string and tells whether any user exists.
 */
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Interfaces.Persistence;

public interface IUserRepository : IRepository<User>
{
    Task<User?> FindByLoginAsync(string login, CancellationToken ct = default);

    Task<bool> AnyAsync(CancellationToken ct = default);
}
