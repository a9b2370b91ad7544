using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static, so the tests run one at a time
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Runs the player on a fresh data folder, as a user pipes commands into it.
/// </summary>
public abstract class Session : IDisposable {
	protected readonly string Data = Directory.CreateTempSubdirectory ("circuits").FullName;

	protected const string NewCircuit = "press ButtonNewCircuit\ntype Test\npress NewCircuitAccept\n";

	protected static string Add (string part) {
		return "press WorkspaceAddComponent\npress AddComponent" + part + "\n";
	}

	//The screen point of a world point at the start's camera size and screen
	protected static string At (float x, float y) {
		return (540 + x * 160) + "," + (960 + y * 160);
	}

	protected string Play (string commands, params string[] args) {
		StringWriter output = new StringWriter ();
		TextWriter console = Console.Out;
		Console.SetOut (output);
		Main.deleteMode = false;
		try {
			Player.Run (new[] { "--data", Data }.Concat (args).ToArray (), new StringReader (commands));
		} finally {
			Console.SetOut (console);
		}
		return output.ToString ();
	}

	//What each show printed
	protected static string[] Shows (string output) {
		return output.Split ("> show\n").Skip (1).Select (show => show.Split ("\n> ")[0].TrimEnd ('\n')).ToArray ();
	}

	//What a show printed for that path, or null
	protected static string Shown (string show, string path) {
		string line = show.Split ('\n').FirstOrDefault (l => l.StartsWith (path + ": "));
		return line == null ? null : line.Substring (path.Length + 2);
	}

	//The stage whose panel a show printed
	protected static string Panel (string show) {
		string line = show.Split ('\n').First (l => l.StartsWith ("Canvas/") && l.Contains ("Panel: "));
		return line.Substring (7, line.IndexOf ("Panel: ") - 7);
	}

	protected static Node Node (string name) {
		return GameObject.Find (name).GetComponent<Node> ();
	}

	//One node's block in Save's format, each input fed by output 0 of a source node, or none for -1
	protected static string Block (int index, NodeType type, float x, float y, params int[] sources) {
		string active = string.Concat (sources.Select ((source, i) => "[" + i + "]" + (source >= 0) + "[/" + i + "]"));
		string node = string.Concat (sources.Select ((source, i) => "[" + i + "]" + Math.Max (source, 0) + "[/" + i + "]"));
		string output = string.Concat (sources.Select ((source, i) => "[" + i + "]0[/" + i + "]"));
		return "[NodeIndex]" + index + "\n[NodePositionX]" + x + "\n[NodePositionY]" + y + "\n[NodeType]" + (int)type
			+ "\n[NodeConnectionActive]" + active + "\n[NodeConnectionNode]" + node + "\n[NodeConnectionOutput]" + output + "\n[CREATENODE]\n";
	}

	//Opens a saved circuit from the list, then whatever more is asked
	protected string Open (string circuit, string more = "") {
		return Play ("press ButtonLoadCircuit\nitem " + circuit + "\npress CircuitInfoOpen\n" + more);
	}

	protected void Write (string circuit, string text) {
		File.WriteAllText (Path.Combine (Data, circuit + ".cir"), text);
	}

	public void Dispose () {
		Directory.Delete (Data, true);
	}
}
