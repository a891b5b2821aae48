using System.Diagnostics;

public class Shell {
	/// <summary>
	/// Runs a command and returns what it printed, or an empty string when it cannot run.
	/// </summary>
	public static string shell (string cmd, string args) {
		try {
			ProcessStartInfo info = new ProcessStartInfo(cmd, args);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using (Process process = Process.Start(info)) {
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}
		catch (System.Exception) {
			return string.Empty;
		}
	}
}
