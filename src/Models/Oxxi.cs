/*
 * A record of a date, a time of day held as a TimeSpan, nine double readings S1 to S9 and Temp,
 * all nullable except Id.
 */
using System;

namespace APItablet.Models;

public class Oxxi
{
    public int Id { get; set; }

    public DateTime? Date { get; set; }

    public TimeSpan? Time { get; set; }

    public double? S1 { get; set; }

    public double? S2 { get; set; }

    public double? S3 { get; set; }

    public double? S4 { get; set; }

    public double? S5 { get; set; }

    public double? S6 { get; set; }

    public double? S7 { get; set; }

    public double? S8 { get; set; }

    public double? S9 { get; set; }

    public double? Temp { get; set; }
}
