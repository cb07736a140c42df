using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KSoNivelBD;
using KSoNivelServer;
using Xunit;

namespace KSoNivelBD.Tests
{
    //KSoNivel como lo usa el cliente Kactus, contra el servidor sustituto abierto en un puerto libre
    public class KSoNivelTests
    {
        /// <summary>
        /// Static initializers run in textual order, so the port exists before g_host parses it;
        /// swapped, int.Parse would get null and the type initializer would fail.
        /// </summary>
        private static readonly String g_puerto = PuertoLibre();
        private static ServiceHost g_host = KSoNivelServidor.Iniciar(int.Parse(g_puerto));

        private static String PuertoLibre()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so the service
            // host can bind it.
            TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto.ToString();
        }

        private static KSoNivel Conectar()
        {
            KSoNivel nivel = new KSoNivel();
            nivel.Set_Appserver("localhost", g_puerto);
            Object datos;
            String error;
            Assert.Equal(0, nivel.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            return nivel;
        }

        private static object[] Sql(KSoNivel nivel, params object[] pDataIN)
        {
            Object datos;
            String error;
            // Asserting code 0 here makes a bad statement fail at its call; the rows come back as
            // tab-joined strings, or one element with the affected count for non-queries.
            Assert.Equal(0, nivel.EjecutarSQL(pDataIN, out datos, out error));
            return (object[])datos;
        }

        //Tabla pTabla (id, nombre) con las filas 1 Ana y 2 Luis
        private static KSoNivel ConectarConTabla(String pTabla)
        {
            KSoNivel nivel = Conectar();
            Sql(nivel, "CREATE TABLE " + pTabla + " (id, nombre)");
            Sql(nivel, "INSERT INTO " + pTabla + " VALUES (1, 'Ana'), (2, 'Luis')");
            return nivel;
        }

        [Fact]
        public void ProgramLogin_ConClaveVacia_Rechaza()
        {
            KSoNivel nivel = new KSoNivel();
            nivel.Set_Appserver("localhost", g_puerto);
            Object datos;
            String error;
            Assert.Equal(1, nivel.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Equal("Usuario o clave vacios", error);
        }

        [Fact]
        public void AsignaEmpresa_Y_Generic_DevuelvenUsuarioYEmpresa()
        {
            KSoNivel nivel = Conectar();
            nivel.AsignaEmpresa(new object[] { "E01" });
            Object datos;
            Assert.Equal(2, nivel.Generic(new object[] { "a", "b" }, out datos));
            Assert.Equal(new object[] { "ana", "E01", "a", "b" }, datos);
            // Per the expected data, a DBNull argument reaches the server as a one-element array,
            // so the count is 1 and that element comes back as "".
            Assert.Equal(1, nivel.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "ana", "E01", "" }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_DaLaHoraDelServidor()
        {
            // A two-minute window around the local clock only checks that a DateTime makes the
            // round trip, since both ends share this machine.
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DaUnaRutaPorPrograma()
        {
            Object datos;
            Conectar().BuscarPathProgramaArreglo(new object[] { "NOMINA", "PERSONAL" }, "-p", "A", "ana", out datos);
            Assert.Equal(new object[] { "NOMINA.exe -p", "PERSONAL.exe -p" }, datos);
        }

        [Fact]
        public void ActualizarSalidas_QuedaEnSalidas()
        {
            KSoNivel nivel = Conectar();
            nivel.ActualizarSalidas("PRG77");
            // The salidas table is created on first use; the row reads "PRG77\tana" because the
            // session user "ana" is stored beside the program.
            Assert.Equal(new object[] { "PRG77\tana" }, Sql(nivel, "SELECT * FROM salidas WHERE programa = ?", "PRG77"));
        }

        [Fact]
        public void EjecutarSQL_DaFilas_Y_ErrorConSQLMalo()
        {
            KSoNivel nivel = ConectarConTabla("sql_t");
            Assert.Equal(new object[] { "2\tLuis" }, Sql(nivel, "SELECT * FROM sql_t WHERE id = ?", 2));
            Object datos;
            String error;
            // The SQLite error becomes a FaultException that EjecutarSQL catches, so it arrives as
            // code 1 plus message rather than an exception.
            Assert.Equal(1, nivel.EjecutarSQL(new object[] { "SELECT * FROM no_existe" }, out datos, out error));
            Assert.Contains("no such table: no_existe", error);
        }

        [Fact]
        public void GenerarRMT_CuentaLosDatos()
        {
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AS_GetProviderNames_ListaLasTablas()
        {
            // Contains rather than Equal because tables made by other tests sit in the same
            // database.
            Assert.Contains("prov_t", ((String)ConectarConTabla("prov_t").AS_GetProviderNames()).Split('\n'));
        }

        [Fact]
        public void AS_GetRecords_ConCommandTextNulo_Y_CadaFormaDeParams()
        {
            KSoNivel nivel = ConectarConTabla("rec_t");
            Object dueno = null;
            int registros;
            Object parametros = DBNull.Value;
            Assert.Equal("1\tAna", nivel.AS_GetRecords("rec_t", 1, out registros, 0, null, ref parametros, ref dueno));
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);
            parametros = 2;
            // Count -1 skips the Take, since it is applied only when Count >= 0; a scalar Params
            // binds the single ?.
            Assert.Equal("2\tLuis", nivel.AS_GetRecords("rec_t", -1, out registros, 0, "SELECT * FROM rec_t WHERE id = ?", ref parametros, ref dueno));
            parametros = new object[] { 1, 2 };
            // An array Params binds its elements to the ? marks in order: 1 and 2 select both
            // rows, joined with "\n".
            Assert.Equal("1\tAna\n2\tLuis", nivel.AS_GetRecords("rec_t", -1, out registros, 0, "SELECT * FROM rec_t WHERE id IN (?, ?)", ref parametros, ref dueno));
            Assert.Equal(2, registros);
        }

        [Fact]
        public void AS_ApplyUpdates_SinErroresDaDBNull_ConErroresLosCuenta()
        {
            KSoNivel nivel = ConectarConTabla("upd_t");
            Object dueno = null;
            int errores;
            Assert.Equal(DBNull.Value, nivel.AS_ApplyUpdates("upd_t", "3\tEva\n4\tRosa", 0, out errores, ref dueno));
            Assert.Equal(0, errores);
            // The line "6" has one value for two columns and fails alone, because each line is its
            // own INSERT; "5\tJuan" still goes in, as the SELECT below shows.
            Assert.Contains("columns", (String)nivel.AS_ApplyUpdates("upd_t", "5\tJuan\n6", 0, out errores, ref dueno));
            Assert.Equal(1, errores);
            Assert.Equal(new object[] { "3\tEva", "4\tRosa", "5\tJuan" }, Sql(nivel, "SELECT * FROM upd_t WHERE id > 2"));
        }

        [Fact]
        public void AS_GetParams_DaLasColumnas()
        {
            Object dueno = null;
            Assert.Equal("id\tnombre", ConectarConTabla("par_t").AS_GetParams("par_t", ref dueno));
        }

        [Fact]
        public void AS_RowRequest_DaLaFilaDeLaClave()
        {
            Object dueno = null;
            // FilasPorClave compares the first column's text with Convert.ToString of the key, so
            // the integer 2 matches "2"; RequestType is ignored.
            Assert.Equal("2\tLuis", ConectarConTabla("row_t").AS_RowRequest("row_t", 2, 0, ref dueno));
        }

        [Fact]
        public void AS_DataRequest_DaLasFilasDeLasClaves_Y_NadaConDBNull()
        {
            KSoNivel nivel = ConectarConTabla("dat_t");
            Assert.Equal("1\tAna\n2\tLuis", nivel.AS_DataRequest("dat_t", new object[] { 1, 2 }));
            // Whatever the DBNull becomes matches no first column, so zero rows join to "".
            Assert.Equal("", nivel.AS_DataRequest("dat_t", DBNull.Value));
        }

        [Fact]
        public void AS_Execute_DevuelveLasFilasAfectadas()
        {
            KSoNivel nivel = ConectarConTabla("exe_t");
            Object parametros = "Ana";
            Object dueno = null;
            nivel.AS_Execute("exe_t", "DELETE FROM exe_t WHERE nombre = ?", ref parametros, ref dueno);
            Assert.Equal(1, parametros);
            Assert.Equal(new object[] { "2\tLuis" }, Sql(nivel, "SELECT * FROM exe_t"));
        }

        [Fact]
        public void ErrorDelServidor_LlegaComoCOMException()
        {
            Object parametros = DBNull.Value;
            Object dueno = null;
            int registros;
            COMException error = Assert.Throws<COMException>(() => Conectar().AS_GetRecords("falta_t", -1, out registros, 0, "", ref parametros, ref dueno));
            Assert.Contains("no such table: falta_t", error.Message);
        }

        [Fact]
        public void SesionCaida_DaCOMException_Y_SeReconecta()
        {
            KSoNivel nivel = Conectar();
            // Restarting the host drops the session, so the existing channel can no longer be
            // used.
            g_host.Close();
            g_host = KSoNivelServidor.Iniciar(int.Parse(g_puerto));
            COMException error = Assert.Throws<COMException>(() => nivel.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", error.Message);
            // Set_Appserver on the same object opens a new channel, after which login and later
            // calls work again.
            nivel.Set_Appserver("localhost", g_puerto);
            Object datos;
            String texto;
            Assert.Equal(0, nivel.ProgramLogin(new object[] { "ana", "clave" }, out datos, out texto));
            Assert.Equal(1, nivel.GenerarRMT(new object[] { "a" }));
            g_host.Close();
            g_host = KSoNivelServidor.Iniciar(int.Parse(g_puerto));
            // After a second drop, ProgramLogin is expected to report the failure through its code
            // and text, not to throw.
            Assert.NotEqual(0, nivel.ProgramLogin(new object[] { "ana", "clave" }, out datos, out texto));
            Assert.False(String.IsNullOrEmpty(texto));
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KSoNivel nivel = Conectar();
            nivel.Dispose();
            // After Dispose, calls are expected to fail with COMException, the same type as a
            // dropped session.
            Assert.Throws<COMException>(() => nivel.BuscarFechaServidor());
        }
    }
}
