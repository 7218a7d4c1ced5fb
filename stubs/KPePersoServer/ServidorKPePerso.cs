// Stand-in for the Kactus application server behind IKPePersoWCF; it is not a rebuild of it.
// Each answer is computed from the call's inputs and the session's state, and each call
// writes one console line: the operation, the session's user and the arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KPePersoBD.ServiceReference;

namespace KPePersoServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKPePerso : IKPePersoWCF
    {
        // DATOS DE LOS PROVEEDORES, COMUNES A TODO EL SERVIDOR
        private static readonly Dictionary<string, object> datosProveedores = new Dictionary<string, object>();

        private string usuario;
        private string empresa;

        public static ServiceHost AbreHost(string puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKPePerso));
            host.AddServiceEndpoint(typeof(IKPePersoWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKPePersoWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = AbreHost(args.Length > 0 ? args[0] : "8090");
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address + " (Enter para terminar)");
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            host.Close();
        }

        private static string Une(params object[] valores)
        {
            return string.Join(",", valores.SelectMany(v => v as object[] ?? new[] { v }));
        }

        private void Escribe(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + " [" + usuario + "] " + Une(argumentos));
        }

        // ESCRIBE LA LLAMADA Y EXIGE LA SESION INICIADA
        private void Registra(string operacion, params object[] argumentos)
        {
            Escribe(operacion, argumentos);
            if (usuario == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Escribe("ProgramLogin", pDataIN);
            string loUsuario = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string loClave = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            pDataOUT = new object[0];
            if (loUsuario == "" || loClave == "")
            {
                pStError = "Ingreso rechazado: usuario y clave son obligatorios";
                return 1;
            }
            usuario = loUsuario;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registra("AsignaEmpresa", pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registra("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (datosProveedores) datosProveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registra("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object loDatos;
            lock (datosProveedores)
            {
                if (!datosProveedores.TryGetValue(ProviderName, out loDatos))
                {
                    throw new FaultException("El proveedor " + ProviderName + " no tiene datos");
                }
            }
            RecsOut = 1;
            return loDatos;
        }

        public object AS_GetProviderNames()
        {
            Registra("AS_GetProviderNames");
            lock (datosProveedores) return string.Join(",", datosProveedores.Keys);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registra("AS_DataRequest", ProviderName, Data);
            return Une(ProviderName, Data);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registra("AS_GetParams", ProviderName, OwnerData);
            return Une(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registra("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Une(ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registra("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = Une(ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registra("Generic", pDataIN);
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registra("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registra("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registra("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)("/kactus/" + pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registra("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registra("EjecutarSQL", pDataIN);
            string loSql = Convert.ToString(pDataIN[0]);
            if (loSql == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { usuario, empresa, loSql };
            pStError = "";
            return 0;
        }
    }
}
