using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmAplecBD;
using Xunit;

namespace KNmAplecBD.Tests
{
    /// <summary>
    /// Drives KNmAplec as its COM caller does, over net.tcp to the stand-in application server,
    /// which each test starts on a free loopback port.
    /// </summary>
    public class KNmAplecTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;

        public KNmAplecTests()
        {
            // Binding port 0 makes the system choose an unused loopback port, read back from
            // LocalEndpoint; stopping the listener frees it for the host started next.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.Program.Start(port);
        }

        public void Dispose()
        {
            host.Abort();
        }

        private KNmAplec Conectar()
        {
            var aplec = new KNmAplec();
            aplec.Set_Appserver("127.0.0.1", port.ToString());
            return aplec;
        }

        private KNmAplec Ingresar()
        {
            var aplec = Conectar();
            object salida;
            string error;
            Assert.Equal(0, aplec.ProgramLogin(new object[] { "ana" }, out salida, out error));
            return aplec;
        }

        private void Reiniciar()
        {
            // Aborting drops every session the old host held, so a KNmAplec connected before the
            // restart keeps a channel the new host does not know.
            host.Abort();
            host = AppServer.Program.Start(port);
        }

        private static string Consola(Action llamada)
        {
            // Console.Out is restored in finally, so a call that throws cannot leave later output
            // going into the writer.
            var anterior = Console.Out;
            var escrito = new StringWriter();
            Console.SetOut(escrito);
            try { llamada(); }
            finally { Console.SetOut(anterior); }
            return escrito.ToString();
        }

        [Fact]
        public void ProgramLogin_acepta_un_usuario_y_rechaza_uno_vacio()
        {
            object salida;
            string error;
            // Each login uses a fresh KNmAplec, so the empty user below is tried on a new session.
            Assert.Equal(0, Conectar().ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, (object[])salida);
            Assert.Equal(1, Conectar().ProgramLogin(new object[] { "" }, out salida, out error));
            Assert.Contains("Usuario vacio", error);
        }

        [Fact]
        public void Generic_envia_sus_datos_y_DBNull_como_un_texto_vacio()
        {
            var aplec = Ingresar();
            object salida;
            Assert.Equal(2, aplec.Generic(new object[] { "uno", 2 }, out salida));
            Assert.Equal(new object[] { "uno", 2 }, (object[])salida);
            Assert.Equal(1, aplec.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_da_el_reloj_del_servidor()
        {
            Assert.InRange(Ingresar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_GenerarRMT_y_AsignaEmpresa_llegan_al_servidor()
        {
            var aplec = Ingresar();
            int rmt = 0;
            var escrito = Consola(() =>
            {
                aplec.ActualizarSalidas("NM0001");
                rmt = aplec.GenerarRMT(new object[] { "2026", "12" });
                aplec.AsignaEmpresa(new object[] { 420 });
            });
            // GenerarRMT returns the number of items sent, here 2, and each server line begins
            // with the logged-in user in brackets.
            Assert.Equal(2, rmt);
            Assert.Contains("[ana] ActualizarSalidas NM0001", escrito);
            Assert.Contains("[ana] GenerarRMT 2026,12", escrito);
            Assert.Contains("[ana] AsignaEmpresa 420", escrito);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_da_una_ruta_por_programa()
        {
            object salida;
            Ingresar().BuscarPathProgramaArreglo(new object[] { "NMNOMINA", "NMSALIDA" }, "/p", "A", "ana", out salida);
            Assert.Equal(new object[] { "A/ana/NMNOMINA /p", "A/ana/NMSALIDA /p" }, (object[])salida);
        }

        [Fact]
        public void EjecutarSQL_devuelve_el_resultado_de_la_sentencia()
        {
            object salida;
            string error;
            Assert.Equal(2, Ingresar().EjecutarSQL(new object[] { "SELECT 1 FROM DUAL WHERE 1 = ?", 1 }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1 FROM DUAL WHERE 1 = ?", 1 }, (object[])salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_ApplyUpdates_guarda_y_AS_GetRecords_y_AS_GetProviderNames_leen()
        {
            var aplec = Ingresar();
            int errores, registros;
            object propietario = null;
            Assert.Equal(DBNull.Value, aplec.AS_ApplyUpdates("Empleados", new object[] { "Ana", "Luis" }, 0, out errores, ref propietario));
            Assert.Equal(0, errores);

            object parametros = DBNull.Value;
            var datos = aplec.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref propietario);
            Assert.Equal(new object[] { "Ana", "Luis" }, (object[])datos);
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);
            // The stand-in hands back in OwnerData the Params array it received.
            Assert.Equal(new object[] { "" }, (object[])propietario);
            // A scalar Params of 7 reaches the server as the one-element array { 7 }.
            parametros = 7;
            aplec.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref propietario);
            Assert.Equal(new object[] { 7 }, (object[])propietario);
            Assert.Equal("", parametros);

            Assert.Equal("Empleados", aplec.AS_GetProviderNames());
        }

        [Fact]
        public void AS_DataRequest_envia_DBNull_como_un_texto_vacio()
        {
            var aplec = Ingresar();
            Assert.Equal(new object[] { "a", 1 }, (object[])aplec.AS_DataRequest("Empleados", new object[] { "a", 1 }));
            Assert.Equal(new object[] { "" }, (object[])aplec.AS_DataRequest("Empleados", DBNull.Value));
        }

        [Fact]
        public void AS_Execute_guarda_los_parametros_que_AS_GetParams_devuelve()
        {
            var aplec = Ingresar();
            object parametros = new object[] { "ana", 3 }, propietario = null;
            aplec.AS_Execute("Empleados", "UPDATE EMPLEADOS SET X = ?", ref parametros, ref propietario);
            // AS_Execute stores the parameters per provider in the session, so AS_GetParams gives
            // the same array back.
            Assert.Equal(new object[] { "ana", 3 }, (object[])aplec.AS_GetParams("Empleados", ref propietario));
        }

        [Fact]
        public void AS_RowRequest_devuelve_la_fila_pedida()
        {
            object propietario = null;
            Assert.Equal(new object[] { "Ana", 30 }, (object[])Ingresar().AS_RowRequest("Empleados", new object[] { "Ana", 30 }, 1, ref propietario));
        }

        [Fact]
        public void Un_fallo_del_servidor_llega_como_COMException_con_su_mensaje()
        {
            object salida;
            var ex = Assert.Throws<COMException>(() => Conectar().Generic(new object[] { "uno" }, out salida));
            Assert.Equal("La sesion no ha iniciado: llame primero a ProgramLogin", ex.Message);
        }

        [Fact]
        public void Tras_un_timeout_AS_GetRecords_reconecta_pero_EjecutarSQL_AS_ApplyUpdates_y_Generic_no_repiten()
        {
            // Mono reports the channel that a restart broke as a timeout, as it would a reply lost
            // after the server ran the call.
            var aplec = Ingresar();
            object salida;
            string error;
            Reiniciar();
            // The new session refuses every call until KNmAplec logs in again with the cached login.
            int registros;
            object parametros = 5, propietario = null;
            // AS_GetRecords is repeated on a new channel and succeeds: it returns null because the
            // new session holds no data, and OwnerData still echoes the Params sent.
            Assert.Null(aplec.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref propietario));
            Assert.Equal(new object[] { 5 }, (object[])propietario);

            Reiniciar();
            // Here the exception type and the text are joined by two spaces, while the
            // AS_ApplyUpdates case below joins them with none.
            var ex = Assert.Throws<COMException>(() => aplec.EjecutarSQL(new object[] { "INSERT INTO T VALUES (1)" }, out salida, out error));
            Assert.Equal("System.TimeoutException  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);

            // Each case starts from a freshly logged-in KNmAplec, so only the restart breaks its
            // channel.
            aplec = Ingresar();
            Reiniciar();
            ex = Assert.Throws<COMException>(() => aplec.AS_ApplyUpdates("Empleados", new object[] { "Ana" }, 0, out registros, ref propietario));
            Assert.Equal("System.TimeoutExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);

            aplec = Ingresar();
            Reiniciar();
            ex = Assert.Throws<COMException>(() => aplec.Generic(new object[] { "uno" }, out salida));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            var aplec = Ingresar();
            // After Dispose the call fails with ObjectDisposedException, whose type name begins
            // the COMException's message.
            aplec.Dispose();
            object salida;
            var ex = Assert.Throws<COMException>(() => aplec.Generic(new object[] { "uno" }, out salida));
            Assert.StartsWith("System.ObjectDisposedException", ex.Message);
        }
    }
}
