/*
 * Generic read access to entities derived from BaseEntity, each addressed by an int id.
 */
using LeadGen.Domain.Common;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Interfaces.Persistence;

public interface IReadRepository<T> where T : BaseEntity
{
    /// <summary>
    /// Returns null when no entity has the id.
    /// </summary>
    Task<T?> GetByIdAsync(int id, CancellationToken ct = default);
    Task<IReadOnlyList<T>> ListAsync(CancellationToken ct = default);
    Task<bool> ExistsAsync(int id, CancellationToken ct = default);
}
