using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using myNamespace.Properties;

namespace myNamespace
{
	public class FormMain : Form
	{
		private string MY_SERIAL;

		private IContainer components = null;

		private Button btnCheckKey;

		private TextBox txtSerial;

		private Label label2;

		private CheckBox chkDemo;

		private Label labeltop;

		private PictureBox pictureBox1;

		public FormMain()
		{
			InitializeComponent();
		}

		private void FormMain_Load(object sender, EventArgs e)
		{
			MY_SERIAL = _MODULE.GetRegistryCurrentUser(_BASE.REG_KEY, "SerialKey");
			if (!(MY_SERIAL == "") && !(MY_SERIAL == _BASE.DEMO_KEY) && CHECK_SERIAL_KEY(MY_SERIAL, bMSG: true))
			{
				StartSetup(bMSG: false);
				Application.Exit();
			}
		}

		private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
		{
		}

		private void btnCheckKey_Click(object sender, EventArgs e)
		{
			btnCheckKey.Focus();
			MY_SERIAL = txtSerial.Text.Trim();
			if (CHECK_SERIAL_KEY(MY_SERIAL, bMSG: true))
			{
				_MODULE.SAVE_GENERAL_LOG("<INSTALL>", "", _BASE.LOG_PATH);
				StartSetup(bMSG: true);
				Application.Exit();
			}
		}

		private void StartSetup(bool bMSG)
		{
			base.WindowState = FormWindowState.Minimized;
			_MODULE.SetRegistryCurrentUser(_BASE.REG_KEY, "SerialKey", MY_SERIAL);
			_MODULE.SetRegistryCurrentUser(_BASE.REG_KEY, "Setup Date", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
			_MODULE.KILL_PROCESS("rabbitstock");
			base.Visible = false;
			bool failed = false;
			try
			{
				string directoryName = Path.GetDirectoryName(Application.ExecutablePath);
				using (Process process = new Process
				{
					StartInfo = 
					{
						WorkingDirectory = directoryName,
						FileName = directoryName + "\\installbase.exe",
						CreateNoWindow = true,
						Arguments = "/verysilent /1111",
						UseShellExecute = false,
						RedirectStandardOutput = false
					}
				})
				{
					process.Start();
					process.WaitForExit();
					failed = process.ExitCode != 0;
				}
				if (!failed)
				{
					string[] programInfo = _MODULE.GET_PROGRAM_INFO();
					_MODULE.ADD_WIN_PROGRAM_PANEL("RabbitChart Package", "RABBIT CHART", programInfo[1], programInfo[2], programInfo[3], _BASE.APP_PATH + "\\removercall.exe");
				}
			}
			catch
			{
				failed = true;
			}
			try
			{
				Directory.Delete(_BASE.APP_PATH + "\\SETUP", recursive: true);
			}
			catch
			{
			}
			base.TopMost = true;
			if (bMSG || failed)
			{
				if (!failed)
				{
					MessageBox.Show("프로그램 설치가 성공적으로 완료되었습니다.", "프로그램 설치", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				else
				{
					MessageBox.Show("일부 설치 파일이 없습니다.\r\n제품 설치를 중단합니다.", "프로그램 설치", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
			else
			{
				MessageBox.Show("프로그램 설치가 성공적으로 완료되었습니다.", "프로그램 설치", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			Application.Exit();
		}

		private void txtSerial_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				btnCheckKey_Click(null, null);
			}
		}

		private void txtSerial_TextChanged(object sender, EventArgs e)
		{
		}

		private bool CHECK_SERIAL_KEY(string KEY, bool bMSG)
		{
			if (KEY == "")
			{
				if (bMSG)
				{
					MessageBox.Show("인증키가 없습니다.", "프로그램 설치", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				return false;
			}
			if (KEY.Length != 14)
			{
				if (bMSG)
				{
					MessageBox.Show("인증키의 길이가 잘못되었습니다.", "프로그램 설치", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				return false;
			}
			string value = "R";
			string text = KEY.Substring(0, 1);
			if (value.IndexOf(text) == -1)
			{
				if (bMSG)
				{
					MessageBox.Show("인증키의 타입이 잘못되었습니다.", "프로그램 설치", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				return false;
			}
			byte[] bytes = Encoding.ASCII.GetBytes(KEY);
			int num = 7;
			for (int i = 0; i < bytes.Length - 1; i++)
			{
				num += bytes[i];
			}
			num %= 10;
			if (num != bytes[bytes.Length - 1] - 48)
			{
				if (bMSG)
				{
					MessageBox.Show("인증키의 검증값이 일치하지 않습니다.", "프로그램 설치", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				return false;
			}
			return true;
		}

		private void chkDemo_CheckedChanged(object sender, EventArgs e)
		{
			if (chkDemo.Checked)
			{
				txtSerial.UseSystemPasswordChar = true;
				txtSerial.Text = "R1176523968801";
			}
			else
			{
				txtSerial.UseSystemPasswordChar = false;
				txtSerial.Text = "";
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			btnCheckKey = new Button();
			txtSerial = new TextBox();
			label2 = new Label();
			chkDemo = new CheckBox();
			labeltop = new Label();
			pictureBox1 = new PictureBox();
			((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
			SuspendLayout();
			btnCheckKey.BackColor = Color.Transparent;
			btnCheckKey.BackgroundImageLayout = ImageLayout.None;
			btnCheckKey.Image = (Image)componentResourceManager.GetObject("btnCheckKey.Image");
			btnCheckKey.Location = new Point(276, 149);
			btnCheckKey.Name = "btnCheckKey";
			btnCheckKey.Size = new Size(159, 41);
			btnCheckKey.TabIndex = 0;
			btnCheckKey.Text = "프로그램 설치하기";
			btnCheckKey.TextAlign = ContentAlignment.MiddleRight;
			btnCheckKey.TextImageRelation = TextImageRelation.ImageBeforeText;
			btnCheckKey.UseVisualStyleBackColor = false;
			btnCheckKey.Click += new EventHandler(btnCheckKey_Click);
			txtSerial.CharacterCasing = CharacterCasing.Upper;
			txtSerial.ForeColor = SystemColors.WindowText;
			txtSerial.Location = new Point(122, 81);
			txtSerial.Name = "txtSerial";
			txtSerial.Size = new Size(320, 23);
			txtSerial.TabIndex = 0;
			txtSerial.TextChanged += new EventHandler(txtSerial_TextChanged);
			txtSerial.KeyPress += new KeyPressEventHandler(txtSerial_KeyPress);
			label2.AutoSize = true;
			label2.BackColor = Color.Transparent;
			label2.Location = new Point(120, 63);
			label2.Name = "label2";
			label2.Size = new Size(82, 15);
			label2.TabIndex = 7;
			label2.Text = "인증키 입력 : ";
			chkDemo.AutoSize = true;
			chkDemo.BackColor = Color.Transparent;
			chkDemo.ForeColor = SystemColors.ControlText;
			chkDemo.Location = new Point(122, 108);
			chkDemo.Name = "chkDemo";
			chkDemo.Size = new Size(102, 19);
			chkDemo.TabIndex = 32;
			chkDemo.Text = "데모 사용하기";
			chkDemo.UseVisualStyleBackColor = false;
			chkDemo.CheckedChanged += new EventHandler(chkDemo_CheckedChanged);
			labeltop.AutoSize = true;
			labeltop.BackColor = Color.Transparent;
			labeltop.Location = new Point(13, 13);
			labeltop.Name = "labeltop";
			labeltop.Size = new Size(138, 15);
			labeltop.TabIndex = 48;
			labeltop.Text = "정품 인증을 수행합니다.";
			pictureBox1.BackColor = Color.Transparent;
			pictureBox1.Image = (Image)componentResourceManager.GetObject("pictureBox1.Image");
			pictureBox1.Location = new Point(26, 68);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new Size(73, 73);
			pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
			pictureBox1.TabIndex = 49;
			pictureBox1.TabStop = false;
			base.AutoScaleMode = AutoScaleMode.None;
			base.BackColor = Color.White;
			base.BackgroundImage = (Image)componentResourceManager.GetObject("$this.BackgroundImage");
			base.BackgroundImageLayout = ImageLayout.None;
			base.ClientSize = new Size(454, 202);
			Controls.Add(pictureBox1);
			Controls.Add(labeltop);
			Controls.Add(chkDemo);
			Controls.Add(label2);
			Controls.Add(txtSerial);
			Controls.Add(btnCheckKey);
			Font = new Font("맑은 고딕", 9f, FontStyle.Regular, GraphicsUnit.Point, 129);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "FormMain";
			base.StartPosition = FormStartPosition.CenterScreen;
			Text = "프로그램 설치 - 정품 인증";
			base.TopMost = true;
			FormClosed += new FormClosedEventHandler(FormMain_FormClosed);
			Load += new EventHandler(FormMain_Load);
			((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
			ResumeLayout(performLayout: false);
			PerformLayout();
		}
	}
	public static class _MODULE
	{
		public static string[] GET_PROGRAM_INFO()
		{
			return new string[4]
			{
				GetRegistryCurrentUser(_BASE.REG_KEY, "ProgramInfo Name"),
				GetRegistryCurrentUser(_BASE.REG_KEY, "ProgramInfo Version"),
				GetRegistryCurrentUser(_BASE.REG_KEY, "ProgramInfo Publisher"),
				GetRegistryCurrentUser(_BASE.REG_KEY, "ProgramInfo URL")
			};
		}

		public static void ADD_WIN_PROGRAM_PANEL(string oRegKey, string oName, string oVersion, string oCompany, string oURL, string oPathFile)
		{
			try
			{
				using (RegistryKey uninstallKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall"))
				using (RegistryKey registryKey = uninstallKey.CreateSubKey(oRegKey))
				{
					registryKey.SetValue("DisplayIcon", oPathFile);
					registryKey.SetValue("DisplayName", oName);
					registryKey.SetValue("DisplayVersion", oVersion);
					registryKey.SetValue("Publisher", oCompany);
					registryKey.SetValue("URLInfoAbout", oURL);
					registryKey.SetValue("UninstallString", oPathFile);
				}
			}
			catch
			{
			}
		}

		public static void DEL_WIN_PROGRAM_PANEL(string oRegKey)
		{
			try
			{
				RegistryKey uninstallKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
				uninstallKey.DeleteSubKey(oRegKey);
			}
			catch
			{
			}
			try
			{
				RegistryKey wowUninstallKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
				wowUninstallKey.DeleteSubKey(oRegKey);
			}
			catch
			{
			}
		}

		public static string GetRegistryCurrentUser(string oKey, string oName)
		{
			string text = "";
			try
			{
				object value = Registry.CurrentUser.CreateSubKey(oKey).GetValue(oName);
				if (value != null)
				{
					text = value.ToString();
				}
			}
			catch
			{
			}
			return text.Trim();
		}

		public static void SetRegistryCurrentUser(string oKey, string oName, string oValue)
		{
			try
			{
				using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(oKey))
				{
					registryKey.SetValue(oName, oValue);
				}
			}
			catch
			{
			}
		}

		public static void DelRegistryCurrentUser(string oKey, string oName)
		{
			try
			{
				Registry.CurrentUser.CreateSubKey(oKey).DeleteValue(oName);
			}
			catch
			{
			}
		}

		public static string GetRegistryLocalMachine(string oKey, string oName)
		{
			string text = "";
			try
			{
				text = Registry.LocalMachine.OpenSubKey(oKey).GetValue(oName).ToString();
			}
			catch
			{
			}
			return text.Trim();
		}

		public static void SetRegistryLocalMachine(string oKey, string oName, string oValue)
		{
			try
			{
				Registry.LocalMachine.CreateSubKey(oKey).SetValue(oName, oValue);
			}
			catch
			{
			}
		}

		public static void DelRegistryLocalMachine(string oKey, string oName)
		{
			try
			{
				Registry.LocalMachine.CreateSubKey(oKey).DeleteValue(oName);
			}
			catch
			{
			}
		}

		public static int GetIntegerFromString(string oNumber, int oDefault)
		{
			int result = oDefault;
			try
			{
				result = Convert.ToInt32(oNumber);
			}
			catch
			{
			}
			return result;
		}

		public static bool IS_PROCESS(string pProcessName)
		{
			bool result = false;
			try
			{
				Process[] processes = Process.GetProcesses();
				foreach (Process process in processes)
				{
					if (process.ProcessName.ToLower() == pProcessName.ToLower())
					{
						result = true;
						break;
					}
				}
			}
			catch
			{
			}
			return result;
		}

		public static void KILL_PROCESS(string pProcessName)
		{
			try
			{
				Process[] processes = Process.GetProcesses();
				foreach (Process process in processes)
				{
					if (process.ProcessName.ToLower() == pProcessName.ToLower())
					{
						process.Kill();
					}
				}
			}
			catch
			{
			}
		}

		public static string SYSTEM_DRIVE()
		{
			try
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 2);
			}
			catch
			{
			}
			return "NONE";
		}

		public static void SAVE_GENERAL_LOG(string oType, string oDetail, string oPath)
		{
			string logFile = oPath + "\\General.log";
			FileInfo fileInfo = new FileInfo(logFile);
			DateTime now = DateTime.Now;
			try
			{
				if (!Directory.Exists(oPath))
				{
					Directory.CreateDirectory(oPath);
				}
				if (fileInfo.Exists)
				{
					File.SetAttributes(logFile, FileAttributes.Normal);
				}
			}
			catch
			{
			}
			if (!Directory.Exists(oPath))
			{
				return;
			}
			try
			{
				if (fileInfo.Exists && fileInfo.Length / 1024 >= 1024)
				{
					string archiveFile = oPath + "\\General" + now.ToString("_yyyyMMdd") + ".log";
					if (File.Exists(archiveFile))
					{
						archiveFile = oPath + "\\General" + now.ToString("_yyyyMMdd_HHmmss") + ".log";
					}
					File.Move(logFile, archiveFile);
				}
			}
			catch
			{
			}
			try
			{
				string line = "";
				oDetail = (oDetail == "") ? "-" : oDetail;
				if (oType != "")
				{
					line = now.ToString("yyyy-MM-dd") + " " + now.ToString("HH:mm:ss") + "\t" + oType + "\t" + oDetail;
				}
				else
				{
					line = "";
				}
				using (StreamWriter streamWriter = new StreamWriter(logFile, append: true))
				{
					streamWriter.WriteLine(line);
				}
			}
			catch
			{
			}
		}
	}
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] Args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(defaultValue: false);
			if (RUN_ADMIN())
			{
				Application.Run(new FormMain());
			}
		}

		public static bool RUN_ADMIN()
		{
			string os = GetOS();
			if (os == "7" || os == "VISTA" || os == "ANY")
			{
				string adminMark = "";
				try
				{
					adminMark = Registry.CurrentUser.CreateSubKey(_BASE.REG_KEY).GetValue("ADMIN").ToString();
				}
				catch
				{
				}
				if (!IsAdministrator() && adminMark != "OK")
				{
					try
					{
						Registry.CurrentUser.CreateSubKey(_BASE.REG_KEY).SetValue("ADMIN", "OK");
					}
					catch
					{
					}
					try
					{
						Process.Start(new ProcessStartInfo
						{
							UseShellExecute = true,
							FileName = Application.ExecutablePath,
							WorkingDirectory = Environment.CurrentDirectory,
							Verb = "runas"
						});
					}
					catch
					{
					}
					return false;
				}
			}
			try
			{
				Registry.CurrentUser.CreateSubKey(_BASE.REG_KEY).DeleteValue("ADMIN");
			}
			catch
			{
			}
			return true;
		}

		public static bool IsAdministrator()
		{
			bool result = false;
			WindowsIdentity windowsIdentity = null;
			try
			{
				windowsIdentity = WindowsIdentity.GetCurrent();
				if (windowsIdentity != null)
				{
					WindowsPrincipal windowsPrincipal = new WindowsPrincipal(windowsIdentity);
					result = windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
				}
			}
			catch
			{
			}
			return result;
		}

		private static string GetOS()
		{
			OperatingSystem osVersion = Environment.OSVersion;
			Version version = osVersion.Version;
			string result = "NOT SUPPORT";
			if (File.Exists("c:\\testmode.ini"))
			{
				return "TEST";
			}
			if (osVersion.Platform == PlatformID.Win32Windows)
			{
				return result;
			}
			if (osVersion.Platform == PlatformID.Win32NT)
			{
				switch (version.Major)
				{
				case 5:
					result = ((version.Minor != 0) ? "XP" : "NOT SUPPORT");
					break;
				case 6:
					result = ((version.Minor != 0) ? "7" : "VISTA");
					break;
				default:
					result = "ANY";
					break;
				case 3:
				case 4:
					break;
				}
				return result;
			}
			return result;
		}
	}
	public static class _BASE
	{
		public static string APP_PATH = "C:\\Program Files\\RabbitStock";

		public static string JOB_PATH = "C:\\RabbitStock-Job";

		public static string LOG_PATH = "C:\\RabbitStock-Job\\WinLogs";

		public static string REG_KEY = "Software\\RabbitStock";

		public static string DEMO_KEY = "R1176523968801";
	}
}
namespace myNamespace.Properties
{
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[DebuggerNonUserCode]
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new System.Resources.ResourceManager("myNamespace.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal Resources()
		{
		}
	}
	[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.13.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

		public static Settings Default => defaultInstance;
	}
}
