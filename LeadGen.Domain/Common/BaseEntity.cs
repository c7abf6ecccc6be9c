namespace LeadGen.Domain.Common;

/// <summary>
/// Base of every stored entity: an integer key and the audit timestamps the database context
/// stamps when saving.
/// </summary>
public abstract class BaseEntity
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// Null until the row is first updated.
    /// </summary>
    public DateTime? UpdatedAt { get; set; }
}
