/*
 * Commits pending changes as one call and returns an int count.
 */
namespace LeadGen.Application.Interfaces.Persistence;

public interface IUnitOfWork
{
    Task<int> SaveChangesAsync(CancellationToken ct = default);
}
