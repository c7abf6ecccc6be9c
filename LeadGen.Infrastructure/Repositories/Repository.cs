/*
 * Generic data access shared by the entity repositories. Reads query the context's set for T.
 * AddAsync, Update and Remove only stage changes in the scoped context, and those changes reach
 * the database when the unit of work saves.
 */
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Domain.Common;
using LeadGen.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace LeadGen.Infrastructure.Repositories;

/// <summary>
/// Generic repository over one entity set; changes are saved by the unit of work.
/// </summary>
public class Repository<T>(LeadGenDbContext context) : IRepository<T> where T : BaseEntity
{
    protected DbSet<T> Set { get; } = context.Set<T>();

    /// <summary>
    /// Returns null when no row has the id.
    /// </summary>
    public Task<T?> GetByIdAsync(int id, CancellationToken ct = default) =>
        Set.FirstOrDefaultAsync(e => e.Id == id, ct);

    public async Task<IReadOnlyList<T>> ListAsync(CancellationToken ct = default) => await Set.ToListAsync(ct);

    public Task<bool> ExistsAsync(int id, CancellationToken ct = default) => Set.AnyAsync(e => e.Id == id, ct);

    public async Task AddAsync(T entity, CancellationToken ct = default) => await Set.AddAsync(entity, ct);

    public void Update(T entity) => Set.Update(entity);

    public void Remove(T entity) => Set.Remove(entity);
}
