// Stand-in for FrontEnd.py, the front end that starts a trial: it serves the pipe
// GameManagerPipe<trial>, starts the simulator with the trial number as its first argument,
// answers GameManager's handshake with the settings, then passes Pause, UnPause and Quit typed on
// its standard input to the simulator until the simulator exits. A settings file that is missing or
// lacks a setting is named in one line, and nothing is started.
// Use: FrontEnd <trial> <settings file> <simulator command> [its arguments]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;

public class FrontEnd
{
    // the settings in the order GameManager reads them
    public static readonly string[] Names = {
        "zones", "targ1", "targ2", "targ3", "targ4", "obstaclesFlag", "selectedScenario", "ri", "rm",
        "r1", "r2", "r3", "r4", "comsRange", "trialsCounts", "assignedTrial", "timed", "timeDura",
        "target", "targetPerc", "recData", "dataSavePath", "dataSaveName", "memoryDuration" };

    readonly NamedPipeServerStream pipe;
    StreamReader reader;
    StreamWriter writer;

    public FrontEnd(string trial) => pipe = new NamedPipeServerStream("GameManagerPipe" + trial, PipeDirection.InOut);

    // one name=value line per setting
    public static Dictionary<string, string> ReadSettings(string path) => File.ReadAllLines(path)
        .Where(line => line.Contains('='))
        .ToDictionary(line => line.Substring(0, line.IndexOf('=')).Trim(), line => line.Substring(line.IndexOf('=') + 1).Trim());

    // Waits for the simulator, then answers its handshake with the settings' values; returns what it said.
    public List<string> Handshake(Dictionary<string, string> settings)
    {
        pipe.WaitForConnection();
        reader = new StreamReader(pipe);
        writer = new StreamWriter(pipe) { AutoFlush = true };
        var said = new List<string> { reader.ReadLine() };
        foreach (string name in Names)
            writer.WriteLine(settings[name]);
        said.Add(reader.ReadLine());
        said.Add(reader.ReadLine());
        return said;
    }

    public void Send(string command) => writer.WriteLine(command);

    public void Close() => pipe.Dispose();

    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("use: FrontEnd <trial> <settings file> <simulator command> [its arguments]");
            return 2;
        }
        if (!File.Exists(args[1]))
        {
            Console.Error.WriteLine("no settings file " + args[1]);
            return 2;
        }
        Dictionary<string, string> settings = ReadSettings(args[1]);
        string missing = Names.FirstOrDefault(name => !settings.ContainsKey(name));
        if (missing != null)
        {
            Console.Error.WriteLine($"no setting {missing} in {args[1]}");
            return 2;
        }
        var frontEnd = new FrontEnd(args[0]);
        var start = new ProcessStartInfo(args[2]);
        foreach (string arg in args.Skip(3).Append(args[0])) start.ArgumentList.Add(arg);
        Process simulator = Process.Start(start);
        foreach (string message in frontEnd.Handshake(settings)) Console.WriteLine("simulator: " + message);
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
            {
                try { frontEnd.Send(line.Trim()); } catch (IOException) { break; }
            }
        }) { IsBackground = true }.Start();
        simulator.WaitForExit();
        frontEnd.Close();
        return simulator.ExitCode;
    }
}
