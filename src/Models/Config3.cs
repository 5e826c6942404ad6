/*
 * A flat settings record with an int key and nullable values, holding three series of ten numbered
 * slots: Oe1 to Oe10, Cr1 to Cr10 and Cc1 to Cc10. Only Empresa, Pgps and Psc are strings. Every
 * other property except Id is a nullable int, so an unset value reads as null rather than 0.
 */
namespace APItablet.Models;

public class Config3
{
    public int Id { get; set; }

    /// <summary>
    /// These have the same names as the Oe slots in Config2 but are typed int, so text held there
    /// cannot be assigned here without parsing.
    /// </summary>
    public int? Oe1 { get; set; }

    public int? Oe2 { get; set; }

    public int? Oe3 { get; set; }

    public int? Oe4 { get; set; }

    public int? Oe5 { get; set; }

    public int? Oe6 { get; set; }

    public int? Oe7 { get; set; }

    public int? Oe8 { get; set; }

    public int? Oe9 { get; set; }

    public int? Oe10 { get; set; }

    public int? Tv { get; set; }

    public string? Empresa { get; set; }

    public string? Pgps { get; set; }

    public string? Psc { get; set; }

    public int? Tbd { get; set; }

    public int? Spr1 { get; set; }

    public int? Rb { get; set; }

    public int? Ra { get; set; }

    public int? Brgps { get; set; }

    public int? Pargps { get; set; }

    public int? P2 { get; set; }

    public int? Multi { get; set; }

    public int? Offtemp { get; set; }

    public int? Cr1 { get; set; }

    public int? Cr2 { get; set; }

    public int? Cr3 { get; set; }

    public int? Cr4 { get; set; }

    public int? Cr5 { get; set; }

    public int? Cr6 { get; set; }

    public int? Cr7 { get; set; }

    public int? Cr8 { get; set; }

    public int? Cr9 { get; set; }

    public int? Cr10 { get; set; }

    public int? Cc1 { get; set; }

    public int? Cc2 { get; set; }

    public int? Cc3 { get; set; }

    public int? Cc4 { get; set; }

    public int? Cc5 { get; set; }

    public int? Cc6 { get; set; }

    public int? Cc7 { get; set; }

    public int? Cc8 { get; set; }

    public int? Cc9 { get; set; }

    public int? Cc10 { get; set; }
}
