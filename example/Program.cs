/*
 * Prints each record from the webservice as one line of compact JSON, taking the address from the
 * first argument. Exit code 0 follows a read or a missing address, and 1 follows the service's own
 * exception.
 */
using System;
using System.Net;
using MileDex;
using Newtonsoft.Json;

class Program
{
    static int Main(string[] args)
    {
        var webservice = new LsJsonWebservice(args.Length > 0 ? args[0] : null);
        while (true)
        {
            try
            {
                var data = webservice.GetData();
                if (data == null)
                    Console.WriteLine("No webservice address is set.");
                else
                    foreach (var record in data)
                        Console.WriteLine(record.ToString(Formatting.None));
                return 0;
            }
            catch (WebException exception)
            {
                // There is no return here, so the loop retries the request after each network
                // failure.
                Console.WriteLine(exception.Message);
            }
            catch (LsJsonWebserviceException exception)
            {
                Console.WriteLine(exception.Message);
                return 1;
            }
        }
    }
}
