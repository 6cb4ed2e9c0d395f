/*
 * Connects to the application server named by the first two arguments and logs in with the next
 * two. If the login fails, it prints the error and stops. Otherwise it prints the server's date
 * and runs each remaining argument as one SQL statement, printing its rows or its error. It then
 * prints the provider names and disposes the connection.
 */
using System;
using KBpActivBD;

namespace KBpActivClient
{
    /// <summary>
    /// Does the COM host's part: KBpActivClient HOST:PORT SERVICE USER PASSWORD [SQL ...]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = new KBpActiv();
            app.Set_Appserver(args[0], args[1]);
            // A result of 0 means success. Only that branch of the next line casts loginOut to
            // object[], so a failed login never reaches the cast.
            int login = app.ProgramLogin(new object[] { args[2], args[3] }, out object loginOut, out string loginError);
            Console.WriteLine(login == 0 ? "Login: " + string.Join(", ", (object[])loginOut) : "Login failed: " + loginError);
            if (login != 0)
            {
                return;
            }
            Console.WriteLine("Server date: " + app.BuscarFechaServidor());
            // Arguments from index 4 on are each sent alone, with no parameter values. A failing
            // statement prints its error, and the loop goes on with the next one.
            for (int i = 4; i < args.Length; i++)
            {
                if (app.EjecutarSQL(new object[] { args[i] }, out object rows, out string error) != 0)
                {
                    Console.WriteLine(args[i] + ": " + error);
                    continue;
                }
                Console.WriteLine(args[i] + ":");
                // Each row is itself an object[] of column values, which the loop's cast requires.
                foreach (object[] row in (object[])rows)
                {
                    Console.WriteLine("  " + string.Join(" | ", row));
                }
            }
            Console.WriteLine("Providers: " + ((Midas.IAppServer)app).AS_GetProviderNames());
            app.Dispose();
        }
    }
}
