/*
 * Entity Framework Core context over PostgreSQL through Npgsql, extending the Identity context for
 * ApplicationUser with the application's own entity sets. It is built either from supplied options
 * or from a configured connection string. Model creation applies Identity's mapping first, then
 * gives every listed date property a zone-less timestamp column.
 */
using TorriLix.Data;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Npgsql;
using System.Configuration;

namespace TorriLix.Repository.Context;

public class VelroRenContext : IdentityDbContext<ApplicationUser>
{
    #region Data Set
    public DbSet<WorkSlip> Slips { get; set; }
    public DbSet<Note> Notes { get; set; }
    public DbSet<RebuiltEngine> RebuiltEngines { get; set; }
    public DbSet<Employe> Employes { get; set; }
    public DbSet<WorkTime> WorkTime { get; set; }
    public DbSet<HeadSlipPart> HeadSlipParts { get; set; }
    public DbSet<EngineSlipPart> EngineSlipParts { get; set; }
    public DbSet<RebuiltEnginePart> RebuiltEngineParts { get; set; }
    public DbSet<Notification> Notifications { get; set; }
    public DbSet<WorkTask> EmptyWorkTask { get; set; }
    public DbSet<WorkTask> WorkTasks { get; set; }
    #endregion

    #region Constructor
    /// <summary>
    /// Uses the options as given, so the provider and connection come from whoever constructs the
    /// context.
    /// </summary>
    public VelroRenContext(DbContextOptions options) : base(options) { }
    /// <summary>
    /// The parameterless constructor reads the "velroren" connection string from the app config
    /// file, so it throws if that entry is absent.
    /// </summary>
    public VelroRenContext() : base(GetOptions()) { }
    /// <summary>
    /// Static because it runs in the constructor initializer, before the instance exists; each call
    /// builds fresh Npgsql options.
    /// </summary>
    private static DbContextOptions GetOptions()
    {
        var optionsBuilder = new DbContextOptionsBuilder();
        optionsBuilder.UseNpgsql(ConfigurationManager.ConnectionStrings["velroren"].ConnectionString);
        return optionsBuilder.Options;
    }
    #endregion

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Must run first, because the Identity base class maps its user, role and claim tables
        // here.
        base.OnModelCreating(modelBuilder);

        // A zone-less column stores the DateTime as given, with no offset, and reads it back
        // without conversion.
        modelBuilder.Entity<WorkTime>().Property(x => x.Date).HasColumnType("timestamp without time zone");

        modelBuilder.Entity<WorkSlip>().Property(x => x.CreatedOn).HasColumnType("timestamp without time zone");
        modelBuilder.Entity<WorkSlip>().Property(x => x.WorkSlipDate).HasColumnType("timestamp without time zone");
        modelBuilder.Entity<WorkSlip>().Property(x => x.CompletedDate).HasColumnType("timestamp without time zone");

        modelBuilder.Entity<RebuiltEngine>().Property(x => x.CompletedDate).HasColumnType("timestamp without time zone");
        modelBuilder.Entity<RebuiltEngine>().Property(x => x.DeliveryDate).HasColumnType("timestamp without time zone");

        modelBuilder.Entity<Note>().Property(x => x.CreationDate).HasColumnType("timestamp without time zone");

        // Uses the same mapping as the other dates, so every date column configured here shares
        // one column type.
        modelBuilder.Entity<Notification>().Property(x => x.NotificationDate).HasColumnType("timestamp without time zone");
    }
}
