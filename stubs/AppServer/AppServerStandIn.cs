// Stand-in for the application server, not the application server: it has no database and no
// provider logic. Every answer is computed from what the call sent or from what an earlier call of
// the same session stored.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmAplecBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerStandIn : IAppServerWcf
    {
        private string usuario;
        // What AS_ApplyUpdates was sent, and what AS_Execute ran with, by provider name.
        private readonly Dictionary<string, object> datos = new Dictionary<string, object>();
        private readonly Dictionary<string, object> parametros = new Dictionary<string, object>();

        /// <summary>
        /// Every call but ProgramLogin needs a logged-in session; a new channel meets this until
        /// its caller logs in again.
        /// </summary>
        private void Sesion()
        {
            if (usuario == null)
                throw new FaultException("La sesion no ha iniciado: llame primero a ProgramLogin");
        }

        private void Escribe(string texto)
        {
            Console.WriteLine("[" + usuario + "] " + texto);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var usuarioIn = pDataIN == null || pDataIN.Length == 0 ? null : pDataIN[0] as string;
            if (string.IsNullOrEmpty(usuarioIn))
            {
                pDataOUT = new object[0];
                pStError = "Usuario vacio: no se puede iniciar la sesion";
                return 1;
            }
            usuario = usuarioIn;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Escribe("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            Escribe("GenerarRMT " + string.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            Escribe("AsignaEmpresa " + string.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            datos[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            object registros;
            datos.TryGetValue(ProviderName, out registros);
            RecsOut = registros is object[] ? ((object[])registros).Length : registros == null ? 0 : 1;
            // There is no query to run: OwnerData carries back the parameters that arrived.
            OwnerData = Params;
            return registros;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            return string.Join(",", datos.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            object resultado;
            parametros.TryGetValue(ProviderName, out resultado);
            return resultado;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            parametros[ProviderName] = Params;
            Escribe("AS_Execute " + ProviderName + ": " + CommandText);
        }
    }
}
