using System.Xml;
using System.ServiceModel.Channels;

namespace DalviVex
{
    /// <summary>
    /// SOAP header that carries an already built SAML assertion document as the body of a
    /// wss:Security element. The document is written verbatim.
    /// </summary>
    public class WseHeader : MessageHeader
    {
        private const string WsseNamespaceToken = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

        public WseHeader(XmlDocument xml)
        {
            // Whitespace in the assertion is kept as received, so the header reproduces the text
            // the service returned.
            xml.PreserveWhitespace = true;
            this.xml = xml;
        }

        public XmlDocument xml { get; private set; }

        protected override void OnWriteStartHeader(XmlDictionaryWriter writer, MessageVersion messageVersion)
        {
            // Name and Namespace hold "wss:Security" and "", which a writer that checks names
            // refuses; the element is written from its prefix, local name and namespace, and the
            // wss and s prefixes are declared on it.
            writer.WriteStartElement("wss", "Security", WsseNamespaceToken);
            writer.WriteAttributeString("xmlns", "wss", null, WsseNamespaceToken);
            writer.WriteAttributeString("xmlns", "s", null, "http://schemas.xmlsoap.org/soap/envelope/");
        }

        protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
        {
            // WriteRaw does no escaping, so the assertion's markup is inserted unchanged.
            writer.WriteRaw(xml.OuterXml);
        }

        public override string Name
        {
            get { return "wss:Security"; }
        }

        public override string Namespace
        {
            get { return ""; }
        }

        public override bool MustUnderstand
        {
            get { return false; }
        }
    }
}
