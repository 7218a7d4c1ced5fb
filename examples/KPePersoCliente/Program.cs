// Does what the Delphi MIDAS client does through COM: creates KPePerso, points it at the
// application server, logs in and asks for the server's date.
using System;
using KPePersoBD;

namespace KPePersoCliente
{
    class Program
    {
        static int Main(string[] args)
        {
            // Exit code 2 marks wrong usage; otherwise the exit code is ProgramLogin's result.
            if (args.Length < 4)
            {
                Console.WriteLine("Uso: KPePersoCliente.exe HOST PUERTO USUARIO CLAVE");
                return 2;
            }
            KPePerso servidor = new KPePerso();
            servidor.Set_Appserver(args[0], args[1]);
            object datosSalida;
            string txtError;
            int ret = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datosSalida, out txtError);
            Console.WriteLine("ProgramLogin: " + ret);
            // Array output is shown comma-joined.
            Console.WriteLine("Datos: " + (datosSalida is object[] ? string.Join(",", (object[])datosSalida) : datosSalida));
            Console.WriteLine("Error: " + txtError);
            if (ret == 0)
            {
                // The server date is asked only after a login that returned 0.
                Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            }
            servidor.Dispose();
            return ret;
        }
    }
}
