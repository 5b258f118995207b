/*
 * Declares the callback signature used to report a device's ID, name and status as text when its
 * data changes.
 */
using ARGENTA_Utilities.Config;
using SELMETRA.FWCS;
using System.Windows.Forms;
namespace CYRETRO.DeviceConfig
{
    /// <summary>
    /// Takes the device ID, name and status as plain strings, not as the enum or struct types used
    /// elsewhere.
    /// </summary>
    public delegate void DeviceDataChangedEventHandler(string deviceID, string deviceName, string deviceStatus);
}//namespace CYRETRO.DeviceConfig
