/*
 * Holds one row of mov_resumen_tablet, with the same property names and types as MovOxTablet
 * except FecAdd. IdFleetDbContext sets the column names and lengths.
 */
using System;

namespace APItablet.Models;

public class MovResumenTablet
{
    public int Id { get; set; }

    public string? Patente { get; set; }

    public int? Rb { get; set; }

    public int? Ra { get; set; }

    /// <summary>
    /// Date and Time are text, and the context mapping limits each to 20 characters.
    /// </summary>
    public string? Date { get; set; }

    public string? Time { get; set; }

    public double? O1 { get; set; }

    public double? O2 { get; set; }

    public double? O3 { get; set; }

    public double? O4 { get; set; }

    public double? O5 { get; set; }

    public double? O6 { get; set; }

    public double? O7 { get; set; }

    public double? O8 { get; set; }

    public double? O9 { get; set; }

    public double? O10 { get; set; }

    public double? Temp { get; set; }

    public string? Fact { get; set; }

    public string? Facum { get; set; }

    /// <summary>
    /// A DateTime with no offset, stored in a datetime column by the context mapping.
    /// </summary>
    public DateTime? FecAdd { get; set; }

    public double? LatTablet { get; set; }

    public double? LonTablet { get; set; }

    public double? LatCelular { get; set; }

    public double? LonCelular { get; set; }

    public int? EstAlerta { get; set; }
}
