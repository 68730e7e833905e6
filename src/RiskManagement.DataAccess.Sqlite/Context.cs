/*
 * Entity Framework Core context over a SQLite database, exposing sets for dangers and their
 * directory entries, company structure, and equipment issue rates. The connection string comes
 * from the constructor, and OnConfiguring passes it to UseSqlite whenever the context is
 * configured. OnModelCreating does three things: it maps the many-to-many links of Danger and
 * DangerFactor onto explicitly named join tables, sets up commission membership as one-to-many
 * relations, and applies separate type configurations for workplaces and companies.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.Extensions.Logging;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Sqlite.TypeConfigurations;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.EquipmentIssue;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DataAccess.Sqlite;

public class Context : DbContext, IAppDbContext
{

    private readonly string _connectionString;
    private readonly ILoggerFactory _loggerFactory;

    /// <summary>
    /// Leaves the logger factory null and points the context at a fixed local database file.
    /// </summary>
    public Context() : base()
    {
        _connectionString = "Data Source=D:\\Dev\\com\\PrivoTo\\RiskManagement\\DesktopUI\\risk.db";
    }
    
    /// <summary>
    /// Chaining to this() first assigns the default path, which is then replaced by the given
    /// connection string.
    /// </summary>
    public Context(string connectionString, ILoggerFactory loggerFactory) : this()
    {
        _connectionString = connectionString;
        _loggerFactory = loggerFactory;
    }

    public DbSet<Danger> Dangers { get; set; }
    public DbSet<Entities.Directory.Directory> Directories { get; set; }
    public DbSet<Consequence> Consequences { get; set; }
    public DbSet<DangerFactor> DangerFactors { get; set; }
    public DbSet<DangerSource> DangerSources { get; set; }


    public DbSet<Equipment> Equipment { get; set; }
    public DbSet<EstimateObject> EstimateObjects { get; set; }
    public DbSet<Exposure> Exposures { get; set; }
    public DbSet<Frequency> Frequencies { get; set; }
    public DbSet<Measure> Measures { get; set; }
    public DbSet<ProfStandardCode> ProfStandardCodes { get; set; }

    public DbSet<Company> Companies { get; set; }
    public DbSet<Department> Departments { get; set; }
    public DbSet<Workplace> Workplaces { get; set; }
    public DbSet<Employee> Employees { get; set; }

    public DbSet<EquipmentIssueRateByProfession> EquipmentIssueRatesByProfession { get; set; }
    public DbSet<EquipmentIssueRateByDanger> EquipmentIssueRatesByDanger { get; set; }

    

    /// <summary>
    /// Runs when the context is first used, so the connection string must be set by the constructor
    /// before then.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder options)
        => options.UseSqlite(_connectionString);

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Each UsingEntity call names the join table itself instead of relying on EF's generated
        // name, so renaming one here changes the schema and needs a new migration.
        modelBuilder.Entity<Danger>()
            .HasMany(o => o.Consequences)
            .WithMany(o => o.Dangers)
            .UsingEntity(o => o.ToTable("DangerToConsequence"));

        modelBuilder.Entity<Danger>()
            .HasMany(o => o.DangerSources)
            .WithMany(o => o.Dangers)
            .UsingEntity(o => o.ToTable("DangerToSource"));

        modelBuilder.Entity<Danger>()
            .HasMany(o => o.DangerSources)
            .WithMany(o => o.Dangers)
            .UsingEntity(o => o.ToTable("DangerToSource"));

        modelBuilder.Entity<Danger>()
            .HasMany(o => o.DangerFactors)
            .WithMany(o => o.Dangers)
            .UsingEntity(o => o.ToTable("DangerToFactor"));

        modelBuilder.Entity<Danger>()
            .HasMany(o => o.EstimateObjects)
            .WithMany(o => o.Dangers)
            .UsingEntity(o => o.ToTable("DangerToEstimateObject"));

        modelBuilder.Entity<Danger>()
            .HasMany(o => o.Exposures)
            .WithMany(o => o.Dangers)
            .UsingEntity(o => o.ToTable("DangerToExposure"));

        modelBuilder.Entity<Danger>()
            .HasMany(o => o.Frequencies)
            .WithMany(o => o.Dangers)
            .UsingEntity(o => o.ToTable("DangerToFrequency"));

        modelBuilder.Entity<Danger>()
            .HasMany(o => o.Measures)
            .WithMany(o => o.Dangers)
            .UsingEntity(o => o.ToTable("DangerToMeasure"));

        modelBuilder.Entity<Danger>()
            .HasMany(o => o.ProfStandardCodes)
            .WithMany(o => o.Dangers)
            .UsingEntity(o => o.ToTable("DangerToProfStandardCode"));

        // Links factors and sources directly, independent of the Danger relations above.
        modelBuilder.Entity<DangerFactor>()
            .HasMany(o => o.DangerSources)
            .WithMany(o => o.DangerFactors)
            .UsingEntity(o => o.ToTable("DangerFactorToDangerSource"));

        // Commission has no DbSet in this context, so this configuration is what brings it into
        // the model.
        modelBuilder.Entity<Commission>()
            .HasMany(o => o.Members)
            .WithOne(o => o.Commission);

        // Together with the previous call, CommissionMember acts as the link between a commission
        // and an employee.
        modelBuilder.Entity<CommissionMember>()
            .HasOne(o => o.Employee)
            .WithMany(o => o.CommissionMembership);

        // The Workplace and Company mappings live in their own IEntityTypeConfiguration classes.
        modelBuilder.ApplyConfiguration(new WorkplaceEntityTypeConfiguration());

        modelBuilder.ApplyConfiguration(new CompanyEntityTypeConfiguration());
    }
}
