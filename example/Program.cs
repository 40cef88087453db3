/*
 * Runs a console client against the application server. It reads the server, port and user from up
 * to three positional arguments, creates one KNmHocof and calls it through both IKNmHocof and
 * Midas.IAppServer. After pointing it at the server and logging in, it writes and reads records
 * for provider "Clientes", lists the providers, sets a company, runs SQL and asks for the server's
 * date. The exit code is 0 on success and 1 on a rejected login or a COMException, and the object
 * is disposed on every path.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using KNmHocofBD;

namespace Example
{
    // Hace la parte del cliente COM: crea KNmHocof y lo llama por sus interfaces.
    public static class Program
    {
        public static int Main(string[] args)
        {
            string servidor = args.Length > 0 ? args[0] : "localhost";
            string puerto = args.Length > 1 ? args[1] : "8050";
            string usuario = args.Length > 2 ? args[2] : "jperez";
            KNmHocof objeto = new KNmHocof();
            // Both references are the same object, so the login made through programa comes before
            // the provider calls made through appServer.
            IKNmHocof programa = objeto;
            Midas.IAppServer appServer = objeto;
            try
            {
                programa.Set_Appserver(servidor, puerto);
                Object datos;
                String error;
                // A result of 1 means the login was rejected and error holds the reason; the tests
                // get "Usuario requerido" for an empty user.
                if (programa.ProgramLogin(new Object[] { usuario }, out datos, out error) == 1)
                {
                    Console.WriteLine("ProgramLogin: " + error);
                    return 1;
                }
                Console.WriteLine("ProgramLogin: " + ((Object[])datos)[0]);

                int errores;
                Object owner = null;
                appServer.AS_ApplyUpdates("Clientes", Encoding.UTF8.GetBytes("1;Ana\n2;Luis\n"), 0, out errores, ref owner);
                Console.WriteLine("AS_ApplyUpdates: errores " + errores);
                int registros;
                Object parametros = DBNull.Value;
                Object paquete = appServer.AS_GetRecords("Clientes", -1, out registros, 0, null, ref parametros, ref owner);
                Console.Write("AS_GetRecords: " + registros + " registros\n" + Encoding.UTF8.GetString((byte[])paquete));
                Console.WriteLine("AS_GetProviderNames: " + appServer.AS_GetProviderNames());

                // The company is set before EjecutarSQL, whose result the tests expect to begin
                // with that company.
                programa.AsignaEmpresa(new Object[] { "Empresa01" });
                programa.EjecutarSQL(new Object[] { "SELECT * FROM Clientes" }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + string.Join(" | ", (Object[])datos));
                Console.WriteLine("BuscarFechaServidor: " + programa.BuscarFechaServidor());
                return 0;
            }
            catch (COMException ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                // This runs on the early return after a failed login too; the tests expect calls
                // made after Dispose to throw COMException.
                objeto.Dispose();
            }
        }
    }
}
