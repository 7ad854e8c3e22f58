/*
 * Command-line helper that performs one install or update step per run, chosen by the first
 * argument. The steps move staged files from the TempDir folder under the install directory into
 * place, run staged executables and wait for each one, register COM DLLs through regsvr32,
 * reinstall assemblies with the GacUtil.exe in the install folder, and adjust registry values. The
 * static fields resolve the install, temp, system and Windows folders once at startup, and the
 * helpers build their paths from them. The WReg_ cases do no work of their own: they queue a run
 * of the copy of this executable in TempDir under the machine RunOnce key, so the matching Update
 * case runs at the next logon.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Ini;

namespace Going9Command
{
	public class Program
	{
		/// <summary>
		/// Shell folder identifiers passed to SHGetSpecialFolderPath in AddShortcut to locate the
		/// all-users Start menu programs folder and the public desktop.
		/// </summary>
		const int CSIDL_COMMON_PROGRAMS = 0x17;

        const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x19;

		/// <summary>
		/// Fills the caller's buffer with the folder path; AddShortcut passes 260-character buffers
		/// and fCreate false, so the folder is never created here.
		/// </summary>
		[DllImport("shell32.dll")]
        static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder, bool fCreate);

		/// <summary>
		/// Each helper assigns a new Process to one of these fields before starting it, so a field
		/// holds only the most recent launch.
		/// </summary>
		static Process m_RunGacUtilProcess = null;
		static Process m_RegComDllProcess = null;
		static Process m_RunExeProcess = null;

		/// <summary>
		/// Static initializers run in textual order before Main, so m_updateTempDir can use
		/// m_installDir; for example, an InstallDir of D:\App gives a temp folder of
		/// D:\App\TempDir.
		/// </summary>
		static string m_installDir = GetGoing9InstallDir();
		static string m_updateTempDir = m_installDir + @"\TempDir";
		static string m_systemDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
		static string m_winDir = Environment.GetEnvironmentVariable("windir");
		static string m_buildDate = GetGoing9BuildDate();

		static void Main(string[] args)
		{
			// With no arguments the program exits without doing anything; the cases that read
			// args[1] or args[2] expect those arguments to be supplied.
			if (args.Length < 1)
			{
				return;
			}

			switch (args[0])
			{
				case "DetectIME" :
					DetectDefaultIME(); 
					break;

				case "UpdateFinish":
					WriteIniFinish();
					break;

				case "Run" :
					string strRunPath = "";
					// The second argument picks the base folder and the third is a file name
					// relative to it; for example, Run TempDir setup.exe starts TempDir\setup.exe
					// with TempDir as its working directory. An unrecognised folder name runs
					// nothing.
					switch (args[1])
					{
						case "InstallDir":
							strRunPath = m_installDir + @"\" + args[2];
							Run(m_installDir, strRunPath);
							break;

						case "TempDir":
							strRunPath = m_updateTempDir + @"\" + args[2];
							Run(m_updateTempDir, strRunPath);
							break;

						case "SystemDir":
							strRunPath = m_systemDir + @"\" + args[2];
							Run(m_systemDir, strRunPath);
							break;

						case "WinDir":
							strRunPath = m_winDir + @"\" + args[2];
							Run(m_winDir, strRunPath);
							break;
					}
					break;

				case "SetBuildDate" :
					SetBuildDate(args[1]);
					break;

				case "RegCOMDll" :
					RegComDll(true, args[1]);
					break;

				case "UnRegCOMDll" :
					RegComDll(false, args[1]);
					break;

				case "MoveFile":
					MoveFile(args[1], args[2]);
					break;

				case "DeleteFile":
					DeleteFile(args[1]);
					break;

				case "UpdateGacDll":
					GacDll(args[1]);
					break;

				//If setup.exe update failed, it will run those command at next time left to set.
				case "WReg_UDRelateDlls":
					// The call with an empty key and value acts as a probe: it returns false when
					// GOING9_UPDATE_CANCEL is set or RunOnce cannot be opened, and then nothing is
					// queued. On success it also writes an empty default value to the key.
					if(SetRunOnce("", ""))
					{
						// NC9BuildDate is the same value name in every WReg_ case, so the most
						// recently queued build date replaces any earlier one.
						SetRunOnce("1_UDRelateDll", "\"" + m_updateTempDir + @"\Going9Command.exe"" UpdateRelateDlls");
						// A build date is queued only when exactly one extra argument is given,
						// and SetBuildDate replays it at the next run.
						if (args.Length == 2)
						{
							SetRunOnce("NC9BuildDate", "\"" + m_updateTempDir + @"\Going9Command.exe"" SetBuildDate " + args[1]);
						}
					}
					break;
					
				case "UpdateRelateDlls":
					// RelateDlls.exe runs first, and the two system-folder moves are chained, so
					// the GAC reinstalls and the cleanup happen only if both moves succeed; a
					// failed move leaves RelateDlls.exe in TempDir.
					Run(m_updateTempDir, m_updateTempDir + @"\RelateDlls.exe");
					if(MoveFile(m_updateTempDir + @"\going9.ime", m_systemDir + @"\going9.ime"))
					{
						if(MoveFile(m_updateTempDir + @"\OVIMEUIManaged.dll", m_systemDir + @"\OVIMEUIManaged.dll"))
						{
							GacDll(m_installDir + @"\GOForms.dll");
							GacDll(m_installDir + @"\GetCharMapCode.dll");
							GacDll(m_installDir + @"\System.Data.SQLite.dll");
							GacDll(m_installDir + @"\Go9Util.dll");
							DeleteFile(m_updateTempDir + "\\RelateDlls.exe");
						}
					}
					break;

				//If setup.exe update failed, it will run those command at next time left to set.
				case "WReg_UDRelateData":
					if (SetRunOnce("", ""))
					{
						SetRunOnce("2_UDRelateData", "\"" + m_updateTempDir + @"\Going9Command.exe"" UpdateRelateData");
						if (args.Length == 2)
						{
							SetRunOnce("NC9BuildDate", "\"" + m_updateTempDir + @"\Going9Command.exe"" SetBuildDate " + args[1]);
						}
					}
					break;

				case "UpdateRelateData":
					// RelateData.exe runs while these two COM servers are unregistered; they are
					// registered again after it finishes, using whatever files are then on disk.
					RegComDll(false, m_installDir + @"\Reg\DJRegisterDP.dll");
					RegComDll(false, m_installDir + @"\UpdateFile\ProductUpdateCOM.dll");

					// If RelateData.exe was not staged, MoveFile, Run and the later DeleteFile all
					// do nothing, because each one checks that the file exists.
					MoveFile(m_updateTempDir + @"\RelateData.exe", m_installDir + @"\RelateData.exe");
					Run(m_installDir, m_installDir + @"\RelateData.exe");
					GacDll(m_installDir + @"\Reg\IQLIB_CS_SECURITY_VS2005.dll");

					RegComDll(true, m_installDir + @"\Reg\DJRegisterDP.dll");
					RegComDll(true, m_installDir + @"\UpdateFile\ProductUpdateCOM.dll");
					
					//Reset Hotkey and reorder list 
					Run(m_installDir, m_installDir + @"\Go9Util.exe", "/sethotkey /s");
					Run(m_installDir, m_installDir + @"\Go9ManualAddIme.exe", "/ReorderOnly");
					
					DeleteFile(m_installDir + @"\RelateData.exe");
					
					// Shortcuts are refreshed only on this path and through the AddShortcut
					// command.
					AddShortcut();
					break;

				//If setup.exe update failed, it will run those command at next time left to set.
				case "WReg_UDRelateSystem":
					if (SetRunOnce("", ""))
					{
						SetRunOnce("3_UDRelateSystem", "\"" + m_updateTempDir + @"\Going9Command.exe"" UpdateRelateSystem");
						if (args.Length == 2)
						{
							SetRunOnce("NC9BuildDate", "\"" + m_updateTempDir + @"\Going9Command.exe"" SetBuildDate " + args[1]);
						}
					}
					break;

				case "UpdateRelateSystem":
					// SystemDir.exe is expected to be in the system folder already; it is run
					// there and then deleted.
					Run(m_systemDir, m_systemDir + @"\SystemDir.exe");
					DeleteFile(m_systemDir + @"\SystemDir.exe");
					break;

				//If setup.exe update failed, it will run those command at next time left to set.
				case "WReg_UDSkinData":
					if (SetRunOnce("", ""))
					{
						SetRunOnce("4_UDSkinData", "\"" + m_updateTempDir + @"\Going9Command.exe"" UpdateSkinData");
						if (args.Length == 2)
						{
							SetRunOnce("NC9BuildDate", "\"" + m_updateTempDir + @"\Going9Command.exe"" SetBuildDate " + args[1]);
						}
					}
					break;

				case "UpdateSkinData":
					MoveFile(m_updateTempDir + @"\SkinData.exe", m_installDir + @"\SkinData.exe");
					Run(m_installDir, m_installDir + @"\SkinData.exe");
					DeleteFile(m_installDir + @"\SkinData.exe");
					break;

				//If setup.exe update failed, it will run those command at next time left to set.
				case "WReg_UDSpecialPatch":
					if (SetRunOnce("", ""))
					{
						SetRunOnce("0_UDSpecialPatch", "\"" + m_updateTempDir + @"\Going9Command.exe"" UpdateSpecialPatch");
						if (args.Length == 2)
						{
							SetRunOnce("NC9BuildDate", "\"" + m_updateTempDir + @"\Going9Command.exe"" SetBuildDate " + args[1]);
						}
					}
					break;

				// Same sequence as UpdateRelateData, with SpecialPatch.exe in place of
				// RelateData.exe and without the hotkey, reorder and shortcut steps.
				case "UpdateSpecialPatch":
					RegComDll(false, m_installDir + @"\Reg\DJRegisterDP.dll");
					RegComDll(false, m_installDir + @"\UpdateFile\ProductUpdateCOM.dll");

					MoveFile(m_updateTempDir + @"\SpecialPatch.exe", m_installDir + @"\SpecialPatch.exe");
					Run(m_installDir, m_installDir + @"\SpecialPatch.exe");
					GacDll(m_installDir + @"\Reg\IQLIB_CS_SECURITY_VS2005.dll");

					RegComDll(true, m_installDir + @"\Reg\DJRegisterDP.dll");
					RegComDll(true, m_installDir + @"\UpdateFile\ProductUpdateCOM.dll");

					DeleteFile(m_installDir + @"\SpecialPatch.exe");
					break;

				case "UpdateCOMDll" :
					RegComDll(false, args[1]);
					// args[1] is the full destination path, and the replacement comes from TempDir
					// under the same file name; for example, C:\X\a.dll is replaced by
					// TempDir\a.dll. Registration is dropped before the copy and restored after
					// it.
					MoveFile(m_updateTempDir + @"\" + args[1].Substring(args[1].LastIndexOf('\\') + 1), args[1]);
					RegComDll(true, args[1]);
					break;

				case "NgenGoForms" :
					NgenGoForms(true);
					break;

				case "UnNgenGoForms" :
					NgenGoForms(false);
					break;

				case "AddShortcut" :
					AddShortcut();
					break;
			
			}
		}

		//Write "UpdateFinish" in Product.ini when Setup.exe Update
		static void WriteIniFinish()
		{
			// SetBuildDate also calls this, after it has stored the date.
			IniFile oIniFile = new IniFile(m_installDir + @"\UpdateFile\Product.ini");
			oIniFile.IniWriteValue("Product","UpdateFinish","1");
		}

		/// <summary>
		/// Do GOForms.dll Ngen.
		/// </summary>
		/// <param name="type">True:Install, False:Uninstall.</param>
		static void NgenGoForms(bool type)
		{
			// Only this fixed .NET Framework 2.0 ngen path is tried, and nothing runs if it is
			// missing. The wait makes sure the native-image install or uninstall has finished
			// before the method returns.
			string ngenPath = m_winDir + @"\Microsoft.NET\Framework\v2.0.50727\ngen.exe";
			if (File.Exists(ngenPath))
			{
				m_RunExeProcess = new Process();
				m_RunExeProcess.StartInfo.FileName = ngenPath;
				m_RunExeProcess.StartInfo.WorkingDirectory = m_winDir; 
				if (type)
				{
					m_RunExeProcess.StartInfo.Arguments = "\"install\" \"" + m_installDir + "\\GOForms.dll\""; 
				}
				else
				{
					m_RunExeProcess.StartInfo.Arguments = "\"uninstall\" \"" + m_installDir + "\\GOForms.dll\""; 
				}

				m_RunExeProcess.Start();
				m_RunExeProcess.WaitForExit();
			}
		}
		
		/// <summary>
		/// Do Needed Gac Dlls.
		/// </summary>
		static void GacDll(string filepath)
		{
			// One Process object is reused, so the second Start launches a fresh GacUtil.exe with
			// the install arguments. The uninstall runs only when the target already exists; the
			// move from TempDir and the install always run, even when nothing was moved.
			m_RunGacUtilProcess = new Process();
			m_RunGacUtilProcess.StartInfo.FileName = m_installDir + @"\GacUtil.exe";
			m_RunGacUtilProcess.StartInfo.WorkingDirectory = m_installDir; 
			
			if (File.Exists(filepath))
			{
				m_RunGacUtilProcess.StartInfo.Arguments = "\"uninstall\" \"" + filepath + "\""; 
				m_RunGacUtilProcess.Start();
				m_RunGacUtilProcess.WaitForExit();
			}

			//wait for gacutil to uninstall the dll.
			System.Threading.Thread.Sleep(500);
			// The source is TempDir plus the part of filepath after its last backslash. With no
			// backslash, LastIndexOf returns -1, so Substring starts at 0 and uses the whole
			// string.
			MoveFile(m_updateTempDir + @"\" + filepath.Substring(filepath.LastIndexOf('\\') + 1), filepath);
			//wait for file move.
			System.Threading.Thread.Sleep(500);

			m_RunGacUtilProcess.StartInfo.Arguments = "\"install\" \"" + filepath + "\""; 
			m_RunGacUtilProcess.Start();
			m_RunGacUtilProcess.WaitForExit();
		}
		
		/// <summary>
		/// Move file, if destination file exists then it will be overed write.
		/// </summary>
		/// <param name="source">Source file name.</param>
		/// <param name="dest">Destination file name.</param>
		/// <returns>True:Sussess, False:Fail.</returns>
		public static bool MoveFile(string source, string dest)
		{
			// Copies with overwrite and then deletes the source, so an existing destination is
			// replaced. A missing source or a failed copy returns false and leaves the source in
			// place.
			if (File.Exists(source))
			{
				try
				{
					File.Copy(source, dest, true);
				}
				catch
				{
					return false;
				}
				File.Delete(source);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Remove file, to make sure the file is removed until the file doesn't exists. 
		/// </summary>
		/// <param name="file">Full path file name.</param>
		/// <returns>True:Sussess, False:Fail.</returns>
		public static bool DeleteFile(string file)
		{
			// Returns false both when the file is absent and when the delete throws; none of the
			// callers in this file read the result.
			if (File.Exists(file))
			{
				try
				{
					File.Delete(file);
				}
				catch { return false; }

				return true;
			}

			return false;
		}

		/// <summary>
		/// Run specific file.
		/// </summary>
		/// <param name="szWorkpath">Where the file is.</param>
		/// <param name="szName">Process Name. Ex."Test.exe".</param>
		public static void Run(string szWorkpath, string szName)
		{
			// Does nothing when the executable is missing; otherwise it blocks until the program
			// exits, and this blocking is what keeps Main's update steps in sequence.
			if (File.Exists(szName))
			{
				m_RunExeProcess = new Process();
				m_RunExeProcess.StartInfo.FileName = szName;
				m_RunExeProcess.StartInfo.WorkingDirectory = szWorkpath;
				m_RunExeProcess.Start();
				m_RunExeProcess.WaitForExit();
			}
		}

		/// <summary>
		/// Run specific file.
		/// </summary>
		/// <param name="szWorkpath">Where the file is.</param>
		/// <param name="szName">Process Name. Ex."Test.exe".</param>
		/// <param name="szArgs">Given arguments.</param>
		public static void Run(string szWorkpath, string szName, string szArgs)
		{
			// Same as the two-argument overload, with the command line passed through unchanged.
			if(File.Exists(szName))
			{
				m_RunExeProcess = new Process();
				m_RunExeProcess.StartInfo.FileName = szName;
				m_RunExeProcess.StartInfo.WorkingDirectory = szWorkpath;
				m_RunExeProcess.StartInfo.Arguments = szArgs;
				m_RunExeProcess.Start();
				m_RunExeProcess.WaitForExit();
			}
		}

		/// <summary>
		/// Register or Un-Register specfic dll except the dll to register is raised some error.
		/// </summary>
		/// <param name="reg">True : Register, False : Un-Register</param>
		/// <param name="szDllName">DLL name</param>
		public static void RegComDll(bool reg, string szDllName)
		{
			// regsvr32 is started directly with UseShellExecute false; /s suppresses its dialogs
			// and /u unregisters. Only a failure to start it reaches the catch, which prints the
			// error and waits for Enter.
			if (File.Exists(szDllName))
			{
				try
				{
					m_RegComDllProcess = new Process();
					m_RegComDllProcess.StartInfo.FileName = "regsvr32.exe";
					m_RegComDllProcess.StartInfo.UseShellExecute = false;
					m_RegComDllProcess.StartInfo.Arguments = (reg) ? (" /s \"" + szDllName +"\"") : (" /s/u \"" + szDllName +"\"");
					m_RegComDllProcess.Start();
					m_RegComDllProcess.WaitForExit();
				}
				catch(Exception exc) 
				{
					Console.WriteLine("The following DLL did not register.\n" + szDllName + "\n Reason:\n" + exc, exc.InnerException); 
					Console.ReadLine();
				}
			}
		}

		/// <summary>
		/// Set BuildDate to Registry.
		/// </summary>
		/// <param name="szBuildDate">BuildDate.</param>
		public static void SetBuildDate(string szBuildDate)
		{
			try
			{
				// Opens the product key under HKLM for writing. If the key is missing or the write
				// throws, the exception is swallowed and WriteIniFinish is skipped, so the INI
				// flag is set only after the date is stored.
				RegistryKey rkLocalMachine = Registry.LocalMachine;
				RegistryKey rkGoing9 = rkLocalMachine.OpenSubKey(@"Software\VELRATO Technology\Going9", true);
				rkGoing9.SetValue("BuildDate", szBuildDate);
				rkGoing9.Close();

				WriteIniFinish();
			}
			catch {}
		}

		//Get Going9 installation folder.
		public static string GetGoing9InstallDir()
		{
			try
			{
				// Tries to create the key when it is absent, and returns the fixed default path
				// when the key still cannot be opened, when InstallDir is missing, or when any
				// registry call throws. The static initializers call this before Main.
				RegistryKey rkLocalMachine = Registry.LocalMachine;

				//创建或者打开指定的注册表子项:如果不存在则创建
				RegistryKey rkGoing9 = rkLocalMachine.OpenSubKey(@"SOFTWARE\VELRATO Technology\Going9");
				if (rkGoing9 == null) 
				{
					rkLocalMachine.CreateSubKey(@"SOFTWARE\VELRATO Technology\Going9");
					rkGoing9 = rkLocalMachine.OpenSubKey(@"SOFTWARE\VELRATO Technology\Going9");
				}

				if (rkGoing9 == null) 
				{
					return "C:\\Program Files\\VELRATO Technology\\Going9";
				}

				string regValue = rkGoing9.GetValue("InstallDir", @"C:\Program Files\VELRATO Technology\Going9").ToString();
				rkGoing9.Close();

				return regValue;
			}
			catch
			{
				return "C:\\Program Files\\VELRATO Technology\\Going9";
			}
		}

		//Get Going9 BuildDate.
		public static string GetGoing9BuildDate()
		{
			try
			{
				// Same lookup as GetGoing9InstallDir, returning the text NotGet in place of a date
				// on every failure.
				RegistryKey rkLocalMachine = Registry.LocalMachine;

				//创建或者打开指定的注册表子项:如果不存在则创建
				RegistryKey rkGoing9 = rkLocalMachine.OpenSubKey(@"SOFTWARE\VELRATO Technology\Going9");
				if (rkGoing9 == null)
				{
					rkLocalMachine.CreateSubKey(@"SOFTWARE\VELRATO Technology\Going9");
					rkGoing9 = rkLocalMachine.OpenSubKey(@"SOFTWARE\VELRATO Technology\Going9");
				}

				if (rkGoing9 == null)
				{
					return "NotGet";
				}

				string regValue = rkGoing9.GetValue("BuildDate", "NotGet").ToString();
				rkGoing9.Close();

				return regValue;
			}
			catch
			{
				return "NotGet";
			}
		}

		/// <summary>
		/// 1. Set the relatively update patch waiting to be set at first logon.
		/// 2. Set after SetupBase upgrade, the stable version buildDate znew value.
		/// </summary>
		public static bool SetRunOnce(string key, string value)
		{
			// Setting GOING9_UPDATE_CANCEL to any value blocks every RunOnce write. The key is
			// opened for writing under HKLM and created if absent; the method returns true only
			// after the value is written.
			if(Environment.GetEnvironmentVariable("GOING9_UPDATE_CANCEL") != null)
			{
				return false;
			}

			RegistryKey rkLocalMachine = Registry.LocalMachine;
			try
			{
				RegistryKey rkRunOnce = rkLocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", true);
				if (rkRunOnce == null)
				{
					rkLocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce");
					rkRunOnce = rkLocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", true);
				}
				if (rkRunOnce == null)
				{
					return false;
				}

				rkRunOnce.SetValue(key, value);
				rkRunOnce.Close();
			}
			catch
			{
				return false;
			}
			
			return true;
		}

		static void DetectDefaultIME()
		{
			// IQIMECheck.exe runs only after the preload list has been changed.
			if (CheckIME_Preload())
			{
				ChangeIME_Preload();
				Run(m_installDir, m_installDir + @"\IQIMECheck.exe");
			}
		}

		/// <summary>
		/// Check Default(1) is Going9 IME.
		/// </summary>
		public static bool CheckIME_Preload()
		{
			// Reads slot 1 of the current user's preload list, looks up that layout under
			// ControlSet001, and returns true only when its Ime File value matches the name below.
			// Layout 00000404 returns false without a lookup, and a missing layout key throws on
			// the null rkTemp, which is caught as false.
			string v1;
			string IME_File;
			RegistryKey rk_User = Registry.CurrentUser;
			RegistryKey rkKLP = rk_User.OpenSubKey("Keyboard Layout\\Preload", true);
			if (rkKLP == null)
			{
				rk_User.CreateSubKey("Keyboard Layout\\Preload");
				rkKLP = rk_User.OpenSubKey("Keyboard Layout\\Preload", false);
			}

			try
			{
				v1 = rkKLP.GetValue("1", "").ToString();
				if (v1 == "00000404") return false;

				RegistryKey rkMachine = Registry.LocalMachine;
				RegistryKey rkTemp = rkMachine.OpenSubKey("System\\ControlSet001\\Control\\Keyboard Layouts\\" + v1, false);

				IME_File = rkTemp.GetValue("Ime File", "").ToString();
				if (IME_File == "GOING9.IME")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Make Default(1) is Going9 IME when Going9 first installed.
		/// </summary>
		public static void ChangeIME_Preload()
		{
			string v1, v2;

			// Makes the .DEFAULT user's first layout (v2) the current user's first while keeping
			// the old first entry (v1). For example, default 1=A with user 1=B, 2=C, 3=A gives
			// 1=A, 2=C, 3=B; if A is not found, B is written to slot ValueCount+1, so slot 3 when
			// the list has two entries.
			RegistryKey rkUser = Registry.Users;
			RegistryKey rkKLP = rkUser.OpenSubKey(".DEFAULT\\Keyboard Layout\\Preload", false);
			v2 = rkKLP.GetValue("1", "").ToString();
			rkKLP.Close();

			rkUser = Registry.CurrentUser;
			rkKLP = rkUser.OpenSubKey("Keyboard Layout\\Preload", true);

			try
			{
				bool bReorder = false;
				v1 = rkKLP.GetValue("1", "").ToString();
				// Slot names are decimal strings starting at 2, and the loop expects them to run
				// without gaps up to ValueCount.
				for (int i = 2; i <= rkKLP.ValueCount; i++)
				{
					if (rkKLP.GetValue("" + i, "").ToString() == v2)
					{
						rkKLP.SetValue("" + i, v1);
						bReorder = true;
						break;
					}
				}

				if (!bReorder)
				{
					int addPrefix = rkKLP.ValueCount + 1;
					rkKLP.SetValue("" + addPrefix, v1);
				}
			}
			catch (Exception){}

			// Slot 1 is written outside the try, so it is set even if the reorder above threw.
			rkKLP.SetValue("1", v2);
			rkKLP.Close();
		}

		static void AddShortcut()
		{
			// Picks the shortcut set by which Start menu programs folder exists. The folder named
			// in Chinese characters is checked first; if it exists, its matching .lnk is copied
			// from TempDir into that folder and onto the public desktop, overwriting. Otherwise
			// the English-named folder is tried with the other .lnk.
			StringBuilder szPath = new StringBuilder(260);
			StringBuilder szPublicDesktopPath = new StringBuilder(260);
			SHGetSpecialFolderPath(IntPtr.Zero, szPath, CSIDL_COMMON_PROGRAMS, false);
			SHGetSpecialFolderPath(IntPtr.Zero, szPublicDesktopPath, CSIDL_COMMON_DESKTOPDIRECTORY, false);
			string strCheckNCProPath;
			string strCheckGOProPath;

			strCheckNCProPath = szPath.ToString() + "\\自然輸入9專業版";

			if (Directory.Exists(strCheckNCProPath))
			{
				if (File.Exists(Path.Combine(m_updateTempDir, "自然輸入9啟動設定.lnk")))
				{
					strCheckNCProPath = Path.Combine(szPath.ToString(), "自然輸入9專業版");

					File.Copy(Path.Combine(m_updateTempDir, "自然輸入9啟動設定.lnk"), Path.Combine(strCheckNCProPath, "自然輸入9啟動設定.lnk"), true);
					File.Copy(Path.Combine(m_updateTempDir, "自然輸入9啟動設定.lnk"), Path.Combine(szPublicDesktopPath.ToString(), "自然輸入9啟動設定.lnk"), true);
				}

				// Both staged shortcuts are deleted from TempDir once either folder is found; if
				// neither folder exists, they stay in TempDir.
				DeleteFile(Path.Combine(m_updateTempDir, "自然輸入9啟動設定.lnk"));
				DeleteFile(Path.Combine(m_updateTempDir, "Going9 Quick Start.lnk"));
			}
			else
			{
				strCheckGOProPath = Path.Combine(szPath.ToString(), "Going Input 9 Professional");

				if (Directory.Exists(strCheckGOProPath))
				{
					if (File.Exists(Path.Combine(m_updateTempDir, "Going9 Quick Start.lnk")))
					{
						File.Copy(Path.Combine(m_updateTempDir, "Going9 Quick Start.lnk"), Path.Combine(strCheckGOProPath, "Going9 Quick Start.lnk"), true);
						File.Copy(Path.Combine(m_updateTempDir, "Going9 Quick Start.lnk"), Path.Combine(szPublicDesktopPath.ToString(), "Going9 Quick Start.lnk"), true);
					}

					DeleteFile(Path.Combine(m_updateTempDir, "自然輸入9啟動設定.lnk"));
					DeleteFile(Path.Combine(m_updateTempDir, "Going9 Quick Start.lnk"));
				}
			}
		}
	}
}
