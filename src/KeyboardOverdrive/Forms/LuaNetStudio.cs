/*
 * Hosts a Lua script editor and an interactive console in one window, with two ways of working
 * chosen by whether ScriptPath is null. With a folder path, the scripts are .lua files listed one
 * per line in that folder's lua.config, and StartEnvironment creates a fresh Lua instance, reloads
 * the pages and runs every listed file with DoFile. With a null path, the form edits the script of
 * the macro selected in the remapping grid: LoadScripts splits that text at its --@Start/--@End
 * markers into six pages, and GetScriptText joins them again with a generated footer. Throughout,
 * item i of the script combo box, editor page i and PageHasChanges[i] describe the same script, so
 * every add, delete or rename changes all of them together. The text box holds only the page being
 * shown, and SetPage writes it back to the page store before loading another.
 */
namespace KeyboardOverdrive.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using System.Security;
	using System.Timers;
	using LuaInterface;
	using KeyboardOverdrive.Controls;
	using Serialized = KeyboardOverdrive.Macros.Serialized;

	public class LuaNetStudio : Form
	{
		#region Instance Variables

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Index of the page whose text is currently in the rich text box. SetPage writes the box
		/// text back to this index before it loads a new page, and -1 means no page has been shown
		/// yet.
		/// </summary>
		private int _previousSelectedIndex = -1;

		/// <summary>
		/// Static, so it is shared by every studio in the process: it records each chunk name
		/// handed out by GetNewSectionName so that two instances never get the same one. It is
		/// locked on itself, and entries are only added here.
		/// </summary>
		private static System.Collections.Generic.List<string> usedSections = new System.Collections.Generic.List<string>();
		/// <summary>
		/// Used only in macro mode: maps each macro filename from the remapping config to its
		/// ScriptText. LoadScripts fills it and RunScript passes the text to DoString, so
		/// LoadScripts has to run before RunScripts.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> inMemoryScripts = new System.Collections.Generic.Dictionary<string, string>();

		private EditorModeType editorMode = EditorModeType.ScriptEditMode;

		/// <summary>
		/// Stays true until OnShown or CheckDeleteRequest runs. While it is true, WndProc ignores
		/// messages, so a pending foreign delete request is handled in OnShown instead.
		/// </summary>
		private bool firstShown = true;

		/// <summary>
		/// Null whenever no environment is running. IsLuaRunning, the start/stop button visibility
		/// and ScriptExecute all depend on this.
		/// </summary>
		private Lua lua;

		/// <summary>
		/// Chunk name passed to DoString for macro scripts, unique to each instance through
		/// GetNewSectionName.
		/// </summary>
		private string luaSectionName;

		private bool isSomeFileChanged;
		
		/// <summary>
		/// StartEnvironment raises this with the new instance and StopEnvironment raises it with
		/// null. The constructor subscribes the form's own handler, so the list is not empty after
		/// construction.
		/// </summary>
		private event LuaInstanceChangedEvent luaChangedCallbacks;

		/// <summary>
		/// Raised with the updated file list after an add, rename or delete rewrites lua.config.
		/// The two rotate methods rewrite the config without raising it.
		/// </summary>
		private event ScriptFilesChangedHandler scriptFilesChangedCallbacks;
		
		#endregion

		#region Properties

		/// <summary>
		/// Grid row of the macro being edited in macro mode. LoadScripts and the EditorMode setter
		/// take it from the remapping page's current cell, hiding the form clears it, and MacroSave
		/// hands it to SaveRow.
		/// </summary>
		public System.Windows.Forms.DataGridViewRow RowBeingModified { get; private set; }

		/// <summary>
		/// When another caller sets this, the first OnShown or a later window message runs
		/// Delete_Click once; CheckDeleteRequest clears it first.
		/// </summary>
		public bool ForeignDeleteRequest { get; set; }

		/// <summary>
		/// Gets a Boolean value indicating if there's currently a lua environment running.
		/// </summary>
		public bool IsLuaRunning
		{
			get
			{
				return !(this.lua == null);
			}
		}

		/// <summary>
		/// Gets a Boolean value indicating if there are currently unsaved changes
		/// </summary>
		public bool IsUnSaved
		{
			get
			{
				// Returns true at the first page flagged as changed, looping up to PageCount;
				// HasUnsavedChanges asks the same question using the length of PageHasChanges.
				for (int i = 0; i < this.Editor.PageCount; i++)
				{
					if (this.Editor.PageHasChanges[i])
						return true;
				}
				return false;
			}
		}

		public bool RedisplayAppliationForm { get; set; }
		#endregion
		#region Custom events

		/// <summary>
		/// Adds or removes an callback for when the environment changes state.
		/// </summary>
		public event LuaInstanceChangedEvent LuaInstanceChanged
		{
			// Subscribing and unsubscribing lock on the form, so concurrent subscriptions don't
			// overwrite each other's update of the delegate field; raising the event takes no
			// lock.
			add { lock (this) { this.luaChangedCallbacks += value; } }
			remove { lock (this) { this.luaChangedCallbacks -= value; } }
		}

		/// <summary>
		/// Adds or removes an callback for when the script are reloaded.
		/// </summary>
		public event ScriptFilesChangedHandler ScriptFilesChanged
		{
			add { lock (this) { this.scriptFilesChangedCallbacks += value; } }
			remove { lock (this) { this.scriptFilesChangedCallbacks -= value; } }
		}

		/// <summary>
		/// This closes all the attached ScriptFilesChanged event handlers (so the associated forms/controls can be deposed properly).
		/// </summary>
		public void ClearScriptFilesChangedHandlers()
		{
			// Drops every subscriber at once. The add, rename and delete helpers check for null
			// before raising, so raising afterwards is a no-op.
			this.scriptFilesChangedCallbacks = null;
		}

		#endregion
		#region Property exposure

		/// <summary>
		/// Gets the editor component.
		/// </summary>
		public SyntaxRichTextBox Editor
		{
			get { return this.richTextEditor; }
		}

		/// <summary>
		/// Gets the active lua environment.
		/// </summary>
		public Lua Environment
		{
			get { return this.lua; }
		}

		/// <summary>
		/// Gets the output component.
		/// </summary>
		public Controls.LuaConsole Output
		{
			get { return this.luaConsole1; }
		}

		/// <summary>
		/// Gets or sets a value indicating the script file in the list of script files.
		/// </summary>
		public int SelectedIndex
		{
			get;
			set;
		}

		public string ScriptPath
		{
			get;
			private set;
		}

		/// <summary>
		/// True while SetPage loads a page into the text box, so that richTextEditor_TextChanged
		/// does not flag the page it just loaded as modified.
		/// </summary>
		private bool InTextUpdate
		{
			get;
			set;
		}

		public int SelectedScriptIndex
		{
			get
			{
				return this.toolStripComboBoxScriptSelect.SelectedIndex;
			}
			// Assigning the index that is already selected does not fire SelectedIndexChanged, so
			// that case reloads the page directly. Any other value goes through the combo box's
			// change event, which calls SetPage.
			set
			{
				if (this.toolStripComboBoxScriptSelect.SelectedIndex == value)
					ReloadPage();
				else
				this.toolStripComboBoxScriptSelect.SelectedIndex = value;
			}
		}

		#endregion
		#region Constructor

		/// <summary>
		/// A null scriptPath puts the instance into macro mode for its whole life: ScriptPath has a
		/// private setter, and ChangeEnvironment refuses to run when it is null.
		/// </summary>
		public LuaNetStudio(string scriptPath)
		{
			this.inMemoryScripts.Clear();
			this.ScriptPath = scriptPath;
			this.Visible = false;
			this.findForm = new FindReplaceForm(this);
			// -1 means no stepping pass has been started; IsFirstScript compares the current
			// selection against this value.
			this.StartingPage = -1;
			this.luaSectionName = GetNewSectionName();

            // Initialize designer
			InitializeComponent();

            // Must come after InitializeComponent, because it sets properties on the tool strip
            // items that the designer creates.
            ConfigureTransparency();

			// Set up syntax

			this.InitializeHighlightingForLua();

			// The editor's find key opens the same modal dialog as the toolbar button.
			this.Editor.FindKeyPressed += Editor_FindKeyPressed;

			// Macro mode: the form stays off the taskbar, reloads its pages each time it is shown,
			// and uses a drop-down list so that no new script names can be typed. Closing the list
			// puts focus back on the editor.
			if (this.ScriptPath == null)
			{
				this.ShowInTaskbar = false;
				VisibleChanged += LuaNetStudio_VisibleChanged;
				
				this.toolStripComboBoxScriptSelect.ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				this.toolStripComboBoxScriptSelect.ComboBox.DropDownClosed += ComboBox_DropDownClosed;
			}

			// Going through the property setter configures toolbar and menu visibility from
			// ScriptPath, so it has to run after ScriptPath is set and the components exist.
			EditorMode = EditorModeType.ScriptEditMode;
			this.InTextUpdate = false;

			// Subscribing the form's own handler also means luaChangedCallbacks already has a
			// target when StartEnvironment or StopEnvironment raise it.
			this.LuaInstanceChanged += LuaNetStudio_LuaInstanceChanged;
		}
		
		/// <summary>
		/// Used if there might be multiple lua studios across the appliation, so they don't collide internally.
		/// </summary>
		/// <returns></returns>
		private static string GetNewSectionName()
		{
			// Each attempt builds a name such as "Section" plus a random non-negative int, for
			// example "Section184467". The lock makes the check and the add one step, so two
			// threads cannot both claim the same free name.
			var sectionName = "Section" + new Random().Next();

			lock (usedSections)
			{
				while (usedSections.Contains(sectionName))
					sectionName = "Section" + new Random().Next();

				usedSections.Add(sectionName);
			}

			return sectionName;
		}

		private void ComboBox_DropDownClosed(object sender, EventArgs e)
		{
			richTextEditor.Focus();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				lua.Close();
				lua = null;

				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Only wired up in macro mode. Every time the form becomes visible it rebuilds the pages
		/// from whichever grid row is current, and hiding it forgets that row.
		/// </summary>
		private void LuaNetStudio_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
                LoadScripts();
			}
			else
				this.RowBeingModified = null;
		}

		#endregion

		/// <summary>
		/// Ignored in macro mode. Otherwise it switches to the new folder, retitles the window,
		/// stops any running environment and, if asked, starts a new one, which reloads the pages
		/// from the new folder's lua.config.
		/// </summary>
		public void ChangeEnvironment(string newFolderPath, bool start)
		{
			if (ScriptPath == null)
				return;

			ScriptPath = newFolderPath;
			Text = Path.GetFileName(newFolderPath) + " - Script Editor";
            StopEnvironment();
			if (start)
			{
				StartEnvironment();
			}
		}

        private void ConfigureTransparency()
        {
            // Replaces the Magenta transparency key set in the designer with this gray for every
            // listed item, so gray pixels in those images are drawn transparent.
            Color transparency = Color.FromArgb(192, 192, 192);

            toolStripButtonConsoleMode.ImageTransparentColor = transparency;
            toolStripButtonCopy.ImageTransparentColor = transparency;
            toolStripButtonCreateScript.ImageTransparentColor = transparency;
            toolStripButtonCut.ImageTransparentColor = transparency;
            toolStripButtonDelete.ImageTransparentColor = transparency;
            toolStripButtonEditorMode.ImageTransparentColor = transparency;
            toolStripButtonFindAndReplace.ImageTransparentColor = transparency;
            toolStripButtonPaste.ImageTransparentColor = transparency;
            toolStripButtonRename.ImageTransparentColor = transparency;
            toolStripButtonRestart.ImageTransparentColor = transparency;
            toolStripButtonSave.ImageTransparentColor = transparency;
            toolStripButtonSaveAll.ImageTransparentColor = transparency;
            toolStripButtonStartEnvironment.ImageTransparentColor = transparency;
            toolStripButtonStopEnvironment.ImageTransparentColor = transparency;
            toolStripButtonUndo.ImageTransparentColor = transparency;
            toolStripButtonResetScript.ImageTransparentColor = transparency;

            newToolStripMenuItem.ImageTransparentColor = transparency;
            renameToolStripMenuItem.ImageTransparentColor = transparency;
            deleteToolStripMenuItem.ImageTransparentColor = transparency;
            saveToolStripMenuItem.ImageTransparentColor = transparency;
            saveAllToolStripMenuItem.ImageTransparentColor = transparency;
            undoToolStripMenuItem.ImageTransparentColor = transparency;
            redoToolStripMenuItem.ImageTransparentColor = transparency;
            cutToolStripMenuItem.ImageTransparentColor = transparency;
            copyToolStripMenuItem.ImageTransparentColor = transparency;
            pasteToolStripMenuItem.ImageTransparentColor = transparency;
            reloadToolStripMenuItem1.ImageTransparentColor = transparency;
        }

		/// <summary>
		/// Configures syntax highlighting for Lua.
		/// </summary>
		private void InitializeHighlightingForLua()
		{
			// Keywords

			this.richTextEditor.AddKeyword("nil");
			this.richTextEditor.AddKeyword("false");
			this.richTextEditor.AddKeyword("true");
			this.richTextEditor.AddKeyword("local");
			this.richTextEditor.AddKeyword("function");
			this.richTextEditor.AddKeyword("not");
			this.richTextEditor.AddKeyword("or");
			this.richTextEditor.AddKeyword("and");
			this.richTextEditor.AddKeyword("if");
			this.richTextEditor.AddKeyword("then");
			this.richTextEditor.AddKeyword("else");
			this.richTextEditor.AddKeyword("elseif");
			this.richTextEditor.AddKeyword("end");
			this.richTextEditor.AddKeyword("while");
			this.richTextEditor.AddKeyword("do");
			this.richTextEditor.AddKeyword("until");
			this.richTextEditor.AddKeyword("break");
			this.richTextEditor.AddKeyword("for");
			this.richTextEditor.AddKeyword("repeat");
			this.richTextEditor.AddKeyword("return");

			// Types

			this.richTextEditor.AddClass("Int32");
			this.richTextEditor.AddClass("Int16");
			this.richTextEditor.AddClass("UInt16");
			this.richTextEditor.AddClass("UInt32");
			this.richTextEditor.AddClass("Byte");
			this.richTextEditor.AddClass("SByte");
			this.richTextEditor.AddClass("Boolean");
			this.richTextEditor.AddClass("Char");
			this.richTextEditor.AddClass("Decimal");
			this.richTextEditor.AddClass("Double");
			this.richTextEditor.AddClass("Single");
			this.richTextEditor.AddClass("String");

			// AddClass only affects highlighting; these names are coloured in the editor but are
			// not registered with the Lua instance here.
			this.richTextEditor.AddClass("Array");
			this.richTextEditor.AddClass("ASCIIEncoding");
			this.richTextEditor.AddClass("BitConverter");
			this.richTextEditor.AddClass("Buffer");
			this.richTextEditor.AddClass("CharEnumerator");
			this.richTextEditor.AddClass("Convert");
			this.richTextEditor.AddClass("DateTime");
			this.richTextEditor.AddClass("DateTimeOffset");
			this.richTextEditor.AddClass("DateTimeKind");
			this.richTextEditor.AddClass("DayOfWeek");
			this.richTextEditor.AddClass("Decoder");
			this.richTextEditor.AddClass("Encoder");
			this.richTextEditor.AddClass("Encoding");
			this.richTextEditor.AddClass("Enum");
			this.richTextEditor.AddClass("Environment");
			this.richTextEditor.AddClass("Math");
			this.richTextEditor.AddClass("StringBuilder");
			this.richTextEditor.AddClass("TimeSpan");
			this.richTextEditor.AddClass("TimeZone");
			this.richTextEditor.AddClass("UnicodeEncoding");
			this.richTextEditor.AddClass("UTF7Encoding");
			this.richTextEditor.AddClass("UTF8Encoding");
			this.richTextEditor.AddClass("Random");

			this.richTextEditor.AddClass("Point");
			this.richTextEditor.AddClass("Rectangle");
			this.richTextEditor.AddClass("Size");
			this.richTextEditor.AddClass("Color");
			this.richTextEditor.AddClass("Font");
			this.richTextEditor.AddClass("Brush");
			this.richTextEditor.AddClass("Brushes");
			this.richTextEditor.AddClass("Region");
			this.richTextEditor.AddClass("Graphics");

			this.richTextEditor.AddClass("StringFormat");
			this.richTextEditor.AddClass("PrintDocument");

			this.richTextEditor.AddClass("EventHandler");
			this.richTextEditor.AddClass("EventArgs");
			this.richTextEditor.AddClass("KeyEventArgs");
			this.richTextEditor.AddClass("Keys");
			this.richTextEditor.AddClass("SendKeys");

			this.richTextEditor.AddClass("MessageBox");
			this.richTextEditor.AddClass("MessageBoxButtons");
			this.richTextEditor.AddClass("MessageBoxIcon");
			this.richTextEditor.AddClass("PrintDialog");
			this.richTextEditor.AddClass("PrintPreviewDialog");

			this.richTextEditor.AddClass("Bit");
			this.richTextEditor.AddClass("CurrentWallpaper");
			this.richTextEditor.AddClass("Window");
			this.richTextEditor.AddClass("Keyboard");
			this.richTextEditor.AddClass("Drive");
			this.richTextEditor.AddClass("Macros");
			this.richTextEditor.AddClass("Mouse");
			richTextEditor.AddClass("GameController");
			richTextEditor.AddClass("GameControllerButtonEventArgs");
			richTextEditor.AddClass("GameControllerPovEventArgs");
			richTextEditor.AddClass("GameControllerAnalogEventArgs");
			richTextEditor.AddClass("PovPosition");

			this.richTextEditor.AddClass("Service");
			this.richTextEditor.AddClass("Session");

			this.richTextEditor.AddClass("QuickStart");

			this.richTextEditor.AddClass("AuthenticationManager");
			this.richTextEditor.AddClass("AuthenticationSchemes");
			this.richTextEditor.AddClass("AuthenticationSchemeSelector");
			this.richTextEditor.AddClass("Authorization");
			this.richTextEditor.AddClass("BindIPEndPoint");
			this.richTextEditor.AddClass("Cookie");
			this.richTextEditor.AddClass("CookieCollection");
			this.richTextEditor.AddClass("CookieContainer");
			this.richTextEditor.AddClass("CredentialCache");
			this.richTextEditor.AddClass("DecompressionMethods");
			this.richTextEditor.AddClass("Dns");
			this.richTextEditor.AddClass("DnsPermission");
			this.richTextEditor.AddClass("DnsPermissionAttribute");
			this.richTextEditor.AddClass("EndPoint");
			this.richTextEditor.AddClass("EndpointPermission");
			this.richTextEditor.AddClass("FileWebRequest");
			this.richTextEditor.AddClass("FileWebResponse");
			this.richTextEditor.AddClass("FtpStatusCode");
			this.richTextEditor.AddClass("FtpWebRequest");
			this.richTextEditor.AddClass("FtpWebResponse");
			this.richTextEditor.AddClass("GlobalProxySelection");
			this.richTextEditor.AddClass("HttpContinueDelegate");
			this.richTextEditor.AddClass("HttpListener");
			this.richTextEditor.AddClass("HttpListenerBasicIdentity");
			this.richTextEditor.AddClass("HttpListenerContext");
			this.richTextEditor.AddClass("HttpListenerPrefixCollection");
			this.richTextEditor.AddClass("HttpListenerRequest");
			this.richTextEditor.AddClass("HttpListenerResponse");
			this.richTextEditor.AddClass("HttpRequestHeader");
			this.richTextEditor.AddClass("HttpResponseHeader");
			this.richTextEditor.AddClass("HttpStatusCode");
			this.richTextEditor.AddClass("HttpVersion");
			this.richTextEditor.AddClass("HttpWebRequest");
			this.richTextEditor.AddClass("HttpWebResponse");
			this.richTextEditor.AddClass("IPAddress");
			this.richTextEditor.AddClass("IPEndPoint");
			this.richTextEditor.AddClass("IPHostEntry");
			this.richTextEditor.AddClass("NetworkAccess");
			this.richTextEditor.AddClass("NetworkCredential");
			this.richTextEditor.AddClass("SecurityProtocolType");
			this.richTextEditor.AddClass("ServicePoint");
			this.richTextEditor.AddClass("ServicePointManager");
			this.richTextEditor.AddClass("SocketAddress");
			this.richTextEditor.AddClass("SocketPermission");
			this.richTextEditor.AddClass("SocketPermissionAttribute");
			this.richTextEditor.AddClass("TransportType");
			this.richTextEditor.AddClass("WebClient");
			this.richTextEditor.AddClass("WebException");
			this.richTextEditor.AddClass("WebExceptionStatus");
			this.richTextEditor.AddClass("WebHeaderCollection");
			this.richTextEditor.AddClass("WebPermission");
			this.richTextEditor.AddClass("WebPermissionAttribute");
			this.richTextEditor.AddClass("WebProxy");
			this.richTextEditor.AddClass("WebRequest");
			this.richTextEditor.AddClass("WebResponse");

			this.richTextEditor.AddClass("IPv6MulticastOption");
			this.richTextEditor.AddClass("LingerOption");
			this.richTextEditor.AddClass("MulticastOption");
			this.richTextEditor.AddClass("NetworkStream");
			this.richTextEditor.AddClass("Socket");
			this.richTextEditor.AddClass("TcpClient");
			this.richTextEditor.AddClass("TcpListener");
			this.richTextEditor.AddClass("UdpClient");
			this.richTextEditor.AddClass("IPPacketInformation");
			this.richTextEditor.AddClass("SocketInformation");
			this.richTextEditor.AddClass("AddressFamily");
			this.richTextEditor.AddClass("IOControlCode");
			this.richTextEditor.AddClass("ProtocolFamily");
			this.richTextEditor.AddClass("ProtocolType");
			this.richTextEditor.AddClass("SelectMode");
			this.richTextEditor.AddClass("SocketError");
			this.richTextEditor.AddClass("SocketFlags");
			this.richTextEditor.AddClass("SocketInformationOptions");
			this.richTextEditor.AddClass("SocketOptionLevel");
			this.richTextEditor.AddClass("SocketOptionName");
			this.richTextEditor.AddClass("SocketShutdown");
			this.richTextEditor.AddClass("SocketType");
			this.richTextEditor.AddClass("TransmitFileOptions");

			this.richTextEditor.AddClass("IPStatus");
			this.richTextEditor.AddClass("Ping");
			this.richTextEditor.AddClass("PingCompletedEventArgs");
			this.richTextEditor.AddClass("PingCompletedEventHandler");
			this.richTextEditor.AddClass("PingOptions");
			this.richTextEditor.AddClass("PingReply");

			this.richTextEditor.AddClass("BinaryReader");
			this.richTextEditor.AddClass("BinaryWriter");
			this.richTextEditor.AddClass("BufferedStream");
			this.richTextEditor.AddClass("Directory");
			this.richTextEditor.AddClass("DirectoryInfo");
			this.richTextEditor.AddClass("DriveInfo");
			this.richTextEditor.AddClass("DriveType");
			this.richTextEditor.AddClass("ErrorEventArgs");
			this.richTextEditor.AddClass("ErrorEventHandler");
			this.richTextEditor.AddClass("FileAccess");
			this.richTextEditor.AddClass("FileAttributes");
			this.richTextEditor.AddClass("FileMode");
			this.richTextEditor.AddClass("FileOptions");
			this.richTextEditor.AddClass("FileShare");
			this.richTextEditor.AddClass("FileSystemEventHandler");
			this.richTextEditor.AddClass("File");
			this.richTextEditor.AddClass("FileInfo");
			this.richTextEditor.AddClass("FileStream");
			this.richTextEditor.AddClass("FileSystemEventArgs");
			this.richTextEditor.AddClass("FileSystemInfo");
			this.richTextEditor.AddClass("FileSystemWatcher");
			this.richTextEditor.AddClass("IODescriptionAttribute");
			this.richTextEditor.AddClass("IOException");
			this.richTextEditor.AddClass("MemoryStream");
			this.richTextEditor.AddClass("NotifyFilters");
			this.richTextEditor.AddClass("Path");
			this.richTextEditor.AddClass("RenamedEventArgs");
			this.richTextEditor.AddClass("RenamedEventHandler");
			this.richTextEditor.AddClass("Stream");
			this.richTextEditor.AddClass("StreamReader");
			this.richTextEditor.AddClass("StreamWriter");
			this.richTextEditor.AddClass("StringReader");
			this.richTextEditor.AddClass("StringWriter");
			this.richTextEditor.AddClass("TextReader");
			this.richTextEditor.AddClass("TextWriter");
			this.richTextEditor.AddClass("UnmanagedMemoryStream");
			this.richTextEditor.AddClass("WaitForChangedResult");
			this.richTextEditor.AddClass("SearchOption");
			this.richTextEditor.AddClass("SeekOrigin");
			this.richTextEditor.AddClass("WatcherChangeTypes");

			// The designer already enables comments, integers and strings; they are set again here
			// together with the word lists.
			this.richTextEditor.CommentsEnable = true;
			this.richTextEditor.IntegersEnable = true;
			this.richTextEditor.StringsEnable = true;

			// Compiles the keyword and class lists only after every AddKeyword and AddClass call
			// above; new words have to be added before these two calls.
			this.richTextEditor.CompileKeywords();
			this.richTextEditor.CompileClasses();
		}

		// Events

		private void RenameScriptInConfig(int index, string newName)
		{
			// GetScriptFiles returns full paths, and the renamed entry is a bare name.
			// WriteScriptFilesConfig keeps only Path.GetFileName of each entry, so the mixed array
			// is written correctly. Subscribers receive that same mixed array.
			string[] inputFileList = GetScriptFiles();
			inputFileList[index] = newName;
			WriteScriptFilesConfig(inputFileList);
			if (this.scriptFilesChangedCallbacks != null)
			{
				this.scriptFilesChangedCallbacks(inputFileList);
			}
		}

		private void DeleteScriptInConfig(int index)
		{
			// The index must match the script's position in lua.config. That holds because
			// LoadScripts adds the combo items in config order.
			System.Collections.Generic.List<string> tempList = new System.Collections.Generic.List<string>(GetScriptFiles());
			tempList.RemoveAt(index);
			string[] inputFileList = tempList.ToArray();
			WriteScriptFilesConfig(inputFileList);
			if (this.scriptFilesChangedCallbacks != null)
			{
				this.scriptFilesChangedCallbacks(inputFileList);
			}
		}

		/// <summary>
		/// Appends the name at the end of lua.config, which makes the new script the last to run in
		/// RunScripts.
		/// </summary>
		private void AddScriptToConfig(string scriptName)
		{
			System.Collections.Generic.List<string> tempList = new System.Collections.Generic.List<string>(GetScriptFiles());
			tempList.Add(scriptName);
			string[] inputFileList = tempList.ToArray();
			WriteScriptFilesConfig(inputFileList);
			if (this.scriptFilesChangedCallbacks != null)
			{
				this.scriptFilesChangedCallbacks(inputFileList);
			}
		}

		/// <summary>
		/// Swaps the entry with the next one, for example [a, b, c] at index 0 becomes [b, a, c].
		/// The caller must keep selectedIndex + 1 within the list. Only the config is rewritten:
		/// open pages, combo items and subscribers are left alone.
		/// </summary>
		public void RotateScriptDown(int selectedIndex)
		{
			string[] files = GetScriptFiles();
			string temp = files[selectedIndex + 1];
			files[selectedIndex + 1] = files[selectedIndex];
			files[selectedIndex] = temp;

			WriteScriptFilesConfig(files);
		}

		/// <summary>
		/// Mirror of RotateScriptDown: it swaps with the previous entry, so selectedIndex must be
		/// at least 1. For example, [a, b, c] at index 2 becomes [a, c, b].
		/// </summary>
		public void RotateScriptUp(int selectedIndex)
		{
			string[] files = GetScriptFiles();
			string temp = files[selectedIndex - 1];
			files[selectedIndex - 1] = files[selectedIndex];
			files[selectedIndex] = temp;

			WriteScriptFilesConfig(files);
		}
		#region I/O

		/// <summary>
		/// Does nothing in macro mode. Otherwise it overwrites lua.config with one bare filename
		/// per line in array order, which is also the order RunScripts executes them in. Exceptions
		/// are logged and not rethrown, so the caller is not told when a write fails.
		/// </summary>
		public void WriteScriptFilesConfig(string[] fileList)
		{
			if (this.ScriptPath == null)
				return;

			string configFilename = this.ScriptPath + Path.DirectorySeparatorChar + "lua.config";
			try
			{
				// StreamWriter creates the file or truncates an existing one before writing.
				TextWriter tW = new StreamWriter(configFilename);
				
				for (int i = 0; i < fileList.Length; i++)
				{
					tW.WriteLine(Path.GetFileName(fileList[i]));
				}

				tW.Close();
			}
			catch (Exception err)
			{
				Logger.WriteToLog("default.log", err.Message + System.Environment.NewLine + err.StackTrace);
			}
		}

		/// <summary>
		/// In macro mode it returns whatever the remapping config's GetDirectory gives for an empty
		/// key; LoadScripts and RunScript use each entry as a key for GetDeserializedObject. In
		/// folder mode each config line is prefixed with the folder, so ScriptPath "scripts" and
		/// the line "main.lua" give "scripts\main.lua" on Windows.
		/// </summary>
		public string[] GetScriptFiles()
		{
			if (this.ScriptPath == null)
			{
				return KeyboardOverdrive.Common.Config.Configuration.RemappingConfigFile.GetDirectory("");
			}

			string configFilename = this.ScriptPath + Path.DirectorySeparatorChar + "lua.config";
			System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
			try
			{
				TextReader tR = new StreamReader(configFilename);
				string item;

				while ((item = tR.ReadLine()) != null)
					items.Add(ScriptPath + Path.DirectorySeparatorChar + item);

				tR.Close();
				return items.ToArray();
			}
			catch (Exception err)
			{
				// A missing or unreadable lua.config is logged and gives an empty list, which
				// LoadScripts shows as no pages and RunScripts treats as success.
				Logger.WriteToLog("default.log", err.Message + System.Environment.NewLine + err.StackTrace);
			}
			return new string[0];
		}
		#endregion
		#region Lua Interpreter and Environment code
		
		/// <summary>
		/// If no error occurred, returns true.
		/// </summary>
		/// <returns></returns>
		private bool RunScripts()
		{
			// Runs every script in order and keeps going after a failure, returning false if any
			// of them failed. The loop runs all but the last file and the last runs after it: for
			// a, b, c the loop runs a and b, then c runs below. An empty list returns true.
			bool errorOccurred = false;

			string[] filenames = GetScriptFiles();

			if (filenames.Length == 0)
				return true;

			int index = 1;
			string nextFilename = filenames[0];

			while (index < filenames.Length)
			{
				if (!RunScript(nextFilename))
					errorOccurred = true;

				nextFilename = filenames[index++];
			}

			if (!RunScript(nextFilename))
				errorOccurred = true;

			return !errorOccurred;
		}

		/// <summary>
		/// If running a file on disk, filename is already the full path. 
		/// Otherwise its a name of macro in memory.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		private bool RunScript(string filename)
		{
			// RunScript itself catches every exception from a script, so one bad file only sets
			// the flag and does not stop the scripts after it.
			try
			{
				Logger.WriteToLog("default.log", "RunScript(), file = " + filename);

				// Folder mode: the name is already a full path from GetScriptFiles.
				if (this.ScriptPath != null)
				{
					lua.DoFile(filename);
				}
				else
				{
					// Macro mode: only remappings whose ToDevice is "Script" are executed; any
					// other entry counts as success without running anything.
					Serialized.InputRemapping mapping = (Serialized.InputRemapping)KeyboardOverdrive.Common.Config.Configuration.RemappingConfigFile.GetDeserializedObject(filename);

					if (mapping.ToDevice.Equals("Script"))
					{
						// Reads the text cached by LoadScripts, so a name that was not loaded
						// throws KeyNotFoundException, which the catch below reports.
						lua.DoString(inMemoryScripts[filename], luaSectionName);
					}
				}

				return true;
			}
			catch (Exception err)
			{
				// Provide descriptive error.
				Output.WriteConsole("----------------------------");
				// Any failure, whether a Lua error, a missing file or a failed deserialization, is
				// printed to the console between two rule lines and returns false.
				Output.WriteConsole(err.Message);
				Output.WriteConsole("----------------------------");
			}

			return false;
		}
		/// <summary>
		/// Prompts the user to save scripts, if necessary.
		/// </summary>
		/// <returns>True if the user cancels.</returns>
		public bool SaveOnExitPrompt()
		{
			// Returns false straight away when no page is flagged. "Yes" saves through MacroSave
			// in both modes. "No" in macro mode throws away the pages. The method returns true
			// only for "Cancel", which tells the caller to stop closing.
			if (!this.HasUnsavedChanges)
				return false;
			
			DialogResult result = MessageBox.Show("Would you like to save the changes to this macro's scripts?",
			                "Save Macro Scripts",
			                MessageBoxButtons.YesNoCancel,
			                MessageBoxIcon.Question,
			                MessageBoxDefaultButton.Button1);


			if (result == DialogResult.Yes)
			{
				this.MacroSave();
			}
			else if (this.ScriptPath == null && result == DialogResult.No)
			{
				this.Editor.DeleteAllPages();
			}

			return result == DialogResult.Cancel;
		}
		#endregion

		#region UI side of scripts

		/// <summary>
		/// Rebuilds the combo items and editor pages from scratch, clearing undo history, for
		/// either mode.
		/// </summary>
		private void LoadScripts()
		{
			string[] filenames = GetScriptFiles();
			int current_selection = 0;

			// Selection 0 and no selection (-1) both fall back to 0, so after a reload the same
			// page or the first page is shown.
			if (toolStripComboBoxScriptSelect.ComboBox.SelectedIndex > 0)
				current_selection = toolStripComboBoxScriptSelect.ComboBox.SelectedIndex;

			// Reset the script list
			toolStripComboBoxScriptSelect.ComboBox.Items.Clear();
			this.Editor.DeleteAllPages();
			this.Editor.ClearHistory();

			if (this.ScriptPath == null)
			{
				// Get the pre-defined overall script
				string overallScript = "";

				// Get the script selected in the current grid/row
				string currentMacroFilename = "";

				// The current cell of the remapping grid decides which macro's script is opened
				// and which row MacroSave will write back to.
				var remappingPage = Panels.ApplicationContentPanel.RemappingPage;
				if (remappingPage != null && remappingPage.GridView != null && remappingPage.GridView.CurrentCell != null)
				{
					currentMacroFilename = remappingPage.CurrentMacroFilename;
					this.RowBeingModified = remappingPage.GridView.Rows[remappingPage.GridView.CurrentCell.RowIndex];
				}
				else
				{
					this.RowBeingModified = null;
				}

				bool scriptContainer = this.EditorMode == EditorModeType.ScriptEditMode || this.EditorMode == EditorModeType.ScriptEditDebugMode;

				// The title is only rewritten when it already has text, which the designer's
				// default title gives it.
				if (this.Text != null && !this.Text.Equals(""))
				{
					this.Text = scriptContainer ? currentMacroFilename + " - Script Editor" : currentMacroFilename + " - Console";
				}

				// Make sure we have a fresh set
				inMemoryScripts.Clear();

				Serialized.InputRemapping remapping;

				// For each one  store the full name, true filename and lines of text from them
				foreach (string scriptname in filenames)
				{
					// Every macro's text is cached, not just the one being edited, because
					// RunScripts runs all of them.
					remapping = (Serialized.InputRemapping)KeyboardOverdrive.Common.Config.Configuration.RemappingConfigFile.GetDeserializedObject(scriptname);

					if (scriptname != null && remapping != null)
					{
						string s;

						// A remapping without a ScriptText entry (the indexer throws) and a null
						// entry both become empty text.
						try
						{
							s = remapping.Properties["ScriptText"];
						}
						catch
						{
							s = "";
						}

						if (s == null)
							s = "";

						// Dictionary.Add throws if the same filename appears twice in the list.
						inMemoryScripts.Add(scriptname, s);

						if (scriptname.Equals(currentMacroFilename))
							overallScript = s;
					}
				}

				// With no current macro, no pages or combo items are created and the editor stays
				// empty.
				if (currentMacroFilename != null && !currentMacroFilename.Equals(""))
				{
					// The OnDisable start marker is taken as the sign that the text is already in
					// sectioned form. Text without it is replaced entirely by the default
					// template, so none of its earlier content is shown.
					if (!overallScript.Contains("--@StartOnDisable"))
						overallScript = GetDefaultScriptText(currentMacroFilename);

					// Break the overall script into sections
					string functionsSection = GetSegment(overallScript, null                 , "--@StartOnDisable");
					string onDisableSection = GetSegment(overallScript, "--@StartOnDisable" , "--@EndOnDisable");
					string onEnableSection  = GetSegment(overallScript, "--@StartOnEnable"  , "--@EndOnEnable");
					string onExecuteSection = GetSegment(overallScript, "--@StartOnExecute" , "--@EndOnExecute");
					string onLoadSection    = GetSegment(overallScript, "--@StartOnLoad"   , "--@EndOnLoad");
					string onUnloadSection  = GetSegment(overallScript, "--@StartOnUnload" , "--@EndOnUnload");

					// Apply each to corresponding page
					AddMacroSection("Functions", functionsSection);
					AddMacroSection("OnDisable", onDisableSection);
					AddMacroSection("OnEnable" , onEnableSection);
					AddMacroSection("OnExecute", onExecuteSection);
					AddMacroSection("OnLoad"   , onLoadSection);
					AddMacroSection("OnUnload" , onUnloadSection);

					// Selecting the saved index fires SelectedIndexChanged, which loads that page
					// into the text box through SetPage.
					if (current_selection >= 0)
						toolStripComboBoxScriptSelect.SelectedIndex = current_selection;

					// Reset all script pages to "unchanged" state.
					MarkAllAsSaved();
				}
			}

			else
			{
				// Otherwise read macro scripts from disk.
				// Note: direct scripting does not work this way
				for (int i = 0; i < filenames.Length; i++)
				{
					// Blank entries are skipped. A listed file that is missing is created empty,
					// so each listed script gets a page and combo item.
					if (filenames[i] != null && !filenames[i].Equals(""))
					{
						FileInfo fileInfo = new FileInfo(filenames[i]);

						// Create file if it doesn't exist
						if (!fileInfo.Exists)
						{
							fileInfo.Create().Close();
						}

						this.toolStripComboBoxScriptSelect.ComboBox.Items.Add(fileInfo.Name);
						this.Editor.AddPage(ReadScriptFile(filenames[i]));
					}
				}

				// Selecting an index needs at least one item, and it loads that page into the text
				// box through SelectedIndexChanged.
				if (filenames.Length > 0)
					this.toolStripComboBoxScriptSelect.ComboBox.SelectedIndex = current_selection;
			}
		}

		/// <summary>
		/// Builds the sectioned template for a new macro. The Functions part before the first
		/// marker is only a newline. The footer table is named after the macro with dots removed,
		/// so "my.macro" gives "mymacro = { OnMacroDisable = OnDisable, ... }". The footer is
		/// placed after the OnUnload end marker, so GetSegment never includes it in a page.
		/// </summary>
		public string GetDefaultScriptText(string macroName)
		{
			string script = "";

			// Create all the function/method, user changed-areas section
			script += "\n--@StartOnDisable\n";
			script += OnDisableDefaultText();
			script += "--@EndOnDisable\n";
			
			script += "\n--@StartOnEnable\n";
			script += OnEnableDefaultText();
			script += "--@EndOnEnable\n";

			script += "\n--@StartOnExecute\n";
			script += OnExecuteDefaultText();
			script += "--@EndOnExecute\n";

			script += "\n--@StartOnLoad\n";
			script += OnLoadDefaultText();
			script += "--@EndOnLoad\n";

			script += "\n--@StartOnUnload\n";
			script += OnUnloadDefaultText();
			script += "--@EndOnUnload\n";

			// Append auto-generated global object section
			script += "\n--@StartFooter\n";
			script += macroName.Replace(".", "") + " = {\n";
			script += "\tOnMacroDisable = OnDisable,\n";
			script += "\tOnMacroEnable = OnEnable,\n";
			script += "\tOnMacroExecute = OnExecute,\n";
			script += "\tOnMacroLoad = OnLoad,\n";
			script += "\tOnMacroUnload = OnUnload,\n";
			script += "}\n";
			script += "--@EndFooter";

			return script;
		}

		/// <summary>
		/// Each template ends with "end\n", so the end marker that follows starts on its own line.
		/// The functions are chunk-level locals, which the footer table later in the same chunk can
		/// still reference.
		/// </summary>
		private string OnDisableDefaultText()
		{
			string template = "";
			template += "-- This function is called whenever this macro is disabled\n";
			template += "-- Either from being manually disabling, or from falling out-of-program.\n";
			template += "local function OnDisable()\n\n";
			template += "end\n";

			return template;
		}

		private string OnEnableDefaultText()
		{
			string template = "";
			template += "-- This function is called whenever this macro is enabled\n";
			template += "-- Either from being manually enabled, or from falling in-to-program.\n";
			template += "local function OnEnable()\n\n";
			template += "end\n";

			return template;
		}

		private string OnExecuteDefaultText()
		{
			string template = "";
			template += "-- This function is called whenever a matching input occurs for this macro\n";
			template += "local function OnExecute()\n\n";
			template += "end\n";

			return template;
		}

		private string OnLoadDefaultText()
		{
			string template = "";
			template += "-- This function is called when this macro is first loaded\n";
			template += "local function OnLoad()\n\n";
			template += "end\n";

			return template;
		}

		private string OnUnloadDefaultText()
		{
			string template = "";
			template += "-- This function is called when this macro is unloaded or deleted\n";
			template += "local function OnUnload()\n\n";
			template += "end\n";

			return template;
		}

		/// <summary>
		/// Given all, this parses out the text between start - end (where start is optional)
		/// </summary>
		/// <param name="all"></param>
		/// <param name="startTag"></param>
		/// <param name="endTag"></param>
		/// <returns></returns>
		private string GetSegment(string all, string startTag, string endTag)
		{
			string newline = "\n";
			int startIndex;
			int length = 0;

			if (startTag == null)
				startIndex = 0;
			else
			{
				length = startTag.Length + newline.Length;
				startIndex = all.IndexOf(startTag) + length;
			}

			int endIndex = all.IndexOf(endTag);

			return all.Substring(startIndex, endIndex - startIndex);
		}

		/// <summary>
		/// Adds the combo item and the page together so that they keep the same index.
		/// </summary>
		private void AddMacroSection(string sectionName, string scriptSegment)
		{
			this.toolStripComboBoxScriptSelect.ComboBox.Items.Add(sectionName);
			this.Editor.AddPage(NewScriptFile(sectionName, scriptSegment));
		}

		/// <summary>
		/// Reads the file line by line. ReadLine strips the line endings, so the page holds bare
		/// lines. If the file cannot be read, the error is logged and an empty page comes back.
		/// </summary>
		private SyntaxRichTextBox.TextPage ReadScriptFile(string path)
		{
			SyntaxRichTextBox.TextPage page = new SyntaxRichTextBox.TextPage();
			page.Clear();

			try
			{
				TextReader tR = new StreamReader(path);

				try
				{
					string text;

					while ((text = tR.ReadLine()) != null)
					{
						page.Add(text);
					}
				}
				finally
				{
					tR.Close();
				}
			}
			catch (Exception err)
			{
				Logger.WriteToLog("default.log", err.Message + System.Environment.NewLine + err.StackTrace);
			}

			return page;
		}

		/// <summary>
		/// Splits on '\n' only, so a trailing newline gives a trailing empty line: "a\nb\n" becomes
		/// "a", "b", "".
		/// </summary>
		private SyntaxRichTextBox.TextPage NewScriptFile(string scriptName, string scriptText)
		{
			SyntaxRichTextBox.TextPage page = new SyntaxRichTextBox.TextPage();
			page.Clear();

			string allText = scriptText;
			string[] lines = allText.Split((char)'\n');

			int index = 0;

			while (index < lines.Length)
			{
				page.Add(lines[index]);
				index++;
			}

			return page;
		}
		#endregion
		#region UI code
		/// <summary>
		/// In both console modes, cut, copy and paste act on the console's command line instead of
		/// the script editor.
		/// </summary>
		private void Cut_Click(object sender, EventArgs e)
		{
			if (this.EditorMode == EditorModeType.ConsoleDebugMode || this.EditorMode == EditorModeType.ConsoleMode)
			{
				this.luaConsole1.CommandLineComponent.Cut();
				return;
			}

			this.richTextEditor.Cut();
		}

		private void Copy_Click(object sender, EventArgs e)
		{
			if (this.EditorMode == EditorModeType.ConsoleDebugMode || this.EditorMode == EditorModeType.ConsoleMode)
			{
				this.luaConsole1.CommandLineComponent.Copy();
				return;
			}

			this.richTextEditor.Copy();
		}

		private void Paste_Click(object sender, EventArgs e)
		{
			if (this.EditorMode == EditorModeType.ConsoleDebugMode || this.EditorMode == EditorModeType.ConsoleMode)
			{
				this.luaConsole1.CommandLineComponent.Paste();
				return;
			}

			this.richTextEditor.Paste();
		}

		/// <summary>
		/// Works only in the two edit modes, and turns off both Undo controls once there is nothing
		/// left to undo.
		/// </summary>
		private void Undo_Click(object sender, EventArgs e)
		{
			if (this.EditorMode == EditorModeType.ScriptEditMode || this.EditorMode == EditorModeType.ScriptEditDebugMode)
			{
				this.richTextEditor.Undo();

				if (!this.richTextEditor.CanUndo)
				{
					this.undoToolStripMenuItem.Enabled =
					        this.toolStripButtonUndo.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Redo has only a menu item, so that is the only control turned off here.
		/// </summary>
		private void Redo_Click(object sender, EventArgs e)
		{
			if (this.EditorMode == EditorModeType.ScriptEditMode || this.EditorMode == EditorModeType.ScriptEditDebugMode)
			{
				this.richTextEditor.Redo();

				if (!this.richTextEditor.CanRedo)
				{
					this.redoToolStripMenuItem.Enabled = false;
				}
			}
		}

		#region Find and Replace

		void Editor_FindKeyPressed(SyntaxRichTextBox control)
		{
			this.FindAndReplace();
		}

		private void FindAndReplace_Click(object sender, EventArgs e)
		{
			FindAndReplace();
		}

		private FindReplaceForm findForm;

		/// <summary>
		/// The same dialog instance is reused; it is owned by this form only while it is shown
		/// modally.
		/// </summary>
		private void FindAndReplace()
		{
			this.AddOwnedForm(this.findForm);
			this.findForm.ShowDialog();
			this.RemoveOwnedForm(this.findForm);
		}

		#endregion

		/// <summary>
		/// Each of these four handlers switches between editor and console while keeping the debug
		/// variant if it was on. The menu items do nothing when the target view is already active.
		/// </summary>
		private void editorToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.EditorMode == EditorModeType.ConsoleDebugMode)
				this.EditorMode = EditorModeType.ScriptEditDebugMode;
			else if (this.EditorMode == EditorModeType.ConsoleMode)
				this.EditorMode = EditorModeType.ScriptEditMode;
		}

		private void consoleToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.EditorMode == EditorModeType.ScriptEditDebugMode)
				this.EditorMode = EditorModeType.ConsoleDebugMode;
			else if (this.EditorMode == EditorModeType.ScriptEditMode)
				this.EditorMode = EditorModeType.ConsoleMode;
		}

		/// <summary>
		/// From console debug mode this keeps debug; from any other mode it lands in plain script
		/// edit mode.
		/// </summary>
		private void toolStripButtonEditorMode_Click(object sender, EventArgs e)
		{
			if (this.EditorMode == EditorModeType.ConsoleDebugMode)
				this.EditorMode = EditorModeType.ScriptEditDebugMode;
			else
				this.EditorMode = EditorModeType.ScriptEditMode;
		}

		private void toolStripButtonConsoleMode_Click(object sender, EventArgs e)
		{
			if (this.EditorMode == EditorModeType.ScriptEditDebugMode)
				this.EditorMode = EditorModeType.ConsoleDebugMode;
			else
				this.EditorMode = EditorModeType.ConsoleMode;

		}

		/// <summary>
		/// Toggles the debug variant of the current view; the EditorMode setter then shows or
		/// collapses the side panel of property frames.
		/// </summary>
		private void enabledToolStripMenuItem_Click(object sender, EventArgs e)
		{
			bool newValue = !enabledToolStripMenuItem.Checked;
			enabledToolStripMenuItem.Checked = newValue;

			if (newValue)
			{
				if (this.EditorMode == EditorModeType.ScriptEditMode)
					this.EditorMode = EditorModeType.ScriptEditDebugMode;
				else if (this.EditorMode == EditorModeType.ConsoleMode)
					this.EditorMode = EditorModeType.ConsoleDebugMode;
			}

			else
			{
				if (this.EditorMode == EditorModeType.ScriptEditDebugMode)
					this.EditorMode = EditorModeType.ScriptEditMode;
				else if (this.EditorMode == EditorModeType.ConsoleDebugMode)
					this.EditorMode = EditorModeType.ConsoleMode;
			}
		}

		private void localVariablesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.propertiesFrameLocals.Visible = !this.propertiesFrameLocals.Visible;
			this.localVariablesToolStripMenuItem.Checked = this.propertiesFrameLocals.Visible;
		}

		private void globalVariablesToolStripMenuItem_Click(object sender, EventArgs e)
		{

		}

		private void timersToolStripMenuItem_Click(object sender, EventArgs e)
		{

		}

		private void eventLogToolStripMenuItem_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// The Functions page (index 0) has no template. Pages 1 to 5 get the template matching
		/// their event, and any higher index leaves the replacement empty. The button is only made
		/// visible in macro mode.
		/// </summary>
		private void toolStripButtonResetScript_Click(object sender, EventArgs e)
		{
			int index = this.toolStripComboBoxScriptSelect.SelectedIndex;

			// The functions section has no default text
			if (index >= 1)
			{
				string replacementText = "";
				switch (index)
				{
					case 1://OnDisable
						replacementText = OnDisableDefaultText();
						break;
					case 2://OnEnable
						replacementText = OnEnableDefaultText();
						break;
					case 3://OnExecute
						replacementText = OnExecuteDefaultText();
						break;
					case 4://OnLoad
						replacementText = OnLoadDefaultText();
						break;
					case 5://OnUnload
						replacementText = OnUnloadDefaultText();
						break;
				}

				richTextEditor.ReplaceText(replacementText);
			}
		}

		/// <summary>
		/// In macro mode the New menu item has become "Reset Event", so it resets the current
		/// section. In folder mode it asks for a name for a new script.
		/// </summary>
		private void newToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.ScriptPath == null)
			{
				// Newly opened macro script area (no need to prompt)
				toolStripButtonResetScript_Click(sender, e);
				return;
			}

			NameInputForm nameForm = new NameInputForm();
			DialogResult result = nameForm.ShowDialog(this);

			if (result == DialogResult.OK)
			{
				CreateNewScript(nameForm.NameText);
			}
		}

		/// <summary>
		/// Uses whatever name is typed into the combo box; TextChanged enables this button only for
		/// text that is not empty and not an existing item.
		/// </summary>
		private void toolStripButtonCreateScript_Click(object sender, EventArgs e)
		{
			CreateNewScript(toolStripComboBoxScriptSelect.Text);
		}

		/// <summary>
		/// ".lua" is appended unless already present, checked case-insensitively. If a combo item
		/// matches ignoring case, that script is selected instead of creating one, so "Main" finds
		/// an existing "main.lua".
		/// </summary>
		private void CreateNewScript(string scriptName)
		{
			if (!scriptName.EndsWith(".lua", true, null))
				scriptName += ".lua";

			int count = 0;

			// Does it already exist, then just select that one.
			if (this.toolStripComboBoxScriptSelect.ComboBox.Items != null)
				count = this.toolStripComboBoxScriptSelect.ComboBox.Items.Count;

			for (int index = 0; index < count; index++)
			{
				string temp = (string)this.toolStripComboBoxScriptSelect.Items[index];

				if (temp.ToLower().Equals(scriptName.ToLower()))
				{
					this.richTextEditor.Enabled = true;
					this.richTextEditor.Focus();
					this.toolStripComboBoxScriptSelect.SelectedIndex = index;
					return;
				}
			}

			string newFilename = this.ScriptPath + Path.DirectorySeparatorChar + scriptName;

			// Create the file...
			try
			{
				// File.Create truncates a file of the same name that is on disk but not listed.
				// Any failure, such as invalid characters or access denied, shows the same
				// message.
				var fs = File.Create(newFilename);
				fs.Close();
			}
			catch
			{
				// Bad filename.
				MessageBox.Show(this, "The filename you specified, is invalid. Try removing special characters.", "Create New Script", MessageBoxButtons.OK);
				return;
			}

			SyntaxRichTextBox.TextPage newPage = ReadScriptFile(newFilename);

			// The page is added before the combo item, so when the last item is selected below,
			// SetPage finds a page at that index.
			this.Editor.AddPage(newPage);
			this.toolStripComboBoxScriptSelect.Items.Add(scriptName);

			AddScriptToConfig(scriptName);
	
			this.richTextEditor.Enabled = true;
			this.richTextEditor.Focus();

			count = 0;

			if (this.toolStripComboBoxScriptSelect.ComboBox.Items != null)
				count = this.toolStripComboBoxScriptSelect.ComboBox.Items.Count;

			// Try to select the one we just created
			if (count > 0)
				this.toolStripComboBoxScriptSelect.SelectedIndex = count - 1;
		}

		/// <summary>
		/// Copies the text box into the current page first, because the page store only holds edits
		/// made up to the last page switch. Only folder mode writes the file, by deleting and
		/// rewriting the file named by the combo text, and clears the page's flag. In macro mode
		/// this button is hidden.
		/// </summary>
		private void Save_Click(object sender, EventArgs e)
		{
			int index = this.toolStripComboBoxScriptSelect.SelectedIndex;
			if (index >= 0)
			{
				string scriptName = this.toolStripComboBoxScriptSelect.Text;
				this.Editor.WriteTextToPage(index, this.richTextEditor.Text);

				if (this.ScriptPath != null)
				{
					string path = this.ScriptPath + Path.DirectorySeparatorChar + scriptName;
					File.Delete(path);
					this.Editor.SavePage(index, path);
					MarkAsChanged(index, false);
				}
			}
		}

		/// <summary>
		/// Hands the row to the remapping page to save, then restarts the environment so the saved
		/// scripts run. The pages are marked saved before the restart, which checks for unsaved
		/// changes.
		/// </summary>
		private void MacroSave()
		{
			Panels.ApplicationContentPanel.RemappingPage.SaveRow(this.RowBeingModified);

			this.MarkAllAsSaved();

			this.Cursor = Cursors.WaitCursor;
			this.StartEnvironment();
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Rebuilds one marked script from the six pages in their fixed order. Page 0 is padded to
		/// end in a blank line by up to two newlines ("x" becomes "x\n\n"). Each later page gets
		/// one newline unless the text already ends in "\n\n", so "end" becomes "end\n" and every
		/// end marker starts on its own line. The footer matches GetDefaultScriptText.
		/// </summary>
		public string GetScriptText(string macroName)
		{
			string scriptText = this.Editor.GetPage(0);

			if (!scriptText.EndsWith("\n\n"))
				scriptText += "\n";

			if (!scriptText.EndsWith("\n\n"))
				scriptText += "\n";

			// Add OnDisable section
			scriptText += "--@StartOnDisable\n";
			scriptText += this.Editor.GetPage(1);
			if (!scriptText.EndsWith("\n\n"))
				scriptText += "\n";
			scriptText += "--@EndOnDisable\n";

			// Add OnEnable section
			scriptText += "\n--@StartOnEnable\n";
			scriptText += this.Editor.GetPage(2);
			if (!scriptText.EndsWith("\n\n"))
				scriptText += "\n";
			scriptText += "--@EndOnEnable\n";

			// Add OnExecute section
			scriptText += "\n--@StartOnExecute\n";
			scriptText += this.Editor.GetPage(3);
			if (!scriptText.EndsWith("\n\n"))
				scriptText += "\n";
			scriptText += "--@EndOnExecute\n";

			// Add OnLoad section
			scriptText += "\n--@StartOnLoad\n";
			scriptText += this.Editor.GetPage(4);
			if (!scriptText.EndsWith("\n\n"))
				scriptText += "\n";
			scriptText += "--@EndOnLoad\n";

			// Add OnUnload section
			scriptText += "\n--@StartOnUnload\n";
			scriptText += this.Editor.GetPage(5);
			if (!scriptText.EndsWith("\n\n"))
				scriptText += "\n";
			scriptText += "--@EndOnUnload\n";


			// Add footer section
			scriptText += "\n--@StartFooter\n";
			scriptText += macroName.Replace(".", "") + " = {\n";
			scriptText += "\tOnMacroDisable = OnDisable,\n";
			scriptText += "\tOnMacroEnable = OnEnable,\n";
			scriptText += "\tOnMacroExecute = OnExecute,\n";
			scriptText += "\tOnMacroLoad = OnLoad,\n";
			scriptText += "\tOnMacroUnload = OnUnload,\n";
			scriptText += "}\n";
			scriptText += "--@EndFooter";

			return scriptText;
		}

		private void SaveAll_Click(object sender, EventArgs e)
		{
			SaveAll();
		}

		/// <summary>
		/// Writes the text box into the current page first. Folder mode then saves each changed
		/// file. Macro mode saves the grid row and restarts the environment through MacroSave.
		/// Finally every flag is cleared.
		/// </summary>
		public void SaveAll()
		{
			this.Editor.WriteTextToPage(this.Editor.CurrentPage, this.richTextEditor.Text);

			
			if (this.ScriptPath != null)
			{
				SaveAll_Internal();
			}
			else
			{
				// Direct macros need to be deserialized and saved through macro system, not just scripts.
				MacroSave();
			}

			this.MarkAllAsSaved();
		}

		/// <summary>
		/// Only used when editing scripts directly.
		/// </summary>
		public void SaveAll_Internal()
		{
			for (int index = 0; index < this.Editor.PageCount; index++)
			{
				if (this.Editor.PageHasChanges[index])
				{
					string scriptName = (string)this.toolStripComboBoxScriptSelect.Items[index];
					string path = this.ScriptPath + Path.DirectorySeparatorChar + scriptName;
					File.Delete(path);
					this.Editor.SavePage(index, path);
				}
			}


		}

		/// <summary>
		/// Flushes the text box into the current page so that checks for unsaved changes made
		/// during or after closing see the latest edits.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			this.Editor.WriteTextToPage(this.Editor.CurrentPage, this.richTextEditor.Text);
			base.OnClosing(e);
		}

		/// <summary>
		/// Folder mode only, after confirmation. It deletes the file, the page, the combo item and
		/// the config entry, all at the same index.
		/// </summary>
		private void Delete_Click(object sender, EventArgs e)
		{
			if (this.ScriptPath == null)
				return;

			int index = this.toolStripComboBoxScriptSelect.SelectedIndex;
			string scriptName = this.toolStripComboBoxScriptSelect.Text;

			// No item exists to remove
			if (index < 0)
				return;

			// Confirm ok before deleting
			if (MessageBox.Show(this, "Are you sure you want to remove the script file \"" + scriptName + "\"?", "Confirm Deletion" , MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;

			string path = this.ScriptPath + Path.DirectorySeparatorChar + scriptName;
			File.Delete(path);

			this.Editor.DeletePage(index);

			this.toolStripComboBoxScriptSelect.ComboBox.Items.RemoveAt(index);

			// Remove from config file (if applicable)
			if (this.ScriptPath != null)
				DeleteScriptInConfig(index);

			// After deletion the previous script is selected, or index 0 stays selected: deleting
			// index 2 of 4 selects 1, and deleting index 0 selects the new first script.
			if (this.richTextEditor.PageCount == 0)
			{
				// Removed the last item. Clear the lua editor.
				this.toolStripComboBoxScriptSelect.Text = "";
			}
			else
			{
				// Select another loaded script
				if (index > 0)
					index--;

				this.toolStripComboBoxScriptSelect.SelectedIndex = index;
				this.Editor.LoadPage(this.Editor.CurrentPage);
			}
		}

		/// <summary>
		/// In folder mode only Start is visible while stopped, and Stop and Restart are visible
		/// while running. Macro mode hides all three, because saving restarts the environment.
		/// </summary>
		private void LuaNetStudio_LuaInstanceChanged(LuaNetStudio sender, Lua newInstance)
		{
			if (this.ScriptPath != null)
			{
				this.toolStripButtonStartEnvironment.Visible = !this.IsLuaRunning;
				this.toolStripButtonRestart.Visible = this.toolStripButtonStopEnvironment.Visible = this.IsLuaRunning;
			}
			else
			{
				this.toolStripButtonStartEnvironment.Visible = false;
				this.toolStripButtonStopEnvironment.Visible = false;
				this.toolStripButtonRestart.Visible = false;
			}
		}

		private void StartEnvironment_Click(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			this.StartEnvironment();
			this.Cursor = Cursors.Default;
		}

		private void StopEnvironment_Click(object sender, EventArgs e)
		{
			this.StopEnvironment();
		}

		/// <summary>
		/// The true overload sets the wait cursor itself; the Start handler sets the cursor around
		/// the plain overload instead.
		/// </summary>
		private void Restart_Click(object sender, EventArgs e)
		{
			this.StartEnvironment(true);
		}

		/// <summary>
		/// This should be the version called from internal studio code, not exposed in APIs.
		/// </summary>
		public void StartEnvironment()
		{
			this.StartEnvironment(false);
		}
		/// <summary>
		/// Start evaluating the scripts.
		/// </summary>
		public void StartEnvironment(bool setCursor)
		{
			if (this.Editor.HasPageChanges)
			{
				if (MessageBox.Show("Script changes need to saved before restarting the environment. Do you want to " +
				                "save changes and reload the environment?", "Reload Environment", MessageBoxButtons.YesNo,
				                MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					this.SaveAll();
				}
				else
					return;
			}

			if (setCursor)
				this.Cursor = Cursors.WaitCursor;

			// The old instance is closed and disposed before the new one is created, so only one
			// instance per studio is alive at a time.
			if (this.lua != null)
			{
				this.lua.Close();
				this.lua.Dispose();
			}

			this.lua = new Lua();

			this.Output.SetEnvironment(this.lua);
			this.InTextUpdate = false;

			// Notify change.
			this.luaChangedCallbacks(this, this.lua);

			// Loads all scripts (evaluates source code, registers public methods)
			this.LoadScripts();

			// Run scripts
			if (!this.RunScripts())
			{
				this.EditorMode = EditorModeType.ConsoleMode;
			}

			if (setCursor)
				this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Halts the lua interpreter and related script, and releases resources.
		/// </summary>
		public void StopEnvironment()
		{
			if (this.lua == null)
				return;

			this.lua.Close();
			this.lua.Dispose();
			this.lua = null;
			this.Output.SetEnvironment(null);
			this.InTextUpdate = false;

			// Notify changes
			this.luaChangedCallbacks(this, null);
		}
		/// <summary>
		/// Folder mode only. The dialog is filled with the name minus ".lua". The name is compared
		/// again after the suffix is added: the old name "main.lua" and the input "main" give
		/// "main.lua", so nothing happens. If File.Move fails, the error is shown and nothing else
		/// changes. The page keeps its index, so only the combo item and the config entry are
		/// renamed.
		/// </summary>
		private void Rename_Click(object sender, EventArgs e)
		{
			if (this.ScriptPath == null)
				return;

			NameInputForm nameForm;
			string oldName = this.toolStripComboBoxScriptSelect.Text;

			if (oldName.EndsWith(".lua", true, null))
				nameForm = new NameInputForm(oldName.Substring(0, oldName.Length - 4));
			else
				nameForm = new NameInputForm(oldName);

			DialogResult result = nameForm.ShowDialog(this);

			if (result == DialogResult.OK && !nameForm.NameText.Equals(oldName))
			{
				// Rename file
				string newName = nameForm.NameText;
				int index = this.toolStripComboBoxScriptSelect.SelectedIndex;

				if (!newName.EndsWith(".lua", true, null))
					newName += ".lua";
				if (newName.Equals(oldName))
					return;

				try
				{
					File.Move(this.ScriptPath + Path.DirectorySeparatorChar + oldName, this.ScriptPath + Path.DirectorySeparatorChar + newName);
				}
				catch (Exception err)
				{
					MessageBox.Show(this, err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				this.toolStripComboBoxScriptSelect.Items[index] = newName;
				RenameScriptInConfig(index, newName);
			}
		}
		/// <summary>
		/// Run any code directly, useful for importing many scripts at once with dostring and custom loaders.
		/// </summary>
		/// <param name="scriptText"></param>
		public void ScriptExecute(string scriptText)
		{
			try
			{
				this.lua.DoString(scriptText);
			}
			catch (LuaException le)
			{
				this.luaConsole1.WriteConsole("----------------------------");
				this.luaConsole1.WriteConsole(le.GetBaseException().Message);
				this.luaConsole1.WriteConsole("----------------------------");
			}
			catch (Exception err)
			{
				this.luaConsole1.WriteConsole("----------------------------");
				this.luaConsole1.WriteConsole(err.Message);
				this.luaConsole1.WriteConsole("----------------------------");
			}
		}
		#endregion
		#region Debug-related user interface code

		public bool EditorContainsChanges { get { return this.isSomeFileChanged; } }

		/// <summary>
		/// Page index where a stepping pass over the scripts started, set by InitNextScript and
		/// reset to -1 by ResetNextScript.
		/// </summary>
		public int StartingPage
		{
			get;
			private set;
		}

		/// <summary>
		/// Indicates if the current editor page is the first lua script that will be executed
		/// </summary>
		public bool IsFirstScript
		{
			get
			{
				return toolStripComboBoxScriptSelect.ComboBox.SelectedIndex == StartingPage;
			}
		}
		/// <summary>
		/// Indicates if the current editor page is the last lua script that will be tested.
		/// </summary>
		public bool IsLastScript
		{
			get
			{
				if (StartingPage == 0)
				{
					if (toolStripComboBoxScriptSelect.ComboBox.SelectedIndex == this.Editor.PageHasChanges.Count - 1)
						return true;
					return false;
				}

				return toolStripComboBoxScriptSelect.ComboBox.SelectedIndex == StartingPage - 1;
			}
		}

		public void InitNextScript()
		{
			StartingPage = toolStripComboBoxScriptSelect.ComboBox.SelectedIndex;
		}

		public void ResetNextScript()
		{
			StartingPage = -1;
		}
		
		/// <summary>
		/// Advances the selection and wraps to 0 past the last page, using the length of
		/// PageHasChanges as the page count.
		/// </summary>
		public void ChangeToNextScript()
		{
			int value = toolStripComboBoxScriptSelect.ComboBox.SelectedIndex + 1;

			if (value >= this.Editor.PageHasChanges.Count)
				value = 0;

			toolStripComboBoxScriptSelect.ComboBox.SelectedIndex = value;
		}

		/// <summary>
		/// New and Reset are enabled only in macro mode on pages 1 and up, because the Functions
		/// page has no template.
		/// </summary>
		private void toolStripComboBoxScriptSelect_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.newToolStripMenuItem.Enabled = this.toolStripButtonResetScript.Enabled = this.ScriptPath == null && this.toolStripComboBoxScriptSelect.SelectedIndex > 0;
			SetPage(toolStripComboBoxScriptSelect.SelectedIndex);
		}

		public void ReloadPage()
		{
			SetPage(toolStripComboBoxScriptSelect.SelectedIndex);
		}

		/// <summary>
		/// Same trick as the SelectedScriptIndex setter: reselecting the current index would not
		/// fire the change event, so the page is reloaded directly.
		/// </summary>
		public void SetStartingPage()
		{
			if (this.StartingPage == this.toolStripComboBoxScriptSelect.ComboBox.SelectedIndex)
				SetPage(StartingPage);
			else
			this.toolStripComboBoxScriptSelect.ComboBox.SelectedIndex = StartingPage;
		}


		/// <summary>
		/// Raised by SetPage with the combo item's text once a page has been loaded into the text
		/// box.
		/// </summary>
		private TextHandler pageLoaded = null;

		public event TextHandler PageLoaded
		{
			add
			{
				this.pageLoaded += value;
			}
			remove
			{
				this.pageLoaded -= value;
			}
		}

		/// <summary>
		/// Writes the text box back to the previously shown page, loads the new one with
		/// InTextUpdate set so it is not flagged as changed, and then refreshes the button states
		/// from that page's flag. A negative index loads nothing but still sets the previous index
		/// to -1, so the next call does not write the box text anywhere.
		/// </summary>
		public void SetPage(int index)
		{

			if (index >= 0)
			{
				this.InTextUpdate = true;
				this.Editor.WriteTextToPage(_previousSelectedIndex, richTextEditor.Text);
				this.Editor.LoadPage(index);
				string pageName = (string)this.toolStripComboBoxScriptSelect.ComboBox.Items[index];

				if (pageLoaded != null)
				{
					pageLoaded(this, new TextArgs(pageName));
				}

				this.toolStripButtonRename.Enabled = this.toolStripButtonDelete.Enabled = this.deleteToolStripMenuItem.Enabled = this.renameToolStripMenuItem.Enabled = true;
				this.toolStripButtonSave.Enabled = this.Editor.PageHasChanges[index];
				this.toolStripButtonSaveAll.Enabled = this.Editor.HasPageChanges;
				this.InTextUpdate = false;
				richTextEditor.Focus();
			}

			_previousSelectedIndex = index;
		}

		/// <summary>
		/// Text that matches no item, which only happens in folder mode's editable combo, disables
		/// and clears the editor. Because the selection index is negative, clearing the text does
		/// not flag any page. Create is enabled only if the typed text is not empty.
		/// </summary>
		private void toolStripComboBoxScriptSelect_TextChanged(object sender, EventArgs e)
		{
			int index = this.toolStripComboBoxScriptSelect.ComboBox.SelectedIndex;

			// New item not found in this list
			if (index < 0)
			{
				this.richTextEditor.Enabled = false;
				this.richTextEditor.Text = "";
				this.toolStripButtonCreateScript.Enabled = !this.toolStripComboBoxScriptSelect.ComboBox.Text.Equals("");
				this.toolStripButtonDelete.Enabled = this.toolStripButtonRename.Enabled = false;
				this.renameToolStripMenuItem.Enabled = this.deleteToolStripMenuItem.Enabled = false;
				return;
			}

			this.richTextEditor.Enabled = true;
			this.toolStripButtonCreateScript.Enabled = false;
			this.toolStripButtonRename.Enabled = this.toolStripButtonDelete.Enabled = true;
			this.renameToolStripMenuItem.Enabled = this.deleteToolStripMenuItem.Enabled = true;
		}

		/// <summary>
		/// In folder mode, Enter with non-empty text creates the script, or selects it if it
		/// exists, and swallows the key press.
		/// </summary>
		private void toolStripComboBoxScriptSelect_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only for direct-coding of scripts
			if (this.ScriptPath == null)
				return;

			if (e.KeyChar == Convert.ToChar(13) && !this.toolStripComboBoxScriptSelect.Text.Equals(""))
			{
				this.CreateNewScript(this.toolStripComboBoxScriptSelect.Text);
				e.Handled = true;
			}
		}

		void luaConsole1_ErrorClick(string filename, int line)
		{
			--line;
			this.EditorMode = EditorModeType.ScriptEditMode;

			int index = this.toolStripComboBoxScriptSelect.FindString(filename);

			if (index < 0)
				return;

			this.toolStripComboBoxScriptSelect.SelectedIndex = index;

			if (line < this.richTextEditor.Lines.Length)
			{
				int firstChar = this.richTextEditor.GetFirstCharIndexFromLine(line);
				this.richTextEditor.Select(firstChar, 0);
				this.richTextEditor.ScrollPosition = new Point(0, this.richTextEditor.GetCenterScrollBarPositionForLine(line));
			}
		}

		/// <summary>
		/// Prevent paste commands into editor unless in a state that can accept pasted text.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void richTextEditor_KeyPress(object sender, KeyPressEventArgs e)
		{
			DataFormats.Format format = DataFormats.GetFormat(DataFormats.UnicodeText);
			this.pasteToolStripMenuItem.Enabled = this.toolStripButtonPaste.Enabled = this.richTextEditor.CanPaste(format);
			this.undoToolStripMenuItem.Enabled = this.toolStripButtonUndo.Enabled = this.richTextEditor.CanUndo;
			this.redoToolStripMenuItem.Enabled = this.richTextEditor.CanRedo;

		}

		/// <summary>
		/// Flags the selected page as changed unless SetPage is loading it. Undo and redo stay
		/// disabled outside the edit modes.
		/// </summary>
		private void richTextEditor_TextChanged(object sender, EventArgs e)
		{
			int index = this.toolStripComboBoxScriptSelect.ComboBox.SelectedIndex;
			if (index >= 0 && !this.InTextUpdate)
				this.MarkAsChanged(index, true);

			bool isEditor = this.EditorMode == EditorModeType.ScriptEditMode || this.EditorMode == EditorModeType.ScriptEditDebugMode;
			this.undoToolStripMenuItem.Enabled = this.toolStripButtonUndo.Enabled = isEditor && this.richTextEditor.CanUndo;
			this.redoToolStripMenuItem.Enabled = isEditor && this.richTextEditor.CanRedo;
		}

		private void richTextEditor_SelectionChanged(object sender, EventArgs e)
		{
			bool copyCutEnable = richTextEditor.SelectionLength > 0;
			this.copyToolStripMenuItem.Enabled = this.cutToolStripMenuItem.Enabled = this.toolStripButtonCut.Enabled = this.toolStripButtonCopy.Enabled = copyCutEnable;
		}

		/// <summary>
		/// An index outside the page list is ignored instead of throwing.
		/// </summary>
		private void MarkAsChanged(int index, bool value)
		{
			if (index >= 0 && index < this.Editor.PageHasChanges.Count)
			{
				this.Editor.PageHasChanges[index] = value;
				this.toolStripButtonSave.Enabled = this.Editor.PageHasChanges[index];
				this.toolStripButtonSaveAll.Enabled = this.Editor.HasPageChanges;
			}
		}

		/// <summary>
		/// Clears every page flag and disables the two Save toolbar buttons; the menu items are
		/// left as they are.
		/// </summary>
		public void MarkAllAsSaved()
		{
			for (int index = 0; index < this.Editor.PageHasChanges.Count; index++)
			{
				this.Editor.PageHasChanges[index] = false;
			}

			this.toolStripButtonSave.Enabled = false;
			this.toolStripButtonSaveAll.Enabled = false;
		}

		/// <summary>
		/// Gets a Boolean value stating if any scripts have unsaved changes.
		/// </summary>
		public bool HasUnsavedChanges
		{
			// Unlike IsUnSaved, this checks every flag without stopping early; the result is the
			// same.
			get
			{
				bool result = false;

				for (int index = 0; index < this.Editor.PageHasChanges.Count; index++)
				{
					if (this.Editor.PageHasChanges[index])
						result = true;
				}

				return result;
			}
		}

		#endregion


		private void apiQuickReferenceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ApplicationForm.Singleton.Help.SelectSubject("http://help.mellalia.example/ScriptLibrary.ashx");
		}


		/// <summary>
		/// Called to handle any unhandled exceptions from a Lua environment.
		/// If the exception was called in an associated environment, it will be displayed there.
		/// </summary>
		/// <param name="ex"></param>
		public static void LuaExceptionHandler(LuaException ex)
		{
			if (ex.Interpreter != null)
			{
				// The exception was registered to be associated with a particular environment, 
				// so we can find and display it there.
				var env = Classes.LuaEnvironment.FindEnvironment(ex.Interpreter);
				env.StudioForm.Output.WriteConsole(ex.Message);
			}
			else
			{
				// Otherwise, we simply log it and forget about it, to avoid destabilizing the host application.
				Logger.WriteToLog("default.log", "Unhandled LuaException: " + ex.Source +
				                    ", " + ex.Message + System.Environment.NewLine + ex.StackTrace);
			}
		}

		#region Windows Form Designer generated code

		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButtonCut;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private SyntaxRichTextBox richTextEditor;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private PropertiesFrame propertiesFrameGlobals;
		private PropertiesFrame propertiesFrameLocals;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripButton toolStripButtonCopy;
		private System.Windows.Forms.ToolStripButton toolStripButtonPaste;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparatorScripts;
		private System.Windows.Forms.ToolStripButton toolStripButtonSave;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton toolStripButtonEditorMode;
		private System.Windows.Forms.ToolStripButton toolStripButtonConsoleMode;
		private System.Windows.Forms.ToolStripButton toolStripButtonCreateScript;
		private System.Windows.Forms.ToolStripButton toolStripButtonUndo;
		private System.Windows.Forms.ToolStripButton toolStripButtonRestart;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem apiQuickReferenceToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem consoleToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editorToolStripMenuItem;
		private Controls.LuaConsole luaConsole1;
		private System.Windows.Forms.ToolStripMenuItem scriptToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem reloadToolStripMenuItem1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private System.Windows.Forms.ToolStripButton toolStripButtonSaveAll;
		private System.Windows.Forms.ToolStripLabel toolStripLabelScript;
		private System.Windows.Forms.ToolStripComboBox toolStripComboBoxScriptSelect;
		private PropertiesFrame propertiesFrameEventLog;
		private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveAllToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem debugModePanelsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem eventLogToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem timersToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem localVariablesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem globalVariablesToolStripMenuItem;
		private PropertiesFrame propertiesFrameTimers;
		private System.Windows.Forms.ToolStripMenuItem enabledToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem refreshMonitorPanelToolStripMenuItem;
		private System.Windows.Forms.ToolStripButton toolStripButtonFindAndReplace;
		private System.Windows.Forms.ToolStripButton toolStripButtonRename;
		private System.Windows.Forms.ToolStripMenuItem renameToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripButton toolStripButtonStopEnvironment;
		private System.Windows.Forms.ToolStripButton toolStripButtonStartEnvironment;
		private System.Windows.Forms.ToolStripButton toolStripButtonResetScript;

		/// <summary>
		/// Designer layout. The editor starts disabled until a script is selected, the combo's
		/// placeholder item is removed by LoadScripts, and the console and editor share the left
		/// panel of the split container, where EditorMode shows one of them.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LuaNetStudio));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.renameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.consoleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.debugModePanelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.enabledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
			this.globalVariablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.localVariablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.timersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.eventLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.refreshMonitorPanelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.reloadToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.apiQuickReferenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripButtonEditorMode = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonConsoleMode = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripLabelScript = new System.Windows.Forms.ToolStripLabel();
			this.toolStripComboBoxScriptSelect = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripButtonCreateScript = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonSaveAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonRename = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonResetScript = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparatorScripts = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonCut = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonCopy = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonPaste = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonUndo = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonFindAndReplace = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonStartEnvironment = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonStopEnvironment = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonRestart = new System.Windows.Forms.ToolStripButton();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.luaConsole1 = new Controls.LuaConsole();
			this.richTextEditor = new SyntaxRichTextBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.propertiesFrameGlobals = new PropertiesFrame();
			this.propertiesFrameLocals = new PropertiesFrame();
			this.propertiesFrameTimers = new PropertiesFrame();
			this.propertiesFrameEventLog = new PropertiesFrame();
			this.menuStrip1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.fileToolStripMenuItem,
				this.editToolStripMenuItem,
				this.viewToolStripMenuItem,
				this.scriptToolStripMenuItem,
				this.helpToolStripMenuItem});
			this.menuStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Padding = new System.Windows.Forms.Padding(0);
			this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.menuStrip1.Size = new System.Drawing.Size(720, 24);
			this.menuStrip1.TabIndex = 1;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.newToolStripMenuItem,
				this.toolStripSeparator5,
				this.renameToolStripMenuItem,
				this.deleteToolStripMenuItem,
				this.toolStripSeparator6,
				this.saveToolStripMenuItem,
				this.saveAllToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 24);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// newToolStripMenuItem
			// 
			this.newToolStripMenuItem.Image = Properties.Resources.NewDocument;
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			this.newToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.newToolStripMenuItem.Text = "New";
			this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(154, 6);
			// 
			// renameToolStripMenuItem
			// 
			this.renameToolStripMenuItem.Enabled = false;
			this.renameToolStripMenuItem.Image = Properties.Resources.Rename;
			this.renameToolStripMenuItem.Name = "renameToolStripMenuItem";
			this.renameToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.renameToolStripMenuItem.Text = "Rename";
			this.renameToolStripMenuItem.Click += new System.EventHandler(this.Rename_Click);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Enabled = false;
			this.deleteToolStripMenuItem.Image = Properties.Resources.Delete;
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.deleteToolStripMenuItem.Text = "Delete";
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.Delete_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(154, 6);
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.Enabled = false;
			this.saveToolStripMenuItem.Image = Properties.Resources.Save;
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.saveToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.saveToolStripMenuItem.Text = "Save";
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.Save_Click);
			// 
			// saveAllToolStripMenuItem
			// 
			this.saveAllToolStripMenuItem.Enabled = false;
			this.saveAllToolStripMenuItem.Image = Properties.Resources.SaveAll;
			this.saveAllToolStripMenuItem.Name = "saveAllToolStripMenuItem";
			this.saveAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
			this.saveAllToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.saveAllToolStripMenuItem.Text = "Save All";
			this.saveAllToolStripMenuItem.Click += new System.EventHandler(this.SaveAll_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.undoToolStripMenuItem,
				this.redoToolStripMenuItem,
				this.toolStripSeparator1,
				this.cutToolStripMenuItem,
				this.copyToolStripMenuItem,
				this.pasteToolStripMenuItem});
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 24);
			this.editToolStripMenuItem.Text = "Edit";
			// 
			// undoToolStripMenuItem
			// 
			this.undoToolStripMenuItem.Image = Properties.Resources.Edit_Undo;
			this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
			this.undoToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl-Z";
			this.undoToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.undoToolStripMenuItem.Text = "Undo";
			this.undoToolStripMenuItem.Click += new System.EventHandler(this.Undo_Click);
			// 
			// redoToolStripMenuItem
			// 
			this.redoToolStripMenuItem.Image = Properties.Resources.Edit_Redo;
			this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
			this.redoToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl-Y";
			this.redoToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.redoToolStripMenuItem.Text = "Redo";
			this.redoToolStripMenuItem.Click += new System.EventHandler(this.Redo_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(138, 6);
			// 
			// cutToolStripMenuItem
			// 
			this.cutToolStripMenuItem.Image = Properties.Resources.Cut;
			this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			this.cutToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl-X";
			this.cutToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.cutToolStripMenuItem.Text = "Cut";
			this.cutToolStripMenuItem.Click += new System.EventHandler(this.Cut_Click);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Image = Properties.Resources.Copy;
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl-C";
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.copyToolStripMenuItem.Text = "Copy";
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.Copy_Click);
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Image = Properties.Resources.Paste;
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl-V";
			this.pasteToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.pasteToolStripMenuItem.Text = "Paste";
			this.pasteToolStripMenuItem.Click += new System.EventHandler(this.Paste_Click);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.consoleToolStripMenuItem,
				this.editorToolStripMenuItem,
				this.toolStripSeparator3,
				this.debugModePanelsToolStripMenuItem});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 24);
			this.viewToolStripMenuItem.Text = "View";
			// 
			// consoleToolStripMenuItem
			// 
			this.consoleToolStripMenuItem.Name = "consoleToolStripMenuItem";
			this.consoleToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
			this.consoleToolStripMenuItem.Text = "Console";
			this.consoleToolStripMenuItem.Click += new System.EventHandler(this.consoleToolStripMenuItem_Click);
			// 
			// editorToolStripMenuItem
			// 
			this.editorToolStripMenuItem.Name = "editorToolStripMenuItem";
			this.editorToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
			this.editorToolStripMenuItem.Text = "Editor";
			this.editorToolStripMenuItem.Click += new System.EventHandler(this.editorToolStripMenuItem_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(146, 6);
			this.toolStripSeparator3.Visible = false;
			// 
			// debugModePanelsToolStripMenuItem
			// 
			this.debugModePanelsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.enabledToolStripMenuItem,
				this.toolStripSeparator10,
				this.globalVariablesToolStripMenuItem,
				this.localVariablesToolStripMenuItem,
				this.timersToolStripMenuItem,
				this.eventLogToolStripMenuItem,
				this.toolStripSeparator4,
				this.refreshMonitorPanelToolStripMenuItem});
			this.debugModePanelsToolStripMenuItem.Name = "debugModePanelsToolStripMenuItem";
			this.debugModePanelsToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
			this.debugModePanelsToolStripMenuItem.Text = "Monitor Panel";
			this.debugModePanelsToolStripMenuItem.Visible = false;
			// 
			// enabledToolStripMenuItem
			// 
			this.enabledToolStripMenuItem.Name = "enabledToolStripMenuItem";
			this.enabledToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.enabledToolStripMenuItem.Text = "Enabled";
			this.enabledToolStripMenuItem.Click += new System.EventHandler(this.enabledToolStripMenuItem_Click);
			// 
			// toolStripSeparator10
			// 
			this.toolStripSeparator10.Name = "toolStripSeparator10";
			this.toolStripSeparator10.Size = new System.Drawing.Size(155, 6);
			// 
			// globalVariablesToolStripMenuItem
			// 
			this.globalVariablesToolStripMenuItem.Name = "globalVariablesToolStripMenuItem";
			this.globalVariablesToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.globalVariablesToolStripMenuItem.Text = "Global Variables";
			this.globalVariablesToolStripMenuItem.Click += new System.EventHandler(this.globalVariablesToolStripMenuItem_Click);
			// 
			// localVariablesToolStripMenuItem
			// 
			this.localVariablesToolStripMenuItem.Name = "localVariablesToolStripMenuItem";
			this.localVariablesToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.localVariablesToolStripMenuItem.Text = "Local Variables";
			this.localVariablesToolStripMenuItem.Click += new System.EventHandler(this.localVariablesToolStripMenuItem_Click);
			// 
			// timersToolStripMenuItem
			// 
			this.timersToolStripMenuItem.Name = "timersToolStripMenuItem";
			this.timersToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.timersToolStripMenuItem.Text = "Timers";
			this.timersToolStripMenuItem.Click += new System.EventHandler(this.timersToolStripMenuItem_Click);
			// 
			// eventLogToolStripMenuItem
			// 
			this.eventLogToolStripMenuItem.Name = "eventLogToolStripMenuItem";
			this.eventLogToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.eventLogToolStripMenuItem.Text = "Event Log";
			this.eventLogToolStripMenuItem.Click += new System.EventHandler(this.eventLogToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(155, 6);
			// 
			// refreshMonitorPanelToolStripMenuItem
			// 
			this.refreshMonitorPanelToolStripMenuItem.Name = "refreshMonitorPanelToolStripMenuItem";
			this.refreshMonitorPanelToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.refreshMonitorPanelToolStripMenuItem.Text = "Refresh";
			// 
			// scriptToolStripMenuItem
			// 
			this.scriptToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.reloadToolStripMenuItem1});
			this.scriptToolStripMenuItem.Name = "scriptToolStripMenuItem";
			this.scriptToolStripMenuItem.Size = new System.Drawing.Size(49, 24);
			this.scriptToolStripMenuItem.Text = "Script";
			// 
			// reloadToolStripMenuItem1
			// 
			this.reloadToolStripMenuItem1.Image = Properties.Resources.Restart;
			this.reloadToolStripMenuItem1.Name = "reloadToolStripMenuItem1";
			this.reloadToolStripMenuItem1.Size = new System.Drawing.Size(110, 22);
			this.reloadToolStripMenuItem1.Text = "Restart";
			this.reloadToolStripMenuItem1.Click += new System.EventHandler(this.Restart_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.apiQuickReferenceToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 24);
			this.helpToolStripMenuItem.Text = "Help";
			// 
			// apiQuickReferenceToolStripMenuItem
			// 
			this.apiQuickReferenceToolStripMenuItem.Name = "apiQuickReferenceToolStripMenuItem";
			this.apiQuickReferenceToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
			this.apiQuickReferenceToolStripMenuItem.Text = "Mellalia Script Library";
			this.apiQuickReferenceToolStripMenuItem.Click += new System.EventHandler(this.apiQuickReferenceToolStripMenuItem_Click);
			// 
			// toolStrip1
			// 
			this.toolStrip1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.toolStripButtonEditorMode,
				this.toolStripButtonConsoleMode,
				this.toolStripSeparator7,
				this.toolStripLabelScript,
				this.toolStripComboBoxScriptSelect,
				this.toolStripButtonCreateScript,
				this.toolStripButtonDelete,
				this.toolStripButtonSave,
				this.toolStripButtonSaveAll,
				this.toolStripButtonRename,
				this.toolStripButtonResetScript,
				this.toolStripSeparatorScripts,
				this.toolStripButtonCut,
				this.toolStripButtonCopy,
				this.toolStripButtonPaste,
				this.toolStripButtonUndo,
				this.toolStripButtonFindAndReplace,
				this.toolStripSeparator2,
				this.toolStripButtonStartEnvironment,
				this.toolStripButtonStopEnvironment,
				this.toolStripButtonRestart});
			this.toolStrip1.Location = new System.Drawing.Point(0, 24);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip1.Size = new System.Drawing.Size(720, 25);
			this.toolStrip1.TabIndex = 2;
			// 
			// toolStripButtonEditorMode
			// 
			this.toolStripButtonEditorMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonEditorMode.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonEditorMode.Image")));
			this.toolStripButtonEditorMode.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonEditorMode.Name = "toolStripButtonEditorMode";
			this.toolStripButtonEditorMode.Padding = new System.Windows.Forms.Padding(12, 0, 0, 0);
			this.toolStripButtonEditorMode.Size = new System.Drawing.Size(32, 22);
			this.toolStripButtonEditorMode.Text = "Editor Mode";
			this.toolStripButtonEditorMode.Click += new System.EventHandler(this.toolStripButtonEditorMode_Click);
			// 
			// toolStripButtonConsoleMode
			// 
			this.toolStripButtonConsoleMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonConsoleMode.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonConsoleMode.Image")));
			this.toolStripButtonConsoleMode.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonConsoleMode.Name = "toolStripButtonConsoleMode";
			this.toolStripButtonConsoleMode.Padding = new System.Windows.Forms.Padding(12, 0, 0, 0);
			this.toolStripButtonConsoleMode.Size = new System.Drawing.Size(32, 22);
			this.toolStripButtonConsoleMode.Text = "Console Mode";
			this.toolStripButtonConsoleMode.Click += new System.EventHandler(this.toolStripButtonConsoleMode_Click);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripLabelScript
			// 
			this.toolStripLabelScript.Name = "toolStripLabelScript";
			this.toolStripLabelScript.Size = new System.Drawing.Size(37, 22);
			this.toolStripLabelScript.Text = "Script";
			// 
			// toolStripComboBoxScriptSelect
			// 
			this.toolStripComboBoxScriptSelect.DropDownWidth = 200;
			this.toolStripComboBoxScriptSelect.Items.AddRange(new object[] {
				"(Dynamic list of open scripts)"});
			this.toolStripComboBoxScriptSelect.Name = "toolStripComboBoxScriptSelect";
			this.toolStripComboBoxScriptSelect.Size = new System.Drawing.Size(200, 25);
			this.toolStripComboBoxScriptSelect.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxScriptSelect_SelectedIndexChanged);
			this.toolStripComboBoxScriptSelect.TextChanged += new System.EventHandler(this.toolStripComboBoxScriptSelect_TextChanged);
			this.toolStripComboBoxScriptSelect.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.toolStripComboBoxScriptSelect_KeyPress);
			// 
			// toolStripButtonCreateScript
			// 
			this.toolStripButtonCreateScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonCreateScript.Enabled = false;
			this.toolStripButtonCreateScript.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonCreateScript.Image")));
			this.toolStripButtonCreateScript.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonCreateScript.Name = "toolStripButtonCreateScript";
			this.toolStripButtonCreateScript.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonCreateScript.Text = "Create Script";
			this.toolStripButtonCreateScript.Click += new System.EventHandler(this.toolStripButtonCreateScript_Click);
			// 
			// toolStripButtonDelete
			// 
			this.toolStripButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDelete.Enabled = false;
			this.toolStripButtonDelete.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDelete.Image")));
			this.toolStripButtonDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonDelete.Name = "toolStripButtonDelete";
			this.toolStripButtonDelete.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonDelete.Text = "Delete Script";
			this.toolStripButtonDelete.Click += new System.EventHandler(this.Delete_Click);
			// 
			// toolStripButtonSave
			// 
			this.toolStripButtonSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSave.Enabled = false;
			this.toolStripButtonSave.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSave.Image")));
			this.toolStripButtonSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonSave.Name = "toolStripButtonSave";
			this.toolStripButtonSave.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonSave.Text = "Save Script";
			this.toolStripButtonSave.Click += new System.EventHandler(this.Save_Click);
			// 
			// toolStripButtonSaveAll
			// 
			this.toolStripButtonSaveAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSaveAll.Enabled = false;
			this.toolStripButtonSaveAll.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSaveAll.Image")));
			this.toolStripButtonSaveAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonSaveAll.Name = "toolStripButtonSaveAll";
			this.toolStripButtonSaveAll.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonSaveAll.Text = "Save All";
			this.toolStripButtonSaveAll.Click += new System.EventHandler(this.SaveAll_Click);
			// 
			// toolStripButtonRename
			// 
			this.toolStripButtonRename.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonRename.Enabled = false;
			this.toolStripButtonRename.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonRename.Image")));
			this.toolStripButtonRename.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonRename.Name = "toolStripButtonRename";
			this.toolStripButtonRename.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonRename.Text = "Rename";
			this.toolStripButtonRename.Click += new System.EventHandler(this.Rename_Click);
			// 
			// toolStripButtonResetScript
			// 
			this.toolStripButtonResetScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonResetScript.Enabled = false;
			this.toolStripButtonResetScript.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonResetScript.Image")));
			this.toolStripButtonResetScript.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonResetScript.Name = "toolStripButtonResetScript";
			this.toolStripButtonResetScript.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonResetScript.Text = "Reset Event";
			this.toolStripButtonResetScript.ToolTipText = "Reset to the default event";
			this.toolStripButtonResetScript.Visible = false;
			this.toolStripButtonResetScript.Click += new System.EventHandler(this.toolStripButtonResetScript_Click);
			// 
			// toolStripSeparatorScripts
			// 
			this.toolStripSeparatorScripts.Name = "toolStripSeparatorScripts";
			this.toolStripSeparatorScripts.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButtonCut
			// 
			this.toolStripButtonCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonCut.Enabled = false;
			this.toolStripButtonCut.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonCut.Image")));
			this.toolStripButtonCut.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonCut.Name = "toolStripButtonCut";
			this.toolStripButtonCut.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonCut.Text = "Cut";
			this.toolStripButtonCut.Click += new System.EventHandler(this.Cut_Click);
			// 
			// toolStripButtonCopy
			// 
			this.toolStripButtonCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonCopy.Enabled = false;
			this.toolStripButtonCopy.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonCopy.Image")));
			this.toolStripButtonCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonCopy.Name = "toolStripButtonCopy";
			this.toolStripButtonCopy.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonCopy.Text = "Copy";
			this.toolStripButtonCopy.Click += new System.EventHandler(this.Copy_Click);
			// 
			// toolStripButtonPaste
			// 
			this.toolStripButtonPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonPaste.Enabled = false;
			this.toolStripButtonPaste.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPaste.Image")));
			this.toolStripButtonPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonPaste.Name = "toolStripButtonPaste";
			this.toolStripButtonPaste.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonPaste.Text = "Paste";
			this.toolStripButtonPaste.Click += new System.EventHandler(this.Paste_Click);
			// 
			// toolStripButtonUndo
			// 
			this.toolStripButtonUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonUndo.Enabled = false;
			this.toolStripButtonUndo.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonUndo.Image")));
			this.toolStripButtonUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonUndo.Name = "toolStripButtonUndo";
			this.toolStripButtonUndo.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonUndo.Text = "Undo";
			this.toolStripButtonUndo.Click += new System.EventHandler(this.Undo_Click);
			// 
			// toolStripButtonFindAndReplace
			// 
			this.toolStripButtonFindAndReplace.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonFindAndReplace.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonFindAndReplace.Image")));
			this.toolStripButtonFindAndReplace.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonFindAndReplace.Name = "toolStripButtonFindAndReplace";
			this.toolStripButtonFindAndReplace.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonFindAndReplace.Text = "Find & Replace";
			this.toolStripButtonFindAndReplace.Click += new System.EventHandler(this.FindAndReplace_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButtonStartEnvironment
			// 
			this.toolStripButtonStartEnvironment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonStartEnvironment.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonStartEnvironment.Image")));
			this.toolStripButtonStartEnvironment.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonStartEnvironment.Name = "toolStripButtonStartEnvironment";
			this.toolStripButtonStartEnvironment.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonStartEnvironment.Text = "Start Running Scripts";
			this.toolStripButtonStartEnvironment.Visible = false;
			this.toolStripButtonStartEnvironment.Click += new System.EventHandler(this.StartEnvironment_Click);
			// 
			// toolStripButtonStopEnvironment
			// 
			this.toolStripButtonStopEnvironment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonStopEnvironment.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonStopEnvironment.Image")));
			this.toolStripButtonStopEnvironment.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonStopEnvironment.Name = "toolStripButtonStopEnvironment";
			this.toolStripButtonStopEnvironment.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonStopEnvironment.Text = "Stop Running Scripts";
			this.toolStripButtonStopEnvironment.Click += new System.EventHandler(this.StopEnvironment_Click);
			// 
			// toolStripButtonRestart
			// 
			this.toolStripButtonRestart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonRestart.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonRestart.Image")));
			this.toolStripButtonRestart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonRestart.Name = "toolStripButtonRestart";
			this.toolStripButtonRestart.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonRestart.Text = "Restart";
			this.toolStripButtonRestart.Click += new System.EventHandler(this.Restart_Click);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 49);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.luaConsole1);
			this.splitContainer1.Panel1.Controls.Add(this.richTextEditor);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
			this.splitContainer1.Size = new System.Drawing.Size(720, 464);
			this.splitContainer1.SplitterDistance = 520;
			this.splitContainer1.TabIndex = 3;
			// 
			// luaConsole1
			// 
			this.luaConsole1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.luaConsole1.Location = new System.Drawing.Point(0, 0);
			this.luaConsole1.Name = "luaConsole1";
			this.luaConsole1.Size = new System.Drawing.Size(520, 464);
			this.luaConsole1.TabIndex = 0;
			this.luaConsole1.TabStop = false;
			this.luaConsole1.Visible = false;
			this.luaConsole1.ErrorClick += new ErrorClickEventHandler(this.luaConsole1_ErrorClick);
			// 
			// richTextEditor
			// 
			this.richTextEditor.AcceptsTab = true;
			this.richTextEditor.ClassColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(145)))), ((int)(((byte)(175)))));
			this.richTextEditor.ClassEnable = true;
			this.richTextEditor.Comment = "--";
			this.richTextEditor.CommentColor = System.Drawing.Color.Green;
			this.richTextEditor.CommentsEnable = true;
			this.richTextEditor.DetectUrls = false;
			this.richTextEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextEditor.Enabled = false;
			this.richTextEditor.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.richTextEditor.HideSelection = false;
			this.richTextEditor.IntegerColor = System.Drawing.Color.Brown;
			this.richTextEditor.IntegersEnable = true;
			this.richTextEditor.IsUpdatingLocked = false;
			this.richTextEditor.KeywordColor = System.Drawing.Color.Blue;
			this.richTextEditor.KeywordsEnable = true;
			this.richTextEditor.Location = new System.Drawing.Point(0, 0);
			this.richTextEditor.Name = "richTextEditor";
			this.richTextEditor.ScrollPosition = new System.Drawing.Point(0, 0);
			this.richTextEditor.Size = new System.Drawing.Size(520, 464);
			this.richTextEditor.StringColor = System.Drawing.Color.DarkRed;
			this.richTextEditor.StringsEnable = true;
			this.richTextEditor.TabIndex = 0;
			this.richTextEditor.Text = "";
			this.richTextEditor.WordWrap = false;
			this.richTextEditor.SelectionChanged += new System.EventHandler(this.richTextEditor_SelectionChanged);
			this.richTextEditor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.richTextEditor_KeyPress);
			this.richTextEditor.TextChanged += new System.EventHandler(this.richTextEditor_TextChanged);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.propertiesFrameGlobals, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.propertiesFrameLocals, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.propertiesFrameTimers, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.propertiesFrameEventLog, 0, 3);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 55.2F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 44.8F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 111F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 102F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(196, 464);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// propertiesFrameGlobals
			// 
			this.propertiesFrameGlobals.AutoSize = true;
			this.propertiesFrameGlobals.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.propertiesFrameGlobals.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.propertiesFrameGlobals.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertiesFrameGlobals.Location = new System.Drawing.Point(3, 3);
			this.propertiesFrameGlobals.Name = "propertiesFrameGlobals";
			this.propertiesFrameGlobals.Size = new System.Drawing.Size(190, 132);
			this.propertiesFrameGlobals.TabIndex = 2;
			this.propertiesFrameGlobals.TabStop = false;
			this.propertiesFrameGlobals.Title = "Global Variables";
			// 
			// propertiesFrameLocals
			// 
			this.propertiesFrameLocals.AutoSize = true;
			this.propertiesFrameLocals.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.propertiesFrameLocals.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.propertiesFrameLocals.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertiesFrameLocals.Location = new System.Drawing.Point(3, 141);
			this.propertiesFrameLocals.Name = "propertiesFrameLocals";
			this.propertiesFrameLocals.Size = new System.Drawing.Size(190, 106);
			this.propertiesFrameLocals.TabIndex = 3;
			this.propertiesFrameLocals.TabStop = false;
			this.propertiesFrameLocals.Title = "Local Variables";
			// 
			// propertiesFrameTimers
			// 
			this.propertiesFrameTimers.AutoSize = true;
			this.propertiesFrameTimers.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.propertiesFrameTimers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.propertiesFrameTimers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertiesFrameTimers.Location = new System.Drawing.Point(3, 253);
			this.propertiesFrameTimers.Name = "propertiesFrameTimers";
			this.propertiesFrameTimers.Size = new System.Drawing.Size(190, 105);
			this.propertiesFrameTimers.TabIndex = 4;
			this.propertiesFrameTimers.TabStop = false;
			this.propertiesFrameTimers.Title = "Timers";
			// 
			// propertiesFrameEventLog
			// 
			this.propertiesFrameEventLog.AutoSize = true;
			this.propertiesFrameEventLog.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.propertiesFrameEventLog.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.propertiesFrameEventLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertiesFrameEventLog.Location = new System.Drawing.Point(3, 364);
			this.propertiesFrameEventLog.Name = "propertiesFrameEventLog";
			this.propertiesFrameEventLog.Size = new System.Drawing.Size(190, 97);
			this.propertiesFrameEventLog.TabIndex = 5;
			this.propertiesFrameEventLog.TabStop = false;
			this.propertiesFrameEventLog.Title = "Event Log";
			// 
			// LuaNetStudio
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(720, 513);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.MinimumSize = new System.Drawing.Size(600, 400);
			this.Name = "LuaNetStudio";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Lua Script Editor";
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		/// <summary>
		/// Each assignment reapplies visibility, enabled states, focus and the window title for the
		/// new mode. Debug modes show the property frames on the right, and edit modes show the
		/// editor instead of the console.
		/// </summary>
		public EditorModeType EditorMode
		{
			get { return this.editorMode; }
			set
			{

				bool isDebug = value == EditorModeType.ConsoleDebugMode || value == EditorModeType.ScriptEditDebugMode;
				bool isEditor = value == EditorModeType.ScriptEditMode || value == EditorModeType.ScriptEditDebugMode;
				#region Visible states
                
				this.splitContainer1.Panel2Collapsed = !isDebug;
				this.luaConsole1.Visible = !isEditor;
				this.richTextEditor.Visible = isEditor;
				this.toolStripButtonEditorMode.Visible = !isEditor;
				this.toolStripButtonConsoleMode.Visible = isEditor;
				this.toolStripComboBoxScriptSelect.Visible = isEditor;
				this.toolStripButtonCreateScript.Visible = isEditor && this.ScriptPath != null;
				this.toolStripButtonRename.Visible = isEditor && this.ScriptPath != null;
				this.toolStripButtonDelete.Visible = isEditor && this.ScriptPath != null;
				
                // These one-way changes are never reverted, because ScriptPath cannot go from null
                // to a value for the same instance.
                if (this.ScriptPath == null)
				{

					// Macro editor. 
					this.MinimizeBox = false;
					this.MaximizeBox = false;
					this.FormBorderStyle = FormBorderStyle.FixedDialog;
					this.toolStripButtonSave.Visible = false;
					this.toolStripButtonStartEnvironment.Visible = false;
					this.toolStripButtonStopEnvironment.Visible = false;
					this.toolStripSeparator2.Visible = false;
					this.toolStripButtonRestart.Visible = false;
					this.toolStripButtonSave.ToolTipText = "Save";
					this.toolStripButtonResetScript.Visible = true;

					// In macro mode Save All takes the Save icon, because it is the only save
					// control shown there.
					this.toolStripButtonSaveAll.Image = this.toolStripButtonSave.Image;

					this.scriptToolStripMenuItem.Visible = false;

					this.newToolStripMenuItem.Visible = true;
					this.newToolStripMenuItem.Image = this.toolStripButtonResetScript.Image;
					this.newToolStripMenuItem.Text = "Reset Event";
					this.toolStripSeparator5.Visible = false;
					this.renameToolStripMenuItem.Visible = false;
					this.deleteToolStripMenuItem.Visible = false;
					this.toolStripSeparator6.Visible = false;
					this.saveToolStripMenuItem.Visible = false;
					this.saveAllToolStripMenuItem.Visible = true;
				}
				else
				{
					this.toolStripButtonSave.Visible = isEditor;
				}

				this.toolStripButtonSaveAll.Visible = isEditor;
				this.toolStripLabelScript.Visible = isEditor;
				this.toolStripSeparatorScripts.Visible = isEditor;
				this.toolStripButtonUndo.Visible = isEditor;
				this.toolStripButtonFindAndReplace.Visible = isEditor;
				this.fileToolStripMenuItem.Visible = isEditor;
				this.consoleToolStripMenuItem.Checked = !isEditor;
				this.enabledToolStripMenuItem.Checked = isDebug;
				this.editorToolStripMenuItem.Checked = isEditor;
				// Undo and redo stay disabled in console views whatever the editor's history
				// holds.
				this.undoToolStripMenuItem.Enabled = isEditor && this.richTextEditor.CanUndo;
				this.redoToolStripMenuItem.Enabled = isEditor && this.richTextEditor.CanRedo;

				bool copyCutEnable = richTextEditor.SelectionLength > 0;
				this.copyToolStripMenuItem.Enabled = this.cutToolStripMenuItem.Enabled = this.toolStripButtonCut.Enabled = this.toolStripButtonCopy.Enabled = copyCutEnable;
				#endregion

				#region Set focus

				if (!isEditor)
				{
					// Improve user experience slightly when switching to console
					this.SetCommandLineFocus();
				}
				else
				{
					this.richTextEditor.Focus();
				}

				#endregion
				#region Form text

				this.editorMode = value;

				bool scriptContainer = isEditor;

				if (this.ScriptPath != null)
				{
					this.Text = Path.GetFileName(this.ScriptPath) + (scriptContainer ? " - Script Editor" : " - Console");
				}
				else
				{
					string currentMacroFilename = "";

					// Macro mode re-reads the current grid row, as LoadScripts does, so the title
					// and RowBeingModified follow the grid's selection.
					var remappingPage = Panels.ApplicationContentPanel.RemappingPage;
					if (remappingPage != null && remappingPage.GridView != null && remappingPage.GridView.CurrentCell != null)
					{
					    currentMacroFilename = remappingPage.CurrentMacroFilename;
					    this.RowBeingModified = remappingPage.GridView.Rows[remappingPage.GridView.CurrentCell.RowIndex];
					}
					else
					{
					    this.RowBeingModified = null;
					}

					if (this.Text != null && !this.Text.Equals(""))
					{
					    this.Text = scriptContainer ? currentMacroFilename + " - Script Editor" : currentMacroFilename + " - Console";
					}
					else
					{
					    // With no existing title, a bare "Script Editor" or "Console" is used
					    // instead of a macro-prefixed one.
					    this.Text = scriptContainer ? "Script Editor" : "Console";
					}
				}

				#endregion
			}
        }

		public void SetCommandLineFocus()
		{
			this.luaConsole1.CommandLineComponent.Focus();
		}

		/// <summary>
		/// The base handler runs first. Until the form has been shown nothing else happens. After
		/// that, message number 71 arriving while a foreign delete request is pending triggers the
		/// delete prompt.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);

			// Must be displayed to set focus the first time
			if (this.firstShown)
			{
				return;
			}

			// Check for delete request
			if (m.Msg == 71 && this.ForeignDeleteRequest)
			{
				this.CheckDeleteRequest(this, new EventArgs());
			}
		}

		/// <summary>
		/// A request that was pending before the first show is handled here, and clearing
		/// firstShown then lets WndProc handle later requests.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			if (this.firstShown && this.ForeignDeleteRequest)
			{
				CheckDeleteRequest(this, new EventArgs());
			}
			this.firstShown = false;
		}

		/// <summary>
		/// Both flags are cleared before Delete_Click shows its confirmation box, so messages
		/// arriving while that box is open cannot start a second prompt.
		/// </summary>
		private void CheckDeleteRequest(object sender, EventArgs e)
		{
			this.firstShown = false;
			this.ForeignDeleteRequest = false;
			Delete_Click(this, e);
		}
	}
}
