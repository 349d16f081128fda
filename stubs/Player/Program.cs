// The start: stands in for the engine's player (its own issue fills it).
using System;

static class Program {
	static int Main(string[] args) {
		Console.WriteLine("Player: nothing to boot yet");
		return 0;
	}
}
