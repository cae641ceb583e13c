// Stands in for WelbezoScale.exe, the transfer program of the Welbezo label scale that the driver
// (Device.ACS_TM_WelbezoDll) starts as "<job>-<ip>-<file>" and then waits on. Like the program, it works in the folder
// <its own folder>/<ip>: it reads the scale's address from ScaleAddress.ini ([1] IP), hands the job's
// file to the scale, and writes RESULT into the ini (0 = done, 1 = failed), through the kernel32 INI
// functions. The scale is the stand-in device folder $DEVSTUB_DIR (stubs/native/devstub.h): its
// barcode style in welbezo.style, its PLU memory in welbezo.plu (one PLU a line, keyed by PLU number).
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

static class Program
{
    [DllImport("kernel32")]
    static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

    [DllImport("kernel32")]
    static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

    static int Main(string[] args)
    {
        var job = args[0].Split(new[] { '-' }, 3);
        // Started by a Windows path ("…\Library\Welbezo\WelbezoScale.exe"), its own folder is found with '\'
        // read as a separator.
        var home = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', '/'));
        var folder = Path.Combine(home, job[1]);
        var ini = Path.Combine(folder, "ScaleAddress.ini");
        var ip = new StringBuilder(64);
        GetPrivateProfileString("1", "IP", "", ip, 64, ini);
        var scale = Environment.GetEnvironmentVariable("DEVSTUB_DIR");
        var done = ip.ToString() == job[1] && scale != null;
        if (done)
        {
            var plu = Path.Combine(scale, "welbezo.plu");
            var held = File.Exists(plu) ? File.ReadAllLines(plu).ToList() : new System.Collections.Generic.List<string>();
            switch (job[0])
            {
                case "SetBarcodestyle":
                    File.Copy(Path.Combine(folder, job[2]), Path.Combine(scale, "welbezo.style"), true);
                    break;
                case "SyncCommodity":
                    foreach (var line in File.ReadAllLines(Path.Combine(folder, job[2])).Where(l => l.Length > 0))
                    {
                        var at = held.FindIndex(h => h.Split(',')[0] == line.Split(',')[0]);
                        if (at < 0) held.Add(line); else held[at] = line;
                    }
                    File.WriteAllLines(plu, held);
                    break;
                case "ClearCommodity":
                    File.WriteAllText(plu, "");
                    break;
                default:
                    done = false;
                    break;
            }
        }
        WritePrivateProfileString("1", "RESULT", done ? "0" : "1", ini);
        return done ? 0 : 1;
    }
}
