/*
 * Runs the APItablet app in memory through WebApplicationFactory. The first test starts a
 * ServidorTds on a free port backed by a new SQLite file and points the app's connection string at
 * it. It posts four readings and then reads both tables back through the app's own
 * IdFleetDbContext. The 400 and Swagger tests use the factory without that override.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using APItablet.DTO;
using APItablet.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using SqlServerStub;
using Xunit;

namespace APItablet.Tests
{
    public class PruebasTablet : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _fabrica;

        public PruebasTablet(WebApplicationFactory<Program> fabrica)
        {
            _fabrica = fabrica;
        }

        /// <summary>
        /// Fact and Facum are derived from o1, so for o1 = 2 they are "F2" and "A2". The summary
        /// checks use this to tell which reading a row came from.
        /// </summary>
        private static DatosDTO Lectura(string patente, double o1) => new()
        {
            Patente = patente, Rb = 1, Ra = 2, Date = "13/12/2026", Time = "10:00", O1 = o1, O10 = 10,
            Temp = 36.5, Fact = "F" + o1, Facum = "A" + o1, FecAdd = new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc),
        };

        [Fact]
        public async Task DatosTablet_GuardaCadaLecturaYUnResumenPorPatente()
        {
            // Port 0 lets the OS choose a free port, which Puerto then reports. The temp file
            // starts empty, so both tables hold only this test's rows.
            var servidor = new ServidorTds(0, Path.GetTempFileName());
            servidor.Iniciar();
            using var fabrica = _fabrica.WithWebHostBuilder(b => b.UseSetting("ConnectionStrings:conexionQUASATRA",
                $"Server=127.0.0.1,{servidor.Puerto};Database=IdFleetDB;User Id=sa;Password=tablet;Encrypt=False"));
            var cliente = fabrica.CreateClient();
            cliente.DefaultRequestHeaders.Add("Origin", "http://tablet.example");
            // One second is taken off to allow for clock resolution. The summaries' FecAdd is
            // expected to fall in this window, not on the FecAdd sent in the body.
            var antes = DateTime.Now.AddSeconds(-1);

            // The last reading carries only Patente and O1, so a sparse body must still be saved
            // and answered with 200.
            foreach (var lectura in new[] { Lectura("AB123", 1), Lectura("AB123", 2), Lectura("ZZ999", 3), new DatosDTO { Patente = "SF000", O1 = 4 } })
            {
                var respuesta = await cliente.PostAsJsonAsync("/apiTablet/Tablet/DatosTablet", lectura);
                Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
                Assert.Equal("Datos sincronizados correctamente", await respuesta.Content.ReadAsStringAsync());
                Assert.Equal("*", respuesta.Headers.GetValues("Access-Control-Allow-Origin").Single());
            }

            using var alcance = fabrica.Services.CreateScope();
            var db = alcance.ServiceProvider.GetRequiredService<IdFleetDbContext>();
            var movimientos = await db.MovOxTablet.OrderBy(m => m.Id).ToListAsync();
            Assert.Equal(new[] { "AB123", "AB123", "ZZ999", "SF000" }, movimientos.Select(m => m.Patente));
            Assert.Equal(new double?[] { 1, 2, 3, 4 }, movimientos.Select(m => m.O1));
            Assert.Equal(new DateTimeOffset(2026, 12, 13, 10, 0, 0, TimeSpan.Zero), movimientos[0].FecAdd);
            Assert.Equal(("F1", "A1", 36.5, "10:00"), (movimientos[0].Fact, movimientos[0].Facum, movimientos[0].Temp, movimientos[0].Time));
            var resumenes = await db.MovResumenTablet.OrderBy(m => m.Id).ToListAsync();
            // There are four readings but only three summaries, one per plate. The AB123 summary
            // holds the second reading (F2, O1 = 2), so a later reading for the same plate
            // replaces the earlier one.
            Assert.Equal(new[] { "AB123", "ZZ999", "SF000" }, resumenes.Select(m => m.Patente));
            Assert.Equal(("F2", 2.0), (resumenes[0].Fact, resumenes[0].O1));
            Assert.InRange(resumenes[0].FecAdd!.Value, antes, DateTime.Now.AddSeconds(1));
            Assert.InRange(resumenes[2].FecAdd!.Value, antes, DateTime.Now.AddSeconds(1));
            servidor.Detener();
        }

        [Fact]
        public async Task DatosTablet_SinPatenteOSinCuerpo_Responde400()
        {
            // No connection-string override here, unlike the first test.
            var cliente = _fabrica.CreateClient();

            var sinPatente = await cliente.PostAsync("/apiTablet/Tablet/DatosTablet", JsonContent.Create(new { Rb = 1 }));
            var sinCuerpo = await cliente.PostAsync("/apiTablet/Tablet/DatosTablet",
                new StringContent("", null, "application/json"));

            Assert.Equal(HttpStatusCode.BadRequest, sinPatente.StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, sinCuerpo.StatusCode);
        }

        [Fact]
        public async Task Swagger_DescribeDatosTablet()
        {
            var documento = JsonDocument.Parse(await _fabrica.CreateClient().GetStringAsync("/swagger/v1/swagger.json"));

            Assert.True(documento.RootElement.GetProperty("paths").GetProperty("/apiTablet/Tablet/DatosTablet").TryGetProperty("post", out _));
        }
    }
}
