/*
 * Wraps one page of items with its page number, size and total count, and derives the page count
 * from them.
 */
namespace LeadGen.Application.Common;

/// <summary>
/// Generic paged result.
/// </summary>
public sealed record PagedResult<T>(IReadOnlyList<T> Items, int Page, int PageSize, int TotalCount)
{
    /// <summary>
    /// Rounds up and guards against division by zero: 45 items at 20 per page gives 3 pages, and a
    /// page size of 0 gives 0.
    /// </summary>
    public int TotalPages => PageSize == 0 ? 0 : (int)Math.Ceiling(TotalCount / (double)PageSize);

    /// <summary>
    /// Projects each item eagerly into a new list and keeps the same paging numbers.
    /// </summary>
    public PagedResult<TOut> Map<TOut>(Func<T, TOut> selector) =>
        new(Items.Select(selector).ToList(), Page, PageSize, TotalCount);
}
