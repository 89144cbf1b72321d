#!/bin/sh
# Stand-in for the plug-ins' installers having run (they are not rebuilt): leaves Mono's registry as they
# would, for each entry of the server stand-in's catalogue stubs/Server/data/plugs.json its setup key with
# its version under the value that its versionpath names, and the CA control's COM registration that the
# diagnosis looks up. Without it the program shows every plug-in as not installed, with its repair.
#   stubs/plugins.sh
set -e
PLUGS="$(cd "$(dirname "$0")" && pwd)/Server/data/plugs.json" csharp -r:System.Web.Extensions -e '
foreach (var p in new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Dictionary<string, object>[]>(System.IO.File.ReadAllText(Environment.GetEnvironmentVariable("PLUGS")))) {
	string[] version = ((string)p["versionpath"]).Split("@".ToCharArray());
	Microsoft.Win32.Registry.SetValue((string)p["setup"], version[1], p["version"]);
}
Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"WOW6432Node\CLSID\{D307DD68-2D7E-4EDE-943D-7A59C839740C}\InprocServer32").Close();'
