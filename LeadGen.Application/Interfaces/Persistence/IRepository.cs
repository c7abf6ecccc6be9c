/*
 * Adds writes to the generic read repository; the shown writes return nothing, and saving is
 * exposed separately by IUnitOfWork.
 */
using LeadGen.Domain.Common;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Interfaces.Persistence;

public interface IRepository<T> : IReadRepository<T> where T : BaseEntity
{
    Task AddAsync(T entity, CancellationToken ct = default);
    void Update(T entity);
    void Remove(T entity);
}
