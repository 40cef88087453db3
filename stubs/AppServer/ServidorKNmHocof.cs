// Stand-in for the application server behind IKNmHocofWCF: answers each operation from the call's own input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmHocofBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKNmHocof : IKNmHocofWCF
    {
        // Registros de cada proveedor, uno para todas las sesiones, mientras corre el programa.
        private static readonly Dictionary<string, List<string>> registros = new Dictionary<string, List<string>>();
        private Object usuario;
        private Object empresa;

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKNmHocof));
            host.AddServiceEndpoint(typeof(IKNmHocofWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKNmHocofWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8050;
            ServiceHost host = Abrir(puerto);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + puerto + "/IKNmHocofWCF (Enter termina)");
            // Sin entrada (en segundo plano) corre hasta que lo terminen.
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Abort();
        }

        private static string Texto(object valor)
        {
            if (valor is byte[])
                valor = Encoding.UTF8.GetString((byte[])valor).Replace("\n", "\\n");
            if (valor is string)
                return "\"" + valor + "\"";
            if (valor is object[])
                return "{" + string.Join(", ", ((object[])valor).Select(Texto)) + "}";
            return valor == null ? "null" : valor.ToString();
        }

        // Imprime la operación y sus argumentos; fuera de BuscarFechaServidor exige una sesión con usuario.
        private void Llamada(string operacion, bool exigeIngreso, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (exigeIngreso && usuario == null)
                throw new FaultException("Sesión sin ingreso");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", true, ProviderName, Delta, MaxErrors, OwnerData);
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName))
                    registros[ProviderName] = new List<string>();
                registros[ProviderName].AddRange(Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        private static List<string> Registros(string proveedor)
        {
            lock (registros)
                return registros.ContainsKey(proveedor) ? registros[proveedor].ToList() : new List<string>();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", true, ProviderName, Count, Options, CommandText, Params, OwnerData);
            List<string> lista = Registros(ProviderName);
            if (Count != -1)
                lista = lista.Take(Count).ToList();
            RecsOut = lista.Count;
            return Encoding.UTF8.GetBytes(string.Concat(lista.Select(r => r + "\n")));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", true, ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames", true);
            lock (registros)
                return string.Join(",", registros.Where(p => p.Value.Count > 0).Select(p => p.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", true, ProviderName, OwnerData);
            return Registros(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", true, ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", true, ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("ProgramLogin", false, (object)pDataIN);
            pDataOUT = null;
            pStError = "";
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario requerido";
                return 1;
            }
            usuario = pDataIN[0];
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", true, (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor", false);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", true, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", true, pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", true, (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", true, (object)pDataIN);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", true, (object)pDataIN);
            pDataOUT = null;
            pStError = "";
            string sentencia = Convert.ToString(pDataIN[0]);
            if (sentencia == "")
            {
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = new object[] { empresa, sentencia };
            return 0;
        }

        public int CrearTblTemporal(object[] pDataIn, out object[] pDataOut, out string pError)
        {
            Llamada("CrearTblTemporal", true, (object)pDataIn);
            pDataOut = new object[] { "#" + pDataIn[0] };
            pError = "";
            return 0;
        }
    }
}
