// Stand-in for SQL Server, not SQL Server. It speaks just the part of the TDS protocol that
// Microsoft.Data.SqlClient uses for this API (PRELOGIN without encryption, LOGIN7, SQL batches
// and sp_executesql RPCs) on 127.0.0.1, turns the T-SQL that EF Core sends into SQLite's form and
// hands it to SQLite (Microsoft.Data.Sqlite), which does the real storing and querying.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    public class ServidorTds
    {
        private const int TamanoPaquete = 4096;
        // Latin1_General_CI_AS
        private static readonly byte[] Colacion = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime Base1900 = new(1900, 1, 1);

        private readonly TcpListener _escucha;
        private readonly string _conexionSqlite;

        public ServidorTds(int puerto, string archivoSqlite)
        {
            _conexionSqlite = new SqliteConnectionStringBuilder { DataSource = archivoSqlite }.ToString();
            _escucha = new TcpListener(IPAddress.Loopback, puerto);
            // Las tablas salen del esquema T-SQL de la API; la clave int IDENTITY pasa a ser la clave INTEGER de SQLite.
            var esquema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "IdFleetDB.sql"))
                .Replace("CREATE TABLE", "CREATE TABLE IF NOT EXISTS")
                .Replace("int IDENTITY(1,1)", "INTEGER");
            using var db = new SqliteConnection(_conexionSqlite);
            db.Open();
            using var cmd = db.CreateCommand();
            cmd.CommandText = esquema;
            cmd.ExecuteNonQuery();
        }

        public int Puerto => ((IPEndPoint)_escucha.LocalEndpoint).Port;

        public void Iniciar()
        {
            _escucha.Start();
            _ = AceptarAsync();
        }

        public void Detener() => _escucha.Stop();

        private async Task AceptarAsync()
        {
            while (true)
            {
                TcpClient cliente;
                try { cliente = await _escucha.AcceptTcpClientAsync(); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { return; }
                _ = AtenderAsync(cliente);
            }
        }

        private async Task AtenderAsync(TcpClient cliente)
        {
            using var _ = cliente;
            using var db = new SqliteConnection(_conexionSqlite);
            db.Open();
            var red = cliente.GetStream();
            try
            {
                while (true)
                {
                    var (tipo, datos) = await LeerMensajeAsync(red);
                    // Transaction-manager requests (type 0x0E) and attention signals only get an
                    // error token here, whereas SQL Server begins, commits or rolls back the
                    // transaction, or cancels the running batch.
                    var respuesta = tipo switch
                    {
                        0x12 => Prelogin(),
                        0x10 => Login(),
                        0x01 => Ejecutar(db, () => (Encoding.Unicode.GetString(datos[SaltarEncabezados(datos)..]), new())),
                        0x03 => Ejecutar(db, () => LeerRpc(datos)),
                        _ => Error($"Tipo de mensaje TDS 0x{tipo:X2} no soportado"),
                    };
                    await EnviarAsync(red, respuesta);
                }
            }
            catch (EndOfStreamException) { }
            catch (IOException) { }
        }

        // Un mensaje puede venir en varios paquetes; el bit 0x01 del estado marca el último.
        private static async Task<(byte Tipo, byte[] Datos)> LeerMensajeAsync(Stream red)
        {
            var datos = new MemoryStream();
            var encabezado = new byte[8];
            do
            {
                await red.ReadExactlyAsync(encabezado);
                var cuerpo = new byte[(encabezado[2] << 8 | encabezado[3]) - 8];
                await red.ReadExactlyAsync(cuerpo);
                datos.Write(cuerpo);
            } while ((encabezado[1] & 0x01) == 0);
            return (encabezado[0], datos.ToArray());
        }

        private static async Task EnviarAsync(Stream red, byte[] respuesta)
        {
            byte numero = 1;
            for (int desde = 0; ; desde += TamanoPaquete - 8)
            {
                int largo = Math.Min(TamanoPaquete - 8, respuesta.Length - desde);
                bool ultimo = desde + largo >= respuesta.Length;
                var paquete = new byte[largo + 8];
                paquete[0] = 0x04;
                paquete[1] = (byte)(ultimo ? 0x01 : 0x00);
                paquete[2] = (byte)(paquete.Length >> 8);
                paquete[3] = (byte)paquete.Length;
                paquete[6] = numero++;
                Array.Copy(respuesta, desde, paquete, 8, largo);
                await red.WriteAsync(paquete);
                if (ultimo) break;
            }
        }

        // VERSION 16.0 y ENCRYPTION = NOT_SUP: la conexión sigue sin TLS.
        private static byte[] Prelogin() =>
            new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 0x02 };

        // Acepta cualquier login: colación por defecto (ENVCHANGE 7), LOGINACK con TDS 7.4 y DONE.
        private static byte[] Login()
        {
            var (salida, w) = Escritor();
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + Colacion.Length));
            w.Write((byte)7);
            w.Write((byte)Colacion.Length);
            w.Write(Colacion);
            w.Write((byte)0);
            const string programa = "SqlServerStub";
            w.Write((byte)0xAD);
            w.Write((ushort)(10 + programa.Length * 2));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarchar(w, programa);
            w.Write(new byte[] { 16, 0, 0, 0 });
            EscribirDone(w, 0, 0);
            return salida.ToArray();
        }

        private static int SaltarEncabezados(byte[] datos) => BitConverter.ToInt32(datos, 0);

        // RPC sp_executesql: el primer parámetro es la sentencia, el segundo sus declaraciones, el resto los valores.
        private static (string Sql, List<SqliteParameter> Parametros) LeerRpc(byte[] d)
        {
            int p = SaltarEncabezados(d);
            int nombre = BitConverter.ToUInt16(d, p);
            // The procedure name or id is skipped, so any RPC is run as if it were sp_executesql,
            // whereas SQL Server runs the procedure that was named.
            p += (nombre == 0xFFFF ? 4 : 2 + nombre * 2) + 2;
            var valores = new List<SqliteParameter>();
            while (p < d.Length)
            {
                var parametro = Encoding.Unicode.GetString(d, p + 1, d[p] * 2);
                p += 2 + d[p] * 2;
                valores.Add(new SqliteParameter(parametro, LeerValor(d, ref p)));
            }
            return ((string)valores[0].Value!, valores.Skip(2).ToList());
        }

        private static object LeerValor(byte[] d, ref int p)
        {
            byte tipo = d[p++];
            if (tipo == 0xE7)
            {
                int maximo = BitConverter.ToUInt16(d, p);
                p += 7;
                if (maximo == 0xFFFF)
                    return LeerPlp(d, ref p);
                int largoTexto = BitConverter.ToUInt16(d, p);
                p += 2;
                if (largoTexto == 0xFFFF)
                    return DBNull.Value;
                p += largoTexto;
                return Encoding.Unicode.GetString(d, p - largoTexto, largoTexto);
            }
            // Only int, float, datetime and datetimeoffset parameters, besides nvarchar, are read;
            // any other type, such as bit, decimal or varbinary, ends in an error reply, where SQL
            // Server accepts it.
            if (tipo is not (0x26 or 0x6D or 0x6F or 0x2B))
                throw new NotSupportedException($"Tipo TDS 0x{tipo:X2} no soportado");
            int escala = d[p++];
            int largo = d[p++];
            p += largo;
            if (largo == 0)
                return DBNull.Value;
            int i = p - largo;
            return tipo switch
            {
                0x26 => largo == 4 ? BitConverter.ToInt32(d, i) : BitConverter.ToInt64(d, i),
                0x6D => largo == 8 ? BitConverter.ToDouble(d, i) : BitConverter.ToSingle(d, i),
                0x6F => Base1900.AddDays(BitConverter.ToInt32(d, i))
                    .AddTicks((long)Math.Round(BitConverter.ToUInt32(d, i + 4) * (TimeSpan.TicksPerSecond / 300.0))),
                _ => LeerDateTimeOffset(d, i, largo, escala),
            };
        }

        // nvarchar(max): largo total, trozos con su largo y un trozo de largo 0 al final.
        private static object LeerPlp(byte[] d, ref int p)
        {
            bool nulo = BitConverter.ToUInt64(d, p) == ulong.MaxValue;
            p += 8;
            if (nulo)
                return DBNull.Value;
            var texto = new StringBuilder();
            for (int trozo; (trozo = BitConverter.ToInt32(d, p)) > 0; p += trozo)
            {
                p += 4;
                texto.Append(Encoding.Unicode.GetString(d, p, trozo));
            }
            p += 4;
            return texto.ToString();
        }

        // Hora UTC en unidades de 10^-escala s, días desde 0001-01-01 (3 bytes) y desfase en minutos.
        private static DateTimeOffset LeerDateTimeOffset(byte[] d, int i, int largo, int escala)
        {
            long hora = 0;
            for (int b = 0; b < largo - 5; b++)
                hora |= (long)d[i + b] << (8 * b);
            hora *= (long)Math.Pow(10, 7 - escala);
            int dias = d[i + largo - 5] | d[i + largo - 4] << 8 | d[i + largo - 3] << 16;
            return new DateTimeOffset(dias * TimeSpan.TicksPerDay + hora, TimeSpan.Zero)
                .ToOffset(TimeSpan.FromMinutes(BitConverter.ToInt16(d, i + largo - 2)));
        }

        // Lo que EF Core envía, en la forma de SQLite: sin líneas SET, TOP(n) como LIMIT n y OUTPUT como RETURNING.
        private static string ASqlite(string sql)
        {
            var final = "";
            // SET lines are dropped without taking effect, so an option such as NOCOUNT ON changes
            // nothing here, unlike SQL Server.
            sql = Regex.Replace(sql, @"^SET [^;]*;\s*", "", RegexOptions.Multiline);
            sql = Regex.Replace(sql, @"\bTOP\((.+?)\)\s*", m => { final = " LIMIT " + m.Groups[1].Value; return ""; });
            sql = Regex.Replace(sql, @"\s*\bOUTPUT ([^\r\n]+)",
                m => { final = " RETURNING " + m.Groups[1].Value.Replace("INSERTED.", ""); return ""; });
            return sql.TrimEnd().TrimEnd(';') + final + ";";
        }

        // Resultados como COLMETADATA, ROW y DONE; un fallo como ERROR y DONE con error.
        private byte[] Ejecutar(SqliteConnection db, Func<(string Sql, List<SqliteParameter> Parametros)> leer)
        {
            var (salida, w) = Escritor();
            try
            {
                var (sql, parametros) = leer();
                using var cmd = db.CreateCommand();
                cmd.CommandText = ASqlite(sql);
                cmd.Parameters.AddRange(parametros);
                using var r = cmd.ExecuteReader();
                long filas = r.RecordsAffected;
                if (r.FieldCount > 0)
                {
                    var tipos = new byte[r.FieldCount];
                    w.Write((byte)0x81);
                    w.Write((ushort)r.FieldCount);
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        // The column type comes from SQLite's declared type name, so every column
                        // that is not integer, float or date is sent as nvarchar(8000), where SQL
                        // Server sends the real type, such as bit or decimal.
                        tipos[i] = TipoColumna(r.GetDataTypeName(i).ToLowerInvariant());
                        w.Write(0u);
                        w.Write((ushort)0x0001);
                        w.Write(tipos[i]);
                        if (tipos[i] == 0xE7)
                        {
                            w.Write((ushort)8000);
                            w.Write(Colacion);
                        }
                        else
                            w.Write((byte)(tipos[i] == 0x2B ? 7 : tipos[i] == 0x26 ? 4 : 8));
                        BVarchar(w, r.GetName(i));
                    }
                    for (filas = 0; r.Read(); filas++)
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < r.FieldCount; i++)
                            EscribirValor(w, tipos[i], r, i);
                    }
                }
                EscribirDone(w, 0x0010, filas);
                return salida.ToArray();
            }
            catch (Exception e)
            {
                return Error(e.Message);
            }
        }

        private static byte TipoColumna(string tipo) =>
            tipo.StartsWith("datetimeoffset") ? (byte)0x2B
            : tipo.StartsWith("datetime") ? (byte)0x6F
            : tipo.Contains("int") ? (byte)0x26
            : tipo is "float" or "real" ? (byte)0x6D
            : (byte)0xE7;

        private static void EscribirValor(BinaryWriter w, byte tipo, SqliteDataReader r, int i)
        {
            if (r.IsDBNull(i))
            {
                if (tipo == 0xE7)
                    w.Write((ushort)0xFFFF);
                else
                    w.Write((byte)0);
                return;
            }
            switch (tipo)
            {
                case 0x26:
                    w.Write((byte)4);
                    // A column whose type name contains "int", bigint included, is always sent as
                    // a 4-byte int, whereas SQL Server sends bigint as 8 bytes.
                    w.Write(r.GetInt32(i));
                    break;
                case 0x6D:
                    w.Write((byte)8);
                    w.Write(r.GetDouble(i));
                    break;
                case 0x6F:
                    var fecha = r.GetDateTime(i);
                    w.Write((byte)8);
                    w.Write((fecha.Date - Base1900).Days);
                    w.Write((uint)Math.Round(fecha.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    break;
                case 0x2B:
                    var instante = r.GetDateTimeOffset(i);
                    var utc = instante.UtcDateTime;
                    w.Write((byte)10);
                    w.Write(BitConverter.GetBytes(utc.TimeOfDay.Ticks), 0, 5);
                    w.Write(BitConverter.GetBytes((int)(utc.Date.Ticks / TimeSpan.TicksPerDay)), 0, 3);
                    w.Write((short)instante.Offset.TotalMinutes);
                    break;
                default:
                    var texto = Encoding.Unicode.GetBytes(r.GetString(i));
                    w.Write((ushort)texto.Length);
                    w.Write(texto);
                    break;
            }
        }

        private static byte[] Error(string mensaje)
        {
            var (salida, w) = Escritor();
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + mensaje.Length * 2 + 1 + 1 + 4));
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)mensaje.Length);
            w.Write(Encoding.Unicode.GetBytes(mensaje));
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write(1);
            EscribirDone(w, 0x0002, 0);
            return salida.ToArray();
        }

        private static void EscribirDone(BinaryWriter w, ushort estado, long filas)
        {
            w.Write((byte)0xFD);
            w.Write(estado);
            w.Write((ushort)0);
            w.Write(filas);
        }

        private static void BVarchar(BinaryWriter w, string texto)
        {
            w.Write((byte)texto.Length);
            w.Write(Encoding.Unicode.GetBytes(texto));
        }

        private static (MemoryStream, BinaryWriter) Escritor()
        {
            var salida = new MemoryStream();
            return (salida, new BinaryWriter(salida));
        }
    }
}
