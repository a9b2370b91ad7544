/*
 * Writes circuits straight into .cir files with Session.Block, opens them through the load list
 * and reads each node's OutputValues after Play has returned, so logic is checked without wiring
 * by hand. Combinational parts are fed from a shared low and high constant, sequential parts from
 * buttons clicked between frames, clocks are timed frame by frame, and the LCD's printed digit is
 * read from a show. Outputs turns the named nodes' output bits into the 0/1 string the
 * expectations are written in.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LogicTests : Session {
	[Fact]
	public void GatesAndMultiplexersFollowTheirTruthTables () {
		// Type, the inputs fed low (0) or high (1), the outputs
		string[] rows = {
			"AndGate 00 0", "AndGate 01 0", "AndGate 10 0", "AndGate 11 1", "OrGate 00 0", "OrGate 01 1", "OrGate 10 1", "OrGate 11 1",
			"NandGate 00 1", "NandGate 01 1", "NandGate 10 1", "NandGate 11 0", "NorGate 00 1", "NorGate 01 0", "NorGate 10 0", "NorGate 11 0",
			"XorGate 00 0", "XorGate 01 1", "XorGate 10 1", "XorGate 11 0", "XnorGate 00 1", "XnorGate 01 0", "XnorGate 10 0", "XnorGate 11 1",
			"NotGate 0 1", "NotGate 1 0", "BufferGate 0 0", "BufferGate 1 1",
			"Multiplexer41 100000 1", "Multiplexer41 011100 0", "Multiplexer41 010010 1", "Multiplexer41 101110 0",
			"Multiplexer41 001001 1", "Multiplexer41 110101 0", "Multiplexer41 000111 1", "Multiplexer41 111011 0",
			"Demultiplexer41 100 1000", "Demultiplexer41 110 0100", "Demultiplexer41 101 0010", "Demultiplexer41 111 0001", "Demultiplexer41 011 0000"
		};
		// Node0 is low and Node1 is high, so a row's input bit doubles as the source node index:
		// AndGate 01 becomes node r+2 with input 0 from node 0 and input 1 from node 1.
		Write ("Table", Block (0, NodeType.LowConstant, 0, 0) + Block (1, NodeType.HighConstant, 0, 0)
			+ string.Concat (rows.Select ((row, r) => Block (r + 2, Enum.Parse<NodeType> (row.Split (' ')[0]), 0, 0, row.Split (' ')[1].Select (bit => bit - '0').ToArray ())))
			+ "[END]");
		Open ("Table");
		// Each row is rebuilt with its outputs replaced by the ones read, so one comparison
		// reports every failing row.
		Assert.Equal (rows, rows.Select ((row, r) => row.Substring (0, row.LastIndexOf (' ') + 1) + Outputs ("Node" + (r + 2))));
	}

	[Fact]
	public void LatchesAndFlipFlopsSetResetHoldAndTakeClockEdgesAndAsyncInputs () {
		// Type, then steps of the inputs set by buttons and the outputs that follow
		string[] sequences = {
			"MemoryCell 10>1 00>1 01>0 00>0 11>0 10>1",
			"NORSRLatch 10>10 00>10 01>01 00>01 10>10 11>00 00>01",
			"NANDSRLatch 10>01 11>01 01>10 11>10 00>11 11>01",
			"SRFlipFlop 000>01 110>01 000>10 011>10 001>01 110>01 000>10 111>10 000>01",
			"DFlipFlop 1101>01 1111>10 1011>10 1001>10 1011>01 0011>10 1010>01 0010>11 1011>01",
			"JKFlipFlop 10001>01 11101>10 10001>10 10111>01 10001>01 11111>10 11011>10 11111>01 00101>10 10100>01 00100>11",
			"TFlipFlop 1001>01 1111>10 1101>10 1011>10 1001>10 1111>01 0011>10 1010>01 0010>11"
		};
		foreach (string sequence in sequences) {
			string[] steps = sequence.Split (' ').Skip (1).ToArray ();
			// The number of inputs is where > falls in the first step, e.g. 2 for 10>1; nodes
			// below that index are buttons, and node inputs is the device, its input i fed by
			// button i.
			int inputs = steps[0].IndexOf ('>');
			Write ("Sequence", string.Concat (Enumerable.Range (0, inputs).Select (i => Block (i, NodeType.Button, 0, 0)))
				+ Block (inputs, Enum.Parse<NodeType> (sequence.Split (' ')[0]), 0, 0, Enumerable.Range (0, inputs).ToArray ()) + "[END]");
			Open ("Sequence");
			string seen = sequence.Split (' ')[0];
			foreach (string step in steps) {
				for (int i = 0; i < inputs; i++) {
					// Clicking a button toggles its output, so only buttons whose current state
					// differs from the step's bit are clicked.
					if (Node ("Node" + i).OutputValues[0] != (step[i] == '1')) {
						GameObject.Find ("Node" + i).SendMessage ("ButtonClick", SendMessageOptions.RequireReceiver);
					}
				}
				Engine.Frame ();
				Engine.Frame ();
				// The observed steps are appended in the sequence's own format, so the whole run
				// is compared at once.
				seen += " " + step.Substring (0, inputs) + ">" + Outputs ("Node" + inputs);
			}
			Assert.Equal (sequence, seen);
		}
	}

	[Fact]
	public void ClocksToggleEveryHalfPeriod () {
		NodeType[] clocks = { NodeType.Clock02Herz, NodeType.Clock05Herz, NodeType.Clock1Herz, NodeType.Clock2Herz, NodeType.Clock5Herz };
		// Each half period is one over twice the frequency, e.g. 0.2 Hz gives 2.5 seconds.
		float[] halfPeriods = { 2.5f, 1, 0.5f, 0.25f, 0.1f };
		Write ("Clocks", string.Concat (clocks.Select ((clock, i) => Block (i, clock, 0, 0))) + "[END]");
		Open ("Clocks");
		// Holds each clock's most recent toggle frame; 0 means none yet, so the first toggle is
		// not timed, having no earlier toggle to measure from.
		int[] last = new int[clocks.Length];
		string before = Outputs ("Node0", "Node1", "Node2", "Node3", "Node4");
		for (int frame = 1; frame <= 400; frame++) {
			Engine.Frame ();
			string now = Outputs ("Node0", "Node1", "Node2", "Node3", "Node4");
			for (int i = 0; i < clocks.Length; i++) {
				if (now[i] != before[i]) {
					// Each toggle comes within a frame after the half period
					Assert.True (last[i] == 0 || Math.Abs ((frame - last[i]) * Time.deltaTime - halfPeriods[i]) <= Time.deltaTime, clocks[i] + " at frame " + frame);
					last[i] = frame;
				}
			}
			before = now;
		}
		// Every clock, the 2.5-second one included, must toggle at least once within the 400
		// frames.
		Assert.All (last, frame => Assert.True (frame > 0));
	}

	[Fact]
	public void LcdShowsTheHexDigitOfItsInputs () {
		// Input 0 is the least significant bit: 0101 sets inputs 1 and 3, and 2 + 8 = 10 shows as
		// A.
		string[] rows = { "0000 0", "1000 1", "0100 2", "0010 4", "0001 8", "0101 A", "1111 F" };
		// Only the four bit characters are used; each 0 or 1 picks the low or high constant as
		// that input's source.
		Write ("Lcd", Block (0, NodeType.LowConstant, 0, 0) + Block (1, NodeType.HighConstant, 0, 0)
			+ string.Concat (rows.Select ((row, r) => Block (r + 2, NodeType.LCD, 0, 0, row.Take (4).Select (bit => bit - '0').ToArray ()))) + "[END]");
		string show = Shows (Open ("Lcd", "show"))[0];
		// The digit is the quoted text of the LCD's text child.
		Assert.Equal (rows, rows.Select ((row, r) => row.Substring (0, 5) + Shown (show, "Node" + (r + 2) + "/objLCDText").Split ('"')[1]));
	}

	/// <summary>
	/// Outputs are joined in the order the nodes are given, e.g. a two-output latch gives two
	/// characters.
	/// </summary>
	private static string Outputs (params string[] nodes) {
		return string.Concat (nodes.SelectMany (node => Node (node).OutputValues).Select (value => value ? '1' : '0'));
	}
}
