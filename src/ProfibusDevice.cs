/*
 * Extracts five identification values from a device XML string as soon as an instance is
 * constructed, and keeps them in settable string properties that callers may overwrite later.
 */
using FA.CommonUtil.Utility;

namespace Welbetor.Identification.Profibus
{
    /// <summary>
    /// Profibus Device info object that is deserialized from the DeviceInfoXml string passed to plugin at init.
    /// </summary>
    internal class ProfibusDevice
    {
        private string mDeviceXml;

        public string BusAddress { get; set; }
        public string DeviceTypeId { get; set; }
        public string NodeId { get; set; }
        public string SchemaVersion { get; set; }
        public string SubDeviceType { get; set; }

        public ProfibusDevice(string deviceXml)
        {
            mDeviceXml = deviceXml;
            // Parsing runs inside the constructor, so every property is already filled when the
            // object is returned.
            ParseXml(mDeviceXml);
        }


        private void ParseXml(string deviceXml)
        {
            BusAddress = StringUtility.GetValueFromXml("busAddress", deviceXml);
            // The lookup names are passed exactly as written: three carry the fdt: prefix and two
            // do not.
            DeviceTypeId = StringUtility.GetValueFromXml("fdt:deviceTypeId", deviceXml);
            NodeId = StringUtility.GetValueFromXml("fdt:nodeId", deviceXml);
            SchemaVersion = StringUtility.GetValueFromXml("schemaVersion", deviceXml);
            SubDeviceType = StringUtility.GetValueFromXml("fdt:subDeviceType", deviceXml);
        }
    }
}
