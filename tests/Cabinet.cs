using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

// Runs a program with the README's start command (./run.sh) in a fresh run folder and gives
// back what it printed: the screens, the sounds, the stand-ins' lines. Test classes that also use
// the engine stand-in in-process (its state is static, for one thread) share the collection
// "in-process engine", so that they never run at the same time.
public class Cabinet
{
    public static readonly string Root = FindRoot();
    public readonly string RunDir = Path.Combine(Path.GetTempPath(), "cabinet-" + Guid.NewGuid().ToString("N"));
    public string Output = "";
    // settings (environment) for the run, e.g. UNITY_WEB_HOST
    public readonly Dictionary<string, string> Env = new Dictionary<string, string>();

    // no network: web requests go to a port nothing listens on
    public const string OfflineHost = "127.0.0.1:9";
    public static Cabinet Offline() => new Cabinet { Env = { ["UNITY_WEB_HOST"] = OfflineHost } };
    // run.sh starts the server stand-in
    public static Cabinet Online() => new Cabinet { Env = { ["UNITY_WEB_HOST"] = "" } };

    static string FindRoot()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "run.sh")))
            dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public string Run(string program, string commands)
    {
        Directory.CreateDirectory(RunDir);
        string file = Path.Combine(RunDir, "commands.txt");
        File.WriteAllText(file, commands);
        var psi = new ProcessStartInfo("sh", $"\"{Path.Combine(Root, "run.sh")}\" {program} \"{file}\"")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            RedirectStandardInput = true,
            UseShellExecute = false,
        };
        psi.EnvironmentVariables["RUN_DIR"] = RunDir;
        foreach (var e in Env)
            psi.EnvironmentVariables[e.Key] = e.Value;
        using (var p = Process.Start(psi))
        {
            p.StandardInput.Close();
            var output = p.StandardOutput.ReadToEndAsync();
            var err = p.StandardError.ReadToEndAsync();
            if (!p.WaitForExit(120000)) p.Kill();
            Output = output.Result + err.Result;
        }
        return Output;
    }

    // the screens printed by `show`, in order
    public string[] Screens => Regex.Matches(Output, @"== screen [^\n]*\n(.*?)\n==\n", RegexOptions.Singleline)
        .Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

    public string[] Sounds => Regex.Matches(Output, @"\[sound\] (\S+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

    public static int Count(string text, string what) => Regex.Matches(text, Regex.Escape(what)).Count;

    public string ReadFile(string path) => File.ReadAllText(Path.Combine(RunDir, path));

    // the launcher's cipher (a component: only for the "in-process engine" collection)
    static LibAES256 s_aes;
    public static LibAES256 Aes => s_aes ?? (s_aes = new UnityEngine.GameObject("aes").AddComponent<LibAES256>());

    // a file the launcher keeps encrypted (ats.bin, package.bin), relative to the run folder
    public string ReadEncrypted(string path) => Aes.Read(Path.Combine(RunDir, path));

    // a file the run folder holds before the start (path relative to it)
    public string WriteFile(string path, string text)
    {
        string file = Path.Combine(RunDir, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
        return file;
    }

    public void WriteEncrypted(string path, string json) => Aes.Write(WriteFile(path, ""), json);
}
