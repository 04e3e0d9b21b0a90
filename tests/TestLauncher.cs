using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace launcher.Tests
{
	/// <summary>
	/// Writes what a test's launcher reads under its base path, three folders above the launcher.exe
	/// that the tests run (the tests/ folder), and builds the launcher from it.
	/// </summary>
	static class TestLauncher
	{
		public static readonly string BasePath = Path.GetDirectoryName(typeof(LauncherForm).Assembly.Location) + "/../../../";

		public static LauncherForm Build(string config)
		{
			Directory.CreateDirectory(BasePath + "launcher");
			File.WriteAllText(BasePath + "launcher/maclauncher.cfg", config);
			return new LauncherForm();
		}

		/// <summary>
		/// Makes the folder anew with the given files, as name and content pairs.
		/// </summary>
		public static void WriteFolder(string folder, params string[] files)
		{
			if (Directory.Exists(BasePath + folder)) {
				Directory.Delete(BasePath + folder, true);
			}
			Directory.CreateDirectory(BasePath + folder);
			for (int i = 0; i < files.Length; i += 2) {
				File.WriteAllText(BasePath + folder + "/" + files[i], files[i + 1]);
			}
		}

		/// <summary>
		/// Writes a runnable shell script under launcher/ and returns its path relative to the base path.
		/// </summary>
		public static string WriteScript(string name, string body)
		{
			string path = "launcher/" + name;
			Directory.CreateDirectory(BasePath + "launcher");
			File.WriteAllText(BasePath + path, "#!/bin/sh\n" + body + "\n");
			Process.Start("chmod", "+x \"" + BasePath + path + "\"").WaitForExit();
			return path;
		}

		public static T Find<T>(Form form, string namePrefix) where T : Control
		{
			return form.Controls.OfType<T>().Single(control => control.Name.StartsWith(namePrefix));
		}

		public static Button Button(Form form, string text)
		{
			return form.Controls.OfType<Button>().Single(button => button.Text == text);
		}
	}
}
