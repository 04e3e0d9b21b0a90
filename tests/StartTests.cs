/*
 * Checks that a form is sized and populated from the config, and that JsonDecode maps JSON onto
 * Hashtable, ArrayList, double, bool, string and null.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace launcher.Tests
{
	public class StartTests
	{
		[Fact]
		public void WindowIsBuiltFromTheConfig()
		{
			using (LauncherForm form = TestLauncher.Build(@"{ ""text"": ""Game Launcher"", ""size"": [600, 390],
				""objects"": [ { ""label"": { ""text"": ""Welcome"", ""pos"": [12.9, 26] } } ] }")) {
				// The form scales by its font against the 6×13 of AutoScaleDimensions (7×14 under Mono).
				SizeF font = form.CurrentAutoScaleDimensions;
				Assert.Equal("Game Launcher", form.Text);
				Assert.Equal(Size.Round(new SizeF(600 * font.Width / 6, 390 * font.Height / 13)), form.ClientSize);
				Label label = TestLauncher.Find<Label>(form, "label_0");
				Assert.Equal("Welcome", label.Text);
				// The x of 12.9 is expected as 12, so positions are cut to whole pixels before
				// scaling; at 7×14 the label lands at 12*7/6 = 14 and 26*14/13 = 28.
				Assert.Equal(Point.Round(new PointF(12 * font.Width / 6, 26 * font.Height / 13)), label.Location);
			}
		}

		[Fact]
		public void JsonDecodeGivesHashtablesArrayListsDoublesAndNullForBadText()
		{
			// The date-like string must come back unchanged, and the integer 3 comes back as the
			// double 3.0.
			Hashtable table = (Hashtable)JSON.JSON.JsonDecode(@"{ ""n"": 3, ""f"": 2.5, ""on"": true, ""s"": ""2012-01-01T00:00:00"", ""none"": null, ""list"": [ { ""a"": [] } ] }");
			Assert.Equal(3.0, table["n"]);
			Assert.Equal(2.5, table["f"]);
			Assert.Equal(true, table["on"]);
			Assert.Equal("2012-01-01T00:00:00", table["s"]);
			Assert.True(table.ContainsKey("none") && table["none"] == null);
			ArrayList list = (ArrayList)table["list"];
			Assert.IsType<ArrayList>(((Hashtable)list[0])["a"]);

			Assert.Null(JSON.JSON.JsonDecode("{ \"a\": "));
			// Trailing text after a complete object also yields null.
			Assert.Null(JSON.JSON.JsonDecode("{} trailing"));
		}
	}
}
