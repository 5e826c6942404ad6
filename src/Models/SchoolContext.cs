/*
 * Maps five SQL Server tables to entity sets for Entity Framework Core. Two of them are wide
 * configuration tables, and three share one shape: an ID, a date, a time and a temperature.
 * Options come either through the constructor that takes DbContextOptions or, when none were
 * supplied, from the fixed connection string in OnConfiguring. OnModelCreating sets the table
 * names, column names, lengths and SQL types, so generated SQL uses the upper-case schema names
 * instead of EF Core's defaults, which are built from property names.
 */
using Microsoft.EntityFrameworkCore;

namespace APItablet.Models;

public class SchoolContext : DbContext
{
    /// <summary>
    /// Lets the context be created with new and no options, which leaves the builder unconfigured,
    /// so OnConfiguring supplies the connection string.
    /// </summary>
    public SchoolContext()
    {
    }

    /// <summary>
    /// Used when options are built elsewhere, such as by dependency injection; passing them to base
    /// marks the builder as configured, so the fixed connection string in OnConfiguring is skipped.
    /// </summary>
    public SchoolContext(DbContextOptions<SchoolContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// Each set queries the table mapped for its entity in OnModelCreating; being virtual, the sets
    /// can be overridden, for example by test doubles.
    /// </summary>
    public virtual DbSet<Config2> Config2 { get; set; }

    public virtual DbSet<Config3> Config3 { get; set; }

    public virtual DbSet<Oxig2> Oxig2 { get; set; }

    public virtual DbSet<Oxxi> Oxxi { get; set; }

    public virtual DbSet<Sinecam2> Sinecam2 { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // The guard keeps options passed to the second constructor from being replaced. Only a
        // context built without options reaches UseSqlServer, which then signs in with the Windows
        // identity of the running process because Integrated Security is set.
        if (!optionsBuilder.IsConfigured)
            optionsBuilder.UseSqlServer("Server=db-server.example;Database=SCHOOL;Integrated Security=True;TrustServerCertificate=True");
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Sets the database collation used when EF Core creates the database: CI is
        // case-insensitive and AI is accent-insensitive. Under it, a comparison such as 'JOSE' =
        // 'josé' is true in queries against string columns.
        modelBuilder.UseCollation("Latin1_General_CI_AI");

        modelBuilder.Entity<Config2>(entity =>
        {
            entity.ToTable("CONFIG2");

            // No HasKey call is made, so EF Core takes the property named Id as the primary key by
            // convention; this line only sets its column name.
            entity.Property(e => e.Id).HasColumnName("ID");
            entity.Property(e => e.Brgps).HasColumnName("BRGPS");
            entity.Property(e => e.Brpr).HasColumnName("BRPR");
            // C1 to C10 have no HasColumnName, so their columns keep the property names. A fixed
            // length of 10 makes SQL Server pad shorter values with spaces, so "AB" reads back as
            // "AB" followed by eight spaces; trim the value before comparing it in code.
            entity.Property(e => e.C1)
                .HasMaxLength(10)
                .IsFixedLength();
            entity.Property(e => e.C10)
                .HasMaxLength(10)
                .IsFixedLength();
            entity.Property(e => e.C2)
                .HasMaxLength(10)
                .IsFixedLength();
            entity.Property(e => e.C3)
                .HasMaxLength(10)
                .IsFixedLength();
            entity.Property(e => e.C4)
                .HasMaxLength(10)
                .IsFixedLength();
            entity.Property(e => e.C5)
                .HasMaxLength(10)
                .IsFixedLength();
            entity.Property(e => e.C6)
                .HasMaxLength(10)
                .IsFixedLength();
            entity.Property(e => e.C7)
                .HasMaxLength(10)
                .IsFixedLength();
            entity.Property(e => e.C8)
                .HasMaxLength(10)
                .IsFixedLength();
            entity.Property(e => e.C9)
                .HasMaxLength(10)
                .IsFixedLength();
            // The legacy SQL Server text type cannot appear in = comparisons in SQL, only in LIKE
            // or IS NULL tests, so filtering on this column needs one of those forms.
            entity.Property(e => e.Empresa)
                .HasColumnType("text")
                .HasColumnName("EMPRESA");
            entity.Property(e => e.Flujo).HasColumnName("FLUJO");
            entity.Property(e => e.Hst).HasColumnName("HST");
            // The OE columns have the same 10-character fixed length as the C columns but carry
            // explicit upper-case names, so their values are also space-padded when read.
            entity.Property(e => e.Oe1)
                .HasMaxLength(10)
                .IsFixedLength()
                .HasColumnName("OE1");
            entity.Property(e => e.Oe10)
                .HasMaxLength(10)
                .IsFixedLength()
                .HasColumnName("OE10");
            entity.Property(e => e.Oe2)
                .HasMaxLength(10)
                .IsFixedLength()
                .HasColumnName("OE2");
            entity.Property(e => e.Oe3)
                .HasMaxLength(10)
                .IsFixedLength()
                .HasColumnName("OE3");
            entity.Property(e => e.Oe4)
                .HasMaxLength(10)
                .IsFixedLength()
                .HasColumnName("OE4");
            entity.Property(e => e.Oe5)
                .HasMaxLength(10)
                .IsFixedLength()
                .HasColumnName("OE5");
            entity.Property(e => e.Oe6)
                .HasMaxLength(10)
                .IsFixedLength()
                .HasColumnName("OE6");
            entity.Property(e => e.Oe7)
                .HasMaxLength(10)
                .IsFixedLength()
                .HasColumnName("OE7");
            entity.Property(e => e.Oe8)
                .HasMaxLength(10)
                .IsFixedLength()
                .HasColumnName("OE8");
            entity.Property(e => e.Oe9)
                .HasMaxLength(10)
                .IsFixedLength()
                .HasColumnName("OE9");
            // Properties given only a column name keep the SQL type EF Core infers from their .NET
            // type.
            entity.Property(e => e.Pargps).HasColumnName("PARGPS");
            entity.Property(e => e.Parpr).HasColumnName("PARPR");
            entity.Property(e => e.Pgps)
                .HasColumnType("text")
                .HasColumnName("PGPS");
            entity.Property(e => e.Ppr)
                .HasColumnType("text")
                .HasColumnName("PPR");
            entity.Property(e => e.Presion).HasColumnName("PRESION");
            entity.Property(e => e.Ra).HasColumnName("RA");
            entity.Property(e => e.Rap).HasColumnName("RAP");
            entity.Property(e => e.Rb).HasColumnName("RB");
            entity.Property(e => e.Rbp).HasColumnName("RBP");
            entity.Property(e => e.Spr1).HasColumnName("SPR1");
            entity.Property(e => e.Tbd).HasColumnName("TBD");
            entity.Property(e => e.Tt).HasColumnName("TT");
            entity.Property(e => e.Tv).HasColumnName("TV");
        });

        // CONFIG3 is a separate table that reuses several column names from CONFIG2, such as
        // BRGPS, PGPS, RA and TV. Changing one mapping therefore leaves the other unchanged.
        modelBuilder.Entity<Config3>(entity =>
        {
            entity.ToTable("CONFIG3");

            entity.Property(e => e.Id).HasColumnName("ID");
            entity.Property(e => e.Brgps).HasColumnName("BRGPS");
            entity.Property(e => e.Cc1).HasColumnName("CC1");
            entity.Property(e => e.Cc10).HasColumnName("CC10");
            entity.Property(e => e.Cc2).HasColumnName("CC2");
            entity.Property(e => e.Cc3).HasColumnName("CC3");
            entity.Property(e => e.Cc4).HasColumnName("CC4");
            entity.Property(e => e.Cc5).HasColumnName("CC5");
            entity.Property(e => e.Cc6).HasColumnName("CC6");
            entity.Property(e => e.Cc7).HasColumnName("CC7");
            entity.Property(e => e.Cc8).HasColumnName("CC8");
            entity.Property(e => e.Cc9).HasColumnName("CC9");
            entity.Property(e => e.Cr1).HasColumnName("CR1");
            entity.Property(e => e.Cr10).HasColumnName("CR10");
            entity.Property(e => e.Cr2).HasColumnName("CR2");
            entity.Property(e => e.Cr3).HasColumnName("CR3");
            entity.Property(e => e.Cr4).HasColumnName("CR4");
            entity.Property(e => e.Cr5).HasColumnName("CR5");
            entity.Property(e => e.Cr6).HasColumnName("CR6");
            entity.Property(e => e.Cr7).HasColumnName("CR7");
            entity.Property(e => e.Cr8).HasColumnName("CR8");
            entity.Property(e => e.Cr9).HasColumnName("CR9");
            entity.Property(e => e.Empresa)
                .HasColumnType("text")
                .HasColumnName("EMPRESA");
            entity.Property(e => e.Multi).HasColumnName("MULTI");
            // Unlike CONFIG2, OE1 to OE10 here set no length or fixed length, so their SQL types
            // follow EF Core's defaults for the property types.
            entity.Property(e => e.Oe1).HasColumnName("OE1");
            entity.Property(e => e.Oe10).HasColumnName("OE10");
            entity.Property(e => e.Oe2).HasColumnName("OE2");
            entity.Property(e => e.Oe3).HasColumnName("OE3");
            entity.Property(e => e.Oe4).HasColumnName("OE4");
            entity.Property(e => e.Oe5).HasColumnName("OE5");
            entity.Property(e => e.Oe6).HasColumnName("OE6");
            entity.Property(e => e.Oe7).HasColumnName("OE7");
            entity.Property(e => e.Oe8).HasColumnName("OE8");
            entity.Property(e => e.Oe9).HasColumnName("OE9");
            entity.Property(e => e.Offtemp).HasColumnName("OFFTEMP");
            entity.Property(e => e.Pargps).HasColumnName("PARGPS");
            entity.Property(e => e.Pgps)
                .HasColumnType("text")
                .HasColumnName("PGPS");
            entity.Property(e => e.Psc)
                .HasColumnType("text")
                .HasColumnName("PSC");
            entity.Property(e => e.Ra).HasColumnName("RA");
            entity.Property(e => e.Rb).HasColumnName("RB");
            entity.Property(e => e.Spr1).HasColumnName("SPR1");
            entity.Property(e => e.Tbd).HasColumnName("TBD");
            entity.Property(e => e.Tv).HasColumnName("TV");
        });

        // OXIG2, OXXI and SINECAM2 are mapped the same way, so a change to one of them usually
        // needs the same edit in the other two.
        modelBuilder.Entity<Oxig2>(entity =>
        {
            entity.ToTable("OXIG2");

            entity.Property(e => e.Id).HasColumnName("ID");
            // A date column keeps no time of day: a value taken at 14:30 on some day is stored as
            // that day alone, and the time is kept separately in TIME.
            entity.Property(e => e.Date)
                .HasColumnType("date")
                .HasColumnName("DATE");
            entity.Property(e => e.Temp).HasColumnName("TEMP");
            // A precision of 0 keeps no fractional seconds, so a time of 10:15:30.7 is not stored
            // with its tenth of a second.
            entity.Property(e => e.Time)
                .HasPrecision(0)
                .HasColumnName("TIME");
        });

        // Same shape as OXIG2, with the date and time split across two columns.
        modelBuilder.Entity<Oxxi>(entity =>
        {
            entity.ToTable("OXXI");

            entity.Property(e => e.Id).HasColumnName("ID");
            entity.Property(e => e.Date)
                .HasColumnType("date")
                .HasColumnName("DATE");
            entity.Property(e => e.Temp).HasColumnName("TEMP");
            entity.Property(e => e.Time)
                .HasPrecision(0)
                .HasColumnName("TIME");
        });

        // Same shape as OXIG2 and OXXI; the Id key comes from the naming convention here too.
        modelBuilder.Entity<Sinecam2>(entity =>
        {
            entity.ToTable("SINECAM2");

            entity.Property(e => e.Id).HasColumnName("ID");
            entity.Property(e => e.Date)
                .HasColumnType("date")
                .HasColumnName("DATE");
            entity.Property(e => e.Temp).HasColumnName("TEMP");
            entity.Property(e => e.Time)
                .HasPrecision(0)
                .HasColumnName("TIME");
        });
    }
}
