/*
 * A record of a date, a time of day, ten double readings O1 to O10, Temp, and Fact and Facum as
 * numbers, all nullable except Id.
 */
using System;

namespace APItablet.Models;

public class Oxig2
{
    public int Id { get; set; }

    public DateTime? Date { get; set; }

    public TimeSpan? Time { get; set; }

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

    public double? Fact { get; set; }

    public double? Facum { get; set; }
}
