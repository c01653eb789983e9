// Stand-in for the host SDK's utilities (namespace FA.CommonUtil.Utility): only the members that
// the plug-in uses, written from its callers. VMRUtility reads VendorModels.xml beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace FA.CommonUtil.Utility
{
    public static class StringUtility
    {
        /// <summary>
        /// The value of the first attribute in the xml whose qualified name is exactly name, or
        /// String.Empty when there is none. A non-empty xml that does not parse throws.
        /// </summary>
        public static string GetValueFromXml(string name, string xml)
        {
            if (String.IsNullOrEmpty(xml))
            {
                return String.Empty;
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            XmlNode attribute = document.SelectSingleNode(String.Format("//@*[name()='{0}']", name));
            return attribute == null ? String.Empty : attribute.Value;
        }

        /// <summary>
        /// Hex text, two digits a byte, to bytes.
        /// </summary>
        public static byte[] StrToByteArray(string hex)
        {
            return Convert.FromHexString(hex);
        }

        /// <summary>
        /// Bytes to upper-case hex text, two digits a byte.
        /// </summary>
        public static string ByteArrayToStr(byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }

        /// <summary>
        /// The ASCII text of the bytes that are visible characters; other bytes are dropped.
        /// </summary>
        public static string ConvertByteArrayToVisibleString(byte[] bytes)
        {
            return new string(bytes.Where(b => b >= 0x20 && b <= 0x7E).Select(b => (char)b).ToArray());
        }
    }

    /// <summary>
    /// Looks vendor and model names up in the vendor/model data (VMR) by protocol.
    /// </summary>
    public static class VMRUtility
    {
        private static readonly XElement mData = XElement.Load(Path.Combine(AppContext.BaseDirectory, "VendorModels.xml"));

        /// <summary>
        /// The id of the vendor that has the model, or 0 when none has.
        /// </summary>
        public static int GetVendorID(string protocolId, int modelId)
        {
            XElement vendor = Vendors(protocolId).FirstOrDefault(v => Model(v, modelId) != null);
            return vendor == null ? 0 : (int)vendor.Attribute("id");
        }

        public static string GetVendorName(string protocolId, int vendorId)
        {
            return (string)Vendor(protocolId, vendorId)?.Attribute("name") ?? String.Empty;
        }

        public static string GetModelName(string protocolId, int vendorId, int modelId)
        {
            XElement vendor = Vendor(protocolId, vendorId);
            return vendor == null ? String.Empty : (string)Model(vendor, modelId)?.Attribute("name") ?? String.Empty;
        }

        private static IEnumerable<XElement> Vendors(string protocolId)
        {
            return mData.Elements("Protocol").Where(p => (string)p.Attribute("id") == protocolId).Elements("Vendor");
        }

        private static XElement Vendor(string protocolId, int vendorId)
        {
            return Vendors(protocolId).FirstOrDefault(v => (int)v.Attribute("id") == vendorId);
        }

        private static XElement Model(XElement vendor, int modelId)
        {
            return vendor.Elements("Model").FirstOrDefault(m => (int)m.Attribute("id") == modelId);
        }
    }
}
