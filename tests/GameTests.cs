/*
 * Checks the DLC list, the mod list, the mod combo box and a launch button, each on a freshly
 * built form. BuildWithGame rewrites the dlc/ and mod/ folders through WriteFolder, which deletes
 * them first, so no test sees another's files. The launch test swaps the target for a script that
 * records its arguments, then polls for that record.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace launcher.Tests
{
	/// <summary>
	/// The DLC list, the mod list, the mod combo box and the launch button, read from stubs/game's
	/// -dlcmod output and from the dlc/ and mod/ folders under the tests' base path.
	/// </summary>
	public class GameTests
	{
		/// <summary>
		/// launchTarget is spliced into the JSON text as is, so it must be a path without quotes or
		/// backslashes.
		/// </summary>
		static LauncherForm BuildWithGame(string launchTarget)
		{
			TestLauncher.WriteFolder("dlc", "pack.dlc", "name = \"Expansion Pack\"\n");
			TestLauncher.WriteFolder("mod", "big.mod", "version = \"1\"\nname = \"Big\"\n", "plain.mod", "name = \"\"\n");
			return TestLauncher.Build(@"{ ""dlc_exe"": ""../stubs/game"", ""objects"": [
				{ ""dlc"": { } }, { ""mod_archive"": { } }, { ""comboBox"": { ""function"": ""mod"" } },
				{ ""button"": { ""text"": ""Play"", ""function"": { ""type"": ""launch"", ""arg"": """ + launchTarget + @""", ""mods"": true, ""post"": ""exit"" } } } ] }");
		}

		[Fact]
		public void DlcListShowsTheGamesDlcChecked()
		{
			using (LauncherForm form = BuildWithGame("../stubs/game")) {
				CheckedListBox dlcList = TestLauncher.Find<CheckedListBox>(form, "dlc_");
				Assert.Equal(new object[] { "Expansion Pack" }, dlcList.Items.Cast<object>());
				Assert.Equal(new[] { 0 }, dlcList.CheckedIndices.Cast<int>());
			}
		}

		[Fact]
		public void ModListShowsTheGamesModsUnchecked()
		{
			using (LauncherForm form = BuildWithGame("../stubs/game")) {
				CheckedListBox modList = TestLauncher.Find<CheckedListBox>(form, "mod_");
				// plain.mod's empty name shows as an empty item here, not as its stem as in the
				// combo box; sorting keeps the check independent of listing order.
				Assert.Equal(new object[] { "", "Big" }, modList.Items.Cast<object>().OrderBy(item => item));
				Assert.Empty(modList.CheckedIndices);
			}
		}

		[Fact]
		public void ModComboBoxShowsDefaultThenEachModByNameOrStem()
		{
			// unnamed.mod has no name key at all.
			TestLauncher.WriteFolder("mod", "big.mod", "version = \"1\"\nname = \"Big\"\n", "plain.mod", "name = \"\"\n", "unnamed.mod", "version = 1\n");
			// Default stays first and selected, while the stem fills in both for an empty name
			// (plain) and a missing one (unnamed); only the items after Default are sorted.
			using (LauncherForm form = TestLauncher.Build(@"{ ""objects"": [ { ""comboBox"": { ""function"": ""mod"" } } ] }")) {
				ComboBox combo = TestLauncher.Find<ComboBox>(form, "modComboBox");
				Assert.Equal("Default", combo.Items[0]);
				Assert.Equal(0, combo.SelectedIndex);
				Assert.Equal(new object[] { "Big", "plain", "unnamed" }, combo.Items.Cast<object>().Skip(1).OrderBy(item => item));
			}
		}

		[Fact]
		public void LaunchButtonStartsTheGameWithTheChosenModsAndDlcThenExits()
		{
			// The script writes next to itself ($0 plus .args), so deleting the old record first
			// means the wait below can only see this run's output.
			string arguments = TestLauncher.BasePath + "launcher/record.args";
			File.Delete(arguments);
			// printf puts each argument on its own line in a .tmp file and mv renames it, so the
			// record appears whole and is never read half written.
			string record = TestLauncher.WriteScript("record", "printf '%s\\n' \"$@\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.args\"");
			using (LauncherForm form = BuildWithGame(record)) {
				form.Show();
				ComboBox combo = TestLauncher.Find<ComboBox>(form, "modComboBox");
				combo.SelectedIndex = combo.Items.IndexOf("Big");
				CheckedListBox modList = TestLauncher.Find<CheckedListBox>(form, "mod_");
				modList.SetItemChecked(modList.Items.IndexOf("Big"), true);
				TestLauncher.Find<CheckedListBox>(form, "dlc_").SetItemChecked(0, false);

				TestLauncher.Button(form, "Play").PerformClick();

				// The game runs as its own process, so this polls for up to ten seconds.
				Stopwatch wait = Stopwatch.StartNew();
				while (!File.Exists(arguments) && wait.Elapsed < TimeSpan.FromSeconds(10)) {
					System.Threading.Thread.Sleep(50);
				}
				// Traced: "-mod big" comes from the combo choice, "-mod=mod/big.mod" from the
				// checked mod, "-exclude_dlc=dlc/pack.dlc" from the unchecked DLC, then the base
				// path as the mount.
				Assert.Equal(new[] { "-mod", "big", "-mod=mod/big.mod", "-exclude_dlc=dlc/pack.dlc", "-mount=" + TestLauncher.BasePath },
					File.ReadAllLines(arguments));
				// The "post": "exit" setting closes the form after launching.
				Assert.DoesNotContain(form, Application.OpenForms.Cast<Form>());
			}
		}

		[Fact]
		public void ListRules()
		{
			// A "*" checks only the next entry, and a line without exactly one '|' is skipped.
			string game = TestLauncher.WriteScript("dlcmod", "printf 'DLC:\\n*\\nA|a\\nB|b\\nno bar\\nC|c|c\\nMod:\\n*\\nM|m\\nN|n\\n'");
			using (LauncherForm form = TestLauncher.Build(@"{ ""dlc_exe"": """ + game + @""", ""objects"": [ { ""dlc"": { } }, { ""mod_archive"": { } } ] }")) {
				CheckedListBox dlcList = TestLauncher.Find<CheckedListBox>(form, "dlc_");
				CheckedListBox modList = TestLauncher.Find<CheckedListBox>(form, "mod_");
				// Traced: under DLC the "*" checks A, B follows unchecked, and "no bar" and
				// "C|c|c" are dropped; under Mod the "*" checks M only.
				Assert.Equal(new object[] { "A", "B" }, dlcList.Items.Cast<object>());
				Assert.Equal(new[] { 0 }, dlcList.CheckedIndices.Cast<int>());
				Assert.Equal(new object[] { "M", "N" }, modList.Items.Cast<object>());
				Assert.Equal(new[] { 0 }, modList.CheckedIndices.Cast<int>());
			}

			// Without the dlc_exe file both lists stay empty.
			using (LauncherForm form = TestLauncher.Build(@"{ ""dlc_exe"": ""launcher/missing"", ""objects"": [ { ""dlc"": { } }, { ""mod_archive"": { } } ] }")) {
				Assert.Empty(TestLauncher.Find<CheckedListBox>(form, "dlc_").Items);
				Assert.Empty(TestLauncher.Find<CheckedListBox>(form, "mod_").Items);
			}
		}
	}
}
