// Stand-in host for the servers WSLib calls: the SAR e-prescription services (Sar.cs) and the
// Cohesion STS (Sts.cs), over HTTPS on 127.0.0.1:443, reached at the code's own host names through
// /etc/hosts. The argument is the folder stubs/start.sh fills: server.crt and server.key for TLS,
// sanitel.pfx with the key that SanitelCF.cer encrypts for.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;

string dir = args.Length > 0 ? args[0] : "out";
var builder = WebApplication.CreateSlimBuilder();
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 443, l => l.UseHttps(
    X509Certificate2.CreateFromPemFile(Path.Combine(dir, "server.crt"), Path.Combine(dir, "server.key")))));
var app = builder.Build();
Sar.Key = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(dir, "sanitel.pfx"), "").GetRSAPrivateKey();
app.MapPost("/STS/WS.asmx", ctx => Soap.Handle(ctx, (header, call) => Sts.Answer(call)));
app.MapPost("/services/{service}", ctx => Soap.Handle(ctx, Sar.Answer));
app.Run();

/// <summary>
/// SOAP 1.1 envelopes: hands the Header and the body's first element to a handler and writes
/// what it returns, or a fault with the message of what it throws.
/// </summary>
static class Soap
{
    static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";

    public static async Task Handle(HttpContext ctx, Func<XElement, XElement, XElement> handler)
    {
        XElement answer;
        try
        {
            XElement envelope = (await XDocument.LoadAsync(ctx.Request.Body, LoadOptions.None, ctx.RequestAborted)).Root;
            answer = handler(envelope.Element(Env + "Header"), envelope.Element(Env + "Body")?.Elements().FirstOrDefault());
        }
        catch (Exception e)
        {
            ctx.Response.StatusCode = 500;
            answer = new XElement(Env + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", e.Message));
        }
        ctx.Response.ContentType = "text/xml; charset=utf-8";
        await ctx.Response.WriteAsync(new XElement(Env + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Env), new XElement(Env + "Body", answer)).ToString(SaveOptions.DisableFormatting));
    }
}
