/*
 * Turns character chunks read from a device link into DeviceData records and appends them to a
 * queue the caller owns. Process joins each chunk to any unterminated text left from the previous
 * call, splits the result on carriage returns, and sends each complete line to the ME, RE, SE or
 * CR handler by its first colon-separated field; SS lines reuse the SE handler. The ME handler
 * picks a response kind by table position and, for device responses, picks a payload parser by a
 * second code. The payload parsers turn hex-pair text into characters, numbers and enum states on
 * the record. The pending tail in incompletedata is the only state kept between calls, so the
 * chunks of one stream must reach the same instance in arrival order. Parse failures usually end
 * with isValidResponse false through a catch in the calling handler, but the bulk parsers reached
 * from the public ParsingBulkData have no catch of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BulkDataConstants = JALRAREL.ArgentaFileOperation;

namespace SELMETRA.FWCS
{
    class DeviceRawDataProcessor
    {
        /// <summary>
        /// Holds the text after the last carriage return of earlier chunks until its terminator
        /// arrives. Process puts it in front of the next chunk that contains a carriage return and
        /// then replaces it, so after a call that returns true it never holds a complete line.
        /// </summary>
        private string incompletedata = "";

        /// <summary>
        /// Device Raw Data Proccess
        /// </summary>
        public bool Process(DeviceRawData devicerawdata, ref Queue<DeviceData> processedQ)
        {
            // The return value tells whether a carriage return arrived, not whether a record was
            // queued: true can come back with the queue unchanged when no line matches a known
            // prefix.
            string s_Rawdata = new string(devicerawdata.rawData);
            bool incompletestatus = false;

            // If the chunk has no carriage return, the whole chunk is added to the pending text,
            // so a message that arrives in several reads keeps its start, and nothing is queued.
            if (!s_Rawdata.Contains("\r"))
            {
                incompletedata = incompletedata + s_Rawdata;
                return false;
            }

            // When the chunk ends with something other than a carriage return, its last line is
            // incomplete and must be held back. For example, with nothing pending and chunk
            // "A\rB", the last character "B" is not a carriage return, so incompletestatus becomes
            // true.
            int letter = s_Rawdata.Length;
            string lastChar = string.Empty;

            // A one-character chunk that passed the carriage-return check can only be the carriage
            // return itself, so it skips this test and counts as complete.
            if (letter > 1)
            {
                lastChar = s_Rawdata.Substring(letter - 1);
                if (lastChar.Contains("\r") == false)
                {
                    lastChar = s_Rawdata;
                    incompletestatus = true;
                }
            }
            
            string s_Processdata = s_Rawdata;

            // The held-back text goes in front so that a line split across reads is rejoined
            // before the split; in the example above, a later chunk "C\r" is processed as "BC\r".
            if (incompletedata.Length > 0)
            {
                s_Processdata = incompletedata + s_Rawdata;
            }

            // Cleared before the split so the tail can be reassigned below; if the chunk ended in
            // a carriage return, nothing stays pending.
            incompletedata = "";

            // A chunk that ends in a carriage return yields a trailing empty string: "BC\r" splits
            // into "BC" and "". That empty piece is counted in Packs and matched against the
            // prefixes like any other line.
            string[] strings = s_Processdata.Split('\r');

            int Packs = strings.Count();

            // The last piece is the unterminated line, so it is left out of the loop and saved.
            // For "A\rB", Packs is 1 and incompletedata becomes "B".
            if (incompletestatus == true)
            {
                Packs = strings.Count() - 1;
                incompletedata = strings[Packs];
            }
            incompletestatus = false;

            string buffer = "";
            // Each complete line gets its own DeviceData, seeded as non-bulk with the line as
            // diagnostic text, then filled by the handler chosen by the line's first field. The
            // comparison ignores case, and a line with no known prefix is dropped without a
            // record.
            for (int i = 0; i < Packs; i++)
            {
                buffer = strings[i];
                // Only the text before the first colon picks the handler; a line with no colon is
                // matched as a whole.
                string[] ResponseFirst = buffer.Split(':');

                // If the response is ME:R..
                if (string.Compare(ResponseFirst[0], deviceResponseCode.ResponseFrom[0], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    DeviceData responseData = new DeviceData();
                    responseData.blnIsBulkData = (int)eBulkData.NO;
                    responseData.DiagnosticData = string.Copy(buffer);
                    // The current chunk alone, not the joined text, is passed as the original
                    // response, so a line that began in an earlier read is not fully present in
                    // it.
                    ProcessMEResponses(buffer, s_Rawdata, ref responseData);
                    processedQ.Enqueue(responseData);
                }
                    // if SE
                else if (string.Compare(ResponseFirst[0], deviceResponseCode.ResponseFrom[1], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    DeviceData responseData = new DeviceData();
                    responseData.blnIsBulkData = (int)eBulkData.NO;
                    responseData.DiagnosticData = string.Copy(buffer);
                    ProcessSEResponse(buffer, s_Rawdata, ref responseData);
                    processedQ.Enqueue(responseData);
                }
                    // if RE
                else if (string.Compare(ResponseFirst[0], deviceResponseCode.ResponseFrom[2], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    DeviceData responseData = new DeviceData();
                    responseData.blnIsBulkData = (int)eBulkData.NO;
                    responseData.DiagnosticData = string.Copy(buffer);
                    ProcessREResponse(buffer, s_Rawdata, ref responseData);
                    processedQ.Enqueue(responseData);
                }
                    // if SS
                else if (string.Compare(ResponseFirst[0], deviceResponseCode.ResponseFrom[3], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    DeviceData responseData = new DeviceData();
                    responseData.blnIsBulkData = (int)eBulkData.NO;
                    responseData.DiagnosticData = string.Copy(buffer);
                    // SS lines share the SE handler, so they give a valid record only when their
                    // second field carries the DRP marker.
                    ProcessSEResponse(buffer, s_Rawdata, ref responseData);
                    processedQ.Enqueue(responseData);
                }
                    // if CR
                else if (string.Compare(ResponseFirst[0], deviceResponseCode.ResponseFrom[4], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    DeviceData responseData = new DeviceData();
                    responseData.blnIsBulkData = (int)eBulkData.NO;
                    responseData.DiagnosticData = string.Copy(buffer);
                    ProcessCRResponse(buffer, s_Rawdata, ref responseData);
                    processedQ.Enqueue(responseData);
                }
            }
            return true;
        }

        /// <summary>
        /// Fills deviceData for a line whose first field matched the ME prefix. The second field
        /// picks the response kind by its position in deviceResponseCode.MEResponseStr, so the case
        /// numbers below depend on that array's order. Any exception raised inside, including those
        /// from the nested parsers, ends in the catch here with isValidResponse false.
        /// </summary>
        void ProcessMEResponses(string meResponse, string originalResponse, ref DeviceData deviceData)
        {
            try
            {
                // Set first so that branches which never touch the flag leave the record valid;
                // cases and nested parsers clear it where needed.
                deviceData.isValidResponse = true;

                string[] MEResponseCode = meResponse.Split(':');
                if (MEResponseCode.Length < 2)
                {
                    deviceData.isValidResponse = false;
                    return;
                }

                // The marker check runs before the code lookup, so a DRP line is reported as the
                // end of a bulk transfer whatever its second field says.
                if (meResponse.Contains("# LINES DRP"))
                {
                    // this is DRP
                    ProcessSEResponse(meResponse, originalResponse, ref deviceData);
                    return;
                }

                // obtain the server device response code
                int responseCodeIndex = -1;
                // The lookup is a linear, case-insensitive match on the whole second field, so any
                // extra characters after the code make it unknown.
                for (int i = 0; i < deviceResponseCode.MEResponseStr.Length; i++)
                {
                    if (string.Compare(deviceResponseCode.MEResponseStr[i], MEResponseCode[1], StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Yes, is available
                        responseCodeIndex = i;
                        break;
                    }
                }

                // A second field missing from the table leaves ResponseType at its default and the
                // record invalid.
                if (responseCodeIndex == -1)
                {
                    deviceData.isValidResponse = false;
                    return;
                }

                // An index above 7 matches no case and leaves the record valid with ResponseType
                // unset.
                switch (responseCodeIndex)
                {
                    case 0:
                        deviceData.ResponseType = DeviceResponse.RESPONSE_DEVICEDISCOVERY_START;
                        deviceData.isValidResponse = true;
                        break;

                    case 1:
                        deviceData.ResponseType = DeviceResponse.RESPONSE_DEVICEDISCOVERY_COMPLETED;
                        deviceData.isValidResponse = true;

                        string slaveCountStr = "0";

                        // Get the number of prob discovered
                        if (MEResponseCode.Length > 2)
                        {
                            slaveCountStr = MEResponseCode[2];
                        }

                        // A missing third field gives a count of 0. The value is parsed as a
                        // 16-bit number and the byte cast keeps only the low 8 bits, so "300"
                        // would give 44. Non-numeric text throws, and the catch marks the record
                        // invalid after ResponseType was already set.
                        deviceData.numberOfDevice = (byte)(Convert.ToInt16(slaveCountStr));

                        break;

                    case 2:
                        // The Device return "Attention" 
                        // get the device ID, and responded "Attention" status
                        deviceData.ResponseType = DeviceResponse.RESPONSE_ATTENTION;

                        if (MEResponseCode.Length > 2)
                        {
                            string strDeviceID = MEResponseCode[2];
                            // Only the first three characters of the third field are kept as the
                            // ID, and only when the field has at least three. A shorter field
                            // leaves deviceID unset while the record stays valid.
                            if (strDeviceID.Length > 2)
                            {
                                deviceData.deviceID = strDeviceID.Substring(0, 3);
                            }
                        }

                        break;

                    case 3:
                        Parse_ME_R_DeviceResponse(MEResponseCode, meResponse, originalResponse, ref deviceData);
                        break;

                    case 4:
                        // Bulk data Package
                        deviceData.ResponseType = DeviceResponse.RESPONSE_BULKDATA;
                        // Bulk packets get the ME line already split into fields; BulkData then
                        // changes blnIsBulkData to EXTEND.
                        BulkData(MEResponseCode, meResponse, originalResponse, ref deviceData);
                        break;

                    case 5:
                        // Starts invalid and becomes valid only when a usable nonzero ID is found
                        // below.
                        deviceData.ResponseType = DeviceResponse.RESPONSE_SLAVE_LOST;
                        deviceData.isValidResponse = false;
                        if (MEResponseCode.Length > 2)
                        {
                            // Substring(3) throws on a third field shorter than three characters,
                            // and the catch then marks the record invalid. The remainder must be
                            // at least three characters long. It counts as valid only when it
                            // parses as a nonzero integer: a remainder of 000 stays invalid, and
                            // non-numeric text throws.
                            string remainString = MEResponseCode[2].Substring(3);
                            if (remainString.Length > 2)
                            {
                                // For update binary, 0 represent lost..., flip this to true
                                deviceData.deviceID = remainString;
                                if (Convert.ToInt32(deviceData.deviceID) != 0)
                                {
                                    deviceData.isValidResponse = true;
                                }
                            }
                        }
                        break;

                    case 6:
                        deviceData.ResponseType = DeviceResponse.RESPONSE_RADIO_NEXTFRAGMENT;
                        deviceData.isValidResponse = true;
                        break;

                    case 7:
                        deviceData.ResponseType = DeviceResponse.RESPONSE_RADIO_UPDATEDONE;
                        deviceData.isValidResponse = true;

                        // For this case the whole ME line is stored in serialNumber.
                        deviceData.serialNumber = meResponse;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Fields written before the failure stay on the record; only the validity flag is
                // reset.
                deviceData.isValidResponse = false;
            }
        }

        /// <summary>
        /// Handles device responses. The fifth field either carries an acknowledgement, which goes
        /// to processDeviceCmdAck, or carries a four-character lead followed by a code that picks
        /// one of the payload parsers. DiagnosticData is replaced with the whole chunk, overwriting
        /// the single line that Process stored.
        /// </summary>
        void Parse_ME_R_DeviceResponse(string[] MEResponseCode, string meResponse, string originalResponse, ref DeviceData deviceData)
        {
            deviceData.DiagnosticData = originalResponse;
            // Exceptions here are swallowed, whether from a missing fifth field or from inside
            // processDeviceCmdAck; in either case control falls through to the code lookup below.
            try
            {
                if (MEResponseCode[4].Contains("Ack"))
                {
                    deviceData.isValidResponse = false;
                    processDeviceCmdAck(MEResponseCode, meResponse, originalResponse, ref deviceData);
                    return;
                }
            }
            catch (Exception ex)
            {
            }
            // Reading the fifth field again outside the try throws when it is missing, and
            // ProcessMEResponses then marks the record invalid. Substring(4) also throws when the
            // field is shorter than four characters.
            string pureStr = MEResponseCode[4].Substring(4);

            // The position of a match picks the parser in the switch below, so reordering this
            // array changes which parser runs.
            string[] WorkingMEResponses = {
                                             "010",
                                             "004",
                                             "017",
                                              "012",
                                              "001",
                                               "023"
                                          };

            // find the response
            int responselevelIndex = -1;
            for (int i = 0; i < WorkingMEResponses.Count(); i++)
            {
                if (string.Compare(pureStr, WorkingMEResponses[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    responselevelIndex = i;
                    break;
                }
            }

            if (responselevelIndex == -1)
            {
                deviceData.isValidResponse = false;
                return;
            }

            switch (responselevelIndex)
            {
                case 0:
                    //Live Data
                    ParseLiveData(MEResponseCode, meResponse, originalResponse, ref deviceData);
                    break;
                case 1:
                    //User String
                    ParseUserString(MEResponseCode, meResponse, originalResponse, ref deviceData);
                    break;
                case 3:
                    //Device Status
                    ParseDeviceStatus(MEResponseCode, meResponse, originalResponse, ref deviceData);
                    break;
                case 4:
                    //Device ID
                    ParseDeviceID(MEResponseCode, meResponse, originalResponse, ref deviceData);
                    break;
                case 5:
                    //Device Radio Version
                    ParseDeviceRadioVersion(MEResponseCode, meResponse, originalResponse, ref deviceData);
                    break;
            }
        }

        /// <summary>
        /// The device ID is the third field after its first three characters. The acknowledgement
        /// text is the fifth field after its first four characters, trimmed before it is compared.
        /// </summary>
        void processDeviceCmdAck(string[] MEResponseCode, string meResponse, string originalResponse, ref DeviceData deviceData)
        {
            if (MEResponseCode.Count() >= 5)
            {
                deviceData.isValidResponse = true;
                deviceData.ResponseType = DeviceResponse.RESPONSE_DEVICE_CMD_ACK;
                deviceData.deviceID = MEResponseCode[2].Substring(3);
                string strAck = MEResponseCode[4].Substring(4);

                // The match position is cast to DeviceCommandAck, so deviceResponseCode.Ack must
                // list its strings in the enum's order. Text that matches no entry leaves CMDAck
                // unchanged while the record stays valid.
                for (int i = 0; i < deviceResponseCode.Ack.Count(); i++)
                {
                    if (string.Compare(strAck.Trim(), deviceResponseCode.Ack[i], StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        deviceData.CMDAck = (DeviceCommandAck)i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Decodes a live meter reading from the sixth field. The record is flagged as bulk YES,
        /// its MeterData is replaced, and the package counts as valid until a check fails.
        /// </summary>
        void ParseLiveData(string[] MEResponseCode, string meResponse, string originalResponse, ref DeviceData deviceData)
        {
            deviceData.blnIsBulkData = (int)SELMETRA.FWCS.eBulkData.YES;
            deviceData.MeterData = new LiveDataFormat();
            deviceData.MeterData.InRush = LiveDataEnum.LIVEDATA_NONE;
            deviceData.MeterData.acOrdc = LiveDataEnum.LIVEDATA_NONE;
            deviceData.MeterData.bolt = LiveDataEnum.LIVEDATA_NONE;
            deviceData.MeterData.IsValidDataPackage = LiveDataEnum.LIVEDATA_VALID_PACKAGE;
            deviceData.ResponseType = DeviceResponse.RESPONSE_LIVEDATA;
            // Six fields are needed because the payload is in the sixth. With fewer, only the
            // package is marked invalid, and isValidResponse keeps the value the caller set.
            if (MEResponseCode.Count() < 6)
            {
                deviceData.MeterData.IsValidDataPackage = LiveDataEnum.LIVEDATA_INVALID_PACKAGE;
                return;
            }

            string tmpID;
            // The device ID is the third field after three characters. An ID that parses to 0
            // makes the response invalid but parsing continues; a non-numeric ID throws to the
            // caller's catch.
            if (MEResponseCode[2].Length > 2)
            {
                tmpID = MEResponseCode[2].Substring(3);
                if (tmpID.Length > 0)
                {
                    deviceData.deviceID = tmpID;
                }

                if (deviceData.deviceID.Length > 0)
                {
                    if (Convert.ToInt16(deviceData.deviceID) == 0)
                    {
                        deviceData.isValidResponse = false;
                    }
                }
                else
                {
                    deviceData.isValidResponse = false;
                }
            }

            // Together with the check below, this needs a sixth field of at least 37 characters. A
            // 36-character field passes here, leaves a 33-character payload, and falls through to
            // the invalid marking at the end of the method.
            if (MEResponseCode[5].Length < 34)
            {
                deviceData.isValidResponse = false;
                deviceData.MeterData.IsValidDataPackage = LiveDataEnum.LIVEDATA_INVALID_PACKAGE;
                return;
            }

            // Payload layout in hex digits: 0-1 meter style, 2-13 reading text, 14-15 unit
            // multiplier, 16-23 unit text, 24-27 AC or DC text, 28-29 lock character, 30-33 inrush
            // text. Each pair is one byte; for example "41" parses to 65 and ConvertFromUtf32
            // turns it into "A".
            string payloadDataSegment = MEResponseCode[5].Substring(3);
            if (payloadDataSegment.Length < 34)
            {
                deviceData.MeterData.IsValidDataPackage = LiveDataEnum.LIVEDATA_INVALID_PACKAGE;
            }
            else
            {
                deviceData.MeterData.IsValidDataPackage = LiveDataEnum.LIVEDATA_VALID_PACKAGE;

                string tmpString = payloadDataSegment.Substring(0, 2);
                int intValue = Convert.ToInt32(tmpString, 16);
                // A single byte value gives a one-character string, so Meterstyle and
                // unitMultiplyer each hold one character.
                deviceData.MeterData.Meterstyle = char.ConvertFromUtf32(intValue);

                tmpString = payloadDataSegment.Substring(2, 12);
                string tmpValue = "";
                // Six bytes of reading text become up to six characters, fewer when
                // ConvertTorString drops zero bytes used as padding.
                tmpValue = ConvertTorString(tmpString);
                deviceData.MeterData.deviceMeterReading = tmpValue;

                tmpString = payloadDataSegment.Substring(14, 2);
                intValue = Convert.ToInt32(tmpString, 16);
                deviceData.MeterData.unitMultiplyer = char.ConvertFromUtf32(intValue);

                deviceData.MeterData.acOrdc = LiveDataEnum.LIVEDATA_NONE;
                deviceData.MeterData.bolt = LiveDataEnum.LIVEDATA_NONE;
                deviceData.MeterData.InRush = LiveDataEnum.LIVEDATA_NONE;
                deviceData.MeterData.Unit = "";

                tmpString = payloadDataSegment.Substring(16, 8);

                tmpValue = "";
                tmpValue = ConvertTorString(tmpString);

                // Unit names are compared after trimming and ignoring case, then rewritten to
                // display forms: OHM becomes OHMS, HZ becomes Hz and VHZ becomes V/Hz. Any other
                // name passes through as decoded.
                tmpValue = tmpValue.Trim();

                if (string.Compare(tmpValue, "OHM", true) == 0)
                {
                    tmpValue = "OHMS";
                }
                else if (string.Compare(tmpValue, "HZ", true) == 0)
                {
                    tmpValue = "Hz";
                }
                else if (string.Compare(tmpValue, "VHZ", true) == 0)
                {
                    tmpValue = "V/Hz";
                }

                deviceData.MeterData.Unit = tmpValue;
                // Temperature units are matched by substring and given leading spaces here, but
                // the Trim further down removes those spaces, so the stored unit ends as the bare
                // degree symbol and letter.
                if (deviceData.MeterData.Unit.Contains("DEGC"))
                {
                    deviceData.MeterData.Unit = "  °C";
                }
                else if (deviceData.MeterData.Unit.Contains("DEGF"))
                {
                    deviceData.MeterData.Unit = " °F";
                }
                if (payloadDataSegment.Length < 28)
                {
                    return;
                }

                tmpString = payloadDataSegment.Substring(24, 4);
                tmpValue = "";
                tmpValue = ConvertTorString(tmpString);

                // Only exactly ac or dc, in either case, sets the mode. Any other text, including
                // text with surrounding spaces, gives LIVEDATA_NONE.
                if (string.Compare(tmpValue, "ac", StringComparison.OrdinalIgnoreCase) == 0) // ac can be AC or ac
                {
                    deviceData.MeterData.acOrdc = LiveDataEnum.LIVEDATA_UNIT_AC;
                }
                else if (string.Compare(tmpValue, "dc", StringComparison.OrdinalIgnoreCase) == 0) // Dc can be DC or dc
                {
                    deviceData.MeterData.acOrdc = LiveDataEnum.LIVEDATA_UNIT_DC;
                }
                else
                {
                    deviceData.MeterData.acOrdc = LiveDataEnum.LIVEDATA_NONE;
                }

                deviceData.MeterData.Unit = deviceData.MeterData.Unit.Trim();
                // A unit decoded as a lone H becomes Hz, and the AC/DC mode is cleared for it even
                // if it was set just above.
                if (string.Compare(deviceData.MeterData.Unit, "H", true) == 0)
                {
                    // reset wrong frequency to Hz
                    deviceData.MeterData.Unit = "Hz";
                    deviceData.MeterData.acOrdc = LiveDataEnum.LIVEDATA_NONE;
                }

                // Don't have lock, logging state
                if (payloadDataSegment.Length < 30)
                {
                    deviceData.MeterData.bolt = LiveDataEnum.LIVEDATA_NONE;
                    return;
                }

                tmpString = payloadDataSegment.Substring(28, 2);
                // The lock byte is one character; only "*" sets the bolt flag, and any other value
                // sets LIVEDATA_NO_BOLT.
                intValue = Convert.ToInt32(payloadDataSegment.Substring(28, 2), 16);
                string strLock = char.ConvertFromUtf32(intValue);
                if (strLock.CompareTo("*") == 0)
                {
                    deviceData.MeterData.bolt = LiveDataEnum.LIVEDATA_BOLT;
                }
                else
                {
                    deviceData.MeterData.bolt = LiveDataEnum.LIVEDATA_NO_BOLT;
                }

                if (payloadDataSegment.Length < 34)
                {
                    deviceData.MeterData.InRush = LiveDataEnum.LIVEDATA_NONE;
                    return;
                }
                tmpString = payloadDataSegment.Substring(30, 4);

                tmpValue = "";
                tmpValue = ConvertTorString(tmpString);

                string strLogging = tmpValue;
                // The inrush flag is set only for exactly in, ignoring case; every other value
                // sets LIVEDATA_NO_INRUSH. Both branches return, so the invalid marking below is
                // reached only from the short-payload branch.
                if (string.Compare(strLogging, "in", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    deviceData.MeterData.InRush = LiveDataEnum.LIVEDATA_INRUSH;
                    return;
                }
                else
                {
                    deviceData.MeterData.InRush = LiveDataEnum.LIVEDATA_NO_INRUSH;
                    return;
                }
            }

            deviceData.MeterData.IsValidDataPackage = LiveDataEnum.LIVEDATA_INVALID_PACKAGE;
            deviceData.isValidResponse = false;
        }

        /// <summary>
        /// Reads a device name. The hex payload of the sixth field after three characters is
        /// decoded as UTF-8 into serialNumber, and the ID comes from the third field. Fewer than
        /// six fields throws to the caller's catch.
        /// </summary>
        void ParseUserString(string[] MEResponseCode, string meResponse, string originalResponse, ref DeviceData deviceData)
        {
            deviceData.isValidResponse = true;

            string tmpString = MEResponseCode[5].Substring(3);
            deviceData.isValidResponse = true;
            deviceData.ResponseType = DeviceResponse.RESPONSE_DEVICE_NAME;

            // get device ID
            string payloadDataSegment = "";
            if (MEResponseCode[2].Length > 2)
            {
                payloadDataSegment = MEResponseCode[2].Substring(3);
            }

            deviceData.deviceID = payloadDataSegment;

            // An empty ID makes the record invalid and skips decoding; deviceID has already been
            // set to the empty string.
            if (payloadDataSegment.Length == 0)
            {
                deviceData.isValidResponse = false;
                return;
            }

            string tmpValue = "";
            // A payload that cannot be decoded gives an empty name rather than an exception,
            // because ReverseHexToUnicode catches its own errors.
            tmpValue = ReverseHexToUnicode(tmpString);

            // Zero bytes used as padding come through UTF-8 decoding as null characters, so they
            // are stripped before the name is stored.
            if (tmpValue.Contains("\0"))
            {
                tmpValue = tmpValue.Replace("\0", string.Empty);
            }

            deviceData.serialNumber = tmpValue;
        }

        /// <summary>
        /// Turns a string of hex pairs into bytes and decodes them as UTF-8, so a multi-byte
        /// sequence becomes one character: "C3A9" gives "é". Any error, such as an odd length or a
        /// non-hex pair, is caught and the empty string comes back, never a partial text.
        /// </summary>
        string ReverseHexToUnicode(string bytestr)
        {
            string desiredString = "";

            try
            {
                UnicodeEncoding uniEncode = new UnicodeEncoding();
                string str = "";
                // The array holds half the digit count, rounded down; with an odd length the loop
                // throws on the last single digit before any decoding happens.
                byte[] bytes = new byte[bytestr.Length / 2];
                int j = 0;
                for (int i = 0; i < bytestr.Length; i += 2)
                {
                    string s = bytestr.Substring(i, 2);
                    str += Convert.ToChar(Convert.ToUInt32(s.Substring(0, 2), 16)).ToString();
                    bytes[j++] = (byte)Convert.ToChar(Convert.ToUInt32(s.Substring(0, 2), 16));
                }

                string.Format("{0}", uniEncode.GetString(bytes));

                // Only this UTF-8 decode sets the result. The character count is measured first so
                // the array holds exactly the decoded characters.
                Encoding unicode = Encoding.UTF8;
                char[] asciiChars = new char[unicode.GetCharCount(bytes, 0, bytes.Length)];
                unicode.GetChars(bytes, 0, bytes.Length, asciiChars, 0);
                desiredString = new string(asciiChars);
            }
            catch (Exception ex)
            {

            }
            return desiredString;
        }

        /// <summary>
        /// Decodes the status payload as bytes in this order: first byte, battery level, power
        /// state, firmware state, logging state, then four 4-byte little-endian counters. A short
        /// or bad payload throws and is swallowed, and the record is marked not valid.
        /// </summary>
        void ParseDeviceStatus(string[] MEResponseCode, string meResponse, string originalResponse, ref DeviceData deviceData)
        {
            try
            {
                // The text after three characters must hold at least 42 hex digits: five single
                // bytes and four 8-digit counters. Fields decoded before a failure stay set when
                // the catch marks the record invalid.
                string tmpString = MEResponseCode[5].Substring(3);
                deviceData.isValidResponse = true;
                deviceData.ResponseType = DeviceResponse.RESPONSE_DEVICE_STATUS;

                // get device ID
                string payloadDataSegment = "";
                // Without at least three characters in the third field the ID stays empty, but
                // unlike the user-string case an empty ID does not invalidate the status.
                if (MEResponseCode[2].Length > 2)
                {
                    payloadDataSegment = MEResponseCode[2].Substring(3);
                }

                deviceData.deviceID = payloadDataSegment;

                int intValue = -1;
                string tmpValue = "";

                // Each single byte is two hex digits parsed in base 16; the cursor advances by 2
                // after a byte and by 8 after a counter.
                tmpValue = tmpString.Substring(0, 2);  // 1 byte <== TBD -Tab Up/Down
                intValue = Convert.ToInt32(tmpValue, 16);
                deviceData.deviceStatus.FirstByteTBD = intValue;

                int devicePayloadindex = 2;

                tmpValue = tmpString.Substring(devicePayloadindex, 2); // 1 byte <== power battery value
                intValue = Convert.ToInt32(tmpValue, 16);
                deviceData.deviceStatus.powerBatteryLevel = intValue;
                devicePayloadindex += 2;

                tmpValue = tmpString.Substring(devicePayloadindex, 2); // 1 byte
                intValue = Convert.ToInt32(tmpValue, 16);
                devicePayloadindex += 2;
                // Values above 4 match none of these tests and leave PowerState unchanged.
                if (intValue == 0)
                    deviceData.deviceStatus.PowerState = BatteryState.Good;
                if (intValue == 1)
                    deviceData.deviceStatus.PowerState = BatteryState.Low;
                if (intValue == 2)
                    deviceData.deviceStatus.PowerState = BatteryState.LockDown;
                if (intValue == 3)
                    deviceData.deviceStatus.PowerState = BatteryState.NoBattery;
                if (intValue == 4)
                    deviceData.deviceStatus.PowerState = BatteryState.ExternalPower;

                tmpValue = tmpString.Substring(devicePayloadindex, 2); // 1 byte
                intValue = Convert.ToInt32(tmpValue, 16);
                devicePayloadindex += 2;
                // Values above 5 leave Firmwarestate unchanged, unlike the logging state below,
                // which maps every other value to NotMatchted.
                if (intValue == 0)
                    deviceData.deviceStatus.Firmwarestate = FirmwareEnum.Idle;
                else if (intValue == 1)
                    deviceData.deviceStatus.Firmwarestate = FirmwareEnum.ErasingFlash;
                else if (intValue == 2)
                    deviceData.deviceStatus.Firmwarestate = FirmwareEnum.ProgrammingFlash;
                else if (intValue == 3)
                    deviceData.deviceStatus.Firmwarestate = FirmwareEnum.Verifyinprogress;
                else if (intValue == 4)
                    deviceData.deviceStatus.Firmwarestate = FirmwareEnum.Verifypassed;
                else if (intValue == 5)
                    deviceData.deviceStatus.Firmwarestate = FirmwareEnum.Verifyfailed;

                tmpValue = tmpString.Substring(devicePayloadindex, 2); // 1 byte
                intValue = Convert.ToInt32(tmpValue, 16);
                devicePayloadindex += 2;
                if (intValue == 0)
                    deviceData.deviceStatus.Loggingstate = LoggingState.Idle;
                else if (intValue == 1)
                    deviceData.deviceStatus.Loggingstate = LoggingState.Logging;
                else if (intValue == 2)
                    deviceData.deviceStatus.Loggingstate = LoggingState.NotSupported;
                else
                    deviceData.deviceStatus.Loggingstate = LoggingState.NotMatchted;

                // MSBTOLSB reverses the byte order before parsing: "10000000" becomes "00000010",
                // which reads as 16.
                tmpValue = tmpString.Substring(devicePayloadindex, 8); // 4 bytes <== "Log Total"
                tmpValue = MSBTOLSB(tmpValue);
                deviceData.deviceStatus.LogTotal = Convert.ToUInt32(tmpValue, 16);
                devicePayloadindex += 8;

                tmpValue = tmpString.Substring(devicePayloadindex, 8); // 4 bytes <== "Log Used"
                tmpValue = MSBTOLSB(tmpValue);
                deviceData.deviceStatus.logUsed = Convert.ToUInt32(tmpValue, 16);
                devicePayloadindex += 8;

                tmpValue = tmpString.Substring(devicePayloadindex, 8); // 4 bytes <== "Log Interval"
                tmpValue = MSBTOLSB(tmpValue);
                deviceData.deviceStatus.logInterval = Convert.ToUInt32(tmpValue, 16);
                devicePayloadindex += 8;

                tmpValue = tmpString.Substring(devicePayloadindex, 8); // 4 bytes <== "Log Duration"
                tmpValue = MSBTOLSB(tmpValue);
                deviceData.deviceStatus.logduration = Convert.ToUInt32(tmpValue, 16);
                devicePayloadindex += 8;
            }
            catch (Exception ex)
            {
                ex.ToString();
                deviceData.isValidResponse = false;
            }
        }

        /// <summary>
        /// Reverses the order of two-digit pairs in a hex string, turning a little-endian value
        /// into the big-endian text Convert expects: "AABBCCDD" gives "DDCCBBAA". With an odd
        /// length the last single digit is dropped ("ABC" gives "AB"), and an empty result becomes
        /// "0" so that parsing yields 0 instead of throwing.
        /// </summary>
        private string MSBTOLSB(string MSB)
        {
            string LSB = "";

            List<string> list1 = new List<string>();

            try
            {
                for (int index = 0; index < MSB.Length; index = index + 2)
                {
                    string stream = MSB.Substring(index, 2);
                    list1.Add(stream);
                }
            }
            catch (Exception ex)
            { }

            for (int i = list1.Count() - 1; i >= 0; i -= 1)
            {
                LSB += list1[i];
            }

            if (LSB.Length == 0)
            {
                LSB = "0";
            }

            return LSB;
        }

        /// <summary>
        /// Decodes the hex text of the sixth field after three characters into characters and
        /// stores them in serialNumber; the ID is the third field after three characters. An odd
        /// digit count or a non-hex pair throws, and ProcessMEResponses marks the record invalid.
        /// </summary>
        void ParseDeviceID(string[] MEResponseCode, string meResponse, string originalResponse, ref DeviceData deviceData)
        {
            string tmpString = MEResponseCode[5].Substring(3);
            deviceData.isValidResponse = true;
            deviceData.ResponseType = DeviceResponse.RESPONSE_DEVICE_ID;

            // get device ID
            string payloadDataSegment = "";
            if (MEResponseCode[2].Length > 2)
            {
                payloadDataSegment = MEResponseCode[2].Substring(3);
            }

            deviceData.deviceID = payloadDataSegment;

            string tmpValue = "";
            // Each pair goes through ConvertTorString, which already skips zero bytes.
            for (int index = 0; index < tmpString.Length; index += 2)
            {
                string stream = tmpString.Substring(index, 2);
                tmpValue += ConvertTorString(stream);
            }

            // fix, if there is no NULL, can't remove NULL, string terminated
            if (tmpValue.Contains("\0"))
            {
                tmpValue = tmpValue.Replace("\0", string.Empty);
            }

            deviceData.serialNumber = tmpValue;
        }

        /// <summary>
        /// Decodes the same way as ParseDeviceID, but stores the text in serialNumber under
        /// RESPONSE_SLAVE_RADIO_VERSION.
        /// </summary>
        void ParseDeviceRadioVersion(string[] MEResponseCode, string meResponse, string originalResponse, ref DeviceData deviceData)
        {
            string tmpString = MEResponseCode[5].Substring(3);
            deviceData.isValidResponse = true;
            deviceData.ResponseType = DeviceResponse.RESPONSE_SLAVE_RADIO_VERSION;


            // get device ID
            string payloadDataSegment = "";
            if (MEResponseCode[2].Length > 2)
            {
                payloadDataSegment = MEResponseCode[2].Substring(3);
            }

            deviceData.deviceID = payloadDataSegment;

            string tmpValue = "";
            for (int index = 0; index < tmpString.Length; index += 2)
            {
                string stream = tmpString.Substring(index, 2);
                tmpValue += ConvertTorString(stream);
            }

            // fix, if there is no NULL, can't remove NULL, string terminated
            if (tmpValue.Contains("\0"))
            {
                tmpValue = tmpValue.Replace("\0", string.Empty);
            }

            // Each "0" directly followed by a carriage return is removed from the decoded text; a
            // lone carriage return stays.
            tmpValue = tmpValue.Replace("0\r", "");
            deviceData.serialNumber = tmpValue;
        }

        /// <summary>
        /// Maps each two-digit hex pair to the character with that code point and skips zero, so
        /// "414200" gives "AB". No code point can exceed 255, so ConvertFromUtf32 never rejects
        /// one. An odd length throws from Substring and a non-hex pair throws from Convert, and
        /// both are left to the caller.
        /// </summary>
        string ConvertTorString(string payloadDataSegment)
        {
            string desiredString = "";

            int intValue = 0;
            // 2 digi per byte
            for (int index = 0; index < payloadDataSegment.Length; index += 2)
            {
                string stream = payloadDataSegment.Substring(index, 2);
                intValue = Convert.ToInt32(stream, 16);
                string tmpValue = char.ConvertFromUtf32(intValue);
                if (tmpValue != "\0")
                {
                    desiredString += tmpValue;
                }
            }

            return desiredString;
        }

        /// <summary>
        /// Writes the decimal value of each pair one after another with no separator, so "0A0B"
        /// gives "1011".
        /// </summary>
        string ConvertToInt(string payloadDataSegment)
        {
            string desiredString = "";

            int intValue = 0;
            // 2 digi per byte
            for (int index = 0; index < payloadDataSegment.Length; index += 2)
            {
                string stream = payloadDataSegment.Substring(index, 2);
                intValue = Convert.ToInt32(stream, 16);
                desiredString += intValue.ToString();
            }

            return desiredString;
        }

        /// <summary>
        /// Handles lines with the RE prefix. A DRP line ends a bulk transfer; any other line
        /// defaults to a valid radio-version response, and only table index 3 is decoded further.
        /// </summary>
        void ProcessREResponse(string ReResponse, string OriginalResponse, ref DeviceData deviceData)
        {
            if (ReResponse.Contains("# LINES DRP"))
            {
                // this is DRP
                ProcessSEResponse(ReResponse, OriginalResponse, ref deviceData);
                return;
            }

            deviceData.isValidResponse = true;
            deviceData.ResponseType = DeviceResponse.RESPONSE_RADIO_VERSION;
            string[] ResponseTemp = ReResponse.Split(':');
            // Repeats the prefix test from Process; a mismatch marks the record invalid.
            if (string.Compare(ResponseTemp[0], deviceResponseCode.ResponseFrom[2], StringComparison.OrdinalIgnoreCase) != 0)
            {
                deviceData.isValidResponse = false;
                return;
            }
            if (ResponseTemp.Count() < 2)
            {
                deviceData.isValidResponse = false;
                return;
            }
            // The second field is the code, looked up whole and ignoring case in
            // deviceResponseCode.REResponseStr.
            string Response = ResponseTemp[1];
            int responseCodeIndex = -1;
            // obtain the server device response code
            for (int i = 0; i < deviceResponseCode.REResponseStr.Count(); i++)
            {
                if (string.Compare(Response, deviceResponseCode.REResponseStr[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Yes, is available
                    responseCodeIndex = i;
                    break;
                }
            }

            // Any index other than 3, including -1 for an unknown code, keeps
            // RESPONSE_RADIO_VERSION with the record valid.
            switch (responseCodeIndex)
            {
                case 3:
                    try
                    {
                        deviceData.ResponseType = DeviceResponse.RESPONSE_PCADAPTER_RADIO_VERSION;
                        //get Adapter + radio firmware
                        string sResponse = ResponseTemp[2];
                        // The third field after three characters is hex text, decoded to
                        // characters with zero bytes kept and placed in
                        // MeterData.deviceMeterReading. A missing field or an odd length throws
                        // into the empty catch, which leaves ResponseType at the adapter version
                        // and the record valid.
                        string sHex = sResponse.Substring(3);
                        string tmpValue = "";
                        for (int index = 0; index < sHex.Length; index += 2)
                        {
                            string stream = sHex.Substring(index, 2);
                            int intValue = Convert.ToInt32(stream, 16);
                            tmpValue += char.ConvertFromUtf32(intValue);
                        }
                        deviceData.MeterData.deviceMeterReading = tmpValue;

                        if (sHex.Length > 0)
                        {
                            sHex = "";
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Gives a valid record only when the second field holds the DRP marker, typed as the end
        /// of a bulk transfer; every other line stays invalid. The marker contains no colon, so it
        /// always lies in one field, and a marker in any other field is not seen here.
        /// </summary>
        void ProcessSEResponse(string SEResponse, string OriginalResponse, ref DeviceData deviceData)
        {
            deviceData.isValidResponse = false;
            string[] MEResponseCode = SEResponse.Split(':');
            if (MEResponseCode.Length >= 2)
            {
                if (MEResponseCode[1].Contains("# LINES DRP"))
                {
                    deviceData.isValidResponse = true;
                    deviceData.ResponseType = DeviceResponse.RESPONSE_TERMINATE_BULKDATA;
                }
            }
        }

        /// <summary>
        /// Handles CR acknowledgements, with the field count choosing the kind: four or more fields
        /// make a command acknowledgement and three make an RF acknowledgement. Both read a numeric
        /// code from the second field after four characters and take the whole third field as the
        /// device ID.
        /// </summary>
        void ProcessCRResponse(string SEResponse, string OriginalResponse, ref DeviceData deviceData)
        {
            try
            {
                if (SEResponse.Contains("# LINES DRP"))
                {
                    // this is DRP
                    ProcessSEResponse(SEResponse, OriginalResponse, ref deviceData);
                    return;
                }
                deviceData.isValidResponse = true;
                string[] MEResponseCode = SEResponse.Split(':');
                // Starts at 0, so a line with fewer than three fields skips both branches and
                // leaves with CMDAck set to OK, the record valid and ResponseType untouched.
                int responseCodeIndex = 0;
                if (MEResponseCode.Count() >= 4)// device command cr acknowledgement
                {
                    deviceData.isValidResponse = true;
                    deviceData.ResponseType = DeviceResponse.RESPONSE_DEVICE_CMD_CR_ACK;
                    string strBytes = MEResponseCode[1].Substring(4);
                    deviceData.deviceID = MEResponseCode[2];
                    // Convert.ToInt16 accepts only decimal digits with an optional sign; a second
                    // field whose text after four characters is "12" gives 12, which has no case
                    // below.
                    responseCodeIndex = Convert.ToInt16(strBytes);
                    deviceData.serialNumber = SEResponse;  // serialnumber stores good response data
                }
                else if (MEResponseCode.Count() >= 3) // rf dog cr acknowledgement
                {
                    deviceData.isValidResponse = true;
                    deviceData.ResponseType = DeviceResponse.RESPONSE_DEVICE_CMD_RFDOG;
                    string strBytes = MEResponseCode[1].Substring(4);
                    deviceData.deviceID = MEResponseCode[2];
                    responseCodeIndex = Convert.ToInt16(strBytes);
                }

                // Codes 0-9 map to DeviceCommandAck. Other codes leave CMDAck unchanged.
                // Non-numeric codes throw, and the record is marked not valid.
                switch (responseCodeIndex)
                {
                    case 0:
                        deviceData.CMDAck = DeviceCommandAck.OK;
                        break;
                    case 1:
                        deviceData.CMDAck = DeviceCommandAck.SYNTAX_ERR;
                        break;
                    case 2:
                        deviceData.CMDAck = DeviceCommandAck.EXECUTION_ERR;
                        break;
                    case 3:
                        deviceData.CMDAck = DeviceCommandAck.SYNC_ERR;
                        break;
                    case 4:
                        deviceData.CMDAck = DeviceCommandAck.ValidCMD;
                        break;
                    case 5:
                        deviceData.CMDAck = DeviceCommandAck.COM_ERR;
                        break;
                    case 6:
                        deviceData.CMDAck = DeviceCommandAck.TEST_FAIL_ERR;
                        break;
                    case 7:
                        deviceData.CMDAck = DeviceCommandAck.ASSERT_ERR;
                        break;
                    case 8:
                        deviceData.CMDAck = DeviceCommandAck.InvalidCMD;
                        break;
                    case 9:
                        deviceData.CMDAck = DeviceCommandAck.BadCMD;
                        break;
                }
            }
            catch (Exception ex)
            {
                deviceData.isValidResponse = false;
            }
        }

        /// <summary>
        /// Marks the record as an EXTEND bulk packet with a fresh LiveDataFormat and stores the
        /// text of the sixth field after three characters with every CR and LF removed. Errors are
        /// swallowed and leave the packet unset.
        /// </summary>
        void BulkData(string[] MEResponseCode, string meResponse, string originalResponse, ref DeviceData deviceData)
        {
            try
            {
                deviceData.MeterData = new LiveDataFormat();
                deviceData.ResponseType = DeviceResponse.RESPONSE_BULKDATA;
                deviceData.blnIsBulkData = (int)SELMETRA.FWCS.eBulkData.EXTEND;

                if (MEResponseCode.Count() > 4)
                {
                    string bulkdata = MEResponseCode[5].Substring(3).Replace("\r", "");
                    bulkdata = bulkdata.Replace("\n", "");
                    deviceData.bulkDataPacket = bulkdata;
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Splits the fifth field after two characters into a 16-digit header, a 40-digit logging
        /// status header and the remaining detail record, and parses them in that order. Each
        /// parser sets isValidResponse, so the last one, the detail record, decides the final flag.
        /// </summary>
        public void ParsingBulkData(string[] MEResponseCode, string meResponse, string originalResponse, ref DeviceData deviceData)
        {
            // A fifth field that is missing or shorter than two characters throws, and this method
            // has no catch, so the exception goes to the caller.
            string payloadDataSegment = MEResponseCode[4].Substring(2);

            // 72 is 16 + 40 + 16, but the detail parser needs 36 digits. A payload of exactly 72
            // therefore leaves a 16-digit detail record and ends invalid; all three length checks
            // pass only at 92 or more.
            if (payloadDataSegment.Length >= 72)
            {
                string BlukDataHeader = payloadDataSegment.Substring(0, 16);
                int tmpIndex = 0;
                BlukDataHeader.Substring(tmpIndex, 4);

                string LoggingStatusHeader = payloadDataSegment.Substring(16, 40);
                string LoggingDetailRecord = payloadDataSegment.Substring(56);

                ParseBulkDataHeader(BlukDataHeader, originalResponse, ref deviceData);
                ParseBulkLogStatusHeader(LoggingStatusHeader, originalResponse, ref deviceData);
                ParseBulkLogDetailRecord(LoggingDetailRecord, originalResponse, ref deviceData);

                return;
            }

            deviceData.isValidResponse = false;
        }

        /// <summary>
        /// Reads three numbers from the header at offsets built from BulkDataConstants widths, two
        /// hex digits per byte, parsed in BulkDataConstants.RESPONSE_BASE. Validity depends only on
        /// the length check and on every field parsing; a non-numeric field throws out of the
        /// method.
        /// </summary>
        void ParseBulkDataHeader(string BlukDataHeader, string originalResponse, ref DeviceData deviceData)
        {
            if (BlukDataHeader.Length >= 16)
            {
                int nStartIndex = 0;
                // Each slice starts where the previous one ended. If the max schema width were 2
                // bytes, the first slice would be 4 digits and the next would start at offset 4.
                string maxSchemaval = BlukDataHeader.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_MAX_SCHEMA_REVNO * 2));
                nStartIndex += (BulkDataConstants.BYTES_FOR_MAX_SCHEMA_REVNO * 2);
                string minSchemaVal = BlukDataHeader.Substring(nStartIndex, BulkDataConstants.BYTES_FOR_MIN_SCHEMA_REVNO * 2);
                nStartIndex += (BulkDataConstants.BYTES_FOR_MIN_SCHEMA_REVNO * 2);
                string byteToFollow = BlukDataHeader.Substring(nStartIndex, BulkDataConstants.BYTES_FOR_BYTES_TO_FOLLOW * 2);


                uint MaxSchemaRevNo = Convert.ToUInt32(maxSchemaval, BulkDataConstants.RESPONSE_BASE);
                uint MinSchemaRevNo = Convert.ToUInt32(minSchemaVal, BulkDataConstants.RESPONSE_BASE);
                uint BytesToFollow = Convert.ToUInt32(byteToFollow, BulkDataConstants.RESPONSE_BASE);

                deviceData.isValidResponse = true;
                return;
            }
            deviceData.isValidResponse = false;
        }

        /// <summary>
        /// Walks eight fixed-width fields in order, moving the cursor by each width doubled. The
        /// first four fields parse as single bytes and the rest as unsigned 32-bit values. If the
        /// doubled widths add up to more than 40, Substring throws even though the length check
        /// passed.
        /// </summary>
        void ParseBulkLogStatusHeader(string LoggingStatusHeader, string originalResponse, ref DeviceData deviceData)
        {
            if (LoggingStatusHeader.Length >= 40)
            {
                int nStartIndex = 0;
                string recordType = LoggingStatusHeader.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_REC_TYPE * 2));
                nStartIndex += (BulkDataConstants.BYTES_FOR_REC_TYPE * 2);
                string primaryUnitVal = LoggingStatusHeader.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_PRIM_UNIT_OF_MEASURE * 2));
                nStartIndex += (BulkDataConstants.BYTES_FOR_PRIM_UNIT_OF_MEASURE * 2);
                string secondaryUnitVal = LoggingStatusHeader.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_SEC_UNIT_OF_MEASURE * 2));
                nStartIndex += (BulkDataConstants.BYTES_FOR_SEC_UNIT_OF_MEASURE * 2);
                string featureFlagVal = LoggingStatusHeader.Substring(nStartIndex, BulkDataConstants.BYTES_FOR_FEATURE_FLAG * 2);
                nStartIndex += (BulkDataConstants.BYTES_FOR_FEATURE_FLAG * 2);
                string logIntervalVal = LoggingStatusHeader.Substring(nStartIndex, BulkDataConstants.BYTES_FOR_INTERVAL * 2);
                nStartIndex += (BulkDataConstants.BYTES_FOR_INTERVAL * 2);
                string startTimeVal = LoggingStatusHeader.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_START_TIME * 2));
                nStartIndex += (BulkDataConstants.BYTES_FOR_START_TIME * 2);
                string stopTimeVal = LoggingStatusHeader.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_STOP_TIME * 2));
                nStartIndex += (BulkDataConstants.BYTES_FOR_STOP_TIME * 2);
                string detailRecByteCount = LoggingStatusHeader.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_DETAIL_BYTE_COUNT * 2));
                nStartIndex += (BulkDataConstants.BYTES_FOR_DETAIL_BYTE_COUNT * 2);


                byte RecordType = Convert.ToByte(recordType, BulkDataConstants.RESPONSE_BASE);
                byte PrimaryUnitVal = Convert.ToByte(primaryUnitVal, BulkDataConstants.RESPONSE_BASE);
                byte SecondaryUnitVal = Convert.ToByte(secondaryUnitVal, BulkDataConstants.RESPONSE_BASE);
                byte FeatureFlag = Convert.ToByte(featureFlagVal, BulkDataConstants.RESPONSE_BASE);

                uint LogInterval = Convert.ToUInt32(logIntervalVal, BulkDataConstants.RESPONSE_BASE);
                uint StartTime = Convert.ToUInt32(startTimeVal, BulkDataConstants.RESPONSE_BASE);
                uint StopTime = Convert.ToUInt32(stopTimeVal, BulkDataConstants.RESPONSE_BASE);
                uint DetailRecByteCount = Convert.ToUInt32(detailRecByteCount, BulkDataConstants.RESPONSE_BASE);

                deviceData.isValidResponse = true;
                return;
            }
            deviceData.isValidResponse = false;
        }

        /// <summary>
        /// Needs at least 36 digits. It then slices a record type, three attribute values, three
        /// signed readings and two times using BulkDataConstants widths, and marks the response
        /// valid only if every slice exists and parses. A failure throws out of the method.
        /// </summary>
        void ParseBulkLogDetailRecord(string LoggingDetailRecord, string originalResponse, ref DeviceData deviceData)
        {
            if (LoggingDetailRecord.Length >= 36)
            {
                int nStartIndex = 0;
                string recordType = LoggingDetailRecord.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_LOG_REC_TYPE));
                nStartIndex += (BulkDataConstants.BYTES_FOR_LOG_REC_TYPE * 2);
                string averageAttrVal = LoggingDetailRecord.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_AVG_ATTRIBUTE));
                nStartIndex += (BulkDataConstants.BYTES_FOR_AVG_ATTRIBUTE * 2);
                string maxAttrVal = LoggingDetailRecord.Substring(nStartIndex, BulkDataConstants.BYTES_FOR_MAX_ATTRIBUTE);
                nStartIndex += (BulkDataConstants.BYTES_FOR_MAX_ATTRIBUTE);
                string minAttrVal = LoggingDetailRecord.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_MIN_ATTRIBUTE));
                nStartIndex += (BulkDataConstants.BYTES_FOR_MIN_ATTRIBUTE * 2);
                string averageReading = LoggingDetailRecord.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_AVG_READING));
                nStartIndex += (BulkDataConstants.BYTES_FOR_AVG_READING * 2);
                string maxReading = LoggingDetailRecord.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_MAX_READING));
                nStartIndex += (BulkDataConstants.BYTES_FOR_MAX_READING * 2);
                string minReading = LoggingDetailRecord.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_MIN_READING));
                nStartIndex += (BulkDataConstants.BYTES_FOR_MIN_READING * 2);
                string timeOfMaxReading = LoggingDetailRecord.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_TIME_OF_MAX));
                nStartIndex += (BulkDataConstants.BYTES_FOR_TIME_OF_MAX * 2);
                string timeOfMinReading = LoggingDetailRecord.Substring(nStartIndex, (BulkDataConstants.BYTES_FOR_TIME_OF_MIN));
                nStartIndex += (BulkDataConstants.BYTES_FOR_TIME_OF_MIN * 2);


                byte RecordType = Convert.ToByte(recordType, BulkDataConstants.RESPONSE_BASE);
                byte AverageAttrVal = Convert.ToByte(averageAttrVal, BulkDataConstants.RESPONSE_BASE);
                byte MaximumAttrVal = Convert.ToByte(maxAttrVal, BulkDataConstants.RESPONSE_BASE);
                byte MinimumAttrVal = Convert.ToByte(minAttrVal, BulkDataConstants.RESPONSE_BASE);

                Int32 AverageReading = Convert.ToInt32(averageReading, BulkDataConstants.RESPONSE_BASE);
                Int32 MaxReading = Convert.ToInt32(maxReading, BulkDataConstants.RESPONSE_BASE);
                Int32 MinReading = Convert.ToInt32(minReading, BulkDataConstants.RESPONSE_BASE);

                uint TimeOfMaxReading = Convert.ToUInt32(timeOfMaxReading, BulkDataConstants.RESPONSE_BASE);
                uint TimeOfMinReading = Convert.ToUInt32(timeOfMinReading, BulkDataConstants.RESPONSE_BASE);

                deviceData.isValidResponse = true;
                return;
            }
            deviceData.isValidResponse = false;
        }
    }
}
