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
			if (bytes.Length == 0) continue;
			string[] parts = new string[bytes.Length];
			for (int i = 0; i < bytes.Length; i++) parts[i] = bytes[i].ToString("x2");
			addresses.Add(string.Join(":", parts));
		}
		return addresses.ToArray();
	}
}
