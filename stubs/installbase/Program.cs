// Stand-in for the product's base installer (installbase.exe), which can't be had here.
// Run as FormMain.StartSetup runs it ("/verysilent /1111"; the arguments are not read), it installs nothing: it only records the
// program info that StartSetup reads back (_MODULE.GET_PROGRAM_INFO) under HKCU\_BASE.REG_KEY, taken
// from this assembly's own attributes (see installbase.csproj), and exits 0.
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace installbase
{
	internal static class Program
	{
		// _BASE.REG_KEY: this stand-in is started from a path that Mono gives it no probing folder for, so it can't load main.exe.
		private const string REG_KEY = "Software\\RabbitStock";

		private static int Main(string[] Args)
		{
			Assembly assembly = typeof(Program).Assembly;
			using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(REG_KEY))
			{
				registryKey.SetValue("ProgramInfo Name", assembly.GetCustomAttribute<AssemblyProductAttribute>().Product);
				registryKey.SetValue("ProgramInfo Version", assembly.GetName().Version.ToString());
				registryKey.SetValue("ProgramInfo Publisher", assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company);
				registryKey.SetValue("ProgramInfo URL", assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "URL").Value);
			}
			return 0;
		}
	}
}
