/*
 * Runs KPePerso the way the COM client does, against ServidorKPePerso hosted in this test process
 * on a free loopback port. xUnit builds a new instance for each test, so each test gets its own
 * host and a KPePerso logged in as ana, and Dispose closes both. Most expected values are the test
 * server's echoes of the session's user, its company and the call's arguments joined by commas, so
 * each one shows what KPePerso passed through. The server keeps provider data in a static
 * dictionary, so that data outlives a host restart within the process, and the reconnection test
 * relies on this.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KPePersoBD;
using KPePersoServer;
using Xunit;

namespace KPePersoBD.Tests
{
    // KPePerso COMO LO USA EL CLIENTE COM, CONTRA EL SERVIDOR DE PRUEBA EN ESTE PROCESO
    public class KPePersoTests : IDisposable
    {
        private readonly string puerto;
        private ServiceHost host;
        private readonly KPePerso kpeperso;

        public KPePersoTests()
        {
            // Port 0 makes the system pick a free port; the number is read and the listener
            // stopped so that the service host can bind the same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = ServidorKPePerso.AbreHost(puerto);
            // Ingresa asserts the login, so a refused login fails the test before its body runs.
            kpeperso = Ingresa();
        }

        public void Dispose()
        {
            kpeperso.Dispose();
            host.Close();
        }

        private KPePerso Conecta()
        {
            KPePerso k = new KPePerso();
            k.Set_Appserver("localhost", puerto);
            return k;
        }

        private KPePerso Ingresa()
        {
            KPePerso k = Conecta();
            object datosSalida;
            string txtError;
            Assert.Equal(0, k.ProgramLogin(new object[] { "ana", "secreto" }, out datosSalida, out txtError));
            return k;
        }

        private void GuardaDatos(string proveedor)
        {
            // OwnerData is a ref parameter, so it needs a variable; the delta stored here is the
            // string "delta" that the AS_GetRecords assertions expect.
            object propietario = "";
            int errores;
            kpeperso.AS_ApplyUpdates(proveedor, "delta", -1, out errores, ref propietario);
        }

        [Fact]
        public void ProgramLogin_AceptaYRechaza()
        {
            KPePerso k = Conecta();
            object datosSalida;
            string txtError;
            Assert.Equal(0, k.ProgramLogin(new object[] { "luis", "clave" }, out datosSalida, out txtError));
            Assert.Equal(new object[] { "luis" }, datosSalida);
            Assert.Equal(1, k.ProgramLogin(new object[] { "luis", "" }, out datosSalida, out txtError));
            Assert.Contains("rechazado", txtError);
            k.Dispose();
        }

        [Fact]
        public void AS_GetRecords_DevuelveLoGuardadoPorAS_ApplyUpdates()
        {
            object propietario = "dueño";
            int errores;
            // The server returns null for AS_ApplyUpdates, and the test expects KPePerso to give
            // the caller DBNull.Value instead.
            Assert.Equal(DBNull.Value, kpeperso.AS_ApplyUpdates("REGISTROS", "delta", -1, out errores, ref propietario));
            object parametros = new object[] { "p1" };
            int registros;
            Assert.Equal("delta", kpeperso.AS_GetRecords("REGISTROS", -1, out registros, 0, "select", ref parametros, ref propietario));
            Assert.Equal(1, registros);
            // The server never assigns Params, yet the test expects parametros to come back as an
            // empty string.
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_GetProviderNames_NombraLosProveedoresConDatos()
        {
            GuardaDatos("NOMBRES");
            Assert.Contains("NOMBRES", ((string)kpeperso.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetParams_AS_RowRequest_AS_DataRequest_LleganAlServidor()
        {
            object propietario = "dueño";
            // Each expected string is the server's comma join of the provider, then the row and
            // request type, then the owner data, with the data array flattened into separate
            // items.
            Assert.Equal("PROV,dueño", kpeperso.AS_GetParams("PROV", ref propietario));
            Assert.Equal("PROV,fila,2,dueño", kpeperso.AS_RowRequest("PROV", "fila", 2, ref propietario));
            Assert.Equal("PROV,a,b", kpeperso.AS_DataRequest("PROV", new object[] { "a", "b" }));
        }

        [Fact]
        public void AS_Execute_DevuelveParams()
        {
            object parametros = "p1";
            object propietario = "dueño";
            kpeperso.AS_Execute("PROV", "exec", ref parametros, ref propietario);
            Assert.Equal("PROV,exec,p1,dueño", parametros);
        }

        [Fact]
        public void Generic_DevuelveUsuarioEmpresaYDatos()
        {
            kpeperso.AsignaEmpresa(new object[] { "EMP01" });
            object datosSalida;
            // Generic returns the input count, 2, and puts the user ana and this session's company
            // EMP01 ahead of the inputs.
            Assert.Equal(2, kpeperso.Generic(new object[] { "x", "y" }, out datosSalida));
            Assert.Equal(new object[] { "ana", "EMP01", "x", "y" }, datosSalida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFecha()
        {
            Assert.InRange(kpeperso.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            // The server runs in this process and writes each call to Console, so redirecting
            // Console.Out captures its line as operation [user] arguments; the finally puts the
            // console back even if the call throws.
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                kpeperso.ActualizarSalidas("PROG01");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("ActualizarSalidas [ana] PROG01", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnPathPorPrograma()
        {
            object datosSalida;
            kpeperso.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "q", "T", "U", out datosSalida);
            Assert.Equal(new object[] { "/kactus/T/U/P1?q", "/kactus/T/U/P2?q" }, datosSalida);
        }

        [Fact]
        public void GenerarRMT_DevuelveLaRespuesta()
        {
            Assert.Equal(3, kpeperso.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveDatosOError()
        {
            object datosSalida;
            string txtError;
            Assert.Equal(0, kpeperso.EjecutarSQL(new object[] { "select 1" }, out datosSalida, out txtError));
            // The company is null because AsignaEmpresa was not called in this session.
            Assert.Equal(new object[] { "ana", null, "select 1" }, datosSalida);
            Assert.Equal(1, kpeperso.EjecutarSQL(new object[] { "" }, out datosSalida, out txtError));
            Assert.Equal("Sentencia SQL vacía", txtError);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            kpeperso.Dispose();
            // A call after Dispose is expected to fail as a COMException.
            Assert.Throws<COMException>(() => kpeperso.BuscarFechaServidor());
        }

        [Fact]
        public void ErrorDelServidor_LlegaComoCOMException()
        {
            KPePerso k = Conecta();
            object datosSalida;
            // Without ProgramLogin, the server's Registra throws a FaultException, and KPePerso is
            // expected to pass its text on inside a COMException.
            COMException ex = Assert.Throws<COMException>(() => k.Generic(new object[] { "x" }, out datosSalida));
            Assert.Contains("Sesión no iniciada", ex.Message);
            k.Dispose();
        }

        [Fact]
        public void EntradasNulas_LleganVacias()
        {
            object datosSalida;
            // DBNull.Value as input is expected to reach the server as one empty string: Generic
            // counts one item and echoes it as "" after the user and a null company.
            Assert.Equal(1, kpeperso.Generic(DBNull.Value, out datosSalida));
            Assert.Equal(new object[] { "ana", null, "" }, datosSalida);
            // PROV followed by a bare comma shows that the null data arrived as an empty value.
            Assert.Equal("PROV,", kpeperso.AS_DataRequest("PROV", DBNull.Value));
            GuardaDatos("NULOS");
            object propietario = "";
            object parametros = DBNull.Value;
            int registros;
            // A null CommandText and DBNull params still fetch the stored delta, and params come
            // back as an empty string.
            Assert.Equal("delta", kpeperso.AS_GetRecords("NULOS", -1, out registros, 0, null, ref parametros, ref propietario));
            Assert.Equal("", parametros);
        }

        [Fact]
        public void ConexionPerdida_EjecutarSQLYAS_GetRecordsIngresanDeNuevo()
        {
            GuardaDatos("RECONEXION");
            // Two more sessions log in before the restart: one will be sent AS_GetRecords and the
            // other Generic.
            KPePerso conRegistros = Ingresa();
            KPePerso conGeneric = Ingresa();
            kpeperso.AsignaEmpresa(new object[] { "EMP01" });
            // Closing and reopening the host on the same port drops every server session, so each
            // session's user and company are gone.
            host.Close();
            host = ServidorKPePerso.AbreHost(puerto);

            object datosSalida;
            string txtError;
            // EjecutarSQL still succeeds with user ana, so KPePerso is expected to log in again;
            // the company comes back null because AsignaEmpresa is not repeated.
            Assert.Equal(0, kpeperso.EjecutarSQL(new object[] { "select 1" }, out datosSalida, out txtError));
            Assert.Equal(new object[] { "ana", null, "select 1" }, datosSalida);
            object parametros = "";
            object propietario = "";
            int registros;
            // AS_GetRecords also gets through after a new login and still finds the delta, because
            // the server keeps provider data in a static field.
            Assert.Equal("delta", conRegistros.AS_GetRecords("RECONEXION", -1, out registros, 0, "", ref parametros, ref propietario));
            // Generic is expected not to log in again and to report the lost session with this
            // message.
            COMException ex = Assert.Throws<COMException>(() => conGeneric.Generic(new object[] { "x" }, out datosSalida));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            conRegistros.Dispose();
            conGeneric.Dispose();
        }
    }
}
