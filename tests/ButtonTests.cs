/*
 * Builds launchers from one-button configs and checks two button functions: a settings button
 * opens one SettingsForm titled and sized from the function's arg, and a link button is enabled
 * only when the config names a host.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace launcher.Tests
{
	public class ButtonTests
	{
		[Fact]
		public void SettingsButtonOpensTheSettingsWindowFromItsArg()
		{
			using (LauncherForm form = TestLauncher.Build(@"{ ""objects"": [ { ""button"": { ""text"": ""Settings"",
				""function"": { ""type"": ""settings"", ""arg"": { ""text"": ""Options"", ""size"": [300, 200] } } } } ] }")) {
				form.Show();
				TestLauncher.Button(form, "Settings").PerformClick();
				// Single fails unless the click opened exactly one SettingsForm, and the using
				// disposes it so it does not stay in Application.OpenForms for later tests.
				using (Form settings = Application.OpenForms.OfType<SettingsForm>().Single()) {
					Assert.Equal("Options", settings.Text);
					Assert.Equal(new Size(300, 200), settings.Size);
				}
			}
		}

		[Fact]
		public void LinkButtonIsEnabledOnlyWhenTheHostResolves()
		{
			const string objects = @"""objects"": [ { ""button"": { ""text"": ""Website"", ""function"": { ""type"": ""link"", ""arg"": ""http://localhost/"" } } } ]";
			using (LauncherForm form = TestLauncher.Build("{ " + objects + " }")) {
				Assert.False(TestLauncher.Button(form, "Website").Enabled);
			}
			using (LauncherForm form = TestLauncher.Build(@"{ ""host"": ""localhost"", " + objects + " }")) {
				Assert.True(TestLauncher.Button(form, "Website").Enabled);
			}
		}
	}
}
