/*
 * Tests LsJsonWebservice against a local HttpListener whose replies take their status and body
 * from the fields, so each test sets these before it requests. Each test gets a fresh listener on
 * a free port, which Dispose closes.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MileDex;
using Xunit;

// One class: the error counter is static and shared by every instance.
public class LsJsonWebserviceTests : IDisposable
{
    readonly HttpListener http = new HttpListener();
    readonly string url = Address();
    int status = 200;
    string body = "{\"data\":[]}";

    public LsJsonWebserviceTests()
    {
        http.Prefixes.Add(url);
        http.Start();
        // Serves every request on a background thread until Dispose closes the listener and
        // GetContext throws.
        Task.Run(() =>
        {
            while (true)
            {
                var response = http.GetContext().Response;
                var bytes = Encoding.UTF8.GetBytes(body);
                response.StatusCode = status;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
        });
    }

    public void Dispose() => http.Close();

    /// <summary>
    /// Binding port 0 reserves a free loopback port, which is then released; with nothing listening
    /// on it, the address also serves as one that refuses connections.
    /// </summary>
    static string Address()
    {
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
        tcp.Stop();
        return "http://127.0.0.1:" + port + "/";
    }

    [Fact]
    public void FetchesTheBodyAndTheRecordsUnderData()
    {
        body = "{\"data\":[{\"name\":\"M\u00fcller\"},{\"name\":\"Schmidt\"}]}";
        var webservice = new LsJsonWebservice(url);
        Assert.Equal(body, webservice.GetString());
        Assert.Equal(new[] { "M\u00fcller", "Schmidt" }, webservice.GetData().Select(record => (string)record["name"]));
    }

    [Fact]
    public void WithNoAddressNothingIsRequested()
    {
        var webservice = new LsJsonWebservice("");
        Assert.Equal("", webservice.GetString());
        Assert.Null(webservice.GetData());
    }

    [Fact]
    public void TheTenthFailureInARowThrowsUntilAReadSucceeds()
    {
        var served = new LsJsonWebservice(url);
        served.GetString();
        // A request to an unserved port fails as well and counts as failure one on the shared
        // counter.
        Assert.Throws<WebException>(() => new LsJsonWebservice(Address()).GetString());
        status = 500;
        for (int i = 2; i < 10; i++)
            Assert.Throws<WebException>(() => served.GetString());
        // Failures ten and eleven raise the service's exception with its fixed text instead of a
        // WebException.
        for (int i = 10; i < 12; i++)
            Assert.Equal(LsJsonWebserviceException.Errortext, Assert.Throws<LsJsonWebserviceException>(() => served.GetString()).Message);
        status = 200;
        // One success resets the count, so the next failure is again a WebException.
        served.GetString();
        status = 500;
        Assert.Throws<WebException>(() => served.GetString());
    }
}
