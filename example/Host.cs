// The example's host: runs one request, for the page and query string it is given, through
// ASP.NET in this folder, and prints the response's status, its Location, and its body.
using System;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;

public class Host : MarshalByRefObject
{
    public static void Main(string[] args)
    {
        // CreateApplicationHost builds a separate application domain for virtual path "/" rooted
        // at the current directory, and returns a proxy to a Host made there. Because Host derives
        // from MarshalByRefObject, the Process call on it runs inside that domain.
        Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", Directory.GetCurrentDirectory());
        host.Process(args.Length > 0 ? args[0] : "Default.aspx", args.Length > 1 ? args[1] : "");
    }

    public void Process(string page, string query)
    {
        Request request = new Request(page, query, Console.Out);
        HttpRuntime.ProcessRequest(request);
        // ProcessRequest can finish the request on another thread, so Process blocks on Done,
        // which EndOfRequest sets. Without the wait, Main could return before the response has
        // been printed.
        request.Done.WaitOne();
        Console.Out.Flush();
    }

    private class Request : SimpleWorkerRequest
    {
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public Request(string page, string query, TextWriter output) : base(page, query, output) { }

        public override string GetServerVariable(string name)
        {
            // The HTTPS variable is answered from IsSecure; every other variable goes to the base
            // request.
            return name == "HTTPS" ? (IsSecure() ? "on" : "off") : base.GetServerVariable(name);
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Console.WriteLine(statusCode + " " + statusDescription);
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            // Only the Location header is printed, and all other known headers are dropped.
            if (index == HeaderLocation) Console.WriteLine("Location: " + value);
        }

        public override void EndOfRequest()
        {
            Done.Set();
        }
    }
}
