// Stand-in for the host's SDK (namespaces FA, FA.FdtImpl, Logging and Fdt.Profibus): only the
// members that the plug-in uses, written from its callers.
using System;

namespace FA
{
    /// <summary>
    /// The identification of one device, as the plug-in hands it back to the host.
    /// </summary>
    public class FADeviceScanInfoItem
    {
        public string BusProtocol { get; set; }
        public string BusProtocolName { get; set; }
        public string Model { get; set; }
        public string DeviceId { get; set; }
        public string DeviceTag { get; set; }
        public string ManufacturerId { get; set; }
        public string ManufacturerName { get; set; }
        public string ModelName { get; set; }
        public string HardwareRevision { get; set; }
        public FADeviceStatus DeviceStatus { get; set; }
    }

    /// <summary>
    /// Device status as the host shows it. Unknown is the default.
    /// </summary>
    public enum FADeviceStatus
    {
        Unknown,
        Ok,
        ACTemperatureHigh,
        ACPositionDeviantCritical,
        ACPositionDeviantWarning
    }

    /// <summary>
    /// Sends one request to the device. False means the request was not sent.
    /// </summary>
    public delegate bool SendRequestCallback(string request);

    /// <summary>
    /// What the host calls on an identification plug-in.
    /// </summary>
    public interface IFdt1Identification
    {
        bool Initialize(string deviceInfoXml, SendRequestCallback connectCallback, SendRequestCallback transactionCallback, SendRequestCallback disconnectCallback, SendRequestCallback abortCallback);
        FADeviceScanInfoItem BuildFdt12Identification(bool isGetDetails);
        FADeviceScanInfoItem GetStatusUpdate(string address);
        string CreateConnectRequest();
        string CreateTransactionRequest(int index, int slot);
        string CreateDisconnectRequest();
        string CreateAbortRequest();
        void OnFdtConnectResponse(string invokeId, string response);
        void OnFdtTransactionResponse(string invokeId, string response);
        void OnFdtDisconnectResponse(string invokeId, string response);
    }
}

namespace FA.FdtImpl
{
    /// <summary>
    /// The host's default settings.
    /// </summary>
    public static class DefaultValues
    {
        /// <summary>
        /// Folder of the host's FDT 1 schemas and transformations.
        /// </summary>
        public static readonly string FDT1_XML_SCHEMA_PATH = "FdtSchemas";
    }
}

namespace Logging
{
    public enum InternalLogCategory
    {
        InformationMessage,
        WarningMessage,
        ErrorMessage
    }

    /// <summary>
    /// The host's log: one line a message on standard error.
    /// </summary>
    public static class Logger
    {
        public static void LogInternalMessage(InternalLogCategory category, string message, string className, string methodName)
        {
            Console.Error.WriteLine("{0} {1}.{2}: {3}", category, className, methodName, message);
        }
    }
}

namespace Fdt.Profibus
{
    public static class ProfibusDpv1Info
    {
        /// <summary>
        /// Identifies the Profibus DP/V1 protocol, also in the vendor/model data.
        /// </summary>
        public const string ProtocolId = "{ec2c3c83-c4b1-40f9-b4e8-69e84109cdde}";
    }
}
