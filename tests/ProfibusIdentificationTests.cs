using System;
using System.Collections.Generic;

using FA;
using Xunit;

namespace Welbetor.Identification.Profibus.Tests
{
    public class ProfibusIdentificationTests
    {
        private readonly IFdt1Identification mIdentification = new ProfibusIdentification();

        private static string DeviceInfo(string busAddress, string deviceTypeId)
        {
            return String.Format("<?xml version=\"1.0\"?><FDT xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" schemaVersion=\"1.0\">"
                + "<Device busAddress=\"{0}\" fdt:deviceTypeId=\"{1}\" fdt:nodeId=\"0\" fdt:subDeviceType=\"0\"/></FDT>", busAddress, deviceTypeId);
        }

        [Theory]
        [InlineData("5", true)]
        [InlineData("5\"", false)]
        public void Initialize_RefusesMalformedDeviceInfo(string busAddress, bool expected)
        {
            Assert.Equal(expected, mIdentification.Initialize(DeviceInfo(busAddress, "18193"), r => true, r => true, r => true, r => true));
        }

        [Fact]
        public void IdentifyFromVmrData_FillsVendorAndModelAndSendsOneDisconnect()
        {
            List<string> disconnects = new List<string>();
            mIdentification.Initialize(DeviceInfo("5", "18193"), r => true, r => true, r => { disconnects.Add(r); return true; }, r => true);

            FADeviceScanInfoItem item = mIdentification.BuildFdt12Identification(false);

            Assert.Equal("18193", item.Model);
            Assert.Equal("42", item.ManufacturerId);
            Assert.Equal("Northfield Instruments", item.ManufacturerName);
            Assert.Equal("NF-200 Pressure Transmitter", item.ModelName);
            Assert.Single(disconnects);
        }

        [Fact]
        public void Requests_CarryAddressSlotIndexAndCommunicationReference()
        {
            mIdentification.Initialize(DeviceInfo("5", "18193"), r => true, r => true, r => true, r => true);
            mIdentification.OnFdtConnectResponse("1", "<ConnectResponse communicationReference=\"77\"/>");

            Assert.Contains("<ConnectRequest api=\"0\" busAddress=\"5\"/>", mIdentification.CreateConnectRequest());
            Assert.Contains("<ReadRequest slot=\"3\" index=\"28\" communicationReference=\"77\"/>", mIdentification.CreateTransactionRequest(28, 3));
            Assert.Contains("<DisconnectRequest api=\"0\" busAddress=\"5\" communicationReference=\"77\"/>", mIdentification.CreateDisconnectRequest());
            Assert.Contains("<Abort communicationReference=\"77\"/>", mIdentification.CreateAbortRequest());
        }
    }
}
