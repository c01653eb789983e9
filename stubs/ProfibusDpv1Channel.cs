// Stand-in for the host's Profibus DP/V1 communication channel and the devices on its bus: it reads
// the plug-in's request XML, serves the parameters of the devices in a bus description and answers
// on another thread, as the host's worker does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

using FA;
using FA.CommonUtil.Utility;

namespace Fdt.Profibus
{
    /// <summary>
    /// A bus built from XML such as
    /// &lt;Bus&gt;&lt;Device busAddress="5"&gt;&lt;Parameter slot="1" index="1" byteArray="0002000001100000"/&gt;&lt;/Device&gt;&lt;/Bus&gt;.
    /// Its four send methods fit SendRequestCallback.
    /// </summary>
    public class ProfibusDpv1Channel
    {
        private const string RESPONSE_XML = "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:FDTProfibusDPV1CommunicationSchema.xml\""
            + " xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">{0}</FDT>";

        private readonly XElement mBus;
        private readonly IFdt1Identification mIdentification;
        /// <summary>
        /// The open connections: the device behind each communication reference.
        /// </summary>
        private readonly Dictionary<string, XElement> mConnections = new Dictionary<string, XElement>();
        private int mLastReference;
        private int mLastInvokeId;

        public ProfibusDpv1Channel(string busXml, IFdt1Identification identification)
        {
            mBus = XElement.Parse(busXml);
            mIdentification = identification;
        }

        /// <summary>
        /// Opens a connection to the device at the request's bus address; false when there is none.
        /// </summary>
        public bool Connect(string request)
        {
            string busAddress = StringUtility.GetValueFromXml("busAddress", request);
            XElement device = mBus.Elements("Device").FirstOrDefault(d => (string)d.Attribute("busAddress") == busAddress);
            if (device == null)
            {
                return false;
            }
            string reference = (++mLastReference).ToString();
            mConnections[reference] = device;
            Answer(mIdentification.OnFdtConnectResponse, String.Format("<ConnectResponse communicationReference=\"{0}\"/>", reference));
            return true;
        }

        /// <summary>
        /// Reads the parameter at the request's slot and index; false when the connection is not open.
        /// </summary>
        public bool Transaction(string request)
        {
            string reference = StringUtility.GetValueFromXml("communicationReference", request);
            if (!mConnections.TryGetValue(reference, out XElement device))
            {
                return false;
            }
            string slot = StringUtility.GetValueFromXml("slot", request);
            string index = StringUtility.GetValueFromXml("index", request);
            XElement parameter = device.Elements("Parameter").FirstOrDefault(p => (string)p.Attribute("slot") == slot && (string)p.Attribute("index") == index);
            string data = parameter == null ? String.Empty : String.Format(" byteArray=\"{0}\"", (string)parameter.Attribute("byteArray"));
            Answer(mIdentification.OnFdtTransactionResponse, String.Format("<ReadResponse communicationReference=\"{0}\"><fdt:CommunicationData{1}/></ReadResponse>", reference, data));
            return true;
        }

        /// <summary>
        /// Closes the request's connection; false when it is not open.
        /// </summary>
        public bool Disconnect(string request)
        {
            string reference = StringUtility.GetValueFromXml("communicationReference", request);
            if (!mConnections.Remove(reference))
            {
                return false;
            }
            Answer(mIdentification.OnFdtDisconnectResponse, String.Format("<DisconnectResponse communicationReference=\"{0}\"/>", reference));
            return true;
        }

        public bool Abort(string request)
        {
            mConnections.Remove(StringUtility.GetValueFromXml("communicationReference", request));
            return true;
        }

        private void Answer(Action<string, string> onResponse, string response)
        {
            string invokeId = (++mLastInvokeId).ToString();
            Task.Run(() => onResponse(invokeId, String.Format(RESPONSE_XML, response)));
        }
    }
}
