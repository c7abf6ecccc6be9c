/*
 * Application service that checks, maps and persists lead sources through the repository and the
 * unit of work. Reads attach a per-source lead count taken from a statistics query. Creates and
 * updates check the name for uniqueness before saving. Deletion is refused while any lead still
 * references the source.
 */
using LeadGen.Application.DTOs.LeadSources;
using LeadGen.Application.Exceptions;
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Application.Interfaces.Services;
using LeadGen.Application.Mappings;
using LeadGen.Domain.Entities;

namespace LeadGen.Application.Services;

public sealed class LeadSourceService : ILeadSourceService
{
    private readonly ILeadSourceRepository _sources;
    private readonly ILeadStatistics _statistics;
    private readonly IUnitOfWork _unitOfWork;

    public LeadSourceService(
        ILeadSourceRepository sources,
        ILeadStatistics statistics,
        IUnitOfWork unitOfWork)
    {
        _sources = sources;
        _statistics = statistics;
        _unitOfWork = unitOfWork;
    }

    public async Task<IReadOnlyList<LeadSourceDto>> GetAllAsync(CancellationToken ct = default)
    {
        var items = await _sources.ListAsync(ct);
        var counts = await _statistics.CountBySourceAsync(ct);
        // Sources missing from the count map get 0 through GetValueOrDefault. Sorting by name
        // happens in memory.
        return items.OrderBy(s => s.Name).Select(s => s.ToDto(counts.GetValueOrDefault(s.Id))).ToList();
    }

    public async Task<LeadSourceDto> GetByIdAsync(int id, CancellationToken ct = default)
    {
        var source = await GetOrThrowAsync(id, ct);
        // Counts are loaded for every source, and only this id's entry is read; a missing entry
        // means 0.
        var counts = await _statistics.CountBySourceAsync(ct);
        return source.ToDto(counts.GetValueOrDefault(id));
    }

    public async Task<LeadSourceDto> CreateAsync(SaveLeadSourceDto dto, CancellationToken ct = default)
    {
        // A duplicate name throws ConflictException before anything is added, so nothing is saved.
        await EnsureUniqueNameAsync(dto.Name, excludeId: null, ct);

        var source = new LeadSource();
        source.Apply(dto);

        await _sources.AddAsync(source, ct);
        await _unitOfWork.SaveChangesAsync(ct);

        // The DTO is built after SaveChangesAsync, and its lead count defaults to 0.
        return source.ToDto();
    }

    public async Task<LeadSourceDto> UpdateAsync(int id, SaveLeadSourceDto dto, CancellationToken ct = default)
    {
        var source = await GetOrThrowAsync(id, ct);
        // excludeId lets a source keep its own name without a conflict. The lookup runs first, so
        // a missing id throws NotFoundException rather than ConflictException.
        await EnsureUniqueNameAsync(dto.Name, excludeId: id, ct);

        source.Apply(dto);
        await _unitOfWork.SaveChangesAsync(ct);
        // Rereads through GetByIdAsync so that the result includes the current lead count.
        return await GetByIdAsync(id, ct);
    }

    public async Task DeleteAsync(int id, CancellationToken ct = default)
    {
        var source = await GetOrThrowAsync(id, ct);
        var counts = await _statistics.CountBySourceAsync(ct);
        // A source referenced by one or more leads is not removed, and the message suggests
        // deactivating it instead.
        if (counts.GetValueOrDefault(id) > 0)
            throw new BusinessRuleException(
                $"Lead source '{source.Name}' is used by existing leads. Deactivate it instead of deleting.");

        _sources.Remove(source);
        await _unitOfWork.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Shared lookup that throws NotFoundException, e.g. "LeadSource with id '7' was not found."
    /// </summary>
    private async Task<LeadSource> GetOrThrowAsync(int id, CancellationToken ct)
        => await _sources.GetByIdAsync(id, ct)
           ?? throw new NotFoundException(nameof(LeadSource), id);

    private async Task EnsureUniqueNameAsync(string name, int? excludeId, CancellationToken ct)
    {
        if (await _sources.NameExistsAsync(name.Trim(), excludeId, ct))
            throw new ConflictException($"A lead source named '{name}' already exists.");
    }
}
