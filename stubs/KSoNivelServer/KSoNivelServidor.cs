// Stand-in for the Kactus application server, a host that can't be had here: serves IKSoNivelWCF on localhost over net.tcp, its data in one in-memory SQLite database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KSoNivelBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KSoNivelServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KSoNivelServidor : IKSoNivelWCF
    {
        private static readonly SqliteConnection g_base = AbrirBase();
        private String g_usuario = "";
        private String g_empresa = "";

        static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]));
            Console.WriteLine("KSoNivelServer escuchando en net.tcp://localhost:" + args[0] + "/IKSoNivelWCF");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public static ServiceHost Iniciar(int pPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(KSoNivelServidor));
            host.AddServiceEndpoint(typeof(IKSoNivelWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + pPuerto + "/IKSoNivelWCF");
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        private static SqliteConnection AbrirBase()
        {
            SqliteConnection conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            return conexion;
        }

        //Ejecuta pSQL con pArgs en sus ?: una consulta da sus filas (campos separados por tabulador), lo demas las filas afectadas
        private static object[] Ejecutar(String pSQL, IEnumerable<object> pArgs)
        {
            lock (g_base)
            {
                try
                {
                    using (SqliteCommand comando = new SqliteCommand(pSQL, g_base))
                    {
                        foreach (object arg in pArgs) comando.Parameters.Add(new SqliteParameter { Value = arg });
                        using (SqliteDataReader lector = comando.ExecuteReader())
                        {
                            if (lector.FieldCount == 0) return new object[] { lector.RecordsAffected };
                            List<object> filas = new List<object>();
                            while (lector.Read())
                                filas.Add(String.Join("\t", Enumerable.Range(0, lector.FieldCount).Select(i => Convert.ToString(lector.GetValue(i)))));
                            return filas.ToArray();
                        }
                    }
                }
                catch (SqliteException sqlite_error) { throw new FaultException(sqlite_error.Message); }
            }
        }

        private static String Paquete(IEnumerable<object> pFilas)
        {
            return String.Join("\n", pFilas);
        }

        //Filas del proveedor cuya primera columna es una de pClaves
        private static String FilasPorClave(String pProveedor, IEnumerable<object> pClaves)
        {
            List<String> claves = pClaves.Select(Convert.ToString).ToList();
            return Paquete(Ejecutar("SELECT * FROM " + pProveedor, new object[0]).Where(f => claves.Contains(((String)f).Split('\t')[0])));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "";
            if (pDataIN.Length < 2 || String.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || String.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "Usuario o clave vacios";
                return 1;
            }
            g_usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { g_usuario };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            g_empresa = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { g_usuario, g_empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Ejecutar("CREATE TABLE IF NOT EXISTS salidas (programa, usuario)", new object[0]);
            Ejecutar("INSERT INTO salidas VALUES (?, ?)", new object[] { pStCodProg, g_usuario });
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            try
            {
                pDataOUT = Ejecutar((String)pDataIN[0], pDataIN.Skip(1));
                return 0;
            }
            catch (FaultException fault_error)
            {
                pDataOUT = new object[0];
                pStError = fault_error.Message;
                return 1;
            }
        }

        public object AS_GetProviderNames()
        {
            return Paquete(Ejecutar("SELECT name FROM sqlite_master WHERE type = 'table'", new object[0]));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] filas = Ejecutar(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, Params);
            if (Count >= 0) filas = filas.Take(Count).ToArray();
            RecsOut = filas.Length;
            return Paquete(filas);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<String> errores = new List<String>();
            foreach (String linea in Convert.ToString(Delta).Split('\n'))
            {
                String[] campos = linea.Split('\t');
                try { Ejecutar("INSERT INTO " + ProviderName + " VALUES (" + String.Join(", ", campos.Select(c => "?")) + ")", campos); }
                catch (FaultException fault_error) { errores.Add(fault_error.Message); }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : String.Join("\n", errores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return String.Join("\t", Ejecutar("PRAGMA table_info(" + ProviderName + ")", new object[0]).Select(f => ((String)f).Split('\t')[1]));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return FilasPorClave(ProviderName, new[] { Row });
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return FilasPorClave(ProviderName, Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Ejecutar(CommandText, new[] { Params })[0];
        }
    }
}
