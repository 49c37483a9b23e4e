/*
 * Tests the installer window FormMain and the logging helper of _MODULE by driving them in-process
 * and reading back what they leave behind: message-box texts, registry values, files and folders.
 * Boxes runs an action while a WinForms timer collects and closes every message box, so modal
 * dialogs never block the test thread. Scenarios that exit the application or run Program.Main go
 * through Runner in a separate AppDomain and return their observations as string arrays. Registry
 * and disk are shared state, so parallel runs are disabled and each scenario removes what it wrote
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using myNamespace;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FormMainTests
{
	/// <summary>
	/// Uninstall entry under LocalMachine that Install reads DisplayVersion, Publisher and
	/// URLInfoAbout from, then deletes as a whole subkey.
	/// </summary>
	private const string UNINSTALL_KEY = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\RabbitChart Package";

	// Runs act while a timer closes each message box it opens; returns their texts.
	private static List<string> Boxes(Action act)
	{
		List<string> texts = new List<string>();
		// The timer only ticks while a message loop runs, which a modal message box provides;
		// every 50 ms it sweeps the boxes then open.
		Timer timer = new Timer { Interval = 50 };
		timer.Tick += delegate
		{
			// ToList takes a snapshot first, because closing a form removes it from
			// Application.OpenForms while it is being enumerated.
			foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
			{
				// The box type is matched by name and its text read from the private msgbox_text
				// field by reflection.
				texts.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
				form.Close();
			}
		};
		timer.Start();
		try
		{
			act();
		}
		finally
		{
			// Disposing in finally stops the timer even when act throws, so it cannot close forms
			// that belong to later tests.
			timer.Dispose();
		}
		return texts;
	}

	private static void DeleteValues(params string[] names)
	{
		// CreateSubKey opens or creates the key, and DeleteValue with false ignores absent names,
		// so cleanup also works after a partial run.
		using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(_BASE.REG_KEY))
		{
			foreach (string name in names)
			{
				registryKey.DeleteValue(name, false);
			}
		}
	}

	public class Runner : MarshalByRefObject
	{
		public string[] Run(string scenario)
		{
			// Finds the scenario by name among the private static methods and runs it in the
			// domain that holds this Runner.
			return (string[])typeof(FormMainTests).GetMethod(scenario, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		}
	}

	// Scenarios that end in Application.Exit, or run Program.Main, get an AppDomain of their own. It is
	// not unloaded: Mono may abort the registry's pending flush timer there and crash the run.
	private static string[] InFreshDomain(string scenario)
	{
		AppDomain domain = AppDomain.CreateDomain(scenario, null, AppDomain.CurrentDomain.SetupInformation);
		// Creating Runner inside the new domain and unwrapping it yields a proxy, so Run executes
		// there, not here.
		return ((Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName)).Run(scenario);
	}

	private static string[] Start()
	{
		List<string> seen = new List<string>();
		Timer timer = new Timer { Interval = 100 };
		timer.Tick += delegate
		{
			// Program.Main blocks in its message loop, so this timer polls for FormMain, records
			// its title and whether all four images loaded, then closes it to let Main return.
			Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is FormMain);
			if (form != null)
			{
				timer.Stop();
				seen.Add(form.Text);
				seen.Add((form.BackgroundImage != null && form.Icon != null && ((Button)form.Controls["btnCheckKey"]).Image != null && ((PictureBox)form.Controls["pictureBox1"]).Image != null).ToString());
				form.Close();
			}
		};
		timer.Start();
		// ADMIN is set beforehand so the value read after Main returns shows whether Main cleared
		// it.
		_MODULE.SetRegistryCurrentUser(_BASE.REG_KEY, "ADMIN", "OK");
		typeof(FormMain).Assembly.GetType("myNamespace.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
		seen.Add(_MODULE.GetRegistryCurrentUser(_BASE.REG_KEY, "ADMIN"));
		DeleteValues("ADMIN");
		return seen.ToArray();
	}

	private static string[] Install()
	{
		// A random temp folder keeps each run's app and log paths apart.
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		_BASE.APP_PATH = Path.Combine(dir, "app");
		_BASE.LOG_PATH = Path.Combine(dir, "log");
		// SETUP must exist beforehand, because the last entry checks that installing removed it.
		Directory.CreateDirectory(_BASE.APP_PATH + "\\SETUP");
		try
		{
			FormMain form = new FormMain();
			List<string> seen = Boxes(delegate
			{
				// Checking chkDemo fills in the demo key, so the click installs with it and the
				// resulting message box text becomes the first entry.
				form.Show();
				((CheckBox)form.Controls["chkDemo"]).Checked = true;
				((Button)form.Controls["btnCheckKey"]).PerformClick();
			});
			using (RegistryKey user = Registry.CurrentUser.CreateSubKey(_BASE.REG_KEY))
			using (RegistryKey panel = Registry.LocalMachine.CreateSubKey(UNINSTALL_KEY))
			{
				seen.Add(File.ReadAllText(_BASE.LOG_PATH + "\\General.log"));
				// Gives "key|True" when a key and a setup date were both stored.
				seen.Add(user.GetValue("SerialKey") + "|" + (user.GetValue("Setup Date") != null));
				seen.Add(panel.GetValue("DisplayVersion") + "|" + panel.GetValue("Publisher") + "|" + panel.GetValue("URLInfoAbout"));
				seen.Add(Directory.Exists(_BASE.APP_PATH + "\\SETUP").ToString());
			}
			return seen.ToArray();
		}
		finally
		{
			DeleteValues("SerialKey", "Setup Date", "ProgramInfo Name", "ProgramInfo Version", "ProgramInfo Publisher", "ProgramInfo URL");
			Registry.LocalMachine.DeleteSubKey(UNINSTALL_KEY, false);
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void StartOpensTheWindowWithItsResources()
	{
		// RUN_ADMIN, which Main runs first, clears the ADMIN mark where no elevation is needed.
		Assert.Equal(new[] { "프로그램 설치 - 정품 인증", "True", "" }, InFreshDomain("Start"));
	}

	[Fact]
	public void DemoBoxFillsTheMaskedDemoKeyAndClearingItEmptiesTheBox()
	{
		using (FormMain form = new FormMain())
		{
			form.Show();
			CheckBox chkDemo = (CheckBox)form.Controls["chkDemo"];
			TextBox txtSerial = (TextBox)form.Controls["txtSerial"];
			chkDemo.Checked = true;
			Assert.Equal(_BASE.DEMO_KEY, txtSerial.Text);
			Assert.True(txtSerial.UseSystemPasswordChar);
			chkDemo.Checked = false;
			Assert.Equal("", txtSerial.Text);
			Assert.False(txtSerial.UseSystemPasswordChar);
		}
	}

	[Theory]
	[InlineData("", "인증키가 없습니다.")]
	[InlineData("R117652396880", "인증키의 길이가 잘못되었습니다.")]
	[InlineData("X1176523968801", "인증키의 타입이 잘못되었습니다.")]
	[InlineData("R1176523968802", "인증키의 검증값이 일치하지 않습니다.")]
	public void KeyCheckRefusesEachBadKeyWithItsOwnMessageByButtonAndByEnter(string key, string message)
	{
		using (FormMain form = new FormMain())
		{
			form.Show();
			TextBox txtSerial = (TextBox)form.Controls["txtSerial"];
			txtSerial.Text = key;
			Assert.Equal(new[] { message }, Boxes(((Button)form.Controls["btnCheckKey"]).PerformClick));
			// Calls the protected OnKeyPress with a carriage return to act as Enter, which must
			// show the same single message as the click.
			Assert.Equal(new[] { message }, Boxes(() => typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(txtSerial, new object[] { new KeyPressEventArgs('\r') })));
			Assert.True(form.Visible);
		}
	}

	[Fact]
	public void StoredKeyThatFailsShowsItsMessageAndStoredDemoKeyLeavesTheForm()
	{
		try
		{
			// Each array holds a stored key followed by its expected messages; Skip(1) leaves none
			// for the demo key.
			foreach (string[] stored in new[] { new[] { "R123", "인증키의 길이가 잘못되었습니다." }, new[] { _BASE.DEMO_KEY } })
			{
				_MODULE.SetRegistryCurrentUser(_BASE.REG_KEY, "SerialKey", stored[0]);
				using (FormMain form = new FormMain())
				{
					// Show validates the stored key on load, so its messages appear here.
					Assert.Equal(stored.Skip(1), Boxes(form.Show));
					Assert.True(form.Visible);
					Assert.Equal("", form.Controls["txtSerial"].Text);
				}
			}
		}
		finally
		{
			DeleteValues("SerialKey");
		}
	}

	[Fact]
	public void DemoKeyInstallsLogsStoresRegistersAndRemovesSetup()
	{
		string[] seen = InFreshDomain("Install");
		Assert.Equal("프로그램 설치가 성공적으로 완료되었습니다.", seen[0]);
		// One line: timestamp, tab, tag, tab, a dash, then a newline with optional carriage
		// return.
		Assert.Matches("^\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d:\\d\\d\t<INSTALL>\t-\r?\n$", seen[1]);
		Assert.Equal(_BASE.DEMO_KEY + "|True", seen[2]);
		Assert.Equal("1.0.0.0|stand-in|http://localhost/", seen[3]);
		Assert.Equal("False", seen[4]);
	}

	[Fact]
	public void InstallWithoutInstallbaseShowsMissingFiles()
	{
		string installer = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "installbase.exe");
		// Renaming installbase.exe beside the executable makes the install find it missing;
		// finally restores the name.
		File.Move(installer, installer + ".away");
		try
		{
			Assert.Equal("일부 설치 파일이 없습니다.\r\n제품 설치를 중단합니다.", InFreshDomain("Install")[0]);
		}
		finally
		{
			File.Move(installer + ".away", installer);
		}
	}

	[Fact]
	public void GeneralLogOfOneMebibyteIsMovedAsideBeforeTheNewLine()
	{
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		try
		{
			string path = Path.Combine(dir, "log");
			string log = path + "\\General.log";
			// A log of exactly 1024 * 1024 zero bytes; the next write must move it intact to a
			// file named with today's date and start General.log afresh.
			File.WriteAllBytes(log, new byte[1024 * 1024]);
			_MODULE.SAVE_GENERAL_LOG("<INSTALL>", "", path);
			Assert.Equal(1024 * 1024, new FileInfo(path + "\\General" + DateTime.Now.ToString("_yyyyMMdd") + ".log").Length);
			Assert.EndsWith("\t<INSTALL>\t-", File.ReadAllText(log).TrimEnd());
		}
		finally
		{
			Directory.Delete(dir, true);
		}
	}
}
