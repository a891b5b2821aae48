using System;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Packs text into one line (gzip, then base64) and back.
/// </summary>
public class Zipper {
	public static string ZipString (string text) {
		MemoryStream packed = new MemoryStream();
		using (GZipStream zip = new GZipStream(packed, CompressionMode.Compress)) {
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			zip.Write(bytes, 0, bytes.Length);
		}
		return Convert.ToBase64String(packed.ToArray());
	}

	/// <summary>
	/// Returns null when the data does not unpack.
	/// </summary>
	public static string UnzipString (string line) {
		try {
			byte[] bytes = Convert.FromBase64String(line.Trim());
			using (GZipStream zip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress)) {
				StreamReader reader = new StreamReader(zip, Encoding.UTF8);
				return reader.ReadToEnd();
			}
		}
		catch (Exception) {
			return null;
		}
	}
}
