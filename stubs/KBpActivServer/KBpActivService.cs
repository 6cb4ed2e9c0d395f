// Stand-in for the application server, which can't be had here: the operations of IKBpActivWCF
// over one in-memory SQLite database that all sessions share.
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KBpActivBD.ServiceReference;

namespace KBpActivServer
{
    /// <summary>
    /// One instance per session. A provider is a table of the database.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KBpActivService : IKBpActivWCF
    {
        private static SqliteConnection db;
        private static string password;

        private string user;
        private string company;

        /// <summary>
        /// Opens the shared database and keeps the password that ProgramLogin accepts.
        /// </summary>
        public static void Open(string serverPassword)
        {
            password = serverPassword;
            db = new SqliteConnection("Data Source=:memory:");
            db.Open();
        }

        /// <summary>
        /// Writes the log line of a call, then refuses it when the session has not logged in.
        /// </summary>
        private void Received(params object[] parts)
        {
            Console.WriteLine(string.Join(" ", parts));
            if (user == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        /// <summary>
        /// Runs sql with values bound to its placeholders in order, and returns at most count rows
        /// (all when count is -1). names, when given, receives the column names.
        /// </summary>
        private static object[] Query(string sql, object[] values, int count = -1, List<object> names = null)
        {
            lock (db)
            {
                using (var command = db.CreateCommand())
                {
                    command.CommandText = sql;
                    foreach (object value in values ?? new object[0])
                    {
                        var parameter = command.CreateParameter();
                        parameter.Value = value ?? DBNull.Value;
                        command.Parameters.Add(parameter);
                    }
                    var rows = new List<object>();
                    using (var reader = command.ExecuteReader())
                    {
                        for (int i = 0; names != null && i < reader.FieldCount; i++)
                        {
                            names.Add(reader.GetName(i));
                        }
                        while (rows.Count != count && reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            for (int i = 0; i < row.Length; i++)
                            {
                                row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                            }
                            rows.Add(row);
                        }
                    }
                    return rows.ToArray();
                }
            }
        }

        private static string Table(string provider)
        {
            return "\"" + provider.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The provider's column names; an unknown table fails with SQLite's message.
        /// </summary>
        private static List<object> Columns(string provider)
        {
            var names = new List<object>();
            Query("SELECT * FROM " + Table(provider), null, 0, names);
            return names;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + pDataIN[0]);
            if (!string.IsNullOrEmpty(pDataIN[0] as string) && Equals(pDataIN[1], password))
            {
                user = (string)pDataIN[0];
                pDataOUT = new object[] { user, Guid.NewGuid().ToString() };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave no válidos";
            return 1;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("EjecutarSQL", pDataIN[0]);
            var values = new object[pDataIN.Length - 1];
            Array.Copy(pDataIN, 1, values, 0, values.Length);
            try
            {
                pDataOUT = Query((string)pDataIN[0], values);
                pStError = "";
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Received("AS_GetRecords", ProviderName, CommandText);
            object[] rows = Query(string.IsNullOrEmpty(CommandText) ? "SELECT * FROM " + Table(ProviderName) : CommandText, Params, Count);
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Received("AS_ApplyUpdates", ProviderName);
            var errors = new List<object>();
            foreach (object[] row in (object[])Delta)
            {
                try
                {
                    Query("INSERT INTO " + Table(ProviderName) + " VALUES (" + string.Join(", ", Array.ConvertAll(row, v => "?")) + ")", row);
                }
                catch (SqliteException e)
                {
                    errors.Add(e.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : errors.ToArray();
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames");
            var names = new List<string>();
            foreach (object[] row in Query("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", null))
            {
                names.Add((string)row[0]);
            }
            return string.Join(",", names);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Received("AS_GetParams", ProviderName);
            return Columns(ProviderName).ToArray();
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Received("AS_RowRequest", ProviderName);
            return Query("SELECT * FROM " + Table(ProviderName) + " WHERE " + Table((string)Columns(ProviderName)[0]) + " = ?", new[] { Row });
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Received("AS_Execute", ProviderName, CommandText);
            Query(CommandText, Params as object[]);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Received("AS_DataRequest", ProviderName);
            return Data;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Received("Generic");
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Received("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Received("BuscarPathProgramaArreglo", pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Array.ConvertAll(pArrPrograma, code => (object)Path.Combine(Environment.CurrentDirectory, code + ".exe"));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", pDataIN[0]);
            company = (string)pDataIN[0];
        }
    }
}
