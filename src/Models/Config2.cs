/*
 * A flat settings record with an int key and otherwise nullable values: ints, free-text strings,
 * and two parallel series of ten strings, Oe1 to Oe10 and C1 to C10. Every property except Id is
 * nullable, so a value that was never supplied stays null instead of becoming zero or empty.
 */
namespace APItablet.Models;

public class Config2
{
    /// <summary>
    /// Non-nullable, so it reads as 0 until it is set.
    /// </summary>
    public int Id { get; set; }

    public int? Tv { get; set; }

    public string? Empresa { get; set; }

    public string? Pgps { get; set; }

    public string? Ppr { get; set; }

    public int? Tbd { get; set; }

    public int? Spr1 { get; set; }

    public int? Hst { get; set; }

    public int? Rb { get; set; }

    public int? Ra { get; set; }

    public int? Tt { get; set; }

    public int? Brgps { get; set; }

    public int? Pargps { get; set; }

    public int? Brpr { get; set; }

    public int? Parpr { get; set; }

    public int? Presion { get; set; }

    /// <summary>
    /// Oe1 to Oe10 are strings here, while Config3 holds the same names as ints.
    /// </summary>
    public string? Oe1 { get; set; }

    public string? Oe2 { get; set; }

    public string? Oe3 { get; set; }

    public string? Oe4 { get; set; }

    public string? Oe5 { get; set; }

    public string? Oe6 { get; set; }

    public string? Oe7 { get; set; }

    public string? Oe8 { get; set; }

    public string? Oe9 { get; set; }

    public string? Oe10 { get; set; }

    public string? C1 { get; set; }

    public string? C2 { get; set; }

    public string? C3 { get; set; }

    public string? C4 { get; set; }

    public string? C5 { get; set; }

    public string? C6 { get; set; }

    public string? C7 { get; set; }

    public string? C8 { get; set; }

    public string? C9 { get; set; }

    public string? C10 { get; set; }

    public int? P2 { get; set; }

    public int? Rap { get; set; }

    public int? Rbp { get; set; }

    public int? Flujo { get; set; }
}
