using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Globalization;

using FA;
using FA.FdtImpl;
using FA.CommonUtil.Utility;
using Logging;

namespace Welbetor.Identification.Profibus
{
    /// <summary>
    /// Runs one synchronous conversation with a single device: each request goes out through a
    /// callback, and the calling thread blocks on an AutoResetEvent until the matching
    /// On...Response callback sets it. Only one request may be in flight at a time, because a
    /// single response field and a single event serve every transaction.
    /// </summary>
    public class ProfibusIdentification: IFdt1Identification
    {
        #region Private Properties

        /// <summary>
        /// Set by OnFdtConnectResponse. As an AutoResetEvent it releases one wait and then resets.
        /// Each request resets its event before it is sent, so a response that arrives after a
        /// timeout does not satisfy the next wait.
        /// </summary>
        private AutoResetEvent mConnectReceivedEvent;
        private AutoResetEvent mTransactionReceivedEvent;
        private string mCommunicationReference;
        /// <summary>
        /// Holds the raw XML of the latest transaction response. SendTransaction clears it after
        /// each read so that a stale answer is not reused.
        /// </summary>
        private string mCurrentTransactionResponseXml;
        
        /// <summary>
        /// Holds all the Device related information
        /// </summary>
        private ProfibusDevice  Device { get; set; }


        /// <summary>
        /// Holds the Xml with the scanned Device related identification parameters.
        /// </summary>
        private string DeviceInfoXml { get; set; }

        /// <summary>
        /// This is a callback that the plug-in can use to send connect request to the device.
        /// The property is set from the plugin during initialization
        /// </summary>
        private SendRequestCallback ConnectCallBack { get; set; }


        /// <summary>
        /// This is a callback that the plug-in can use to send transaction request commands to the device.
        /// The property is set from the plugin during initialization.
        /// </summary>
        private SendRequestCallback TransactionCallBack { get; set; }


        /// <summary>
        /// This is a callback that the plug-in can use to send a disconnect request command to the device.
        /// The property is set from the plugin during initialization
        /// </summary>
        private SendRequestCallback DisconnectCallBack { get; set; }


        /// <summary>
        /// This is a callback that the plug-in can use to send abort request commands to the device.
        /// The property is set from the plugin during initialization
        /// </summary>
        private SendRequestCallback AbortCallBack { get; set; }

        /// <summary>
        /// This is the wait for each response in milliseconds, so 20000 is 20 seconds. A full
        /// identification makes up to six waits, which can block for about two minutes at most.
        /// </summary>
        private int TIMEOUT = 20000;
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the identification stack with the device info (xml string), and callback to send
        /// connect/disconnect , transaction and abort requests.
        /// </summary>
        /// <param name="deviceInfoXml">Xml string that has all the device params.
        /// The InitializeIdentifications stack method receives this xml.</param>
        /// <param name="connectCallback">A callback to send a connect request to the device.</param>
        /// <param name="transactionCallback">A callback to send a transaction request to the device.</param>
        /// <param name="disconnectCallback">A callback to send a disconnect request to the device.</param>
        /// <param name="abortCallback">A callback to send an abort request to the device.</param>
        /// <returns> True if initialization succeeds; otherwise false.</returns>
        public bool Initialize(string deviceInfoXml, SendRequestCallback connectCallback, SendRequestCallback transactionCallback, SendRequestCallback disconnectCallback, SendRequestCallback abortCallback)
        {
            // A DeviceInfoXml that cannot be parsed leaves Device null and returns false before
            // any callback is stored. The other methods dereference Device and the callbacks, so
            // they must not be called after a false return.
            try
            {
                Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Device Info Xml: {0}", deviceInfoXml), "ProfibusIdentifications", "Initialize");
                Device = new ProfibusDevice(deviceInfoXml);
            }
            catch
            {
                Logger.LogInternalMessage(InternalLogCategory.WarningMessage, string.Format("Failed to deserialize DeviceInfoXml: {0}", deviceInfoXml), "ProfibusIdentifications", "Initialize");
                Device = null;
                return false;
            }
            
            DeviceInfoXml = deviceInfoXml;
            ConnectCallBack = connectCallback;
            TransactionCallBack = transactionCallback;
            DisconnectCallBack = disconnectCallback;
            AbortCallBack = abortCallback;
            mCurrentTransactionResponseXml = String.Empty;
            mCommunicationReference = String.Empty;
            // The events are recreated on every Initialize, which drops any signal left over from
            // an earlier device.
            mConnectReceivedEvent = new AutoResetEvent(false);
            mTransactionReceivedEvent = new AutoResetEvent(false);
            return true;

        }
        /// <summary>
        /// This method returns the FADeviceScanInfoItem that contains fields populated using the params in the deviceInfoXml or the params received from the device. The identification parameters 
        /// that are not initialized here are filled out based on other fields (DevId, Man Id) or using a 'VMR' file based on the manufacturer so that parameters are alwayas populated for all devices.
        /// </summary>
        /// <param name="isGetDetails">true to read the details from the device; false to fill them out from the VMR files only. </param>
        /// <returns> FADeviceScanInfoItem with fields initialized.</returns>
        public FADeviceScanInfoItem BuildFdt12Identification(bool isGetDetails)
        {
            bool toContinue = false;
            FADeviceScanInfoItem identItem = new FADeviceScanInfoItem();

            identItem.BusProtocol = Fdt.Profibus.ProfibusDpv1Info.ProtocolId;
            identItem.BusProtocolName = "Profibus DP/V1";
            // Model starts as the device type id from the scan XML. FillOutEmptyVMR parses it as
            // an integer, so a non-numeric id skips the vendor lookup.
            identItem.Model = Device.DeviceTypeId;

            if (isGetDetails)
            {
                // If the connect fails or times out, the item goes back with only protocol and
                // model set. The VMR fill and the disconnect are both skipped.
                toContinue = SendConnect();
                if (!toContinue)
                {
                    return identItem;
                }
                
                //Get the header Info
                String request = CreateTransactionRequest(1, 1);
                // Reads slot 1, index 1 to get the header that holds the base slot and index. The
                // callback's result is ignored here, so a failed send only shows up as the timeout
                // below.
                mTransactionReceivedEvent.Reset();
                TransactionCallBack(request);
                // Wait till the transaction is received (or) till a timeout of 20 seconds.
                bool ret = mTransactionReceivedEvent.WaitOne(TIMEOUT);
                if (!ret)
                {
                    FillOutEmptyVMR(identItem);
                    DisconnectCallBack(CreateDisconnectRequest());
                    return identItem;
                }
                int baseSlot = 0;
                int baseIndex = 0;
                GetBaseSlotAndIndexNum(mCurrentTransactionResponseXml, ref baseSlot, ref baseIndex);
                // GetBaseSlotAndIndexNum reports failure as -1 in both values.
                if (baseSlot < 0 || baseIndex < 0)
                {
                    Logger.LogInternalMessage(InternalLogCategory.ErrorMessage, string.Format("Unable to get Base Index:{0} and Base Slot number:{1}", baseIndex, baseSlot), "ProfibusIdentifications", "BuildFdt12Identifications");
                    FillOutEmptyVMR(identItem);
                    DisconnectCallBack(CreateDisconnectRequest());
                    return identItem;
                }

                try
                {
                    // Every parameter is read at a fixed offset from the base index in the base
                    // slot: +12 for the device id, +2 for the tag, +10 for the manufacturer id and
                    // +13 for the status. For example, with a base index of 16 the device id is
                    // read from index 28.
                    string responseXml = SendTransaction(baseIndex + 12, baseSlot);

                    string byteArray = StringUtility.GetValueFromXml("byteArray", responseXml);
                    byte[] array = StringUtility.StrToByteArray(byteArray);
                    identItem.DeviceId = StringUtility.ConvertByteArrayToVisibleString(array).Trim();

                    responseXml = SendTransaction(baseIndex + 2, baseSlot);

                    byteArray = StringUtility.GetValueFromXml("byteArray", responseXml);
                    array = StringUtility.StrToByteArray(byteArray);
                    identItem.DeviceTag = StringUtility.ConvertByteArrayToVisibleString(array).Trim();

                    responseXml = SendTransaction(baseIndex + 10, baseSlot);

                    byteArray = StringUtility.GetValueFromXml("byteArray", responseXml);
                    array = StringUtility.StrToByteArray(byteArray);

                    // The manufacturer bytes are rendered as a hex string and parsed as hex into a
                    // decimal string. For example, the bytes 01 2A give "012A", which becomes
                    // "298".
                    string strManId = StringUtility.ByteArrayToStr(array);
                    try
                    {
                        // A parse failure is only logged. ManufacturerId then stays empty and can
                        // still be filled from the VMR lookup.
                        identItem.ManufacturerId = Int32.Parse(strManId, NumberStyles.HexNumber).ToString();
                    }
                    catch
                    {
                        Logger.LogInternalMessage(InternalLogCategory.ErrorMessage, string.Format("Unable to parse ManufacturerId from byte array: {0}", strManId), "ProfibusIdentifications", "BuildFdt12Identifications");
                    }
                    identItem.HardwareRevision = "1";
                    

                    responseXml = SendTransaction(baseIndex + 13, baseSlot);
                    byteArray = StringUtility.GetValueFromXml("byteArray", responseXml);
               
                    // GetStatus parses the raw byteArray text as hex, so an empty or malformed
                    // response throws here and the catch below leaves DeviceStatus unset.
                    FADeviceStatus status = GetStatus(byteArray);
                    Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Profibus Device Status: {0}", status), "ProfibusIdentifications", "BuildFdt12Identifications");
                    identItem.DeviceStatus =status;
                    

                }
                catch (Exception ex)
                {
                    Logger.LogInternalMessage(InternalLogCategory.ErrorMessage, ex.Message, "ProfibusIdentifications", "BuildFdt12Identifications");
                }
            }
            
            // Fill out empty fields using VMR files
            FillOutEmptyVMR(identItem);

            // Only a connection that was opened is closed.
            if (toContinue)
            {
                DisconnectCallBack(CreateDisconnectRequest());
            }

            return identItem;
        }


        /// <summary>
        /// This method returns the update device status for the device with the contained address.
        /// </summary>
        /// <param name="address">Address of device to retrieve status.</param>
        /// <returns>FADeviceScanInfoItem containing update device status.</returns>
        public FADeviceScanInfoItem GetStatusUpdate(string address)
        {
            Logger.LogInternalMessage(InternalLogCategory.InformationMessage, String.Format("Getting status update for address: {0}",address), "ProfibusIdentifications", "GetStatusUpdate");
            FADeviceScanInfoItem status = new FADeviceScanInfoItem();

            //Create a profibus device
            Device = new ProfibusDevice("");
            Device.BusAddress = address;

            // Every path after a successful connect sends a disconnect.
            if (!SendConnect())
            {
                return status;
            }
            //Get the header Info
            String request = CreateTransactionRequest(1, 1);
            mTransactionReceivedEvent.Reset();
            TransactionCallBack(request);
            // Wait till the transaction is received (or) till a timeout of 20 seconds.
            bool ret = mTransactionReceivedEvent.WaitOne(TIMEOUT);

            if (!ret)
            {
                DisconnectCallBack(CreateDisconnectRequest());
                return status;
            }
            int baseSlot = 0;
            int baseIndex = 0;
            GetBaseSlotAndIndexNum(mCurrentTransactionResponseXml, ref baseSlot, ref baseIndex);
            if (baseSlot < 0 || baseIndex < 0)
            {
                DisconnectCallBack(CreateDisconnectRequest());
                return status;
            }

            // +13 is the same status offset that BuildFdt12Identification uses. An empty or
            // malformed response leaves DeviceStatus unset.
            try
            {
                string responseXml = SendTransaction(baseIndex + 13, baseSlot);
                string byteArray = StringUtility.GetValueFromXml("byteArray", responseXml);
                FADeviceStatus deviceStatus = GetStatus(byteArray);
                Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Profibus Device Status: {0}", deviceStatus), "ProfibusIdentifications", "GetStatusUpdate");
                status.DeviceStatus = deviceStatus;
            }
            catch (Exception ex)
            {
                Logger.LogInternalMessage(InternalLogCategory.ErrorMessage, ex.Message, "ProfibusIdentifications", "GetStatusUpdate");
            }
            DisconnectCallBack(CreateDisconnectRequest());

            return status;
        }

        #endregion
        #region Public Identification Stack Methods

        /// <summary>
        /// For internal use - You do not have to worry about this.
        /// </summary>
        /// <returns> Connect request string. </returns>
        public string CreateConnectRequest()
        {
            string request = XmlTemplate.CONNECT_DPV1_REQUEST_XML;
            if (Device != null)
            {
                 // The address is substituted as-is without XML escaping, so it must not contain
                 // quotes or angle brackets.
                 request = request.Replace("[ADDRESS]",  Device.BusAddress);
            }
            else
            {
                request = request.Replace("[ADDRESS]", "");
            }

            Logger.LogInternalMessage(InternalLogCategory.InformationMessage, String.Format("Profibus Connect Request XML: {0}", request), "ProfibusIdentifications", "CreateConnectRequest");
            
            return request;
        }


        /// <summary>
        /// For internal use - You do not have to worry about this.
        /// </summary>
        /// <param name="index"> Index of parameter to target.</param>
        /// <param name="slot"> Slot of parameter to target.</param>
        /// <returns> Transaction request string.</returns>
        public string CreateTransactionRequest(int index, int slot)
        {
            string request = XmlTemplate.TRANSACTION_DPV1_REQUEST_XML;
            // The communication reference is the one taken from the latest connect response. It is
            // empty until a connect has been answered.
            request = request.Replace("[COMM_REF]", mCommunicationReference);
            request = request.Replace("[SLOT]", slot.ToString());
            request = request.Replace("[INDEX]", index.ToString());
            Logger.LogInternalMessage(InternalLogCategory.InformationMessage, String.Format("Profibus Transaction Request XML: {0}", request), "ProfibusIdentifications", "CreateTransactionRequest");
            
            return request;
        }


        /// <summary>
        /// For internal use - You do not have to worry about this.
        /// </summary>
        /// <returns> Disconnect request string.</returns>
        public string CreateDisconnectRequest()
        {
            string request = XmlTemplate.DISCONNECT_DPV1_REQUEST_XML;
            request = request.Replace("[COMM_REF]", mCommunicationReference);
            // This throws if Device is null, for example after Initialize has failed.
            request = request.Replace("[ADDRESS]", Device.BusAddress);
            Logger.LogInternalMessage(InternalLogCategory.InformationMessage, String.Format("Profibus Transaction Request XML: {0}", request), "ProfibusIdentifications", "CreateDisconnectRequest");
            return request;
        }


        /// <summary>
        /// For internal use - You do not have to worry about this.
        /// </summary>
        /// <returns> Abort request string.</returns>
        public string CreateAbortRequest()
        {
            string request = XmlTemplate.ABORT_DPV1_REQUEST_XML;
            request = request.Replace("[COMM_REF]", mCommunicationReference);
            Logger.LogInternalMessage(InternalLogCategory.InformationMessage, String.Format("Profibus Transaction Request XML: {0}", request), "ProfibusIdentifications", "CreateAbortRequest");
            return request;
        }


        /// <summary>
        /// For internal use - You do not have to worry about this.
        /// This is a call back from the device that is invoked when the device receives a Connect request from the plug in. 
        /// .Net worker will call this method back once the plug-in returns from call back.
        /// </summary>
        /// <param name="invokeId">The invoke Id that uniquely identifies this response.</param>
        /// <param name="response">Full connect response from the device.</param>
        public void OnFdtConnectResponse(string invokeId, string response)
        {
            Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Connect Response Received. Invoke ID: {0} Response: {1}", invokeId, response), "ProfibusIdentifications", "OnFdtConnectResponse");
            // Every later transaction, disconnect and abort request carries this reference, so the
            // connect must be answered before any of them is built.
            mCommunicationReference = StringUtility.GetValueFromXml("communicationReference", response);
            mConnectReceivedEvent.Set();
        }

        /// <summary>
        /// For internal use - You do not have to worry about this.
        /// This is a call back from the device that is invoked when the device receives transaction response from the plug in. 
        /// .Net worker will call this method back once the plug-in returns from call back.
        /// </summary>
        /// <param name="invokeId">The invoke Id that uniquely identifies this response.</param>
        /// <param name="response">Full transaction response from the device.</param>
        public void OnFdtTransactionResponse(string invokeId, string response)
        {
            Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Transaction Response Received. Invoke ID: {0} Response: {1}", invokeId, response), "ProfibusIdentifications", "OnFdtTransactionResponse()");
            // The response is stored before the event is set, so a waiter that wakes up reads the
            // new value.
            mCurrentTransactionResponseXml = response;
            mTransactionReceivedEvent.Set();
        }


        /// <summary>
        /// For internal use - You do not have to worry about this.
        /// This is a call back from the device that is invoked when the device receives a disconnect response from the plug in. 
        /// .Net worker will call this method back once the plug-in returns from call back.
        /// </summary>
        /// <param name="invokeId">The invoke Id that uniquely identifies this response.</param>
        /// <param name="response">Full disconnect response from the device.</param>
        public void OnFdtDisconnectResponse(string invokeId, string response)
        {
            Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Disconnect Response Received. Invoke ID: {0} Response: {1}", invokeId, response), "ProfibusIdentifications", "OnFdtDisconnectResponse");
        }
        #endregion


        #region Private Helper Methods
        /// <summary>
        /// This methods uses the 'Xml Mapping Resources' to look up parameters
        /// that cannot be retrieved using messaging commands.
        /// 
        ///  For eg. manufacturer name and model name.
        /// </summary>
        /// <param name="identItem">Partially filled Device Identification item (Device profile, Device Type Id and Man Id only)</param>
        private void FillOutEmptyVMR(FADeviceScanInfoItem identItem)
        {
            // The catch message prints these values, so they are declared outside the try.
            int ModelId = 0; int ManId = 0;
            try
            {
                ModelId = System.Int32.Parse(identItem.Model);
                Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Filling out empty identifications using model ID: {0} manufacturer ID {1}", ModelId, identItem.ManufacturerId), "ProfibusIdentifications", "FillOutEmptyVMR");

                // A vendor id found through the model id takes precedence over the one read from
                // the device. A device value that does not parse leaves the vendor id 0.
                ManId = VMRUtility.GetVendorID(Fdt.Profibus.ProfibusDpv1Info.ProtocolId, ModelId);
                if (ManId > 0)
                {
                    identItem.ManufacturerId = ManId.ToString();
                }
                else
                {
                    System.Int32.TryParse(identItem.ManufacturerId, out ManId);
                }
                if (String.IsNullOrEmpty(identItem.ManufacturerName))
                {
                    identItem.ManufacturerName = VMRUtility.GetVendorName(Fdt.Profibus.ProfibusDpv1Info.ProtocolId, ManId);
                }
                if (String.IsNullOrEmpty(identItem.ModelName))
                {
                    identItem.ModelName = VMRUtility.GetModelName(Fdt.Profibus.ProfibusDpv1Info.ProtocolId, ManId, ModelId);
                }

                // This undoes XML entity escaping in both upper and lower case. &amp; is replaced
                // last so that a tag such as "&amp;lt;" ends up as "&lt;" and not "<".
                if (identItem.DeviceTag != null)
                {
                    identItem.DeviceTag = identItem.DeviceTag.Replace("&QUOT;", "\"");
                    identItem.DeviceTag = identItem.DeviceTag.Replace("&APOS;", "'");
                    identItem.DeviceTag = identItem.DeviceTag.Replace("&LT;", "<");
                    identItem.DeviceTag = identItem.DeviceTag.Replace("&GT;", ">");
                    identItem.DeviceTag = identItem.DeviceTag.Replace("&AMP;", "&");
                    identItem.DeviceTag = identItem.DeviceTag.Replace("&quot;", "\"");
                    identItem.DeviceTag = identItem.DeviceTag.Replace("&apos;", "'");
                    identItem.DeviceTag = identItem.DeviceTag.Replace("&lt;", "<");
                    identItem.DeviceTag = identItem.DeviceTag.Replace("&gt;", ">");
                    identItem.DeviceTag = identItem.DeviceTag.Replace("&amp;", "&");
                }
            }
            catch
            {
                Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Vendor Id: {0}, Model Id: {1} were not parsed", ManId, ModelId), "FFH1Identifications", "FillOutEmptyVMR");
   
            }
            
          
           
        }

        private void GetBaseSlotAndIndexNum(string response, ref int baseSlot, ref int baseIndex)
        {
            try
            {
                string byteArray = StringUtility.GetValueFromXml("byteArray", response);
                byte[] array = StringUtility.StrToByteArray(byteArray);
                // Byte 1 of the header is taken as a count. The base slot and base index are read
                // from the pair at (count - 1) * 4 and the byte after it. For example, a count of
                // 2 reads bytes 4 and 5.
                int responseLength = array[1];
                int baseSlotOffset = (responseLength - 1) * 4;
                int baseIndexOffset = baseSlotOffset + 1;

                baseSlot = array[baseSlotOffset];
                baseIndex= array[baseIndexOffset];
            }
            catch
            {
                Logger.LogInternalMessage(InternalLogCategory.ErrorMessage, "Unable to get Base Slot and Index number. Response Byte array might be empty.", "ProfibusIdentifications", " GetBaseSlotAndIndexNum");
                baseSlot = -1;
                baseIndex = -1;
            }
        }

        private bool SendConnect()
        {
            bool toContinue;
            // A false result from the callback means the request was not sent, so there is nothing
            // to wait for.
            mConnectReceivedEvent.Reset();
            toContinue = ConnectCallBack(CreateConnectRequest());
            if (!toContinue)
            {
                Logger.LogInternalMessage(InternalLogCategory.WarningMessage, String.Format("Unable to connect to {0}", DeviceInfoXml), "ProfibusIdentifications", " SendConnect");
                return toContinue;
            }
            toContinue = mConnectReceivedEvent.WaitOne(TIMEOUT);

            return toContinue;
        }
        private string SendTransaction(int index, int slot)
        {
            string responseXml = string.Empty;
            string transactionRequest = CreateTransactionRequest(index, slot);
            // A rejected send tries a disconnect first and falls back to an abort if the
            // disconnect is also rejected. The empty string that comes back then fails the parsing
            // in the caller.
            mTransactionReceivedEvent.Reset();
            bool toContinue = TransactionCallBack(transactionRequest);
            if (!toContinue)
            {
                Logger.LogInternalMessage(InternalLogCategory.InformationMessage, String.Format("Transaction Response for {0} not received", transactionRequest),  "ProfibusIdentifications", "SendTransaction()");
                toContinue = DisconnectCallBack(CreateDisconnectRequest());
                if (!toContinue)
                {
                    AbortCallBack(CreateAbortRequest());
                }
            }
            else
            {
                // The wait result is not checked. On a timeout, responseXml is the previous value,
                // which is empty because it is cleared after each read.
                mTransactionReceivedEvent.WaitOne(TIMEOUT);
                responseXml = mCurrentTransactionResponseXml;

            }
            mCurrentTransactionResponseXml = String.Empty;
            return responseXml;

        }
        private string GetTransformedScanXml(string scanResponseXml)
        {
            string scanResultXml = String.Empty;
            try
            {
                System.Xml.Xsl.XslCompiledTransform xslt = new System.Xml.Xsl.XslCompiledTransform();
                string scanXSLTFilePath = DefaultValues.FDT1_XML_SCHEMA_PATH + "\\FDTProfibusIdentTransformation.xsl";
                Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Profibus XSL Path: {0}", scanXSLTFilePath), "ProfibusIdentifications", " GetTransformedScanXml");
                xslt.Load(scanXSLTFilePath);
                System.IO.StringWriter writer = new System.IO.StringWriter();
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // Turning off the resolver stops the document from fetching external entities or
                // DTDs while it loads.
                document.XmlResolver = null;
                document.LoadXml(scanResponseXml);
                xslt.Transform(document, null, writer);

              

                scanResultXml = writer.ToString();
            }
            catch (Exception ex)
            {
                Logger.LogInternalMessage(InternalLogCategory.WarningMessage, string.Format("Unable to transform ProfibusScanIdent: {0}", ex), "ProfibusIdentifications", " GetTransformedScanXml");

            }

            Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Transformed Profibus Scan Xml: {0}", scanResultXml), "ProfibusIdentifications", " GetTransformedScanXml");
            return scanResultXml;
        }

        /// <summary>
        /// Algo -   Masks against the failure flags first, then against the critical flags,
        ///          then against the warning flags; if none of them is set, the device is Ok.
        /// </summary>
        /// <param name="statusByte">the status byte to be masked</param>
        /// <returns>the status</returns>
        private FADeviceStatus GetStatus(string statusByte)
        {
            Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Status Received: {0}", statusByte), "ProfibusIdentifications", " GetStatus");
            FADeviceStatus status = FADeviceStatus.Unknown;

            // The input is the full hex text of the status bytes parsed as 32 bits. More than 8
            // hex digits overflows and throws, and so does an empty string.
            UInt32 byteStatus = UInt32.Parse(statusByte, NumberStyles.HexNumber);

            UInt32 res = 0;

            if ((res = 0x01000000u & byteStatus) == (0x01000000u) ||
                    (res = 0x02000000u & byteStatus) == (0x02000000u) ||
                    (res = 0x10000000u & byteStatus) == (0x10000000u) ||
                    (res = 0x00020000u & byteStatus) == (0x00020000u) ||
                    (res = 0x00000100u & byteStatus) == (0x00000100u))
            {
                status = FADeviceStatus.ACTemperatureHigh;
            }

            else if ((res = 0x20000000u & byteStatus) == (0x20000000u) ||
                    (res = 0x40000000u & byteStatus) == (0x40000000u) ||
                    (res = 0x00010000u & byteStatus) == (0x00010000u) ||
                    (res = 0x80000000u & byteStatus) == (0x80000000u) ||
                    (res = 0x00040000u & byteStatus) == (0x00040000u) ||
                    (res = 0x00080000u & byteStatus) == (0x00080000u) ||
                    (res = 0x00100000u & byteStatus) == (0x00100000u) ||
                    (res = 0x00400000u & byteStatus) == (0x00400000u) ||
                    (res = 0x00800000u & byteStatus) == (0x00800000u) ||
                    (res = 0x00000400u & byteStatus) == (0x00000400u) ||
                    (res = 0x00000800u & byteStatus) == (0x00000800u))
            {
                status = FADeviceStatus.ACPositionDeviantCritical;
            }

            else if ((res = 0x04000000u & byteStatus) == (0x04000000u) ||
                    (res = 0x08000000u & byteStatus) == (0x08000000u) ||
                    (res = 0x00200000u & byteStatus) == (0x00200000u) ||
                    (res = 0x00000200u & byteStatus) == (0x00000200u) ||
                    (res = 0x00000080u & byteStatus) == (0x00000080u))
            {
                status = FADeviceStatus.ACPositionDeviantWarning;
            }


            else
            {
                // The logged result is the masked bit of the last check that ran. In the Ok case
                // it is forced to 0.
                res = 0;
                status = FADeviceStatus.Ok;
            }

            Logger.LogInternalMessage(InternalLogCategory.InformationMessage, string.Format("Status after masking : {0}", res), "ProfibusIdentifications", " GetStatus");

            return status;
        }

        #endregion
    }
}
