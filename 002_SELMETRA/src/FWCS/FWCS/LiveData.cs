/*
 * Holds state shared across the whole process for the device chart: id/name pairs, a map from
 * device id to a numeric value, and the selected device's name, id, serial number and module type.
 * Every member is static with plain get/set access and no locking, so all code reads and replaces
 * the same values.
 */
using System.Collections.Generic;

namespace FWCS.FWCS
{
    public static class LiveData
    {
        /// <summary>
        /// DeviceNames -This data will be used at loadchart.xml.cs
        /// </summary>
        public static List<KeyValuePair<int, string>> DeviceNames
        {
            // The setter replaces the whole list reference, so code still holding the old list
            // keeps seeing the old contents.
            get { return listDeviceNames; }
            set { listDeviceNames = value; }
        }

        /// <summary>
        /// This data will be used at loadchart.xml.cs
        /// </summary>
        public static Dictionary<int, double> DeviceData
        {
            get { return listDevicesData; }
            set { listDevicesData = value; }
        }

        /// <summary>
        /// This data will be used at loadchart.xml.cs
        /// </summary>
        public static string SelectedDevice
        {
            get { return strSelectedDevice; }
            set { strSelectedDevice = value; }
        }

        public static int SelectedDeviceId
        {
            get { return intSelectedDeviceId; }
            set { intSelectedDeviceId = value; }
        }

        public static string SerialNumber
        {
            get { return strSerialNumber; }
            set { strSerialNumber = value; }
        }

        public static SELMETRA.FWCS.DeviceModuleType DeviceType
        {
            get { return enumDeviceType; }
            set { enumDeviceType = value; }
        }

        static List<KeyValuePair<int, string>> listDeviceNames = new List<KeyValuePair<int, string>>();
        /// <summary>
        /// This backing field is public, so code can replace it directly as well as through
        /// DeviceData, and both reach the same dictionary.
        /// </summary>
        public static Dictionary<int, double> listDevicesData = new Dictionary<int, double>();
        private static string strSelectedDevice;
        private static int intSelectedDeviceId;
        private static string strSerialNumber;
        private static SELMETRA.FWCS.DeviceModuleType enumDeviceType;
    }
}
