/*
 * Holds four DPV1 request XML templates as static strings. Each template contains bracketed
 * placeholders ([ADDRESS], [SLOT], [INDEX], [COMM_REF]), and callers fill these with plain string
 * replacement before sending the request.
 */
using Fdt.Profibus;

namespace Welbetor.Identification.Profibus
{
    /// <summary>
    /// XML template that holds the strings to be used to send connect, disconnect, transaction and abort requests.
    /// </summary>
    class XmlTemplate
    {

        /// <summary>
        /// The connect request has only the [ADDRESS] placeholder, because no communication
        /// reference exists until the connect response supplies one.
        /// </summary>
        public static readonly string CONNECT_DPV1_REQUEST_XML = "<?xml version=\"1.0\"?>" +
                                                                       "<FDT xmlns=\"x-schema:FDTProfibusDPV1CommunicationSchema.xml\"" +
                                                                       " xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                                                                       "<ConnectRequest api=\"0\" busAddress=\""
                                                                 + "[ADDRESS]" + "\"/></FDT>";

        /// <summary>
        /// Reads the given slot and index over the connection named by [COMM_REF]. Any placeholder
        /// that is not replaced stays in the XML as literal bracket text.
        /// </summary>
        public static readonly string TRANSACTION_DPV1_REQUEST_XML = "<?xml version=\"1.0\"?>" +
                                                                      "<FDT xmlns=\"x-schema:FDTProfibusDPV1CommunicationSchema.xml\"" +
                                                                      " xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" + 
                                                                      "<ReadRequest slot=\"" + "[SLOT]" + "\""
                                                                       + " index=\"" + "[INDEX]" + "\""
                                                                       + " communicationReference=\"" + "[COMM_REF]" + "\"/></FDT>";

        /// <summary>
        /// The disconnect request needs both the bus address and the communication reference, so
        /// both placeholders must be filled.
        /// </summary>
        public static readonly string DISCONNECT_DPV1_REQUEST_XML = "<?xml version=\"1.0\"?>" +
                                                                      "<FDT xmlns=\"x-schema:FDTProfibusDPV1CommunicationSchema.xml\"" +
                                                                      " xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" + 
                                                                      "<DisconnectRequest api=\"0\" busAddress=\"" + "[ADDRESS]" + "\""
                                                                        + " communicationReference=\"" + "[COMM_REF]" + "\"/></FDT>";

        /// <summary>
        /// The abort request identifies the connection by communication reference alone. Unlike the
        /// other templates, its XML declaration is followed by a space.
        /// </summary>
        public static readonly string ABORT_DPV1_REQUEST_XML = "<?xml version=\"1.0\"?> " +
                                                                      "<FDT xmlns=\"x-schema:FDTProfibusDPV1CommunicationSchema.xml\"" +
                                                                      " xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" + 
                                                                      "<Abort communicationReference=\"" + "[COMM_REF]" + "\"/></FDT>";
    }
}
