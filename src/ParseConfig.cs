/*
 * Static helpers that apply values from a decoded config table to Windows Forms controls and
 * resolve config paths against OsPath. Each setter acts only when its key is present and otherwise
 * leaves the control unchanged.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

namespace launcher
{
	class ParseConfig
	{
		public static string OsPath = "";
		public static string AddOsPath(string path)
		{
			// Plain concatenation with no separator added, so OsPath needs its trailing slash.
			return OsPath + path;
		}
		public static void SetSize(Hashtable Config, Control Control)
		{
			// sizing control
			if (Config.ContainsKey("size")) {
				ArrayList size = (ArrayList)Config["size"];
				// "size" and "pos" are two-element arrays of JSON numbers decoded as double; for
				// example [120.7, 30] becomes 120 by 30 because the cast truncates.
				Control.Size = new System.Drawing.Size((int)(double)size[0], (int)(double)size[1]);
			}
		}
		public static void SetPosition(Hashtable Config, Control Control)
		{
			// positioning control
			if (Config.ContainsKey("pos")) {
				ArrayList pos = (ArrayList)Config["pos"];
				Control.Location = new System.Drawing.Point((int)(double)pos[0], (int)(double)pos[1]);
			}
		}
		
		public static void SetText(Hashtable Config, ButtonBase Button)
		{
			// setting text
			if (Config.ContainsKey("text")) {
				string text = (string)Config["text"];
				Button.Text = text;
			}
		}
		
		public static void SetText(Hashtable Config, Form form)
		{
			// setting text
			if (Config.ContainsKey("text")) {
				string text = (string)Config["text"];
				form.Text = text;
			}
		}
		
		public static void SetText(Hashtable Config, Label label)
		{
			// setting text
			if (Config.ContainsKey("text")) {
				string text = (string)Config["text"];
				label.Text = text;
			}
		}
		
		public static void SetBackground(Hashtable Config, Control Control)
		{
			// setting background
			if (Config.ContainsKey("background")) {
				string background = ParseConfig.AddOsPath((string)Config["background"]);
				// A missing or unreadable image is reported on the console and the control keeps
				// its previous background.
				try {
					// setting background image if possible
					Control.BackgroundImage = System.Drawing.Image.FromFile(background);
				} catch (Exception) {
					Console.WriteLine("Cannot open " + background);
				}
			}
		}
	}
}
