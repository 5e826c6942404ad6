/*
 * Receives one set of tablet readings over HTTP and stores it twice through the shared database
 * context. One copy is upserted into the MovResumenTablet table, keyed by Patente, so that table
 * keeps only the latest readings per plate. The other copy is appended to MovOxTablet, which gets
 * a new row on every call. The summary helper runs and saves first, then the MovOx helper adds its
 * row and saves.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using APItablet.Models;
using APItablet.DTO;

namespace APItablet.Controllers
{
    [ApiController]
    [Route("apiTablet/[controller]")]
    public class TabletController : ControllerBase
    {
        /// <summary>
        /// Injected context used by both helpers; each helper calls SaveChangesAsync on its own.
        /// </summary>
        private readonly IdFleetDbContext _idFleetContext;

        public TabletController(IdFleetDbContext idFleetContext)
        {
            _idFleetContext = idFleetContext;
        }
        
        

        /// <summary>
        /// Full path is POST apiTablet/Tablet/DatosTablet; the body binds to DatosDTO.
        /// </summary>
        [HttpPost("DatosTablet")]
        public async Task<IActionResult> SyncData([FromBody] DatosDTO datosDTO)
        {
            // A body that binds to null gets a 400 before anything touches the database.
            if (datosDTO == null)
            {
                return BadRequest("Datos no válidos.");
            }

            // Summary copy: a FecAdd left at default(DateTime) is replaced here by the server's
            // local time.
            var dtMvResumen = new MovResumenTablet
            {
                Patente = datosDTO.Patente,
                Rb = datosDTO.Rb,
                Ra = datosDTO.Ra,
                Date = datosDTO.Date,
                Time = datosDTO.Time,
                O1 = datosDTO.O1,
                O2 = datosDTO.O2,
                O3 = datosDTO.O3,
                O4 = datosDTO.O4,
                O5 = datosDTO.O5,
                O6 = datosDTO.O6,
                O7 = datosDTO.O7,
                O8 = datosDTO.O8,
                O9 = datosDTO.O9,
                O10 = datosDTO.O10,
                Temp = datosDTO.Temp,
                Fact = datosDTO.Fact,
                Facum = datosDTO.Facum,
                FecAdd = datosDTO.FecAdd == default ? DateTime.Now : datosDTO.FecAdd
            };

            // MovOx copy: FecAdd is copied unchanged, so an omitted value is stored as
            // DateTime.MinValue.
            var movOxdt = new MovOxTablet
            {
                Patente = datosDTO.Patente,
                Rb = datosDTO.Rb,
                Ra = datosDTO.Ra,
                Date = datosDTO.Date,
                Time = datosDTO.Time,
                O1 = datosDTO.O1,
                O2 = datosDTO.O2,
                O3 = datosDTO.O3,
                O4 = datosDTO.O4,
                O5 = datosDTO.O5,
                O6 = datosDTO.O6,
                O7 = datosDTO.O7,
                O8 = datosDTO.O8,
                O9 = datosDTO.O9,
                O10 = datosDTO.O10,
                Temp = datosDTO.Temp,
                Fact = datosDTO.Fact,
                Facum = datosDTO.Facum,
                FecAdd = datosDTO.FecAdd
            };
            // insertar datos en MovResumen
            await InsertarDatosEnDestino(new List<MovResumenTablet> { dtMvResumen }); // Convertir a lista y pasar como argumento
            // Runs only after the summary save has completed, so the summary row is already
            // written when this row is added.
            await InsertarDatosEnMovOxTablet(new List<MovOxTablet> { movOxdt}); // Convertir a lista y pasar como argumento

            return Ok("Datos sincronizados correctamente");
        }
        
        /// <summary>
        /// Upserts by Patente: a matching row gets every reading overwritten, otherwise the
        /// incoming entity is inserted. Example: two posts for the same plate leave one summary row
        /// holding the second post's values.
        /// </summary>
        private async Task InsertarDatosEnDestino(List<MovResumenTablet> datos)
        {
            foreach (var dato in datos)
            {
                // Takes the first row with this plate; any further rows with the same plate are
                // left untouched.
                var resumen = await _idFleetContext.MovResumenTablet
                .FirstOrDefaultAsync(d => d.Patente == dato.Patente);
                if (resumen != null)
                    {
                        resumen.Rb = dato.Rb;
                        resumen.Ra = dato.Ra;
                        resumen.Date = dato.Date;
                        resumen.Time = dato.Time;
                        resumen.O1 = dato.O1;
                        resumen.O2 = dato.O2;
                        resumen.O3 = dato.O3;
                        resumen.O4 = dato.O4;
                        resumen.O5 = dato.O5;
                        resumen.O6 = dato.O6;
                        resumen.O7 = dato.O7;
                        resumen.O8 = dato.O8;
                        resumen.O9 = dato.O9;
                        resumen.O10 = dato.O10;
                        resumen.Temp = dato.Temp;
                        resumen.Fact = dato.Fact;
                        resumen.Facum = dato.Facum;
                        // Replaced with the current server time on update, whatever FecAdd the
                        // caller sent.
                        resumen.FecAdd = DateTime.Now;

                        // Marcar como modificado
                        _idFleetContext.MovResumenTablet.Update(resumen);
                    }
                    else
                    {
                        // Si no existe, lo agrega
                        _idFleetContext.MovResumenTablet.Add(dato);
                    }
            }

            // Guardar los cambios en la base de datos
            await _idFleetContext.SaveChangesAsync();
        }

        /// <summary>
        /// Append-only: each entity is added as a new row, with no lookup for existing ones.
        /// </summary>
        private async Task InsertarDatosEnMovOxTablet(List<MovOxTablet> datos)
        {
            foreach (var dato in datos)
            {
                _idFleetContext.MovOxTablet.Add(dato);
            }
            // Guardar todos los cambios de una sola vez
            await _idFleetContext.SaveChangesAsync();
        }
    }
}
