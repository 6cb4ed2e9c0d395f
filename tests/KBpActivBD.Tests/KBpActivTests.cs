using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KBpActivBD.Tests
{
    /// <summary>
    /// Drives KBpActiv through its public members, as the COM host does, against the stand-in server.
    /// </summary>
    public class KBpActivTests
    {
        /// <summary>
        /// Flattens each row into one comma-joined string, so that whole result sets compare as
        /// plain arrays. For example, the row { 1, "Ana" } becomes "1,Ana".
        /// </summary>
        private static object[] Rows(object result)
        {
            return Array.ConvertAll((object[])result, row => (object)string.Join(",", (object[])row));
        }

        /// <summary>
        /// A table t (id, nombre) with the rows given, through EjecutarSQL.
        /// </summary>
        private static void CreateTable(KBpActiv app, params string[] names)
        {
            // The ids run from 1 in the order the names are given, so CreateTable(app, "Ana",
            // "Luis") gives rows 1 Ana and 2 Luis.
            Assert.Equal(0, app.EjecutarSQL(new object[] { "CREATE TABLE t (id INTEGER PRIMARY KEY, nombre TEXT)" }, out _, out _));
            for (int i = 0; i < names.Length; i++)
            {
                Assert.Equal(0, app.EjecutarSQL(new object[] { "INSERT INTO t VALUES (?, ?)", i + 1, names[i] }, out _, out _));
            }
        }

        [Fact]
        public void ProgramLogin_AcceptsTheRightPasswordOnly()
        {
            using var server = new StandInServer();
            var app = server.Connected();

            Assert.NotEqual(0, app.ProgramLogin(new object[] { "ana", "otra" }, out _, out string error));
            Assert.Equal("Usuario o clave no válidos", error);
            Assert.Equal(0, app.ProgramLogin(new object[] { "ana", StandInServer.Password }, out object dataOut, out _));
            Assert.Equal("ana", ((object[])dataOut)[0]);
        }

        [Fact]
        public void EjecutarSQL_RunsStatementsWithParameters()
        {
            using var server = new StandInServer();
            var app = server.LoggedIn();
            CreateTable(app, "Ana", "Luis");

            // The value after the SQL text is bound to the single placeholder. Here it is 1, so
            // both rows match.
            Assert.Equal(0, app.EjecutarSQL(new object[] { "SELECT * FROM t WHERE id >= ? ORDER BY id", 1 }, out object rows, out string error));
            Assert.Equal(new object[] { "1,Ana", "2,Luis" }, Rows(rows));
            Assert.Equal("", error);
            Assert.NotEqual(0, app.EjecutarSQL(new object[] { "SELECT * FROM nada" }, out _, out error));
            Assert.Contains("no such table", error);
        }

        [Fact]
        public void AS_GetRecords_ReadsTheProvidersRows()
        {
            using var server = new StandInServer();
            var app = server.LoggedIn();
            CreateTable(app, "Ana", "Luis", "Eva");
            object owner = null, parameters = new object[] { 2 };

            // Three rows exist, but id >= 2 with Count 2 yields exactly Luis and Eva. RecsOut must
            // report that number.
            object rows = app.AS_GetRecords("t", 2, out int count, 0, "SELECT * FROM t WHERE id >= ?", ref parameters, ref owner);
            Assert.Equal(new object[] { "2,Luis", "3,Eva" }, Rows(rows));
            Assert.Equal(2, count);
            // Passing DBNull as Params with no CommandText reads the whole table. Count -1 means
            // no limit, so all 3 rows come back.
            parameters = DBNull.Value;
            app.AS_GetRecords("t", -1, out count, 0, null, ref parameters, ref owner);
            Assert.Equal(3, count);
            // The ref Params is written back as an empty string when DBNull went in.
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_ApplyUpdates_InsertsTheDeltaRows()
        {
            using var server = new StandInServer();
            var app = server.LoggedIn();
            CreateTable(app);
            object owner = null, parameters = DBNull.Value;

            object result = app.AS_ApplyUpdates("t", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, 0, out int errors, ref owner);
            Assert.Equal(DBNull.Value, result);
            Assert.Equal(0, errors);
            Assert.Equal(new object[] { "1,Ana", "2,Luis" }, Rows(app.AS_GetRecords("t", -1, out _, 0, null, ref parameters, ref owner)));
            // Id 1 is already the primary key of a row, so this insert fails and counts as one
            // error.
            app.AS_ApplyUpdates("t", new object[] { new object[] { 1, "Otra" } }, 0, out errors, ref owner);
            Assert.Equal(1, errors);
        }

        [Fact]
        public void Providers_AreTheTables()
        {
            using var server = new StandInServer();
            var app = server.LoggedIn();
            CreateTable(app, "Ana", "Luis");
            // The values are in placeholder order: the new nombre first, then the id.
            object owner = null, parameters = new object[] { "Eva", 2 };

            Assert.Equal("t", app.AS_GetProviderNames());
            Assert.Equal(new object[] { "id", "nombre" }, app.AS_GetParams("t", ref owner));
            Assert.Equal(new object[] { "2,Luis" }, Rows(app.AS_RowRequest("t", 2, 0, ref owner)));
            app.AS_Execute("t", "UPDATE t SET nombre = ? WHERE id = ?", ref parameters, ref owner);
            Assert.Equal(new object[] { "2,Eva" }, Rows(app.AS_RowRequest("t", 2, 0, ref owner)));
            Assert.Equal(new object[] { "a", 1 }, app.AS_DataRequest("t", new object[] { "a", 1 }));
            // DBNull data comes back as a one-element array holding an empty string, as Generic
            // does below.
            Assert.Equal(new object[] { "" }, app.AS_DataRequest("t", DBNull.Value));
        }

        [Fact]
        public void Generic_SendsItsDataBack()
        {
            using var server = new StandInServer();
            var app = server.LoggedIn();

            Assert.Equal(0, app.Generic(new object[] { "x", 2 }, out object dataOut));
            Assert.Equal(new object[] { "x", 2 }, dataOut);
            app.Generic(DBNull.Value, out dataOut);
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_GivesTheServersClock()
        {
            using var server = new StandInServer();
            var app = server.LoggedIn();

            // A one-minute window on each side tolerates call latency without pinning an exact
            // time.
            Assert.InRange(app.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_ReachTheServer()
        {
            using var server = new StandInServer();
            var app = server.LoggedIn();

            app.ActualizarSalidas("NOM001");
            app.AsignaEmpresa(new object[] { "EMP01" });
            Assert.True(server.Logged("ActualizarSalidas NOM001"));
            Assert.True(server.Logged("AsignaEmpresa EMP01"));
        }

        [Fact]
        public void BuscarPathProgramaArregloAndGenerarRMT_AnswerForEachEntry()
        {
            using var server = new StandInServer();
            var app = server.LoggedIn();

            app.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "", "U", "ana", out object paths);
            Assert.Collection((object[])paths, p => Assert.EndsWith("/NOM001.exe", (string)p), p => Assert.EndsWith("/NOM002.exe", (string)p));
            Assert.Equal(3, app.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void Errors_BecomeCOMException()
        {
            using var server = new StandInServer();
            var app = server.Connected();
            var nowhere = new KBpActiv();
            // FreePort releases the port it finds, so nothing listens there and every call on
            // nowhere fails.
            nowhere.Set_Appserver("localhost:" + StandInServer.FreePort(), "KBpActivWCF");

            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => app.Generic(DBNull.Value, out _)).Message);
            Assert.Throws<COMException>(() => nowhere.BuscarFechaServidor());
        }

        [Fact]
        public void DroppedConnection_ReconnectsAndLogsInAgain()
        {
            using var server = new StandInServer();
            var app = server.LoggedIn("luis");
            // The restarted server has the same port but a new session, and Kill has cleared the
            // old log. The next call therefore only succeeds if KBpActiv reconnects and logs in
            // again as luis on its own.
            server.Kill();
            server.Start();

            Assert.Equal(3, app.GenerarRMT(new object[] { 1, 2, 3 }));
            Assert.True(server.Logged("ProgramLogin luis"));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            using var server = new StandInServer();
            var app = server.LoggedIn();
            app.Dispose();

            // After Dispose, calls fail with a COMException instead of reconnecting.
            Assert.Throws<COMException>(() => app.BuscarFechaServidor());
        }
    }
}
