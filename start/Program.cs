// The start: builds level 0, the game (or the level given as the first argument), then runs
// frames as typed commands arrive on standard input (see GameConsole).
using System;
using System.Globalization;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Levels.Register();
		Engine.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			if (!GameConsole.Run(line)) {
				break;
			}
		}
	}
}
