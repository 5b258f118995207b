/*
 * Represents one paired device reached through a dongle and holds its identity, type, firmware and
 * radio version, and status. It also owns a file-operation object that handles its bulk logging
 * data. The caller names the output file through FileName, which passes a header built from the
 * serial number, firmware version and name, so those should be set first. The caller then feeds
 * incoming packets through StoreBulkData and drives parsing, loss checks and stopping through the
 * wrapper methods.
 */
using System;

namespace SELMETRA.FWCS
{
    class Device
    {
        string _deviceName;
        string _deviceSerialNo;
        string _deviceID;
        bool _pairedStatus;
        Int32 _dongleID;
        DeviceModuleType _moduleType;
        /// <summary>
        /// Created in the constructor, so every Device has its own file writer and parser for bulk
        /// data.
        /// </summary>
        JALRAREL.ArgentaFileOperation fileOperation;
        string _strSlaveRadioVersion = "";
        string _FileName = "";
        string _firmwareVersion = "";
        DeviceModuleType _deviceType = DeviceModuleType.DEVICE_TYPE_UNKNOWN;
        DeviceModuleType _deviceNameStatus = DeviceModuleType.DEVICE_TYPE_UNKNOWN;
        DeviceStatusFormat devicestatus = new DeviceStatusFormat();
        /// <summary>
        /// The ID and dongle are fixed here, since DeviceID and DongleID have no setters.
        /// </summary>
        public Device(string deviceSequenceID, Int32 dongleID)
        {
            _deviceID = deviceSequenceID;
            _dongleID = dongleID;
            fileOperation = new JALRAREL.ArgentaFileOperation();
            // Set explicitly because default(LoggingState) would be Idle, so a new device does not
            // look idle before any status arrives.
            devicestatus.Loggingstate = LoggingState.UnDefined;
        }


        /// <summary>
        /// The header string joins serial, firmware and name with commas. For example, "A1", "2.0"
        /// and "Meter" give "A1,2.0,Meter". An unset serial or name is null and concatenates as
        /// empty text, which gives ",2.0,Meter". The file lands in the download folder path, and
        /// the bool from SetFileName is returned unchanged, with any message written into msg.
        /// </summary>
        public bool FileName(string FileName, ref string msg,bool generateRawData)
        {
            _FileName = FileName;
            return fileOperation.SetFileName(_FileName, MivatecConstants.downLoadFolderPath, _deviceSerialNo + ","+_firmwareVersion+","+_deviceName, ref msg,generateRawData);
        }

	 public string Name
        {
            get
            {
                return _deviceName;
            }
            set
            {
                _deviceName = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                return _deviceSerialNo;
            }
            set
            {
                _deviceSerialNo = value;
            }
        }

        public bool PairedStatus
        {
            get
            {
                return _pairedStatus;
            }
            set
            {
                _pairedStatus = value;
            }
        }
        public Int32 DongleID
        {
            get
            {
                return _dongleID;
            }
        }
        /// <summary>
        /// _moduleType is never initialised, so it starts as SELMETRA3000 (value 0), unlike
        /// DeviceType and DeviceNameStatus, which start as DEVICE_TYPE_UNKNOWN.
        /// </summary>
        public DeviceModuleType ModuleType
        {
            get
            {
                return _moduleType;
            }
            set
            {
                _moduleType = value;
            }
        }

        public string DeviceID
        {
            get
            {
                return _deviceID;
            }
        }
	
	    public string FirmwareVersion
	    {
            get
            {
			    return _firmwareVersion;
            }
		    set
		    {
			    _firmwareVersion = value;
		    }
        }

	    public DeviceModuleType DeviceType
	    {
            get
            {
			    return _deviceType;
            }
		    set
		    {
			    _deviceType = value;
		    }
        }
        public DeviceModuleType DeviceNameStatus
        {
            get
            {
                return _deviceNameStatus;
            }
            set
            {
                _deviceNameStatus = value;
            }
        }
        /// <summary>
        /// DeviceStatusFormat is a struct, so the getter returns a copy. Changing fields on the
        /// returned value leaves this device untouched, so a changed status must be assigned back
        /// through the setter.
        /// </summary>
        public DeviceStatusFormat DeviceStatus
        {
            get
            {
                return devicestatus;
            }
            set
            {
                devicestatus = value;
            }
        }
        /// <summary>
        /// Packets go to the file-operation object; parsing, loss checks and stopping act on what
        /// it has accumulated.
        /// </summary>
        public void StoreBulkData(string data)
        {
            fileOperation.StoreBulkData(data);
        }
        public void ParaseBulkData()
        {
            fileOperation.ParseBlkdata();
        }
        public bool CheckDataloss()
        {
            return fileOperation.CheckDataLoss();
        }
        public void StopBulkDataParsing()
        {
            fileOperation.StopParsing();
        }
        public void DeviceRadioVersion(string slaveRadioVersion)
        {
            _strSlaveRadioVersion = slaveRadioVersion;
        }
        /// <summary>
        /// Trims the stored value in place, so later reads get the trimmed text too.
        /// </summary>
        public string GetDeviceRadioVersion()
        {
            _strSlaveRadioVersion = _strSlaveRadioVersion.Trim();
            return _strSlaveRadioVersion;
        }
           
    }
}
