using System;
using System.Collections.Generic;
using System.Text;

using FA;
using Fdt.Profibus;
using Xunit;

namespace Welbetor.Identification.Profibus.Tests
{
    public class ProfibusIdentificationTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test starts with its own
        /// plug-in and no state carries over.
        /// </summary>
        private readonly IFdt1Identification mIdentification = new ProfibusIdentification();

        private static string DeviceInfo(string busAddress, string deviceTypeId)
        {
            // busAddress goes in unescaped, so a quote in it makes the XML malformed, which
            // Initialize_RefusesMalformedDeviceInfo relies on.
            return String.Format("<?xml version=\"1.0\"?><FDT xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" schemaVersion=\"1.0\">"
                + "<Device busAddress=\"{0}\" fdt:deviceTypeId=\"{1}\" fdt:nodeId=\"0\" fdt:subDeviceType=\"0\"/></FDT>", busAddress, deviceTypeId);
        }

        /// <summary>
        /// Device 5's header (slot 1, index 1) points at base slot 1, base index 16; device 9 holds no data.
        /// </summary>
        private static string Bus(string diagnosis)
        {
            // The texts carry trailing spaces and the tag holds an escaped ampersand, yet
            // Identify_ReadsTheDevice expects "SN-0042" and "Tank & Pump". Index 26 holds 002A,
            // which is 42 in hex: the manufacturer id the model-999 test expects from the device.
            return "<Bus><Device busAddress=\"5\">" + Parameter(1, "0002000001100000") + Parameter(28, Ascii("SN-0042  "))
                + Parameter(18, Ascii("Tank &amp; Pump  ")) + Parameter(26, "002A") + Parameter(29, diagnosis)
                + "</Device><Device busAddress=\"9\"/></Bus>";
        }

        private static string Parameter(int index, string byteArray)
        {
            return String.Format("<Parameter slot=\"1\" index=\"{0}\" byteArray=\"{1}\"/>", index, byteArray);
        }

        private static string Ascii(string text)
        {
            // Upper-case hex, two digits a byte, the form the channel hands back in byteArray.
            return Convert.ToHexString(Encoding.ASCII.GetBytes(text));
        }

        /// <summary>
        /// Wires the plug-in to the bus stand-in as the example does.
        /// </summary>
        private ProfibusDpv1Channel Initialize(string busAddress, string deviceTypeId, string diagnosis = "00000000")
        {
            ProfibusDpv1Channel channel = new ProfibusDpv1Channel(Bus(diagnosis), mIdentification);
            // Failing here points a broken test at refused device info rather than at the reads.
            Assert.True(mIdentification.Initialize(DeviceInfo(busAddress, deviceTypeId), channel.Connect, channel.Transaction, channel.Disconnect, channel.Abort));
            return channel;
        }

        [Theory]
        [InlineData("5", true)]
        [InlineData("5\"", false)]
        public void Initialize_RefusesMalformedDeviceInfo(string busAddress, bool expected)
        {
            // The two cases differ only in the quote and the callbacks all accept, so the refusal
            // comes from the device info alone.
            Assert.Equal(expected, mIdentification.Initialize(DeviceInfo(busAddress, "18193"), r => true, r => true, r => true, r => true));
        }

        [Fact]
        public void IdentifyFromVmrData_FillsVendorAndModelAndSendsNoDisconnect()
        {
            List<string> disconnects = new List<string>();
            // Nothing answers these callbacks, so no connect response arrives. Vendor 42 and both
            // names can only come from the VMR lookup of model 18193, and without details no
            // disconnect is expected.
            mIdentification.Initialize(DeviceInfo("5", "18193"), r => true, r => true, r => { disconnects.Add(r); return true; }, r => true);

            FADeviceScanInfoItem item = mIdentification.BuildFdt12Identification(false);

            Assert.Equal("18193", item.Model);
            Assert.Equal("42", item.ManufacturerId);
            Assert.Equal("Northfield Instruments", item.ManufacturerName);
            Assert.Equal("NF-200 Pressure Transmitter", item.ModelName);
            Assert.Empty(disconnects);
        }

        [Fact]
        public void Requests_CarryAddressSlotIndexAndCommunicationReference()
        {
            mIdentification.Initialize(DeviceInfo("5", "18193"), r => true, r => true, r => true, r => true);
            mIdentification.OnFdtConnectResponse("1", "<ConnectResponse communicationReference=\"77\"/>");

            Assert.Contains("<ConnectRequest api=\"0\" busAddress=\"5\"/>", mIdentification.CreateConnectRequest());
            // CreateTransactionRequest takes index before slot: (28, 3) gives slot 3, index 28,
            // plus the reference 77 fed in above.
            Assert.Contains("<ReadRequest slot=\"3\" index=\"28\" communicationReference=\"77\"/>", mIdentification.CreateTransactionRequest(28, 3));
            Assert.Contains("<DisconnectRequest api=\"0\" busAddress=\"5\" communicationReference=\"77\"/>", mIdentification.CreateDisconnectRequest());
            Assert.Contains("<Abort communicationReference=\"77\"/>", mIdentification.CreateAbortRequest());
        }

        [Fact]
        public void Identify_ReadsTheDeviceFillsVmrDataAndDisconnects()
        {
            ProfibusDpv1Channel channel = Initialize("5", "18193");

            FADeviceScanInfoItem item = mIdentification.BuildFdt12Identification(true);

            Assert.Equal("SN-0042", item.DeviceId);
            Assert.Equal("Tank & Pump", item.DeviceTag);
            Assert.Equal("42", item.ManufacturerId);
            Assert.Equal("Northfield Instruments", item.ManufacturerName);
            Assert.Equal("NF-200 Pressure Transmitter", item.ModelName);
            Assert.Equal(FADeviceStatus.Ok, item.DeviceStatus);
            // The connection must be closed after identifying, so the channel refuses a read that
            // uses the old reference.
            Assert.False(channel.Transaction(mIdentification.CreateTransactionRequest(1, 1)));
        }

        [Theory]
        [InlineData("01000000", FADeviceStatus.ACTemperatureHigh)]
        [InlineData("20000000", FADeviceStatus.ACPositionDeviantCritical)]
        [InlineData("04000000", FADeviceStatus.ACPositionDeviantWarning)]
        [InlineData("00000000", FADeviceStatus.Ok)]
        [InlineData("", FADeviceStatus.Unknown)]
        public void GetStatusUpdate_MasksTheDiagnosisOfTheDeviceAtTheAddressAndDisconnects(string diagnosis, FADeviceStatus expected)
        {
            // The device info names address 9, but the status must come from the address passed to
            // GetStatusUpdate, device 5. An empty diagnosis becomes byteArray="" and is expected
            // to give Unknown.
            ProfibusDpv1Channel channel = Initialize("9", "18193", diagnosis);

            Assert.Equal(expected, mIdentification.GetStatusUpdate("5").DeviceStatus);
            Assert.False(channel.Transaction(mIdentification.CreateTransactionRequest(1, 1)));
        }

        [Fact]
        public void Identify_RejectedConnect_SetsOnlyProtocolAndModel()
        {
            // Nothing sits at address 7, so the channel's Connect returns false. The item keeps
            // protocol and model but gets no VMR names.
            Initialize("7", "18193");

            FADeviceScanInfoItem item = mIdentification.BuildFdt12Identification(true);

            Assert.Equal("Profibus DP/V1", item.BusProtocolName);
            Assert.Equal(ProfibusDpv1Info.ProtocolId, item.BusProtocol);
            Assert.Equal("18193", item.Model);
            Assert.Null(item.ManufacturerId);
            Assert.Null(item.ModelName);
        }

        [Fact]
        public void Identify_HeaderWithoutData_FillsFromVmrDataAlone()
        {
            Initialize("9", "18193");

            // Device 9's reads come back without a byteArray, so DeviceId stays null while the VMR
            // data still fills vendor and model.
            FADeviceScanInfoItem item = mIdentification.BuildFdt12Identification(true);

            Assert.Null(item.DeviceId);
            Assert.Equal("42", item.ManufacturerId);
            Assert.Equal("NF-200 Pressure Transmitter", item.ModelName);
        }

        [Theory]
        [InlineData(true, 0)]
        [InlineData(false, 4)]
        public void Identify_RejectedRead_DisconnectsAndAbortsWhenTheDisconnectIsRejected(bool disconnectAccepted, int expectedAborts)
        {
            List<string> disconnects = new List<string>();
            List<string> aborts = new List<string>();
            ProfibusDpv1Channel channel = new ProfibusDpv1Channel(Bus("00000000"), mIdentification);
            // Only the header read (index 1) goes through.
            mIdentification.Initialize(DeviceInfo("5", "18193"), channel.Connect, r => r.Contains("index=\"1\"") && channel.Transaction(r),
                r => { disconnects.Add(r); return disconnectAccepted; }, r => { aborts.Add(r); return true; });

            mIdentification.BuildFdt12Identification(true);

            // Only the header read at index 1 passes the transaction lambda. The first disconnect
            // carries reference 1, the first one the channel hands out, and four aborts are
            // expected only when the disconnects are refused.
            Assert.Equal(5, disconnects.Count);
            Assert.Contains("communicationReference=\"1\"", disconnects[0]);
            Assert.Equal(expectedAborts, aborts.Count);
        }

        [Fact]
        public void Identify_ModelNotInVmrData_KeepsTheManufacturerIdReadFromTheDevice()
        {
            Initialize("5", "999");

            // Model 999 is not in the VMR data, so GetVendorID would give 0, yet the id 42 read
            // from the device must stay. Its name is found by that id, and GetModelName returns
            // String.Empty for the missing model.
            FADeviceScanInfoItem item = mIdentification.BuildFdt12Identification(true);

            Assert.Equal("42", item.ManufacturerId);
            Assert.Equal("Northfield Instruments", item.ManufacturerName);
            Assert.Equal(String.Empty, item.ModelName);
        }
    }
}
