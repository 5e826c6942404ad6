/*
 * An Entity Framework Core context over SQL Server that exposes the tables mov_ox_tablet and
 * mov_resumen_tablet through MovOxTablet and MovResumenTablet. Program builds it through the
 * options constructor, using a connection string taken from configuration, while the parameterless
 * constructor falls back to OnConfiguring. OnModelCreating maps both entities to the same column
 * layout, differing only in how fec_add is typed.
 */
using Microsoft.EntityFrameworkCore;

namespace APItablet.Models;

public class IdFleetDbContext : DbContext
{
    public IdFleetDbContext()
    {
    }

    /// <summary>
    /// AddDbContext in Program calls this constructor and passes options that already carry the
    /// provider and connection string.
    /// </summary>
    public IdFleetDbContext(DbContextOptions<IdFleetDbContext> options)
        : base(options)
    {
    }

    public virtual DbSet<MovOxTablet> MovOxTablet { get; set; }

    public virtual DbSet<MovResumenTablet> MovResumenTablet { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // IsConfigured is true when options came through the constructor, so the fixed connection
        // string applies only to contexts built without options.
        if (!optionsBuilder.IsConfigured)
            optionsBuilder.UseSqlServer("Server=db-host.example;Database=IdFleetDB;Integrated Security=True;TrustServerCertificate=True");
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<MovOxTablet>(entity =>
        {
            entity.HasKey(e => e.Id).HasName("PK__mov_ox_t__3214EC274E3C678B");

            entity.ToTable("mov_ox_tablet");

            // Properties given no HasColumnName, such as O1 to O10, Fact and Facum, use columns
            // named after the property.
            entity.Property(e => e.Id).HasColumnName("ID");
            // Date and Time are stored as text capped at 20 characters rather than as date or time
            // types.
            entity.Property(e => e.Date)
                .HasMaxLength(20)
                .HasColumnName("DATE");
            entity.Property(e => e.EstAlerta).HasColumnName("est_alerta");
            entity.Property(e => e.Fact).HasMaxLength(100);
            entity.Property(e => e.Facum).HasMaxLength(100);
            // No column type is given here, so the DateTimeOffset property takes the provider's
            // default mapping, which is datetimeoffset on SQL Server.
            entity.Property(e => e.FecAdd).HasColumnName("fec_add");
            entity.Property(e => e.LatCelular).HasColumnName("lat_celular");
            entity.Property(e => e.LatTablet).HasColumnName("lat_tablet");
            entity.Property(e => e.LonCelular).HasColumnName("lon_celular");
            entity.Property(e => e.LonTablet).HasColumnName("lon_tablet");
            entity.Property(e => e.Patente)
                .HasMaxLength(20)
                .HasColumnName("PATENTE");
            entity.Property(e => e.Ra).HasColumnName("RA");
            entity.Property(e => e.Rb).HasColumnName("RB");
            entity.Property(e => e.Temp).HasColumnName("TEMP");
            entity.Property(e => e.Time)
                .HasMaxLength(20)
                .HasColumnName("TIME");
        });

        modelBuilder.Entity<MovResumenTablet>(entity =>
        {
            entity.HasKey(e => e.Id).HasName("PK__mov_resu__3214EC279ACC31F0");

            entity.ToTable("mov_resumen_tablet");

            entity.Property(e => e.Id).HasColumnName("ID");
            entity.Property(e => e.Date)
                .HasMaxLength(20)
                .HasColumnName("DATE");
            entity.Property(e => e.EstAlerta).HasColumnName("est_alerta");
            entity.Property(e => e.Fact).HasMaxLength(100);
            entity.Property(e => e.Facum).HasMaxLength(100);
            // The column type is set to datetime explicitly to match MovResumenTablet.FecAdd being
            // a DateTime. This is the one mapping that differs from mov_ox_tablet.
            entity.Property(e => e.FecAdd)
                .HasColumnType("datetime")
                .HasColumnName("fec_add");
            entity.Property(e => e.LatCelular).HasColumnName("lat_celular");
            entity.Property(e => e.LatTablet).HasColumnName("lat_tablet");
            entity.Property(e => e.LonCelular).HasColumnName("lon_celular");
            entity.Property(e => e.LonTablet).HasColumnName("lon_tablet");
            entity.Property(e => e.Patente)
                .HasMaxLength(20)
                .HasColumnName("PATENTE");
            entity.Property(e => e.Ra).HasColumnName("RA");
            entity.Property(e => e.Rb).HasColumnName("RB");
            entity.Property(e => e.Temp).HasColumnName("TEMP");
            entity.Property(e => e.Time)
                .HasMaxLength(20)
                .HasColumnName("TIME");
        });
    }
}
