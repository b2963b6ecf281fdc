// Plays the desktop program that calls KNmAplecBD through COM: Example HOST PORT USER
using System;
using System.Linq;
using System.Runtime.InteropServices;
using KNmAplecBD;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Expects the host in args[0] and the port in args[1]; with fewer arguments the indexing
        /// inside the try throws an exception the catch does not take, though finally still
        /// disposes.
        /// </summary>
        public static void Main(string[] args)
        {
            // There is no COM here: the class is found by its ProgId, as CreateObject would.
            var tipo = typeof(IKNmAplec).Assembly.GetTypes()
                .First(t => Marshal.GenerateProgIdForType(t) == "KNmAplecBD.KNmAplec");
            // First throws if no type in the assembly has that ProgId, and the cast requires that
            // type to be KNmAplec.
            var aplec = (KNmAplec)Activator.CreateInstance(tipo);
            try
            {
                aplec.Set_Appserver(args[0], args[1]);
                object salida;
                string error;
                int login = aplec.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "" }, out salida, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + Texto(salida) + " " + error);
                if (login != 0)
                    return;
                Console.WriteLine("BuscarFechaServidor: " + aplec.BuscarFechaServidor());
                Console.WriteLine("Generic: " + aplec.Generic(new object[] { "uno", 2 }, out salida) + " " + Texto(salida));
                Console.WriteLine("EjecutarSQL: " + aplec.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS WHERE COD_EMPR = ?", 1 }, out salida, out error) + " " + Texto(salida) + " " + error);
                int errores, registros;
                object parametros = 1, propietario = null;
                aplec.AS_ApplyUpdates("Empleados", new object[] { "Ana", "Luis" }, 0, out errores, ref propietario);
                var datos = aplec.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref propietario);
                Console.WriteLine("AS_GetRecords: " + registros + " " + Texto(datos));
                Console.WriteLine("AS_GetProviderNames: " + aplec.AS_GetProviderNames());
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
            }
            finally
            {
                aplec.Dispose();
            }
        }

        /// <summary>
        /// Formats arrays recursively, so { "uno", 2 } prints as [uno, 2] and a nested array nests
        /// its brackets; null prints as an empty string.
        /// </summary>
        private static string Texto(object valor)
        {
            var arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
        }
    }
}
