/*
 * Collects the hardware address of each non-loopback network adapter that has one, as a lowercase,
 * colon-separated hex string.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;

public class MacFinder {
	/// <summary>
	/// The machine's MAC addresses as "aa:bb:cc:dd:ee:ff", the form ifconfig prints.
	/// </summary>
	public static string[] GetMacAddresses () {
		List<string> addresses = new List<string>();
		foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces()) {
			if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
			byte[] bytes = adapter.GetPhysicalAddress().GetAddressBytes();
			// Adapters reporting an empty address are skipped, so no empty strings are returned.
			if (bytes.Length == 0) continue;
			// BitConverter gives "0A-1B", which becomes "0a:1b".
			addresses.Add(System.BitConverter.ToString(bytes).Replace("-", ":").ToLowerInvariant());
		}
		return addresses.ToArray();
	}
}
