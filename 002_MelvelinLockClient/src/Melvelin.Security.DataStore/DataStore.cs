using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Melvelin.Security.DataStore
{
    internal abstract class DataStore
    {
        /// <summary>
        /// The device id read from the hardware: the first network interface's physical address, else the machine name.
        /// </summary>
        public static string GetDeviceIdentifier()
        {
            // Interfaces with an empty address, such as loopback, are skipped. Which one comes
            // first follows the system's interface order.
            PhysicalAddress address = NetworkInterface.GetAllNetworkInterfaces()
                .Select(networkInterface => networkInterface.GetPhysicalAddress())
                .FirstOrDefault(physicalAddress => physicalAddress.GetAddressBytes().Length > 0);
            return address?.ToString() ?? Environment.MachineName;
        }
    }
}
