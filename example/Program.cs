using System;
using System.IO;
using UnityEngine;

/// <summary>Starts the app as the Unity player would and runs frames: `--frames N` stops after N frames, else a key press stops it;
/// `--returning` starts as a returning user (signed up, session saved), `--data PATH` keeps the app's data there.</summary>
public static class Program
{
	public static int Main(string[] args)
	{
		int frames = 0;
		string data = Path.Combine(Path.GetTempPath(), "bravetor-example-" + Guid.NewGuid().ToString("N"));
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
			if (args[i] == "--data") data = args[i + 1];
		}
		if (Array.IndexOf(args, "--returning") >= 0) Host.StartReturningUser(data);
		else Host.Start(data);
		for (int n = 0; frames == 0 || n < frames; n++)
		{
			Engine.Frame();
			if (Engine.QuitRequested) break;
			if (frames == 0 && !Console.IsInputRedirected && Console.KeyAvailable) break;
		}
		Console.WriteLine("stopped after " + Engine.FrameCount + " frames; server received " + Host.Server.Requests.Count + " requests");
		Host.Server.Stop();
		return 0;
	}
}
