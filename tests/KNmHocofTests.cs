/*
 * Runs xUnit tests that exercise KNmHocof as a COM client of a ServidorKNmHocof host running in
 * the same process. xUnit builds a new instance for each test, so each test gets its own free
 * loopback port, host and client, and Dispose aborts the host and restores the console. Console
 * output is redirected into Registro, so every call the server logs can be counted or can trigger
 * a dropped session. The server's record dictionary is static, so records survive host restarts
 * and are shared by all tests in the process; each test therefore writes to its own provider name.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using Xunit;

namespace KNmHocofBD.Tests
{
    // Cada prueba abre el servidor sustituto en un puerto libre y usa KNmHocof como un cliente COM.
    public class KNmHocofTests : IDisposable
    {
        /// <summary>
        /// Kept for the whole test so that CaerSesion reopens the host on the same port and knm's
        /// address stays valid.
        /// </summary>
        private readonly int puerto;
        /// <summary>
        /// Not readonly because CaerSesion replaces it.
        /// </summary>
        private ServiceHost host;
        private readonly KNmHocof knm = new KNmHocof();
        private object datos, owner;
        private string error;
        /// <summary>
        /// The original writer, saved before the redirect in the constructor so that Dispose can
        /// put it back.
        /// </summary>
        private readonly TextWriter consola = Console.Out;
        private readonly Registro registro = new Registro();

        // Guarda lo que imprime el servidor, una línea por llamada, y avisa de cada línea.
        private class Registro : StringWriter
        {
            /// <summary>
            /// A one-shot hook that CaerSesionDurante sets and clears; it is null otherwise.
            /// </summary>
            public Action<string> AlImprimir;

            /// <summary>
            /// ServidorKNmHocof logs each call with Console.WriteLine on one string, and that call
            /// reaches this override.
            /// </summary>
            public override void WriteLine(string linea)
            {
                base.WriteLine(linea);
                // This runs on the server thread that is serving the call, which is why
                // OperationContext.Current in CaerSesionDurante is that call's session.
                AlImprimir?.Invoke(linea);
            }
        }

        public KNmHocofTests()
        {
            // Port 0 lets the system pick a free port; the listener is stopped right away so that
            // the ServiceHost can bind it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // Redirected before the host opens, so the server's first log lines already go to
            // registro.
            Console.SetOut(registro);
            host = ServidorKNmHocof.Abrir(puerto);
            knm.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            host.Abort();
            Console.SetOut(consola);
        }

        private void Ingresar()
        {
            Assert.Equal(0, knm.ProgramLogin(new object[] { "ana" }, out datos, out error));
        }

        private void CaerSesion()
        {
            // Abort drops every open session; the host then reopens on the same port, and the
            // static records are still there.
            host.Abort();
            host = ServidorKNmHocof.Abrir(puerto);
        }

        // La sesión cae una vez, cuando el servidor ya atiende la llamada y antes de que responda.
        private void CaerSesionDurante(string llamada)
        {
            registro.AlImprimir = linea =>
            {
                // Matches the start of the log line, for example "EjecutarSQL({...})" for
                // "EjecutarSQL".
                if (!linea.StartsWith(llamada))
                    return;
                // Cleared before aborting, so a repeated or later call with the same name does not
                // drop its session again.
                registro.AlImprimir = null;
                // The server method keeps running after this, so AS_ApplyUpdates still stores its
                // records, but no reply reaches the client.
                OperationContext.Current.Channel.Abort();
            };
        }

        private void Escribir(string proveedor, string registros)
        {
            int errores;
            // The server returns null; the test expects the client to give DBNull.Value instead.
            Assert.Equal(DBNull.Value, knm.AS_ApplyUpdates(proveedor, Encoding.UTF8.GetBytes(registros), 0, out errores, ref owner));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOSuError()
        {
            Ingresar();
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            Assert.Equal(1, knm.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void DatosDelProveedor_SeEscribenYSeLeen()
        {
            Ingresar();
            Escribir("Escritos", "uno\ndos\n");
            int leidos;
            object parametros = DBNull.Value;
            // With "uno" and "dos" stored, Count 1 gives only "uno\n" and leidos 1.
            object paquete = knm.AS_GetRecords("Escritos", 1, out leidos, 0, null, ref parametros, ref owner);
            Assert.Equal("uno\n", Encoding.UTF8.GetString((byte[])paquete));
            Assert.Equal(1, leidos);
            // The DBNull.Value passed in is expected to come back as an empty string.
            Assert.Equal("", parametros);
            // Contains rather than Equal, because other tests' providers can appear in the same
            // comma-separated list.
            Assert.Contains("Escritos", ((string)knm.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void OtrasLlamadasDelProveedor()
        {
            Ingresar();
            Escribir("Otros", "a\nb\nc\n");
            // Three records were written, so the count that AS_GetParams returns is 3.
            Assert.Equal(3, knm.AS_GetParams("Otros", ref owner));
            Assert.Equal("fila", knm.AS_RowRequest("Otros", "fila", 0, ref owner));
            // DBNull.Value as data is expected to join to an empty string, and an array joins to
            // "x,y".
            Assert.Equal("", knm.AS_DataRequest("Otros", DBNull.Value));
            Assert.Equal("x,y", knm.AS_DataRequest("Otros", new object[] { "x", "y" }));
            object parametros = "p";
            knm.AS_Execute("Otros", "UPDATE Otros", ref parametros, ref owner);
        }

        [Fact]
        public void LlamadasDelPrograma()
        {
            Ingresar();
            // DBNull.Value is expected to reach the server as a one-element array holding "", so
            // Generic returns length 1 and echoes {""}.
            Assert.Equal(1, knm.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, (object[])datos);
            Assert.InRange(knm.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            knm.ActualizarSalidas("P01");
            knm.BuscarPathProgramaArreglo(new object[] { "nomina", "cartera" }, "-x", "A", "ana", out datos);
            Assert.Equal(new object[] { "nomina -x", "cartera -x" }, (object[])datos);
            Assert.Equal(2, knm.GenerarRMT(new object[] { 1, 2 }));
            Assert.Equal(0, knm.CrearTblTemporal(new object[] { "tmp" }, out datos, out error));
            Assert.Equal(new object[] { "#tmp" }, (object[])datos);
            knm.AsignaEmpresa(new object[] { "E01" });
            Assert.Equal(0, knm.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "E01", "SELECT 1" }, (object[])datos);
            Assert.Equal(1, knm.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia vacía", error);
        }

        [Fact]
        public void SesionCaida_IngresaDeNuevoYRepiteLaLlamada()
        {
            Ingresar();
            Escribir("Reconexion", "r1\n");
            // After the restart the session is gone, and the test name states that knm is expected
            // to log in again and repeat the read, which still finds r1.
            CaerSesion();
            int leidos;
            object parametros = DBNull.Value;
            Assert.Equal("r1\n", Encoding.UTF8.GetString((byte[])knm.AS_GetRecords("Reconexion", -1, out leidos, 0, "", ref parametros, ref owner)));

            // Si la sesión cae después de que el servidor aplicó la llamada, no se repite: se ingresa
            // de nuevo y se informa la falla.
            CaerSesionDurante("AS_ApplyUpdates");
            Assert.Throws<COMException>(() => Escribir("Reconexion", "r2\n"));
            // r2 appears once, as "r1\nr2\n", which shows that the failed write was applied by the
            // server and not sent a second time.
            Assert.Equal("r1\nr2\n", Encoding.UTF8.GetString((byte[])knm.AS_GetRecords("Reconexion", -1, out leidos, 0, "", ref parametros, ref owner)));
            CaerSesionDurante("EjecutarSQL");
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                Assert.Throws<COMException>(() => knm.EjecutarSQL(new object[] { "UPDATE 2" }, out datos, out error)).Message);
            // Exactly one log line for UPDATE 2 proves that EjecutarSQL was not repeated after its
            // session dropped.
            Assert.Single(registro.ToString().Split('\n'), linea => linea.StartsWith("EjecutarSQL({\"UPDATE 2\"})"));
            // Only element 1 is checked, because the new session has no company assigned.
            Assert.Equal(0, knm.EjecutarSQL(new object[] { "SELECT 2" }, out datos, out error));
            Assert.Equal("SELECT 2", ((object[])datos)[1]);

            // El último ingreso fue rechazado: al reconectar se rechaza de nuevo.
            knm.ProgramLogin(new object[] { "" }, out datos, out error);
            CaerSesion();
            // The message is exactly the server's login error text, with no exception type name in
            // front of it.
            Assert.Equal("Usuario requerido", Assert.Throws<COMException>(() => knm.EjecutarSQL(new object[] { "SELECT 3" }, out datos, out error)).Message);
        }

        [Fact]
        public void Errores_LleganAlClienteComoCOMException()
        {
            // Before any login the server's fault text "Sesión sin ingreso" becomes the
            // COMException message unchanged.
            Assert.Equal("Sesión sin ingreso", Assert.Throws<COMException>(() => knm.Generic(new object[] { 1 }, out datos)).Message);
            Ingresar();
            // A string where an array is expected makes the message name
            // System.InvalidCastException.
            Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => knm.BuscarPathProgramaArreglo("nomina", "", "", "", out datos)).Message);
            CaerSesion();
            // Here the expected message is an exception type name, for example "System.…",
            // followed directly by the inactivity text.
            Assert.Matches(@"^System\.[\w.]+El tiempo de inactividad ha sido superado, por favor ingrese nuevamente$",
                Assert.Throws<COMException>(() => knm.Generic(new object[] { 1 }, out datos)).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            // Disposing an instance that never connected is expected not to throw.
            new KNmHocof().Dispose();
            Ingresar();
            knm.Dispose();
            Assert.Throws<COMException>(() => knm.BuscarFechaServidor());
        }
    }
}
