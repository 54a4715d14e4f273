/*
 * Command-line client that points a KPeLogin at a server given by the first two arguments (host,
 * then port). It logs in as the third argument, prints the server date, runs the fourth argument
 * as SQL, and prints each return code and error.
 */
using System;
using KPeLoginBD;

namespace Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            KPeLogin login = new KPeLogin();
            login.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int code = login.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + error);
            if (code == 1)
            {
                return;
            }
            Console.WriteLine("BuscarFechaServidor: " + login.BuscarFechaServidor());

            code = login.EjecutarSQL(new object[] { args[3] }, out dataOut, out error);
            // If dataOut is null, the cast gives null and ?? substitutes an empty array, because
            // string.Join throws on a null array.
            Console.WriteLine("EjecutarSQL: " + code + " " + string.Join(" | ", (object[])dataOut ?? new object[0]) + " " + error);
            login.Dispose();
        }
    }
}
