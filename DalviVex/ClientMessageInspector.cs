/*
 * Adds a SAML assertion to every outgoing client message. BeforeSendRequest asks a token service
 * for an assertion using the stored operator credentials. If the service reports the assertion
 * invalid, it renews it. It then decodes the assertion into XML and replaces all message headers
 * with a WseHeader wrapping it. With DEBUG set, the assertion and the final request are saved
 * under INIBasePath.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace DalviVex
{
    public class ClientMessageInspector : IClientMessageInspector
    {
        /// <summary>
        /// Credentials are passed unchanged to getSAMLAssertion; CustomEndpointBehavior copies them
        /// in when the client runtime is built.
        /// </summary>
        public string _cfoperatore;
        public string _pincohesion;
        public string _passwordcohesion;
        public string _otpcohesion;
        public bool AmbienteTest;
        public bool DEBUG;
        public string INIBasePath;
    
        private XmlDocument GetSamlAssertion(string base64, Encoding encoding)
        {
            XmlDocument samlXML = new XmlDocument();
            samlXML.PreserveWhitespace = true;
            // Invalid base64 throws FormatException and malformed XML throws XmlException; nothing
            // here catches either.
            string samlXmlString = encoding.GetString(Convert.FromBase64String(base64));
            samlXML.LoadXml(samlXmlString);
            if (DEBUG)
            {
                samlXML.Save(Path.Combine(INIBasePath, "SAML20Assertion.xml"));
            }
            return samlXML;
        }


        public object BeforeSendRequest(ref System.ServiceModel.Channels.Message request, IClientChannel channel)
        {
            // A new token client is built for each request, so each message gets a newly requested
            // assertion.
            WSSoap.WSSoapClient WSSClient = new WSSoap.WSSoapClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress("https://cohesion2.regione.marche.it/STS/WS.asmx"));
            MustUnderstandBehavior mb = new MustUnderstandBehavior(false);
            WSSClient.ChannelFactory.Endpoint.EndpointBehaviors.Add(mb);
            string samlResponse = WSSClient.getSAMLAssertion(this._cfoperatore, this._passwordcohesion, this._pincohesion, this._otpcohesion);
            // When the service returns null, the request goes out with its headers untouched.
            if (samlResponse != null)
            {
                if (!WSSClient.validateSAMLAssertion(samlResponse))
                {
                    samlResponse = WSSClient.renewSAMLAssertion(samlResponse);
                }
                XmlDocument samlXml = GetSamlAssertion(samlResponse, System.Text.Encoding.UTF8);
                // Clearing first leaves the security header as the message's only header.
                request.Headers.Clear();
                request.Headers.Add(new WseHeader(samlXml));
                if (DEBUG)
                {
                    string sRequest = request.ToString();
                    XmlDocument doc = new XmlDocument();
                    doc.PreserveWhitespace = true;
                    doc.LoadXml(sRequest);
                    doc.Save(Path.Combine(INIBasePath, "Temp.xml"));
                }
            }
            return null;
        }

        public void AfterReceiveReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
        {
        }
    }
}
