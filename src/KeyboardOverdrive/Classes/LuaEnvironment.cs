/*
 * Wraps a Lua script studio form in an environment object, keeps every environment created in one
 * static list, and coordinates saving and closing across all of them at shutdown. When the form
 * reports a Lua instance change, the environment stops and drops its named timers; if the new
 * instance is not null it then registers its own public methods as Lua globals, exposes a long
 * list of .NET and application types by name, and sets import-related globals to nil. Script code
 * then calls back into the class for console output, exception catching, quick-start registration
 * and named timers. ShutdownEnvironments asks about saving at most once, then saves where the
 * answer allows, stops macros and closes each environment in list order.
 */
using KeyboardOverdrive.Common;
using KeyboardOverdrive.Common.LuaAPI;
using KeyboardOverdrive.Controls;
using KeyboardOverdrive.Forms;
using KeyboardOverdrive.Macros;
using KeyboardOverdrive.Monitor;
using KeyboardOverdrive.Panels;
using LuaInterface;
using LuaFunction = NLua.LuaFunction;
using Microsoft.VisualBasic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace KeyboardOverdrive.Classes
{
	/// <summary>
	/// One environment pairs a LuaNetStudio form with the per-environment timer table and
	/// quick-start object. Both constructors add the new instance to the static list, which is what
	/// FindEnvironment and ShutdownEnvironments search.
	/// </summary>
	public class LuaEnvironment
	{
		/// <summary>
		/// Returns the environment that owns the specified Lua instance.
		/// </summary>
		/// <param name="instance">LuaInstance to find.</param>
		/// <returns>LuaEnvironment that has ownership of this LuaInstance.</returns>
		public static LuaEnvironment FindEnvironment(Lua instance)
		{
			// Linear search in creation order; the first environment whose form holds this Lua
			// instance (compared with ==) wins.
			foreach (LuaEnvironment environment in instanceList)
			{
				if (environment.StudioForm.Environment == instance)
				{
					return environment;
				}
			}
			// Null when no listed environment's form currently holds the given instance, e.g.
			// after the form has switched to a newer instance.
			return null;
		}

		/// <summary>
		/// Returns true when the user cancels, meaning nothing was saved or closed. Otherwise it
		/// returns false after closing every listed environment. The forced flag only changes which
		/// buttons the save prompt offers.
		/// </summary>
		public static bool ShutdownEnvironments(bool forced)
		{
			bool result = false;
			// Stays None when no environment has unsaved changes, and then the save step below
			// never runs for any environment.
			DialogResult dialogResult = DialogResult.None;
			// Only the first unsaved environment found triggers the prompt, and the single answer
			// is reused for every environment in the second loop.
			foreach (LuaEnvironment environment in instanceList)
			{
				if (environment.StudioForm.IsUnSaved)
				{
					// Forced shutdowns, in-memory environments and the macro script environment
					// get Yes/No only, so the user cannot cancel in these cases and result stays
					// false.
					if ((forced == true) || (environment.InMemoryOnly == true) || (environment == ApplicationContentPanel.RemappingPage.MacroScriptEnvironment))
					{
						dialogResult = MessageBox.Show("Would you like to save your script changes?", "Exit Program", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					}
					else
					{
						// Example: a file-backed, unsaved, non-macro environment on a normal exit
						// shows Yes/No/Cancel; choosing Cancel makes result true and the second
						// loop is skipped.
						dialogResult = MessageBox.Show("Would you like to save your script changes?", "Exit Program", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					}
					result = dialogResult == DialogResult.Cancel;
					// Stops after the first unsaved environment, so at most one dialog is shown
					// per shutdown.
					break;
				}
			}
			if (result == false)
			{
				foreach (LuaEnvironment environment in instanceList)
				{
					if (environment == ApplicationContentPanel.RemappingPage.MacroScriptEnvironment)
					{
						// Macros are shut down before the macro script environment itself is
						// closed.
						MacroManager.ShutdownAllMacros();
					}
					// In-memory environments have no file to save to, so they are closed without
					// saving even when the answer was Yes.
					if ((environment.InMemoryOnly == false) && (environment.StudioForm.IsUnSaved == true) && (dialogResult == DialogResult.Yes))
					{
						environment.StudioForm.SaveAll();
					}
					// Every environment is closed whether or not it was saved or was the one that
					// triggered the prompt.
					environment.Close();
				}
			}
			return result;
		}


		/// <summary>
		/// The studio form that owns the Lua instance, editor and output console; every
		/// registration and output call in this class goes through it.
		/// </summary>
		public LuaNetStudio StudioForm { get; private set; }
		/// <summary>
		/// True only for the parameterless constructor. It keeps the environment from being saved
		/// at shutdown and restricts its save prompt to Yes/No.
		/// </summary>
		public bool InMemoryOnly { get; private set; }

		/// <summary>
		/// Bare file name of the script, without folder or extension, e.g. "scripts\jump.lua" gives
		/// "jump".
		/// </summary>
		public string ShortScriptEnvironmentName
		{
			get
			{
				if (this.StudioForm.ScriptPath == null)
				{
					// In-memory environments are created with a null path, so they report a null
					// name rather than letting GetFileNameWithoutExtension run on it.
					return null;
				}
				return Path.GetFileNameWithoutExtension(this.StudioForm.ScriptPath);
			}
		}

		/// <summary>
		/// Create a scripting environment without a source file, for in memory scripting only.
		/// </summary>
		public LuaEnvironment()
		{

			// No script file backs this environment, so it is skipped by the save step at
			// shutdown.
			this.InMemoryOnly = true;
			this.StudioForm = new LuaNetStudio(null);
			// Subscribing here ensures timers are cleared and the API is registered each time the
			// form changes Lua instance.
			this.StudioForm.LuaInstanceChanged += new LuaInstanceChangedEvent(Console_LuaInstanceChanged);
			// Added last, so FindEnvironment and ShutdownEnvironments see the environment only
			// once its form and handler are set up.
			instanceList.Add(this);
		}

		public LuaEnvironment(string scriptPath, bool start)
		{

			this.InMemoryOnly = false;
			this.StudioForm = new LuaNetStudio(scriptPath);
			// The handler is attached before StartEnvironment, so any instance change that
			// starting raises is already handled.
			this.StudioForm.LuaInstanceChanged += new LuaInstanceChangedEvent(Console_LuaInstanceChanged);
			if (start == true)
			{
				this.StudioForm.StartEnvironment();
			}
			// Added after an optional start, so the environment is listed whether or not it was
			// started.
			instanceList.Add(this);
		}

		/// <summary>
		/// Runs whenever the form swaps its Lua instance. Each LuaTimer was built with the instance
		/// current at creation, so all timers are stopped and forgotten first; registration follows
		/// only if there is a new instance.
		/// </summary>
		private void Console_LuaInstanceChanged(LuaNetStudio sender, Lua newInstance)
		{
			if (timerTable.Keys.Count > 0)
			{
				// Iterates over a copy of the keys in an array, then clears the whole table once
				// all timers are stopped.
				string[] luaTimerKeys = new string[timerTable.Keys.Count];
				timerTable.Keys.CopyTo(luaTimerKeys, 0);
				foreach (string key in luaTimerKeys)
				{
					LuaTimer luaTimer = (LuaTimer)timerTable[key];
					luaTimer.Stop();
				}
				timerTable.Clear();
			}
			// A null instance means no engine is active: timers are still cleared, but there is
			// nothing to register functions on.
			if (newInstance != null)
			{
				RegisterEnvironment();
				if (quickStart != null)
				{
					// The quick-start object outlives instance changes, so it is repointed at the
					// new engine instead of being recreated.
					quickStart.LuaEngine = newInstance;
				}
			}
		}

		/// <summary>
		/// Makes this object's Lua-facing methods and the API types available as globals on the
		/// current Lua instance. Each RegFunc looks the method up by name and exact parameter
		/// types.
		/// </summary>
		private void RegisterEnvironment()
		{

			try
			{

				this.RegFunc("PrintLine", new Type[] { typeof(string) });
				this.RegFunc("Print", new Type[] { typeof(string) });
				// Registering under the name "print" replaces the Lua global of that name with the
				// single-string method below.
				this.RegFunc("print", new Type[] { typeof(string) });
				this.RegFunc("CatchException", new Type[] { typeof(LuaFunction), typeof(LuaFunction) });
				this.RegFunc("TypeOf", new Type[] { typeof(object) });
				this.RegFunc("QuickStartRegister", new Type[] { typeof(string) });
				this.RegFunc("QuickStartUnregister", new Type[] { typeof(string) });
				// Run is bound with a null target because Process.Start(string) is static; a
				// script call such as Run("notepad") starts that process.
				this.StudioForm.Environment.RegisterFunction("Run", null, typeof(Process).GetMethod("Start", new Type[] { typeof(string) }));
				// Runs after the basic functions, so a failure inside RegisterAPI still leaves
				// Print, CatchException and the others registered.
				RegisterAPI();
			}
			catch (LuaException e)
			{

				string srcErrorMessage = e.StackTrace;
				string errorMessage = e.StackTrace;
				if (e.StackTrace.Length > 1300)
				{
					errorMessage = e.StackTrace.Substring(0, 1300) + " [...] (traceback cut short)";
				}
				StudioForm.Output.WriteConsole("----------------------------");
				StudioForm.Output.WriteConsole(e.Message);
				StudioForm.Output.WriteConsole("----------------------------");
			}

		}

		/// <summary>
		/// Stops a running script before deleting editor pages and closing the form, so the form is
		/// never closed with Lua still running.
		/// </summary>
		public void Close()
		{
			if (StudioForm.IsLuaRunning == true)
			{
				StudioForm.StopEnvironment();
			}
			StudioForm.Editor.DeleteAllPages();
			StudioForm.Close();
		}

		/// <summary>
		/// Moves a Lua global to a new name by copying the reference and then clearing the old one,
		/// e.g. "m1" to "jump" runs "jump = m1" and then "m1 = nil".
		/// </summary>
		public void RenameGlobalScriptVariable(string macroName, string newName)
		{
			// Check to see if names are equal
			if (macroName.Equals(newName))
			{
				// With equal names the two statements would be "m1 = m1" then "m1 = nil", which
				// would erase the variable, so nothing is executed.
				return;
			}
			// The names are pasted into Lua source as written, so each must be a valid Lua global
			// name for the statements to run.
			StudioForm.ScriptExecute(newName + " = " + macroName);
			StudioForm.ScriptExecute(macroName + " = nil");
		}

		/// <summary>
		/// Registration order is basic .NET types, then the application's own API types, then the
		/// timer functions, and last a script that sets several import-related globals to nil.
		/// </summary>
		private void RegisterAPI()
		{

			// Register our api classes
			this.RegisterCLRClasses();
			// Each RegisterType call exposes a type to scripts under the given global name; here
			// the name matches the type name, so scripts write GameController the same way C#
			// does.
			StudioForm.Environment.RegisterType("GameController", typeof(Common.LuaAPI.GameController));
			StudioForm.Environment.RegisterType("GameControllerButtonEventArgs", typeof(Common.LuaAPI.GameControllerButtonEventArgs));
			StudioForm.Environment.RegisterType("GameControllerPovEventArgs", typeof(Common.LuaAPI.GameControllerPovEventArgs));
			StudioForm.Environment.RegisterType("GameControllerAnalogEventArgs", typeof(Common.LuaAPI.GameControllerAnalogEventArgs));
			StudioForm.Environment.RegisterType("GameControllerButtonEventHandler", typeof(Common.LuaAPI.GameControllerButtonEventHandler));
			StudioForm.Environment.RegisterType("GameControllerAxisEventHandler", typeof(Common.LuaAPI.GameControllerAxisEventHandler));
			StudioForm.Environment.RegisterType("GameControllerPovEventHandler", typeof(Common.LuaAPI.GameControllerPovEventHandler));
			StudioForm.Environment.RegisterType("GameControllerChangedHandler", typeof(Common.LuaAPI.GameControllerChangedHandler));
			StudioForm.Environment.RegisterType("PovPosition", typeof(Common.LuaAPI.PovPosition));
			StudioForm.Environment.RegisterType("Bit", typeof(Common.LuaAPI.Bit));
			StudioForm.Environment.RegisterType("Keyboard", typeof(Common.LuaAPI.Keyboard));
			StudioForm.Environment.RegisterType("Mouse", typeof(Common.LuaAPI.Mouse));
			StudioForm.Environment.RegisterType("Window", typeof(Common.LuaAPI.Window));
			StudioForm.Environment.RegisterType("Drive", typeof(Common.LuaAPI.Drive));
			StudioForm.Environment.RegisterType("Service", typeof(Common.LuaAPI.Service));
			StudioForm.Environment.RegisterType("Session", typeof(Common.LuaAPI.Session));
			StudioForm.Environment.RegisterType("CurrentWallpaper", typeof(Common.LuaAPI.CurrentWallpaper));
			StudioForm.Environment.RegisterType("QuickStart", typeof(Common.LuaAPI.QuickStart));
			StudioForm.Environment.RegisterType("Macros", typeof(Common.LuaAPI.Macros));
			// Macro comes from the Macros namespace, not from Common.LuaAPI like the types
			// registered around it.
			StudioForm.Environment.RegisterType("Macro", typeof(Macros.Macro));
			StudioForm.Environment.RegisterType("LuaTimer", typeof(Common.LuaAPI.LuaTimer));
			// These three map to CreateTimer, GetTimer and ListTimers below and operate on this
			// environment's own timer table.
			this.RegFunc("CreateTimer", new Type[] { typeof(string), typeof(int), typeof(string) });
			this.RegFunc("GetTimer", new Type[] { typeof(string) });
			// The overload without types is used because ListTimers has a single overload.
			this.RegFunc("ListTimers");
			// Runs after every registration, so scripts see these names as nil. Lua statements do
			// not need semicolons, so the lines without one still parse as separate assignments.
			StudioForm.Environment.DoString("Import = nil;"
				+ Environment.NewLine
				+ "luanet.load_assembly = nil;"
				+ Environment.NewLine
				+ "luanet.import_type = nil;"
				+ Environment.NewLine
				+ "metatable = nil;"
				+ Environment.NewLine
				+ "import_type = nil"
				+ Environment.NewLine
				+ "load_assembly = nil"
				+ Environment.NewLine
				+ "luanet = nil;"
				+ Environment.NewLine);
		}

		/// <summary>
		/// Register basic CLR types.
		/// </summary>
		private void RegisterCLRClasses()
		{

			StudioForm.Environment.RegisterType("Int16", typeof(Int16));
			StudioForm.Environment.RegisterType("Int32", typeof(Int32));
			StudioForm.Environment.RegisterType("UInt16", typeof(UInt16));
			StudioForm.Environment.RegisterType("UInt32", typeof(UInt32));
			StudioForm.Environment.RegisterType("Byte", typeof(byte));
			StudioForm.Environment.RegisterType("SByte", typeof(sbyte));
			StudioForm.Environment.RegisterType("Boolean", typeof(Boolean));
			StudioForm.Environment.RegisterType("Char", typeof(Char));
			StudioForm.Environment.RegisterType("Decimal", typeof(Decimal));
			StudioForm.Environment.RegisterType("Double", typeof(Double));
			StudioForm.Environment.RegisterType("Single", typeof(Single));
			StudioForm.Environment.RegisterType("String", typeof(String));
			// Array, Enum and the other abstract or static classes here are registered for their
			// static members, since scripts cannot construct them.
			StudioForm.Environment.RegisterType("Array", typeof(Array));
			StudioForm.Environment.RegisterType("BitConverter", typeof(BitConverter));
			StudioForm.Environment.RegisterType("Buffer", typeof(Buffer));
			StudioForm.Environment.RegisterType("CharEnumerator", typeof(CharEnumerator));
			StudioForm.Environment.RegisterType("Convert", typeof(Convert));
			StudioForm.Environment.RegisterType("DateTime", typeof(DateTime));
			StudioForm.Environment.RegisterType("DateTimeOffset", typeof(DateTimeOffset));
			StudioForm.Environment.RegisterType("DateTimeKind", typeof(DateTimeKind));
			StudioForm.Environment.RegisterType("DayOfWeek", typeof(DayOfWeek));
			StudioForm.Environment.RegisterType("Enum", typeof(Enum));
			StudioForm.Environment.RegisterType("Environment", typeof(Environment));
			StudioForm.Environment.RegisterType("EventHandler", typeof(EventHandler));
			StudioForm.Environment.RegisterType("EventArgs", typeof(EventArgs));
			StudioForm.Environment.RegisterType("Exception", typeof(Exception));
			StudioForm.Environment.RegisterType("Math", typeof(Math));
			StudioForm.Environment.RegisterType("Object", typeof(Object));
			StudioForm.Environment.RegisterType("Random", typeof(Random));
			StudioForm.Environment.RegisterType("StringComparer", typeof(StringComparer));
			StudioForm.Environment.RegisterType("StringComparison", typeof(StringComparison));
			StudioForm.Environment.RegisterType("StringSplitOptions", typeof(StringSplitOptions));
			StudioForm.Environment.RegisterType("TimeSpan", typeof(TimeSpan));
			StudioForm.Environment.RegisterType("TimeZone", typeof(TimeZone));
			// The types from here to TransportType come from System.Net.
			StudioForm.Environment.RegisterType("AuthenticationManager", typeof(AuthenticationManager));
			StudioForm.Environment.RegisterType("AuthenticationSchemes", typeof(AuthenticationSchemes));
			StudioForm.Environment.RegisterType("AuthenticationSchemeSelector", typeof(AuthenticationSchemeSelector));
			StudioForm.Environment.RegisterType("Authorization", typeof(Authorization));
			StudioForm.Environment.RegisterType("BindIPEndPoint", typeof(BindIPEndPoint));
			StudioForm.Environment.RegisterType("Cookie", typeof(Cookie));
			StudioForm.Environment.RegisterType("CookieCollection", typeof(CookieCollection));
			StudioForm.Environment.RegisterType("CookieContainer", typeof(CookieContainer));
			StudioForm.Environment.RegisterType("CookieException", typeof(CookieException));
			StudioForm.Environment.RegisterType("CredentialCache", typeof(CredentialCache));
			StudioForm.Environment.RegisterType("DecompressionMethods", typeof(DecompressionMethods));
			StudioForm.Environment.RegisterType("Dns", typeof(Dns));
			StudioForm.Environment.RegisterType("DnsPermission", typeof(DnsPermission));
			StudioForm.Environment.RegisterType("DnsPermissionAttribute", typeof(DnsPermissionAttribute));
			StudioForm.Environment.RegisterType("DownloadDataCompletedEventArgs", typeof(DownloadDataCompletedEventArgs));
			StudioForm.Environment.RegisterType("DownloadDataCompletedEventHandler", typeof(DownloadDataCompletedEventHandler));
			StudioForm.Environment.RegisterType("DownloadProgressChangedEventArgs", typeof(DownloadProgressChangedEventArgs));
			StudioForm.Environment.RegisterType("DownloadProgressChangedEventHandler", typeof(DownloadProgressChangedEventHandler));
			StudioForm.Environment.RegisterType("DownloadStringCompletedEventArgs", typeof(DownloadStringCompletedEventArgs));
			StudioForm.Environment.RegisterType("DownloadStringCompletedEventHandler", typeof(DownloadStringCompletedEventHandler));
			StudioForm.Environment.RegisterType("EndPoint", typeof(EndPoint));
			StudioForm.Environment.RegisterType("EndpointPermission", typeof(EndpointPermission));
			StudioForm.Environment.RegisterType("FileWebRequest", typeof(FileWebRequest));
			StudioForm.Environment.RegisterType("FileWebResponse", typeof(FileWebResponse));
			StudioForm.Environment.RegisterType("FtpStatusCode", typeof(FtpStatusCode));
			StudioForm.Environment.RegisterType("FtpWebRequest", typeof(FtpWebRequest));
			StudioForm.Environment.RegisterType("FtpWebResponse", typeof(FtpWebResponse));
			StudioForm.Environment.RegisterType("GlobalProxySelection", typeof(GlobalProxySelection));
			StudioForm.Environment.RegisterType("HttpContinueDelegate", typeof(HttpContinueDelegate));
			StudioForm.Environment.RegisterType("HttpListener", typeof(HttpListener));
			StudioForm.Environment.RegisterType("HttpListenerBasicIdentity", typeof(HttpListenerBasicIdentity));
			StudioForm.Environment.RegisterType("HttpListenerContext", typeof(HttpListenerContext));
			StudioForm.Environment.RegisterType("HttpListenerException", typeof(HttpListenerException));
			StudioForm.Environment.RegisterType("HttpListenerPrefixCollection", typeof(HttpListenerPrefixCollection));
			StudioForm.Environment.RegisterType("HttpListenerRequest", typeof(HttpListenerRequest));
			StudioForm.Environment.RegisterType("HttpListenerResponse", typeof(HttpListenerResponse));
			StudioForm.Environment.RegisterType("HttpRequestHeader", typeof(HttpRequestHeader));
			StudioForm.Environment.RegisterType("HttpResponseHeader", typeof(HttpResponseHeader));
			StudioForm.Environment.RegisterType("HttpStatusCode", typeof(HttpStatusCode));
			StudioForm.Environment.RegisterType("HttpVersion", typeof(HttpVersion));
			StudioForm.Environment.RegisterType("HttpWebRequest", typeof(HttpWebRequest));
			StudioForm.Environment.RegisterType("HttpWebResponse", typeof(HttpWebResponse));
			StudioForm.Environment.RegisterType("IPAddress", typeof(IPAddress));
			StudioForm.Environment.RegisterType("IPEndPoint", typeof(IPEndPoint));
			StudioForm.Environment.RegisterType("IPHostEntry", typeof(IPHostEntry));
			StudioForm.Environment.RegisterType("NetworkAccess", typeof(NetworkAccess));
			StudioForm.Environment.RegisterType("NetworkCredential", typeof(NetworkCredential));
			StudioForm.Environment.RegisterType("OpenReadCompletedEventArgs", typeof(OpenReadCompletedEventArgs));
			StudioForm.Environment.RegisterType("OpenReadCompletedEventHandler", typeof(OpenReadCompletedEventHandler));
			StudioForm.Environment.RegisterType("OpenWriteCompletedEventArgs", typeof(OpenWriteCompletedEventArgs));
			StudioForm.Environment.RegisterType("OpenWriteCompletedEventHandler", typeof(OpenWriteCompletedEventHandler));
			StudioForm.Environment.RegisterType("ProtocolViolationException", typeof(ProtocolViolationException));
			StudioForm.Environment.RegisterType("SecurityProtocolType", typeof(SecurityProtocolType));
			StudioForm.Environment.RegisterType("ServicePoint", typeof(ServicePoint));
			StudioForm.Environment.RegisterType("ServicePointManager", typeof(ServicePointManager));
			StudioForm.Environment.RegisterType("SocketAddress", typeof(SocketAddress));
			StudioForm.Environment.RegisterType("SocketPermission", typeof(SocketPermission));
			StudioForm.Environment.RegisterType("SocketPermissionAttribute", typeof(SocketPermissionAttribute));
			StudioForm.Environment.RegisterType("TransportType", typeof(TransportType));
			StudioForm.Environment.RegisterType("UploadDataCompletedEventArgs", typeof(UploadDataCompletedEventArgs));
			StudioForm.Environment.RegisterType("UploadDataCompletedEventHandler", typeof(UploadDataCompletedEventHandler));
			StudioForm.Environment.RegisterType("UploadFileCompletedEventArgs", typeof(UploadFileCompletedEventArgs));
			StudioForm.Environment.RegisterType("UploadFileCompletedEventHandler", typeof(UploadFileCompletedEventHandler));
			StudioForm.Environment.RegisterType("UploadProgressChangedEventArgs", typeof(UploadProgressChangedEventArgs));
			StudioForm.Environment.RegisterType("UploadProgressChangedEventHandler", typeof(UploadProgressChangedEventHandler));
			StudioForm.Environment.RegisterType("UploadStringCompletedEventArgs", typeof(UploadStringCompletedEventArgs));
			StudioForm.Environment.RegisterType("UploadStringCompletedEventHandler", typeof(UploadStringCompletedEventHandler));
			StudioForm.Environment.RegisterType("UploadValuesCompletedEventArgs", typeof(UploadValuesCompletedEventArgs));
			StudioForm.Environment.RegisterType("UploadValuesCompletedEventHandler", typeof(UploadValuesCompletedEventHandler));
			StudioForm.Environment.RegisterType("WebClient", typeof(WebClient));
			StudioForm.Environment.RegisterType("WebException", typeof(WebException));
			StudioForm.Environment.RegisterType("WebExceptionStatus", typeof(WebExceptionStatus));
			StudioForm.Environment.RegisterType("WebHeaderCollection", typeof(WebHeaderCollection));
			StudioForm.Environment.RegisterType("WebPermission", typeof(WebPermission));
			StudioForm.Environment.RegisterType("WebPermissionAttribute", typeof(WebPermissionAttribute));
			StudioForm.Environment.RegisterType("WebProxy", typeof(WebProxy));
			StudioForm.Environment.RegisterType("WebRequest", typeof(WebRequest));
			StudioForm.Environment.RegisterType("WebResponse", typeof(WebResponse));
			StudioForm.Environment.RegisterType("IAuthenticationModule", typeof(IAuthenticationModule));
			StudioForm.Environment.RegisterType("ICertificatePolicy", typeof(ICertificatePolicy));
			StudioForm.Environment.RegisterType("ICredentialPolicy", typeof(ICredentialPolicy));
			StudioForm.Environment.RegisterType("ICredentials", typeof(ICredentials));
			StudioForm.Environment.RegisterType("ICredentialsByHost", typeof(ICredentialsByHost));
			StudioForm.Environment.RegisterType("IWebProxy", typeof(IWebProxy));
			StudioForm.Environment.RegisterType("IWebProxyScript", typeof(IWebProxyScript));
			StudioForm.Environment.RegisterType("IWebRequestCreate", typeof(IWebRequestCreate));
			// The option, socket and enum types from here to SocketType come from
			// System.Net.Sockets.
			StudioForm.Environment.RegisterType("IPv6MulticastOption", typeof(IPv6MulticastOption));
			StudioForm.Environment.RegisterType("LingerOption", typeof(LingerOption));
			StudioForm.Environment.RegisterType("MulticastOption", typeof(MulticastOption));
			StudioForm.Environment.RegisterType("NetworkStream", typeof(NetworkStream));
			StudioForm.Environment.RegisterType("Socket", typeof(Socket));
			StudioForm.Environment.RegisterType("SocketException", typeof(SocketException));
			StudioForm.Environment.RegisterType("TcpClient", typeof(TcpClient));
			StudioForm.Environment.RegisterType("TcpListener", typeof(TcpListener));
			StudioForm.Environment.RegisterType("UdpClient", typeof(UdpClient));
			StudioForm.Environment.RegisterType("IPPacketInformation", typeof(IPPacketInformation));
			StudioForm.Environment.RegisterType("SocketInformation", typeof(SocketInformation));
			StudioForm.Environment.RegisterType("AddressFamily", typeof(AddressFamily));
			StudioForm.Environment.RegisterType("IOControlCode", typeof(IOControlCode));
			StudioForm.Environment.RegisterType("ProtocolFamily", typeof(ProtocolFamily));
			StudioForm.Environment.RegisterType("ProtocolType", typeof(ProtocolType));
			StudioForm.Environment.RegisterType("SelectMode", typeof(SelectMode));
			StudioForm.Environment.RegisterType("SocketError", typeof(SocketError));
			StudioForm.Environment.RegisterType("SocketFlags", typeof(SocketFlags));
			StudioForm.Environment.RegisterType("SocketInformationOptions", typeof(SocketInformationOptions));
			StudioForm.Environment.RegisterType("SocketOptionLevel", typeof(SocketOptionLevel));
			StudioForm.Environment.RegisterType("SocketOptionName", typeof(SocketOptionName));
			StudioForm.Environment.RegisterType("SocketShutdown", typeof(SocketShutdown));
			StudioForm.Environment.RegisterType("SocketType", typeof(SocketType));
			StudioForm.Environment.RegisterType("TransmitFileOptions", typeof(TransmitFileOptions));
			// The ping-related types here come from System.Net.NetworkInformation.
			StudioForm.Environment.RegisterType("IPStatus", typeof(IPStatus));
			StudioForm.Environment.RegisterType("Ping", typeof(Ping));
			StudioForm.Environment.RegisterType("PingCompletedEventArgs", typeof(PingCompletedEventArgs));
			StudioForm.Environment.RegisterType("PingCompletedEventHandler", typeof(PingCompletedEventHandler));
			StudioForm.Environment.RegisterType("PingException", typeof(PingException));
			StudioForm.Environment.RegisterType("PingOptions", typeof(PingOptions));
			StudioForm.Environment.RegisterType("PingReply", typeof(PingReply));
			// The reader, writer, stream, file, directory and watcher types from here to
			// WatcherChangeTypes come from System.IO.
			StudioForm.Environment.RegisterType("BinaryReader", typeof(BinaryReader));
			StudioForm.Environment.RegisterType("BinaryWriter", typeof(BinaryWriter));
			StudioForm.Environment.RegisterType("BufferedStream", typeof(BufferedStream));
			StudioForm.Environment.RegisterType("Directory", typeof(Directory));
			StudioForm.Environment.RegisterType("DirectoryInfo", typeof(DirectoryInfo));
			StudioForm.Environment.RegisterType("DirectoryNotFoundException", typeof(DirectoryNotFoundException));
			StudioForm.Environment.RegisterType("DriveInfo", typeof(DriveInfo));
			StudioForm.Environment.RegisterType("DriveNotFoundException", typeof(DriveNotFoundException));
			StudioForm.Environment.RegisterType("DriveType", typeof(DriveType));
			StudioForm.Environment.RegisterType("EndOfStreamException", typeof(EndOfStreamException));
			StudioForm.Environment.RegisterType("ErrorEventArgs", typeof(ErrorEventArgs));
			StudioForm.Environment.RegisterType("ErrorEventHandler", typeof(ErrorEventHandler));
			StudioForm.Environment.RegisterType("FileAccess", typeof(FileAccess));
			StudioForm.Environment.RegisterType("FileAttributes", typeof(FileAttributes));
			StudioForm.Environment.RegisterType("FileMode", typeof(FileMode));
			StudioForm.Environment.RegisterType("FileOptions", typeof(FileOptions));
			StudioForm.Environment.RegisterType("FileShare", typeof(FileShare));
			StudioForm.Environment.RegisterType("FileSystemEventHandler", typeof(FileSystemEventHandler));
			StudioForm.Environment.RegisterType("File", typeof(File));
			StudioForm.Environment.RegisterType("FileInfo", typeof(FileInfo));
			StudioForm.Environment.RegisterType("FileLoadException", typeof(FileLoadException));
			StudioForm.Environment.RegisterType("FileNotFoundException", typeof(FileNotFoundException));
			StudioForm.Environment.RegisterType("FileStream", typeof(FileStream));
			StudioForm.Environment.RegisterType("FileSystemEventArgs", typeof(FileSystemEventArgs));
			StudioForm.Environment.RegisterType("FileSystemInfo", typeof(FileSystemInfo));
			StudioForm.Environment.RegisterType("FileSystemWatcher", typeof(FileSystemWatcher));
			StudioForm.Environment.RegisterType("InternalBufferOverflowException", typeof(InternalBufferOverflowException));
			StudioForm.Environment.RegisterType("InvalidDataException", typeof(InvalidDataException));
			StudioForm.Environment.RegisterType("IODescriptionAttribute", typeof(IODescriptionAttribute));
			StudioForm.Environment.RegisterType("IOException", typeof(IOException));
			StudioForm.Environment.RegisterType("MemoryStream", typeof(MemoryStream));
			StudioForm.Environment.RegisterType("NotifyFilters", typeof(NotifyFilters));
			StudioForm.Environment.RegisterType("Path", typeof(Path));
			StudioForm.Environment.RegisterType("PathTooLongException", typeof(PathTooLongException));
			StudioForm.Environment.RegisterType("RenamedEventArgs", typeof(RenamedEventArgs));
			StudioForm.Environment.RegisterType("RenamedEventHandler", typeof(RenamedEventHandler));
			StudioForm.Environment.RegisterType("Stream", typeof(Stream));
			StudioForm.Environment.RegisterType("StreamReader", typeof(StreamReader));
			StudioForm.Environment.RegisterType("StreamWriter", typeof(StreamWriter));
			StudioForm.Environment.RegisterType("StringReader", typeof(StringReader));
			StudioForm.Environment.RegisterType("StringWriter", typeof(StringWriter));
			StudioForm.Environment.RegisterType("TextReader", typeof(TextReader));
			StudioForm.Environment.RegisterType("TextWriter", typeof(TextWriter));
			StudioForm.Environment.RegisterType("UnmanagedMemoryStream", typeof(UnmanagedMemoryStream));
			StudioForm.Environment.RegisterType("WaitForChangedResult", typeof(WaitForChangedResult));
			StudioForm.Environment.RegisterType("SearchOption", typeof(SearchOption));
			StudioForm.Environment.RegisterType("SeekOrigin", typeof(SeekOrigin));
			StudioForm.Environment.RegisterType("WatcherChangeTypes", typeof(WatcherChangeTypes));
			// The drawing types from here come from System.Drawing, and PrintDocument comes from
			// System.Drawing.Printing.
			StudioForm.Environment.RegisterType("Brush", typeof(Brush));
			StudioForm.Environment.RegisterType("Brushes", typeof(Brushes));
			StudioForm.Environment.RegisterType("Point", typeof(Point));
			StudioForm.Environment.RegisterType("Rectangle", typeof(Rectangle));
			StudioForm.Environment.RegisterType("Size", typeof(Size));
			StudioForm.Environment.RegisterType("Color", typeof(Color));
			StudioForm.Environment.RegisterType("Font", typeof(Font));
			StudioForm.Environment.RegisterType("Region", typeof(Region));
			StudioForm.Environment.RegisterType("StringFormat", typeof(StringFormat));
			StudioForm.Environment.RegisterType("Graphics", typeof(Graphics));
			StudioForm.Environment.RegisterType("PrintDocument", typeof(PrintDocument));
			// Mouse, key, message box, SendKeys and print dialog types come from Windows Forms.
			// MouseEventExtArgs is resolved through the application's own imported namespaces.
			StudioForm.Environment.RegisterType("MouseEventHandler", typeof(MouseEventHandler));
			StudioForm.Environment.RegisterType("MouseEventArgs", typeof(MouseEventArgs));
			StudioForm.Environment.RegisterType("MouseEventExtArgs", typeof(MouseEventExtArgs));
			StudioForm.Environment.RegisterType("KeyEventHandler", typeof(KeyEventHandler));
			StudioForm.Environment.RegisterType("KeyEventArgs", typeof(KeyEventArgs));
			StudioForm.Environment.RegisterType("Keys", typeof(Keys));
			StudioForm.Environment.RegisterType("MessageBox", typeof(MessageBox));
			StudioForm.Environment.RegisterType("MessageBoxButtons", typeof(MessageBoxButtons));
			StudioForm.Environment.RegisterType("MessageBoxIcon", typeof(MessageBoxIcon));
			StudioForm.Environment.RegisterType("SendKeys", typeof(SendKeys));
			StudioForm.Environment.RegisterType("PrintPreviewDialog", typeof(PrintPreviewDialog));
			StudioForm.Environment.RegisterType("PrintDialog", typeof(PrintDialog));
			StudioForm.Environment.RegisterType("PrintPreviewControl", typeof(PrintPreviewControl));
			// The encoding types and StringBuilder come from System.Text.
			StudioForm.Environment.RegisterType("ASCIIEncoding", typeof(ASCIIEncoding));
			StudioForm.Environment.RegisterType("Decoder", typeof(Decoder));
			StudioForm.Environment.RegisterType("Encoder", typeof(Encoder));
			StudioForm.Environment.RegisterType("Encoding", typeof(Encoding));
			StudioForm.Environment.RegisterType("StringBuilder", typeof(StringBuilder));
			StudioForm.Environment.RegisterType("UnicodeEncoding", typeof(UnicodeEncoding));
			StudioForm.Environment.RegisterType("UTF7Encoding", typeof(UTF7Encoding));
			StudioForm.Environment.RegisterType("UTF8Encoding", typeof(UTF8Encoding));
			// Strings is the Microsoft.VisualBasic string helper module, exposed under the same
			// name.
			StudioForm.Environment.RegisterType("Strings", typeof(Strings));
		}
		#region Lua Functions
		/// <summary>
		/// Catches a lua exception and allows custom code to execute.
		/// </summary>
		/// <param name="callee"></param>
		/// <param name="handler"></param>
		public void CatchException(LuaFunction callee, LuaFunction handler)
		{

			// Stays null unless the callee throws and the handler runs.
			object[] ret = null;
			try
			{
				// The callee is called with no arguments, and its return values are discarded.
				callee.Call(new object[] { });

			}
			catch (Exception e)
			{
				// The handler receives the caught .NET exception as its only argument. An error
				// raised inside the handler itself propagates out of CatchException.
				ret = handler.Call(new object[] { e });
				// Outcome depends on the handler's first return value. true rethrows the original
				// exception, an Exception object is thrown in its place, and nil, false or any
				// other value swallows the error so CatchException returns normally.
				if (ret != null)
				{
					if (ret.Length > 0)
					{
						if ((ret[0] is bool) && ((bool)ret[0] == true))
						{
							throw e;
						}
						else if (ret[0] is Exception)
						{
							throw (Exception)ret[0];
						}
					}
				}
			}

		}
		/// <summary>
		/// Returns "nil" for null and otherwise the full .NET type name, e.g. "System.String" for a
		/// string argument.
		/// </summary>
		public string TypeOf(object check)
		{

			return check == null ? "nil" : check.GetType().ToString();
		}
		/// <summary>
		/// Writes the message as a whole line to the studio form's output console.
		/// </summary>
		public void PrintLine(string message)
		{

			this.StudioForm.Output.WriteConsole(message);
		}
		/// <summary>
		/// Unlike PrintLine, this adds no newline, so consecutive calls continue on the same
		/// console line.
		/// </summary>
		public void Print(string message)
		{

			this.StudioForm.Output.WriteConsoleNoNewline(message);
		}
		/// <summary>
		/// Behaves the same as PrintLine; it is registered under the name "print", which scripts
		/// use for ordinary printing.
		/// </summary>
		public void print(string message)
		{

			this.StudioForm.Output.WriteConsole(message);
		}
		/// <summary>
		/// Creates the QuickStart object on the first call only, bound to this environment's form;
		/// later calls reuse it, and it is repointed whenever the Lua instance changes.
		/// </summary>
		public void QuickStartRegister(string methodName)
		{
			if (this.quickStart == null)
			{
				this.quickStart = new QuickStart(this.StudioForm);
			}
			this.quickStart.RegisterMethod(methodName);
		}
		public void QuickStartUnregister(string methodName)
		{
			// Unregistering before anything was ever registered does nothing.
			if (this.quickStart == null)
			{
				return;
			}
			this.quickStart.UnregisterMethod(methodName);
		}
		/// <summary>
		/// Replaces any timer with the same name: the old one is stopped and removed before the new
		/// one is stored. The new timer is built first, so a failed construction leaves the old
		/// timer running.
		/// </summary>
		public LuaTimer CreateTimer(string timerName, int interval, string callbackName)
		{
			try
			{
				// Converts method-call syntax into field-access syntax, e.g. "player:tick" becomes
				// "player.tick"; a null callbackName throws here and ends up wrapped below.
				callbackName = callbackName.Replace(":", ".");
				// The timer is bound to the Lua instance current at this moment, which is why
				// instance changes discard all timers.
				var luaTimer = new LuaTimer(StudioForm.Environment, interval, callbackName);
				if (timerTable.ContainsKey(timerName))
				{
					var oldTimer = (LuaTimer)timerTable[timerName];
					oldTimer.Stop();
					timerTable.Remove(timerName);
				}
				// Add cannot hit a duplicate key, because any existing entry with this name was
				// removed just above.
				timerTable.Add(timerName, luaTimer);
				// Each successful creation is appended to default.log with the timer's name,
				// interval and callback.
				Logger.WriteToLog("default.log", "CreateTimer: " + timerName + ", " + interval + ", " + callbackName);
				return luaTimer;
			}
			catch (Exception e)
			{
				// Any failure, including a null timerName rejected by the Hashtable, reaches the
				// script as a LuaException prefixed with the timer name.
				throw new LuaException(timerName + ": Error creating timer: " + e.Message);
			}
		}
		/// <summary>
		/// The Hashtable indexer returns null for an unknown name, so scripts get nil rather than
		/// an error.
		/// </summary>
		public LuaTimer GetTimer(string timerName)
		{
			return (LuaTimer)timerTable[timerName];
		}
		/// <summary>
		/// Writes one console line per timer, e.g. "Timer:(t1) Interval:(500ms) Elapsed:(120ms)
		/// (Running)"; nothing is written when there are no timers.
		/// </summary>
		public void ListTimers()
		{
			foreach (string key in timerTable.Keys)
			{
				var timer = (LuaTimer)timerTable[key];
				// Null entries are skipped; only timers that exist produce a line.
				if (timer != null)
				{
					StudioForm.Output.WriteConsole("Timer:(" + key + ") Interval:(" + timer.Interval + "ms) Elapsed:(" + timer.Elapsed + "ms) " + (timer.IsStarted ? "(Running)" : "(Stopped)"));
				}
			}
		}
		#endregion
		#region Private Functions

		/// <summary>
		/// Shared by all environments and appended to by both constructors; it is the only registry
		/// FindEnvironment and ShutdownEnvironments consult.
		/// </summary>
		private static List<LuaEnvironment> instanceList = new List<LuaEnvironment>();
		/// <summary>
		/// Maps each timer name to its LuaTimer for this environment only. It is emptied on every
		/// Lua instance change.
		/// </summary>
		private Hashtable timerTable = new Hashtable();
		/// <summary>
		/// Created lazily by QuickStartRegister; stays null until a script first registers a
		/// method.
		/// </summary>
		private QuickStart quickStart;
		/// <summary>
		/// Binds the public method of the same name to this instance, so calls from Lua run against
		/// this environment. GetMethod without types fails with an ambiguity error if the name is
		/// overloaded.
		/// </summary>
		private void RegFunc(string functionName)
		{

			StudioForm.Environment.RegisterFunction(functionName, this, typeof(LuaEnvironment).GetMethod(functionName));
		}
		/// <summary>
		/// Picks the overload whose parameter types match exactly, e.g. CreateTimer with string,
		/// int and string, and exposes it to Lua under the method's own name.
		/// </summary>
		private void RegFunc(string functionName, Type[] types)
		{

			StudioForm.Environment.RegisterFunction(functionName, this, typeof(LuaEnvironment).GetMethod(functionName, types));
		}
		#endregion

	}
}
