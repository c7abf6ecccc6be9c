/*
 * Maps the domain entities to tables and, as the unit of work, saves in one call what the
 * repositories staged. The repositories share this scoped context, so their adds, updates and
 * removals wait in its change tracker until SaveChangesAsync runs. That override stamps the audit
 * times, then hands off to EF Core. OnModelCreating holds the column lengths, precisions, unique
 * indexes and delete rules that the initial migration reproduces.
 */
using LeadGen.Application.Interfaces.Persistence;
using LeadGen.Domain.Common;
using LeadGen.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace LeadGen.Infrastructure.Persistence;

/// <summary>
/// The database context, and the unit of work that commits the repositories' changes together.
/// </summary>
public sealed class LeadGenDbContext(DbContextOptions<LeadGenDbContext> options) : DbContext(options), IUnitOfWork
{
    public DbSet<Lead> Leads => Set<Lead>();
    public DbSet<LeadSource> LeadSources => Set<LeadSource>();
    public DbSet<Campaign> Campaigns => Set<Campaign>();
    public DbSet<LeadActivity> LeadActivities => Set<LeadActivity>();
    public DbSet<User> Users => Set<User>();

    /// <summary>
    /// Stamps CreatedAt on added rows and UpdatedAt on modified rows before saving.
    /// </summary>
    public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
    {
        // One timestamp serves the whole save, so rows added together share the same CreatedAt.
        // The single-argument SaveChangesAsync calls this overload, so saves made through either
        // overload are stamped.
        var now = DateTime.UtcNow;
        // Only BaseEntity entries are stamped; deleted and unchanged entries are left alone.
        foreach (var entry in ChangeTracker.Entries<BaseEntity>())
        {
            // Added rows get only CreatedAt, so UpdatedAt stays null on insert. Modified rows get
            // only UpdatedAt.
            if (entry.State == EntityState.Added)
                entry.Entity.CreatedAt = now;
            else if (entry.State == EntityState.Modified)
                entry.Entity.UpdatedAt = now;
        }

        return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Lead>(lead =>
        {
            lead.Property(l => l.FirstName).HasMaxLength(100);
            lead.Property(l => l.LastName).HasMaxLength(100);
            lead.Property(l => l.Email).HasMaxLength(256);
            lead.Property(l => l.Phone).HasMaxLength(50);
            lead.Property(l => l.Company).HasMaxLength(200);
            lead.Property(l => l.JobTitle).HasMaxLength(100);
            lead.Property(l => l.Country).HasMaxLength(100);
            lead.Property(l => l.Notes).HasMaxLength(4000);
            lead.Property(l => l.AssignedTo).HasMaxLength(100);
            lead.Property(l => l.EstimatedValue).HasPrecision(18, 2);
            // Unique: the database itself refuses a second lead with an email already stored.
            lead.HasIndex(l => l.Email).IsUnique();
            // A source in use cannot be deleted; deleting a campaign leaves its leads without one.
            lead.HasOne(l => l.LeadSource).WithMany().HasForeignKey(l => l.LeadSourceId).OnDelete(DeleteBehavior.Restrict);
            lead.HasOne(l => l.Campaign).WithMany().HasForeignKey(l => l.CampaignId).OnDelete(DeleteBehavior.SetNull);
            // Activities have no navigation back to the lead. Deleting a lead deletes its
            // activities with it.
            lead.HasMany(l => l.Activities).WithOne().HasForeignKey(a => a.LeadId).OnDelete(DeleteBehavior.Cascade);
        });

        modelBuilder.Entity<LeadSource>(source =>
        {
            source.Property(s => s.Name).HasMaxLength(100);
            source.Property(s => s.Description).HasMaxLength(500);
            // This unique index backs NameExistsAsync: a duplicate name that gets past that check
            // still fails on save.
            source.HasIndex(s => s.Name).IsUnique();
        });

        modelBuilder.Entity<Campaign>(campaign =>
        {
            campaign.Property(c => c.Name).HasMaxLength(200);
            campaign.Property(c => c.Description).HasMaxLength(1000);
            campaign.Property(c => c.Budget).HasPrecision(18, 2);
        });

        modelBuilder.Entity<LeadActivity>(activity =>
        {
            activity.Property(a => a.Subject).HasMaxLength(200);
            activity.Property(a => a.Description).HasMaxLength(4000);
        });

        modelBuilder.Entity<User>(user =>
        {
            user.Property(u => u.Username).HasMaxLength(100);
            user.Property(u => u.Email).HasMaxLength(256);
            user.Property(u => u.FullName).HasMaxLength(200);
            user.Property(u => u.Role).HasMaxLength(50);
            user.Property(u => u.PasswordHash).HasMaxLength(200);
            // Username and Email are each unique across users.
            user.HasIndex(u => u.Username).IsUnique();
            user.HasIndex(u => u.Email).IsUnique();
        });
    }
}
