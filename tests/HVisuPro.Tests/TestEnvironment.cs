/*
 * Gives each test a fresh temporary working folder and two small loopback servers.
 * WorkingFolderTest moves the process into a new temporary folder, resets the static settings,
 * loads the devices, and on Dispose returns to the previous folder and deletes the new one.
 * DeviceServer answers HTTP requests from an in-memory name-to-text map, playing the part of a
 * device. SmtpServer accepts SMTP sessions and queues the recipient and body of each message. Both
 * servers start listening in their constructors and serve on a background task, which ends when
 * Dispose closes the listener and the pending accept throws.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using HVisuPro.Logic;
using HVisuPro.Logic.Domain;
using LiteDB;
using Xunit;

// The tests share the working folder and the program's static settings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HVisuPro.Tests
{
    /// <summary>
    /// Each test runs in its own empty working folder, set up as AppSettings.Initialize leaves it
    /// (default user settings, started an hour ago), with the devices loaded.
    /// </summary>
    public abstract class WorkingFolderTest : IDisposable
    {
        /// <summary>
        /// Captured in the field initializer, before the constructor changes directory, so Dispose
        /// can return to it.
        /// </summary>
        private readonly string previousFolder = Directory.GetCurrentDirectory();
        private readonly string folder = Directory.CreateTempSubdirectory("hvisupro-").FullName;

        protected WorkingFolderTest()
        {
            // The folder is switched first, so anything the following calls write by relative path
            // lands in the temporary folder.
            Directory.SetCurrentDirectory(folder);
            AppSettings.UserSettings = new UserSettings();
            AppSettings.ApplicationStartupTime = DateTime.Now.AddHours(-1);
            DeviceDatabase.Initialize();
        }

        /// <summary>
        /// Opens the database, reads every row and disposes the database before returning, so the
        /// file is not held open when the code under test opens it again.
        /// </summary>
        protected static List<DeviceLogRow> LogRows()
        {
            using (var db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                return db.GetCollection<DeviceLogRow>("DeviceLogRow").FindAll().ToList();
            }
        }

        /// <summary>
        /// The collection name must match the one the code reads, for example "DeviceLogRow" as
        /// LogRows uses; all records go in with one bulk insert.
        /// </summary>
        protected static void Store<T>(string collection, params T[] records)
        {
            using (var db = new LiteDatabase(AppSettings.DbConnectionString))
            {
                db.GetCollection<T>(collection).InsertBulk(records);
            }
        }

        /// <summary>
        /// Virtual so a test class can dispose its own resources first and then call this. The
        /// folder is left before it is deleted, because Windows will not delete a process's current
        /// directory.
        /// </summary>
        public virtual void Dispose()
        {
            Directory.SetCurrentDirectory(previousFolder);
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Serves files over HTTP on 127.0.0.1 as a device does; other names answer 404.
    /// </summary>
    public sealed class DeviceServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public ConcurrentDictionary<string, string> Files { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Chosen by field initializer, so it is set before the constructor builds the listener
        /// prefix from it.
        /// </summary>
        public int Port { get; } = FreePort();

        public DeviceServer()
        {
            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// The device as the program stores it; its FTP and Telnet ports are closed.
        /// </summary>
        public Device AddDevice()
        {
            // The HTTP port is this server's port. FTP and Telnet each get a FreePort result,
            // which nothing listens on, so both read as closed.
            var device = new Device("PLC", "", "http", "127.0.0.1", Port, FreePort(), FreePort());
            DeviceDatabase.Add(device);
            return device;
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // Throws once Dispose closes the listener; the return then ends the loop.
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                // A request for "/status.json" has AbsolutePath "/status.json" and looks up the
                // key "status.json"; inner slashes stay, so "/a/b.txt" looks up "a/b.txt".
                if (Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out string content))
                {
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(content));
                }
                else
                {
                    // Names missing from Files get a 404 with an empty body.
                    context.Response.StatusCode = 404;
                }
                // Requests are served one at a time, and the next accept waits until this response
                // is closed.
                context.Response.Close();
            }
        }

        /// <summary>
        /// A port that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            // Port 0 lets the OS choose an unused port; the port is read back and the probe
            // stopped so the caller can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>
    /// Takes mail over SMTP on 127.0.0.1 and keeps each message's recipient and data.
    /// </summary>
    public sealed class SmtpServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public ConcurrentQueue<(string To, string Data)> Messages { get; } = new ConcurrentQueue<(string To, string Data)>();

        /// <summary>
        /// Port 0 was asked for, so the real port comes from LocalEndpoint, which holds it once the
        /// constructor has started the listener.
        /// </summary>
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public SmtpServer()
        {
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                // Sessions run one at a time; the next client is accepted only after this one
                // ends.
                using (client)
                using (var reader = new StreamReader(client.GetStream()))
                using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                {
                    writer.WriteLine("220 test");
                    // Holds the last RCPT TO seen, so with several recipients only the last one is
                    // recorded.
                    string to = null;
                    string line;
                    while ((line = reader.ReadLine()) != null && line != "QUIT")
                    {
                        if (line.StartsWith("RCPT TO:"))
                        {
                            to = line.Substring("RCPT TO:".Length).Trim('<', '>', ' ');
                        }
                        if (line == "DATA")
                        {
                            writer.WriteLine("354 send the data");
                            var data = new StringBuilder();
                            // Collects lines until one is exactly ".", which ends the message and
                            // is not stored.
                            while ((line = reader.ReadLine()) != ".")
                            {
                                data.AppendLine(line);
                            }
                            Messages.Enqueue((to, data.ToString()));
                        }
                        // Every command gets 250 OK; after DATA this acknowledges the stored
                        // message.
                        writer.WriteLine("250 OK");
                    }
                    // Sent when the client sends QUIT or closes its side of the stream.
                    writer.WriteLine("221 bye");
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
