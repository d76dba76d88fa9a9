/*
 * Each test runs the built host as a child process with a fresh home directory, then asserts on
 * its exit code and combined console output, for a normal start and for each command-line mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Starts the game as a player does: the example host (PlayScene) in its own process, with its own profile.
public class StartTests
{
    public static (int exitCode, string output) runGame(string input, params string[] args)
    {
        // A new temporary home is created per run, with a Documents folder, so each run starts
        // with an empty profile and runs share no files.
        string home = Directory.CreateTempSubdirectory("pipegame").FullName;
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "PlayScene.dll"));
        foreach (string arg in args)
            info.ArgumentList.Add(arg);
        info.Environment["HOME"] = home;
        using Process process = Process.Start(info);
        // All input is written first and the stream is then closed, so the game reaches end of
        // input after the last command.
        process.StandardInput.Write(input);
        process.StandardInput.Close();
        // Standard error drains in the background while stdout is read, so neither pipe can fill
        // up and stall the game.
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        // The two-minute limit makes a hang fail the test rather than block the whole run.
        Assert.True(process.WaitForExit(120000), "the game did not end");
        return (process.ExitCode, output + error.Result);
    }

    [Fact]
    public void SceneStartsTicksAndShowsTheHud()
    {
        // Each input line is a command to the host: run 120 frames, then print the screen.
        var (exitCode, output) = runGame("frames 120\nscreen\n");
        Assert.Equal(0, exitCode);
        Assert.Contains("Exit the cryo storage chamber", output);
        Assert.Contains("InventoryListElement", output);
        Assert.Contains("Interaction mode", output);
        Assert.DoesNotContain("FATAL", output);
    }

    [Fact]
    public void RunTestsModePassesTheGamesOwnChecks()
    {
        // The argument after -- selects a mode, and run_tests runs the game's own checks.
        var (exitCode, output) = runGame("", "--", "run_tests");
        Assert.Equal(0, exitCode);
        Assert.Contains("run_tests: save and load ok", output);
        Assert.Contains("EXIT SUCCESS", output);
    }

    [Fact]
    public void InspectPaddingPrintsTheSavedLayouts()
    {
        var (exitCode, output) = runGame("", "--", "inspect_padding");
        Assert.Equal(0, exitCode);
        foreach (string name in new[] { "struct Prop", "struct PlatformExtraData", "struct Node", "struct ConnectionPoint" })
            Assert.Contains(name, output);
    }

    [Fact]
    public void UnknownModeEndsWithBadArgs()
    {
        // An unknown mode must end with exit code 1.
        var (exitCode, output) = runGame("", "--", "nonsense");
        Assert.Equal(1, exitCode);
        Assert.Contains("bad args", output);
    }
}
