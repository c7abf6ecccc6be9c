/*
 * Lead source repository with a name uniqueness check on top of generic persistence.
 */
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Interfaces.Persistence;

public interface ILeadSourceRepository : IRepository<LeadSource>
{
    /// <summary>
    /// The optional id leaves one source out of the check.
    /// </summary>
    Task<bool> NameExistsAsync(string name, int? excludeId = null, CancellationToken ct = default);
}
