/*
 * Entity with an integer Id and typed Date (DateTime?) and Time (TimeSpan?) fields, unlike the
 * DTO's strings; every reading is nullable except O8.
 */
using System;

namespace APItablet.Models;

public class Sinecam2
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

    public double O8 { get; set; }

    public double? O9 { get; set; }

    public double? O10 { get; set; }

    public double? Temp { get; set; }
}
