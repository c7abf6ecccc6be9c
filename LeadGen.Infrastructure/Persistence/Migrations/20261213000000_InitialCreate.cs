/*
 * Builds the whole schema in dependency order. The three tables with no foreign keys come first,
 * then Leads, which references Campaigns and LeadSources, then LeadActivities, which references
 * Leads, and finally the indexes. Down drops the same tables in reverse order, so no table is
 * dropped while another still references it. Every table gets the same database-generated integer
 * key from the Identity helper. Column lengths, precisions, delete rules and unique indexes match
 * those configured in the database context, so the model and the schema agree.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace LeadGen.Infrastructure.Persistence.Migrations;

/// <summary>
/// Creates the schema. Store types are left to the provider and each key carries both providers'
/// identity annotation, so this one migration serves SQL Server and the PostgreSQL stand-in.
/// </summary>
[DbContext(typeof(LeadGenDbContext))]
[Migration("20261213000000_InitialCreate")]
public sealed class InitialCreate : Migration
{
    /// <summary>
    /// Columns carry no store type, so each provider picks its own. For example, a string of
    /// maxLength 200 becomes nvarchar(200) on SQL Server and character varying(200) on PostgreSQL.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Campaigns, LeadSources and Users reference no other table, so they are created first.
        migrationBuilder.CreateTable(
            name: "Campaigns",
            columns: table => new
            {
                Id = Identity(table),
                Name = table.Column<string>(maxLength: 200, nullable: false),
                Description = table.Column<string>(maxLength: 1000, nullable: true),
                StartDate = table.Column<DateTime>(nullable: false),
                EndDate = table.Column<DateTime>(nullable: true),
                Budget = table.Column<decimal>(precision: 18, scale: 2, nullable: true),
                IsActive = table.Column<bool>(nullable: false),
                CreatedAt = table.Column<DateTime>(nullable: false),
                UpdatedAt = table.Column<DateTime>(nullable: true)
            },
            constraints: table => table.PrimaryKey("PK_Campaigns", x => x.Id));

        migrationBuilder.CreateTable(
            name: "LeadSources",
            columns: table => new
            {
                Id = Identity(table),
                Name = table.Column<string>(maxLength: 100, nullable: false),
                Description = table.Column<string>(maxLength: 500, nullable: true),
                IsActive = table.Column<bool>(nullable: false),
                CreatedAt = table.Column<DateTime>(nullable: false),
                UpdatedAt = table.Column<DateTime>(nullable: true)
            },
            constraints: table => table.PrimaryKey("PK_LeadSources", x => x.Id));

        // Username and Email become unique through the indexes at the end of Up.
        migrationBuilder.CreateTable(
            name: "Users",
            columns: table => new
            {
                Id = Identity(table),
                Username = table.Column<string>(maxLength: 100, nullable: false),
                Email = table.Column<string>(maxLength: 256, nullable: false),
                FullName = table.Column<string>(maxLength: 200, nullable: false),
                Role = table.Column<string>(maxLength: 50, nullable: false),
                PasswordHash = table.Column<string>(maxLength: 200, nullable: false),
                IsActive = table.Column<bool>(nullable: false),
                LastLoginAt = table.Column<DateTime>(nullable: true),
                CreatedAt = table.Column<DateTime>(nullable: false),
                UpdatedAt = table.Column<DateTime>(nullable: true)
            },
            constraints: table => table.PrimaryKey("PK_Users", x => x.Id));

        // Leads is created after Campaigns and LeadSources because its foreign keys need those
        // tables.
        migrationBuilder.CreateTable(
            name: "Leads",
            columns: table => new
            {
                Id = Identity(table),
                FirstName = table.Column<string>(maxLength: 100, nullable: false),
                LastName = table.Column<string>(maxLength: 100, nullable: false),
                Email = table.Column<string>(maxLength: 256, nullable: false),
                Phone = table.Column<string>(maxLength: 50, nullable: true),
                Company = table.Column<string>(maxLength: 200, nullable: true),
                JobTitle = table.Column<string>(maxLength: 100, nullable: true),
                Country = table.Column<string>(maxLength: 100, nullable: true),
                Notes = table.Column<string>(maxLength: 4000, nullable: true),
                AssignedTo = table.Column<string>(maxLength: 100, nullable: true),
                EstimatedValue = table.Column<decimal>(precision: 18, scale: 2, nullable: true),
                Status = table.Column<int>(nullable: false),
                Score = table.Column<int>(nullable: false),
                LeadSourceId = table.Column<int>(nullable: false),
                CampaignId = table.Column<int>(nullable: true),
                CreatedAt = table.Column<DateTime>(nullable: false),
                UpdatedAt = table.Column<DateTime>(nullable: true)
            },
            constraints: table =>
            {
                // Keys are named PK_<Table> and foreign keys FK_<Table>_<Principal>_<Column>, the
                // names EF Core generates by default, so later migrations can refer to them.
                table.PrimaryKey("PK_Leads", x => x.Id);
                // Deleting a campaign sets its leads' CampaignId to null, matching
                // DeleteBehavior.SetNull in the context.
                table.ForeignKey("FK_Leads_Campaigns_CampaignId", x => x.CampaignId, "Campaigns", "Id",
                    onDelete: ReferentialAction.SetNull);
                // Restrict refuses to delete a lead source while any lead still references it.
                table.ForeignKey("FK_Leads_LeadSources_LeadSourceId", x => x.LeadSourceId, "LeadSources", "Id",
                    onDelete: ReferentialAction.Restrict);
            });

        // LeadActivities comes last among the tables, since it references Leads.
        migrationBuilder.CreateTable(
            name: "LeadActivities",
            columns: table => new
            {
                Id = Identity(table),
                LeadId = table.Column<int>(nullable: false),
                Type = table.Column<int>(nullable: false),
                Subject = table.Column<string>(maxLength: 200, nullable: false),
                Description = table.Column<string>(maxLength: 4000, nullable: true),
                ActivityDate = table.Column<DateTime>(nullable: false),
                CreatedAt = table.Column<DateTime>(nullable: false),
                UpdatedAt = table.Column<DateTime>(nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_LeadActivities", x => x.Id);
                // Cascade removes a lead's activities together with the lead.
                table.ForeignKey("FK_LeadActivities_Leads_LeadId", x => x.LeadId, "Leads", "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // Each foreign-key column gets an index for joins and filters by lead, campaign and
        // source. The Email, Name and Username indexes are unique, matching the context's HasIndex
        // calls.
        migrationBuilder.CreateIndex("IX_LeadActivities_LeadId", "LeadActivities", "LeadId");
        migrationBuilder.CreateIndex("IX_Leads_CampaignId", "Leads", "CampaignId");
        migrationBuilder.CreateIndex("IX_Leads_Email", "Leads", "Email", unique: true);
        migrationBuilder.CreateIndex("IX_Leads_LeadSourceId", "Leads", "LeadSourceId");
        migrationBuilder.CreateIndex("IX_LeadSources_Name", "LeadSources", "Name", unique: true);
        migrationBuilder.CreateIndex("IX_Users_Email", "Users", "Email", unique: true);
        migrationBuilder.CreateIndex("IX_Users_Username", "Users", "Username", unique: true);
    }

    /// <summary>
    /// The reverse of Up: LeadActivities and Leads go first because they reference the other
    /// tables. Dropping a table also drops its indexes.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable("LeadActivities");
        migrationBuilder.DropTable("Leads");
        migrationBuilder.DropTable("Users");
        migrationBuilder.DropTable("LeadSources");
        migrationBuilder.DropTable("Campaigns");
    }

    /// <summary>
    /// An integer key generated by the database, under either provider.
    /// </summary>
    private static OperationBuilder<AddColumnOperation> Identity(ColumnsBuilder table) =>
        table.Column<int>(nullable: false)
            .Annotation("SqlServer:Identity", "1, 1")
            .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);
}
