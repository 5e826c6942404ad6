/*
 * Request body for the DatosTablet endpoint. The same fields are copied into both tablet entities.
 * Date and Time arrive as strings and are stored unparsed.
 */
namespace APItablet.DTO
{
    public class DatosDTO
    {
        public string Patente { get; set; } = null!;

        public int Rb { get; set; }

        public int Ra { get; set; }

        public string? Date { get; set; }

        public string? Time { get; set; }

        public double O1 { get; set; }

        public double O2 { get; set; }

        public double O3 { get; set; }

        public double O4 { get; set; }

        public double O5 { get; set; }

        public double O6 { get; set; }

        public double O7 { get; set; }

        public double O8 { get; set; }

        public double O9 { get; set; }

        public double O10 { get; set; }

        public double Temp { get; set; }

        public string? Fact { get; set; }

        public string? Facum { get; set; }

        /// <summary>
        /// Non-nullable, so an omitted value binds to default(DateTime), which the controller
        /// treats as absent only for the summary row.
        /// </summary>
        public DateTime FecAdd { get; set; }
    }
}
