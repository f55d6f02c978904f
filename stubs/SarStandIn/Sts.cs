// Stand-in for the Cohesion STS (a sign-in service), /STS/WS.asmx at http://tempuri.org/. Any
// operator with a fiscal code, password and PIN gets a SAML 2.0 assertion naming them; the
// assertions it issued are kept in memory for the life of the process.
using System.Collections.Concurrent;
using System.Text;
using System.Xml.Linq;

static class Sts
{
    static readonly XNamespace Tempuri = "http://tempuri.org/";
    public static readonly XNamespace Saml = "urn:oasis:names:tc:SAML:2.0:assertion";
    static readonly TimeSpan Validity = TimeSpan.FromHours(1);
    static readonly ConcurrentDictionary<string, (string Cf, DateTime NotOnOrAfter)> Issued = new();

    public static XElement Answer(XElement call)
    {
        string Value(string name) => call.Element(Tempuri + name)?.Value ?? "";
        string operation = call.Name.LocalName;
        string result = operation switch
        {
            "getSAMLAssertion" => Value("cf") == "" || Value("password") == "" || Value("pin") == "" ? null : Issue(Value("cf")),
            "validateSAMLAssertion" => Subject(Decode(Value("samlAssertionBase64")), false) != null ? "true" : "false",
            "renewSAMLAssertion" => Subject(Decode(Value("samlAssertionBase64")), true) is string cf ? Issue(cf) : null,
            _ => throw new InvalidOperationException("Operazione sconosciuta: " + operation),
        };
        return new XElement(Tempuri + operation + "Response", result == null ? null : new XElement(Tempuri + operation + "Result", result));
    }

    /// <summary>
    /// The fiscal code an assertion names, when this STS issued it and, unless expired ones are
    /// allowed, it is still valid; otherwise null.
    /// </summary>
    public static string Subject(XElement assertion, bool expiredToo)
    {
        if (assertion == null || !Issued.TryGetValue((string)assertion.Attribute("ID") ?? "", out var issued))
            return null;
        if (issued.Cf != (string)assertion.Element(Saml + "Subject")?.Element(Saml + "NameID"))
            return null;
        return expiredToo || issued.NotOnOrAfter > DateTime.UtcNow ? issued.Cf : null;
    }

    static string Issue(string cf)
    {
        string id = "_" + Guid.NewGuid().ToString("N");
        DateTime now = DateTime.UtcNow;
        Issued[id] = (cf, now + Validity);
        const string format = "yyyy-MM-dd'T'HH:mm:ss'Z'";
        XElement assertion = new XElement(Saml + "Assertion", new XAttribute(XNamespace.Xmlns + "saml2", Saml),
            new XAttribute("ID", id), new XAttribute("Version", "2.0"), new XAttribute("IssueInstant", now.ToString(format)),
            new XElement(Saml + "Issuer", "https://cohesion2.regione.marche.it/STS"),
            new XElement(Saml + "Subject", new XElement(Saml + "NameID", cf)),
            new XElement(Saml + "Conditions", new XAttribute("NotBefore", now.ToString(format)), new XAttribute("NotOnOrAfter", (now + Validity).ToString(format))));
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(assertion.ToString(SaveOptions.DisableFormatting)));
    }

    static XElement Decode(string base64)
    {
        try
        {
            return XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
        }
        catch (Exception e) when (e is FormatException || e is System.Xml.XmlException)
        {
            return null;
        }
    }
}
