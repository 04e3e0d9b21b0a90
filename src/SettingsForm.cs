/*
 * Secondary window built from the config table of a "settings" button; InitializeComponent applies
 * background, size and title through ParseConfig and is called before Show.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

namespace launcher
{
	class SettingsForm : Form
	{
		public SettingsForm()
		{
		}
		
		private IContainer components = null;
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		public void InitializeComponent(Hashtable Config)
		{
			SuspendLayout();
			
			ParseConfig.SetBackground(Config, this);
			ParseConfig.SetSize(Config, this);
			Name = "SettingsForm";
			ParseConfig.SetText(Config, this);
			
			Load += new EventHandler(LoadSettingsForm);
			ResumeLayout(false);
			PerformLayout();
		}

		void LoadSettingsForm(object sender, EventArgs e)
		{
		}
	}
}
