// Does the Kactus client's part, which can't be had here: connects KSoNivel, logs in, runs one SQL and lists the providers through MIDAS IAppServer.
using System;
using KSoNivelBD;

namespace KSoNivelEjemplo
{
    class Programa
    {
        //Uso: HOST PUERTO USUARIO CLAVE SQL
        static int Main(string[] args)
        {
            // The finally disposes the level even when login or the SQL returns an error or
            // throws.
            KSoNivel nivel = new KSoNivel();
            try
            {
                Object datos;
                String error;
                nivel.Set_Appserver(args[0], args[1]);
                // The || stops at the first nonzero result, so the SQL runs only after a
                // successful login, and error holds the message of whichever call failed.
                if (nivel.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) != 0
                    || nivel.EjecutarSQL(new object[] { args[4] }, out datos, out error) != 0)
                {
                    Console.WriteLine(error);
                    return 1;
                }
                foreach (object fila in (object[])datos) Console.WriteLine(fila);
                Console.WriteLine(((Midas.IAppServer)nivel).AS_GetProviderNames());
                return 0;
            }
            finally { nivel.Dispose(); }
        }
    }
}
