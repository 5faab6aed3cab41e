using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>Runs the player as the README starts it, with typed commands, and returns what it printed.</summary>
static class Play
{
    public static string NewData()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A new data folder whose saved crystal count is the given one.</summary>
    public static string WithCrystals(int crystals)
    {
        string data = NewData();
        File.WriteAllText(Path.Combine(data, "playerprefs.json"), "{\"user_default_crystal_count\": \"{\\\"key\\\":\\\"user_default_crystal_count\\\",\\\"value\\\":" + crystals + "}\"}");
        return data;
    }

    public static string Run(string commands, string data = null, params string[] settings)
    {
        var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
        string player = Path.Combine(bin.Parent.Parent.Parent.Parent.FullName, "player", "bin", bin.Parent.Name, bin.Name, "Player.dll");
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(player);
        start.ArgumentList.Add("--seed");
        start.ArgumentList.Add("7");
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = data ?? NewData();
        foreach (string setting in settings)
            start.Environment[setting.Split('=')[0]] = setting.Split('=', 2)[1];
        using Process process = Process.Start(start);
        process.StandardInput.Write(string.Join("\n", commands.Split('\n').Select(l => l.Trim())) + "\nquit\n");
        process.StandardInput.Close();
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output + error.Result;
    }

    /// <summary>The part of the output after the n-th (0-based) "show" command, up to the next command.</summary>
    public static string Shown(string output, int n)
    {
        string part = output.Split("> show\n")[n + 1];
        int next = part.IndexOf("\n> ");
        return next < 0 ? part : part.Substring(0, next);
    }
}
