// Stands in for the server that the game's test reports are posted to (PostLog's form post), which
// cannot be had here: listens on this machine only and writes each report it receives to a file.
// Start it with `dotnet run --project stubs/ReportReceiver -- [PORT] [FOLDER]`.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;

public sealed class ReportReceiver : IDisposable
{
    public const int DefaultPort = 5080;
    readonly HttpListener listener = new HttpListener();
    readonly string folder;
    int received;

    public ReportReceiver(int port, string folder)
    {
        this.folder = Directory.CreateDirectory(folder).FullName;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>Each form post becomes a file that holds the values of its fields.</summary>
    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (HttpListenerException) { return; }
            catch (ObjectDisposedException) { return; }
            string body = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding).ReadToEnd();
            var fields = HttpUtility.ParseQueryString(body);
            string file = Path.Combine(folder, "report-" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "-" + Interlocked.Increment(ref received) + ".log");
            using (StreamWriter writer = new StreamWriter(file))
                foreach (string key in fields.AllKeys) writer.Write(fields[key]);
            Console.WriteLine("Received a report: " + file);
            context.Response.StatusCode = 200;
            context.Response.Close();
        }
    }

    public void Dispose() { listener.Close(); }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
        string folder = args.Length > 1 ? args[1] : "received-reports";
        using (ReportReceiver receiver = new ReportReceiver(port, folder))
        {
            Console.WriteLine("Receiving reports on http://127.0.0.1:" + port + "/ into " + receiver.folder + " (Enter stops)");
            // With no terminal to read from, it runs until it is stopped.
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
        }
    }
}
