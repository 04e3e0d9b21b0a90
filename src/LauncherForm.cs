/*
 * Builds the launcher window from the JSON in launcher/maclauncher.cfg, adding buttons, an
 * embedded browser, labels, DLC and mod check lists and a mod combo box in the order the config's
 * "objects" array lists them. The DLC and mod lists are filled from the output of an external
 * helper run with -dlcmod, kept in DLCModString. Each button's "function" table is stored at the
 * button's own index, and the Click handler looks it up to launch a program, follow a link, open a
 * SettingsForm or exit. Launch commands get -mod, -exclude_dlc and -mount arguments built from the
 * current selections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;

namespace launcher
{
	class LauncherForm : Form
	{
		/// <summary>
		/// Set only after the helper has actually run, so a missing helper is looked for again on
		/// each later call to CheckForDLCMod.
		/// </summary>
		private bool bHasCheckedForDLCMod = false;
		/// <summary>
		/// Raw stdout of the helper; it stays empty when the helper never ran, which leaves both
		/// check lists empty.
		/// </summary>
		private string DLCModString = "";
		/// <summary>
		/// Ids of DLC entries in the same order as the items of dlcList, so a list index picks the
		/// id to exclude.
		/// </summary>
		private List<string> DLC_List = new List<string>();
		private List<string> Mod_List = new List<string>();
		/// <summary>
		/// File names of mod files without ".mod", with "default" at index 0, matching the item
		/// order of modComboBox.
		/// </summary>
		private string[] Mods;
		/// <summary>
		/// Set true in InitializeComponent and cleared by InitForm when the host name cannot be
		/// resolved; AddButton and AddBrowser read it, so InitForm must run before them.
		/// </summary>
		private bool HasInternetConnection;
		private string hostAdress;
		private string startUrl;
		private string offlineUrl;
		private WebBrowser webBrowser;
		private List<Button> buttons;
		/// <summary>
		/// Parallel to buttons: entry i is the "function" table of button i, or null when the
		/// config gave none.
		/// </summary>
		private List<Hashtable> buttonFunctions;
		private ComboBox modComboBox;
		/// <summary>
		/// Full path of the DLC/mod helper from "dlc_exe"; without that key it stays null,
		/// File.Exists then returns false and no helper is run.
		/// </summary>
		private string dlc_mod_exe;
		private CheckedListBox modList;
		private CheckedListBox dlcList;

		public LauncherForm ()
		{
			// parsing the config file
			string executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// Every relative path in the config is appended to this string by AddOsPath, so it has
			// to be set before the config file itself is opened.
			ParseConfig.OsPath = executablePath + "/../../../";
			StreamReader reader = File.OpenText(ParseConfig.AddOsPath("launcher/maclauncher.cfg"));
			string myConfig = "";
			myConfig = reader.ReadToEnd();
			reader.Close();
			// create the form according to the config file
			InitializeComponent(myConfig);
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
		
		private void InitForm(Hashtable table)
		{
			// Building Webbrowser only when there is an internet connection
			if (table.ContainsKey("host")) {
				hostAdress = (string)table["host"];
			} else {
				hostAdress = "www.gamestudio.example";
			}
			// Any resolution failure counts as offline; success leaves the true set by
			// InitializeComponent.
			try {
				Dns.GetHostAddresses(hostAdress);
			} catch {
				HasInternetConnection = false;
			}

			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			
			//Setting the Background if possible
			ParseConfig.SetBackground(table, this);
			
			// sizing Form
			if (table.ContainsKey("size")) {
				ArrayList size = (ArrayList)table["size"];
				// JSON numbers are decoded as double, so each is unboxed as double before
				// truncating to int; for example [800, 600] gives an 800 by 600 client area.
				ClientSize = new Size((int)(double)size[0], (int)(double)size[1]);
				this.MaximumSize = ClientSize;
			}
			
			// setting icon
			if (table.ContainsKey("icon")) {
				string iconPath = ParseConfig.AddOsPath((string)table["icon"]);
				try {
					Icon = Icon.ExtractAssociatedIcon(iconPath);
				} catch (Exception) {
					Console.WriteLine("Cannot open " + iconPath);
				}
			}
			
			// dlc exe path
			if (table.ContainsKey("dlc_exe")) {
				dlc_mod_exe = ParseConfig.AddOsPath((string)table["dlc_exe"]);
			}
			
			// form properties
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "LauncherForm";
			
			ParseConfig.SetText(table, this);
		}
		
		private void AddButton(Hashtable ButtonConfig)
		{
			// creating new button and setting text and position
			var aButton = new Button();
			ParseConfig.SetSize(ButtonConfig, aButton);
			ParseConfig.SetPosition(ButtonConfig, aButton);
			
			ParseConfig.SetText(ButtonConfig, aButton);
				
			ParseConfig.SetBackground(ButtonConfig, aButton);

			// Controls.Count grows with each added control, so names and tab order follow the
			// order of the config objects.
			aButton.Name = "button_" + Controls.Count;
			aButton.TabIndex = Controls.Count;
			aButton.UseVisualStyleBackColor = true;
			
			// adding event handler
			aButton.Click += new EventHandler(ButtonFunction);
			
			// building button function for event handler
			Hashtable th = (Hashtable)ButtonConfig["function"];
			// Added even when null so indices stay in step with buttons; ButtonFunction finds the
			// table by the button's position.
			buttonFunctions.Add(th);
			
			// Check for Inetconnection and set there needed non enabled Buttons
			if (!HasInternetConnection && th != null && (string)th["type"] == "link") {
				// Only link buttons are disabled offline; launch and settings buttons stay usable.
				aButton.Enabled = false;
			}

			// adding button to form
			buttons.Add(aButton);
			Controls.Add(aButton);
		}
		
		private void AddBrowser(Hashtable BrowserConfig)
		{
			// If setup or the first navigation throws, the catch tries the offline page; if that
			// fails too the browser is disposed and set to null, which makes link buttons open
			// their targets externally.
			try {
				webBrowser = new WebBrowser();
				ParseConfig.SetSize(BrowserConfig, webBrowser);
				ParseConfig.SetPosition(BrowserConfig, webBrowser);
				if (BrowserConfig.ContainsKey("url")) {
					startUrl = (string)BrowserConfig["url"];
				}
				if (BrowserConfig.ContainsKey("offlineUrl")) {
					offlineUrl = (string)BrowserConfig["offlineUrl"];
				}
				
				webBrowser.Dock = DockStyle.Fill;
				webBrowser.IsWebBrowserContextMenuEnabled = false;
				webBrowser.MinimumSize = new Size(20, 20);
				webBrowser.Name = "webBrowser";
				
				if (BrowserConfig.ContainsKey("scroll")) {
					if (((bool) BrowserConfig["scroll"]) == true ){
						webBrowser.ScrollBarsEnabled = true;
					} else {
						webBrowser.ScrollBarsEnabled = false;
					}
				} else {
					webBrowser.ScrollBarsEnabled = false;
				}
				
				webBrowser.TabIndex = Controls.Count;

				Controls.Add(webBrowser);
				
				if(HasInternetConnection == true) {
					webBrowser.Navigate(startUrl);
				} else {
					webBrowser.Navigate("file:///" + ParseConfig.AddOsPath(offlineUrl));
				}
				
			} catch{
				try{
					webBrowser.Navigate("file:///" + ParseConfig.AddOsPath(offlineUrl));
				} catch{
					webBrowser.Dispose();
					webBrowser = null;
				}
			}
		}
		
		private void AddLabel(Hashtable LabelConfig)
		{
			var myLabel = new Label();
			myLabel.AutoSize = true;
			myLabel.BackColor = Color.Transparent;
			ParseConfig.SetPosition(LabelConfig, myLabel);
			myLabel.Name = "label_" + Controls.Count;
			myLabel.TabIndex = Controls.Count;
			ParseConfig.SetText(LabelConfig, myLabel);
			Controls.Add(myLabel);
		}

		/// <summary>
		/// AddDLC and AddModArchive both call this, so whichever comes first in the config fills
		/// DLCModString and the other reuses it.
		/// </summary>
		private void CheckForDLCMod()
		{
			if (!bHasCheckedForDLCMod)
			{
				if (File.Exists(dlc_mod_exe))
				{
					// starting the dlc_mod exe
					Process dlcMod = new Process();
					dlcMod.StartInfo.FileName = dlc_mod_exe;
					
					// starting dlcMod with arguments and redirect stdout to variable dlcModString
					dlcMod.StartInfo.Arguments = "-dlcmod";
					dlcMod.StartInfo.UseShellExecute = false;
					dlcMod.StartInfo.RedirectStandardOutput = true;
					string executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/../../../";
					
					dlcMod.StartInfo.Arguments += " -mount=\"" + executablePath + "\"";
					
					dlcMod.Start();
					// Reading stdout to the end before WaitForExit lets the helper finish writing
					// without blocking on a full pipe.
					DLCModString = dlcMod.StandardOutput.ReadToEnd();
					dlcMod.WaitForExit();
					bHasCheckedForDLCMod = true;
				}
			}
		}
		
		private void AddDLC(Hashtable DlcConfig)
		{
			CheckedListBox myDlc = new CheckedListBox();
			ParseConfig.SetPosition(DlcConfig, myDlc);
			ParseConfig.SetSize(DlcConfig, myDlc);
			myDlc.Name = "dlc_" + Controls.Count;
			
			CheckForDLCMod();
			
			if (DLCModString.Length > 0)
			{
				// The output is read line by line: "DLC:" and "Mod:" switch sections, a lone "*"
				// marks the next entry as checked, and DLC lines of the form name|id add name to
				// the list and id to DLC_List. For example "DLC:", "*", "Pack|pk1" adds Pack
				// checked with id pk1. Lines without exactly one "|" are skipped and keep a
				// pending "*".
				string[] splitDLC = DLCModString.Split('\n');
				
				bool bIsInDLCList = false;
				bool bIsInModList = false;
				bool bIsChecked = false;
				foreach (string s in splitDLC)
				{
					if( s == "DLC:" )
					{
						bIsInDLCList = true;
						bIsInModList = false;
					}
					else if( s == "Mod:" )
					{
						bIsInDLCList = false;
						bIsInModList = true;
					}
					else if( s == "*" )
					{
						bIsChecked = true;
					}
					else
					{
						if( bIsInDLCList )
						{
							string[] splitDLCName = s.Split('|');
							if (splitDLCName.Length == 2)
							{
								myDlc.Items.Add(splitDLCName[0], bIsChecked);
								bIsChecked = false;
								DLC_List.Add(splitDLCName[1]);
							}
						}
					}
				}
			}

			myDlc.TabIndex = Controls.Count;
			Controls.Add(myDlc);
			dlcList = myDlc;
		}
		
		
		private void AddModArchive(Hashtable ModConfig)
		{
			CheckedListBox myMod = new CheckedListBox();
			
			ParseConfig.SetPosition(ModConfig, myMod);
			ParseConfig.SetSize(ModConfig, myMod);
			
			
			myMod.Name = "mod_" + Controls.Count;
						
			CheckForDLCMod();
			
			if (DLCModString.Length > 0)
			{
				string[] splitMODs = DLCModString.Split('\n');
				
				bool bIsInModList = false;
				bool bIsInDLCList = false;
				bool bIsChecked = false;
				foreach (string s in splitMODs)
				{
					if( s == "DLC:" )
					{
						bIsInDLCList = true;
						bIsInModList = false;
						// A section header here clears a pending "*" mark, so it does not carry
						// into the next section.
						bIsChecked = false;
					}
					else if( s == "Mod:" )
					{
						bIsInDLCList = false;
						bIsInModList = true;
						bIsChecked = false;
					}
					else if( s == "*" )
					{
						bIsChecked = true;
					}
					else
					{
						// Only non-empty lines in the Mod section become entries; the name goes to
						// the list and the id to Mod_List at the same index.
						if( bIsInModList && s.Length > 0)
						{
							string[] splitModName = s.Split('|');
							if (splitModName.Length == 2)
							{
								myMod.Items.Add(splitModName[0], bIsChecked);
								
								bIsChecked = false;
								Mod_List.Add(splitModName[1]);
							}
						}
					}
				}
			}
			
			myMod.TabIndex = Controls.Count;
			Controls.Add(myMod);
			modList = myMod;
		}
		
		
		private void AddModComboBox(Hashtable BoxConfig)
		{
			// creating combobox for mods
			modComboBox = new ComboBox();
			modComboBox.BackColor = System.Drawing.SystemColors.ActiveBorder;
			modComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			modComboBox.Items.AddRange(new object[] {"Default"});
			
			// setting position
			ParseConfig.SetPosition(BoxConfig, modComboBox);
			
			// setting up ComboBox
			modComboBox.Name = "modComboBox";
			ParseConfig.SetSize(BoxConfig, modComboBox);
			modComboBox.TabIndex = Controls.Count;
			
			// getting all the mods
			DirectoryInfo modDir = new DirectoryInfo(ParseConfig.AddOsPath("mod"));
			
			try {
				FileInfo[] modFileInfo = modDir.GetFiles("*.mod");
				
				// One slot more than the file count, for the "default" entry at index 0 that
				// matches the "Default" combo item.
				Mods = new string[modFileInfo.Length + 1];
				int im = 0;
				
				Mods[im++] = "default";
				foreach(FileInfo modFile in modFileInfo) {
					FileStream modStream = modFile.Open( FileMode.Open, FileAccess.Read );
					
					if( modStream.CanRead ) {
						byte[] readBuffer = new byte[modStream.Length];
						modStream.Read(readBuffer, 0, (int)modStream.Length);
						string fileContent = System.Text.Encoding.ASCII.GetString(readBuffer);
						// The display name is the text between the first two double quotes after
						// the first "name". For example, name = "Big" gives Big; without them the name is empty.
						int nameStart = fileContent.IndexOf("name");
						int nameBegin = nameStart < 0 ? -1 : fileContent.IndexOf("\"", nameStart);
						int nameEnd = nameBegin < 0 ? -1 : fileContent.IndexOf("\"", nameBegin+1);
						string theModName = nameEnd < 0 ? "" : fileContent.Substring(nameBegin + 1, nameEnd - nameBegin - 1);
						
						// Strips the four characters of ".mod", so big.mod stores big; this file
						// name, not the display name, is what ButtonFunction passes with -mod.
						Mods[im++] = modFile.Name.Substring(0, modFile.Name.Length - 4);
						
						// adding mod name or filename as mod name
						if (theModName != "" ) {
							modComboBox.Items.Add(theModName);
						} else {
							modComboBox.Items.Add(modFile.Name.Substring(0, modFile.Name.Length - 4));
						}
						
					} else {
						// adding filename as mod namee
						modComboBox.Items.Add(modFile.Name.Substring(0, modFile.Name.Length - 4));
					}

					modStream.Close();
				}
			} catch {
				// If the mod directory cannot be read, only a single slot remains.
				Mods = new string[ 1 ];
			}
			// Selects "Default", which ButtonFunction treats as no -mod argument.
			modComboBox.SelectedIndex = 0;
			Controls.Add(modComboBox);
		}
		
		/// <summary>
		/// Decodes the config and, if it is a JSON object, applies form settings through InitForm,
		/// then adds one control per "objects" entry by its key (button, browser, label, dlc,
		/// mod_archive, or a comboBox whose "function" is "mod"); entries with other keys are
		/// ignored. HasInternetConnection is set true here before InitForm may clear it, and layout
		/// is suspended while controls are added.
		/// </summary>
		private void InitializeComponent(string Config)
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LauncherForm));
			SuspendLayout();
			
			buttons = new List<Button>();
			buttonFunctions = new List<Hashtable>();
			
			HasInternetConnection = true;
			
			object structure = JSON.JSON.JsonDecode(Config);
			
			// if parsed everything is fine
			if (structure is Hashtable) {
				Hashtable table = (Hashtable)structure;
				
				// Inititalizing Form
				InitForm(table);
				
				// reading buttons and adding them to form
				ArrayList objects = (ArrayList)table["objects"];
				for (int i = 0; i < objects.Count; i++) {
					Hashtable o = (Hashtable)objects[i];
					if (o.ContainsKey("button") == true) {
						  Hashtable b = (Hashtable)o["button"];
						  AddButton(b);
					} else if (o.ContainsKey("browser") == true) {
						Hashtable b = (Hashtable)o["browser"];
						AddBrowser(b);
					} else if (o.ContainsKey("label") == true) {
						Hashtable l = (Hashtable)o["label"];
						AddLabel(l);
					} else if (o.ContainsKey("dlc") == true) {
						Hashtable dlc = (Hashtable)o["dlc"];
						AddDLC(dlc);
					} else if (o.ContainsKey("mod_archive") == true) {
						Hashtable mod_archive = (Hashtable)o["mod_archive"];
						AddModArchive(mod_archive);
					} else if (o.ContainsKey("comboBox") == true) {
						Hashtable CBox = (Hashtable)o["comboBox"];
						if (CBox.ContainsKey("function") == true && (string)CBox["function"] == "mod") {
							AddModComboBox(CBox);
						}
					}
				}
				Console.WriteLine(objects);
			}
			Load += new EventHandler(LauncherFormLoad);
			ResumeLayout(false);
			PerformLayout();
		}
		
		void LauncherFormLoad(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Finds the sender's index in buttons and runs the matching function table by its "type":
		/// "launch" starts a process, "link" navigates or opens externally, "settings" shows a
		/// SettingsForm; "post": "exit" then closes the application.
		/// </summary>
		void ButtonFunction(Object sender, EventArgs e) {
			// seaching button in buttons
			int i = 0;
			for (; i < buttons.Count; i++) {
				if (buttons[i] == sender) {
					break;
				}
			}
			
			// executing buttonfunction
			if (buttonFunctions[i] != null) {
				Hashtable th = buttonFunctions[i];
				
				if ((string)th["type"] == "launch") {
					// launching executeable with arguments
					Process myProcess = new Process();
					
					// building string to start executeable with
					string myArgs = "";
					
					// getting mod and dlc arguments
					if (th.ContainsKey("mods") && ((bool)th["mods"]) == true) {
						// Index 0 is "Default" and adds no argument; any other index picks the
						// file name at the same index of Mods.
						if (modComboBox != null && modComboBox.SelectedIndex != 0) {
							myArgs += " -mod " + Mods[modComboBox.SelectedIndex];
						}
						
						// checking for mods
						if (modList != null)
						{
							// CheckedIndices refer to list items, which line up with Mod_List.
							foreach (int i2 in modList.CheckedIndices) {
								myArgs += " -mod=" + Mod_List[i2];
							}
						}
					}
					
					// checking for DLCs
					if (dlcList != null) {
						// DLCs are passed by exclusion: every unchecked entry adds its id, so with
						// A checked and B (id b) unchecked the arguments gain " -exclude_dlc=b".
						// This runs whether or not "mods" is set.
						for (int i2 = 0; i2 < dlcList.Items.Count; i2++) {
							if (dlcList.CheckedIndices.Contains(i2) == false) {
								myArgs += " -exclude_dlc=" + DLC_List[i2];
							}
						}
					}
					
					string executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/../../../";
					// The mount argument is always appended, so the launched program always
					// receives at least this argument.
					myArgs = myArgs + " -mount=\"" + executablePath + "\"";
					
					// The launch target is relative to OsPath. The link type hands "arg" on
					// unchanged.
					myProcess.StartInfo.FileName = ParseConfig.AddOsPath((string)th["arg"]);
					
					// args
					if( myArgs != "" ) {
						myProcess.StartInfo.Arguments = myArgs;
					}
					
					myProcess.StartInfo.UseShellExecute = false;
					myProcess.Start();
				} else if ((string)th["type"] == "link") {
					// if webbrowser is not active or if the url is determined to be opened externaly
					if ((th.ContainsKey("external") && (bool)th["external"] == true) || webBrowser == null) {
						// With no embedded browser or with "external": true, "arg" is started as a
						// process as it stands, not joined to OsPath.
						Process link = new Process();
						link.StartInfo.FileName = (string)th["arg"];
						link.Start();
					} else {
						// navigating webbrowser to target
						webBrowser.Navigate((string)th["arg"]);
					}
				} else if ((string)th["type"] == "settings") {
					// The button's "arg" is itself a config table for the settings window.
					SettingsForm myForm = new SettingsForm();
					myForm.InitializeComponent((Hashtable)th["arg"]);
					myForm.Show();
				}
				
				// terminate launcher programm after executing the button function
				if (th.ContainsKey("post") && (string)th["post"] == "exit") {
					// Runs after whichever action the type selected.
					Application.Exit();
				}
			}
		}
	}
}
