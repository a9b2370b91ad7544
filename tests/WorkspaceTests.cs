/*
 * Builds circuits through the picker and touch commands (tap, drag, pinch, scroll, rotate) and
 * checks the printed scene: picker pages, connector markers, wire segments and their materials,
 * lamp glow, delete mode, camera zoom with background scale, and which panels turn landscape.
 * Parts are added in order, so the n-th part added is Node(n-1). Drags place parts through At, and
 * Glows and Wires condense a show to the two lamps' glow and the wire segment lines.
 */
using System.Linq;
using Xunit;

public class WorkspaceTests : Session {
	/// <summary>
	/// Picker button suffixes for all 27 parts, in the order the first test adds them.
	/// </summary>
	private static readonly string[] Parts = {
		"HighConstant", "LowConstant", "Button", "Lamp", "LCD", "ANDGate", "NANDGate", "ORGate", "NORGate", "XOR", "XNOR",
		"BufferGate", "NOTGate", "NORSRLatch", "NANDSRLatch", "SRFlipFlop", "DFlipFlop", "JKFlipFlop", "TFlipFlop", "MemoryCell",
		"41Multiplexer", "41Demultiplexer", "Clock02HZ", "Clock05HZ", "Clock1HZ", "Clock2HZ", "Clock5HZ"
	};

	[Fact]
	public void PickerPagesHeadersBackPathAndEveryPartAtTheCentre () {
		string[] categories = { "Inputs", "Outputs", "LogicGates", "Latches", "FlipFlops", "Miscellaneous", "Multiplexers" };
		// Each category page is opened from the category list and left with back; Clocks is
		// reached from Inputs, and its back returns to Inputs.
		string output = Play (NewCircuit + "press WorkspaceAddComponent\nshow\n"
			+ string.Concat (categories.Select (page => "press AddComponent" + page + "\nshow\nback\n"))
			+ "press AddComponentInputs\npress AddComponentClocks\nshow\nback\nshow\nback\nback\nshow\n"
			+ string.Concat (Parts.Select (Add)) + "show");
		// A page is reduced to its header text, the number of lines under AddComponentContent/ and
		// the image line of that content's last child.
		string[] pages = Shows (output).Take (10).Select (show => Shown (show, "Canvas/AddComponentPanel/AddComponentHeaderPortrait/AddComponentHeaderPortraitText")
			+ " " + show.Split ('\n').Count (line => line.Contains ("AddComponentContent/"))
			+ " " + Shown (show, "Canvas/AddComponentPanel/AddComponentList/AddComponentContent/" + (show.Split ("AddComponentContent/").Last ().Split (':')[0]))).ToArray ();
		// Every page has exactly one content child, and its height depends on the page, e.g. 700
		// for the category list and 100 for Miscellaneous.
		Assert.Equal (new[] {
			"text \"Add component\" 1 image CategorySelect size (0, 700)", "text \"Inputs\" 1 image Inputs size (0, 400)", "text \"Outputs\" 1 image Outputs size (0, 200)",
			"text \"Logic gates\" 1 image LogicGates size (0, 800)", "text \"Latches\" 1 image Latches size (0, 200)", "text \"Flip-Flops\" 1 image FlipFlops size (0, 400)",
			"text \"Miscellaneous\" 1 image Miscellaneous size (0, 100)", "text \"Multiplexers\" 1 image Multiplexers size (0, 200)",
			"text \"Clocks\" 1 image Clocks size (0, 500)", "text \"Inputs\" 1 image Inputs size (0, 400)"
		}, pages);
		string workspace = Shows (output).Last ();
		Assert.Equal ("Workspace", Panel (workspace));
		// Lines without a slash are the parts themselves, not their connectors or glow.
		string[] nodes = workspace.Split ('\n').Where (line => line.StartsWith ("Node") && !line.Contains ('/')).ToArray ();
		Assert.Equal (Enumerable.Range (0, 27).Select (i => "Node" + i), nodes.Select (line => line.Split (':')[0]));
		// Every part added through the picker lands at the centre.
		Assert.All (nodes, line => Assert.EndsWith (" at (0, 0)", line));
	}

	[Fact]
	public void WireEitherWayMarkerRewireAndSegmentsFollowBothEnds () {
		// HighConstant is Node0, LowConstant Node1 and the lamp Node2 at (3.3, 2). The first wire
		// is picked input first, then output; the second is picked output first and replaces the
		// lamp's only input.
		string output = Play (NewCircuit + Add ("HighConstant") + Add ("LowConstant") + Add ("Lamp")
			+ "drag Node2 " + At (3.3f, 2) + "\ndrag Node1 " + At (0, -4)
			+ "\ntap Node0/objOutput0\nshow\nback\nshow\ntap Node2/objInput0\nshow\ntap Node0/objOutput0\nshow\n"
			+ "tap Node1/objOutput0\npress WorkspaceDeleteMode\nshow\npress WorkspaceDeleteMode\n"
			+ "tap Node1/objOutput0\ntap Node2/objInput0\nshow\ndrag Node2 " + At (-2, -2) + "\nshow");
		string[] shows = Shows (output);
		// An output connector sits 1.3 units right of its part, so Node0's marker is at (1.3, 0).
		Assert.Equal ("sprite ReadyConnection at (1.3, 0)", Shown (shows[0], "Node0/objOutput0/ReadyConnection"));
		// Back clears a pending connector pick but stays in the workspace.
		Assert.DoesNotContain ("ReadyConnection", shows[1]);
		Assert.Equal ("Workspace", Panel (shows[1]));
		// The lamp's input connector sits 1.3 units left of it, at (2, 2).
		Assert.Equal ("sprite ReadyConnection at (2, 2)", Shown (shows[2], "Node2/objInput0/ReadyConnection"));
		Assert.DoesNotContain ("ReadyConnection", shows[3]);
		Assert.Equal ("sprite LightbulbGlow at (3.3, 2)", Shown (shows[3], "Node2/objGlow"));
		// The vertical middle sits halfway between the ends, (1.3 + 2) / 2 = 1.65, and its length
		// is the height difference, 2 - 0 = 2; the end pieces carry rotation -90.
		Assert.Equal (new[] {
			"Wire(Clone)/objLine0: material WireActive at (1.3, 0) scale (0.1, 0.4) rotation -90",
			"Wire(Clone)/objLine1: material WireActive at (1.65, 0) scale (0.1, 2)",
			"Wire(Clone)/objLine2: material WireActive at (1.6, 2) scale (0.1, 0.4) rotation -90"
		}, Wires (shows[3]));
		// Switching to delete mode drops the pending pick.
		Assert.DoesNotContain ("ReadyConnection", shows[4]);
		// The low constant takes the lamp's input from the high one
		Assert.Null (Shown (shows[5], "Node2/objGlow"));
		// With no wire left, the high constant's output connector line is no longer printed.
		Assert.Null (Shown (shows[5], "Node0/objOutput0"));
		// The middle stretches to 6, from -4 up to 2, and the material turns to WireNormal as the
		// source is now low.
		Assert.Equal (new[] {
			"Wire(Clone)/objLine0: material WireNormal at (1.3, -4) scale (0.1, 0.4) rotation -90",
			"Wire(Clone)/objLine1: material WireNormal at (1.65, -4) scale (0.1, 6)",
			"Wire(Clone)/objLine2: material WireNormal at (1.6, 2) scale (0.1, 0.4) rotation -90"
		}, Wires (shows[5]));
		// With the input now left of the output, the shape turns: short vertical ends and a
		// horizontal middle at y -3, halfway between -4 and -2.
		Assert.Equal (new[] {
			"Wire(Clone)/objLine0: material WireNormal at (1.3, -4) scale (0.1, 1)",
			"Wire(Clone)/objLine1: material WireNormal at (1.35, -3) scale (0.1, -4.7) rotation -90",
			"Wire(Clone)/objLine2: material WireNormal at (-3.3, -3) scale (0.1, 1)"
		}, Wires (shows[6]));
	}

	[Fact]
	public void ButtonTapTogglesTheLampAndAClockBlinksIt () {
		// The button is Node0, feeding lamp Node1; the 1 Hz clock is Node2, feeding lamp Node3.
		// Eight waits of 0.25 seconds sample two seconds of blinking.
		string output = Play (NewCircuit + Add ("Button") + Add ("Lamp") + Add ("Clock1HZ") + Add ("Lamp")
			+ "drag Node3 " + At (3.3f, -4) + "\ndrag Node2 " + At (0, -4) + "\ndrag Node1 " + At (3.3f, 0)
			+ "\ntap Node0/objOutput0\ntap Node1/objInput0\ntap Node2/objOutput0\ntap Node3/objInput0\n"
			+ "tap Node0\nshow\ntap Node0\nshow\n" + string.Concat (Enumerable.Repeat ("wait 0.25\nshow\n", 8)));
		string[] shows = Shows (output);
		// The first tap turns the button on and lights its lamp; the second turns both off.
		Assert.Equal ("sprite buttonActive at (0, 0)", Shown (shows[0], "Node0"));
		Assert.NotNull (Shown (shows[0], "Node1/objGlow"));
		Assert.Equal ("sprite buttonNormal at (0, 0)", Shown (shows[1], "Node0"));
		Assert.Null (Shown (shows[1], "Node1/objGlow"));
		// The clock's rate is in LogicTests; here the lamp it feeds goes on and off
		string blinks = string.Concat (shows.Skip (2).Select (show => Shown (show, "Node3/objGlow") == null ? '0' : '1'));
		// Seven neighbouring pairs of samples; with a half period of 0.5 seconds about four
		// changes fall in two seconds, and the range allows for where the samples land.
		Assert.InRange (Enumerable.Range (1, 7).Count (i => blinks[i] != blinks[i - 1]), 3, 6);
	}

	[Fact]
	public void DeleteModeDeletesPartsAndUnwiresInputsAndOutputs () {
		// Wires output 0 of the high constant to both lamps.
		string wire = "tap Node0/objOutput0\ntap Node1/objInput0\ntap Node0/objOutput0\ntap Node2/objInput0\n";
		string output = Play (NewCircuit + Add ("HighConstant") + Add ("Lamp") + Add ("Lamp") + "drag Node2 " + At (3.3f, -2) + "\ndrag Node1 " + At (3.3f, 2) + "\n"
			+ wire + "press WorkspaceDeleteMode\nshow\ntap Node1/objInput0\nshow\ntap Node0/objOutput0\nshow\n"
			+ "press WorkspaceDeleteMode\n" + wire + "press WorkspaceDeleteMode\ntap Node0\nshow\n"
			+ Add ("HighConstant") + "tap Node3/objOutput0\ntap Node1/objInput0\nshow");
		string[] shows = Shows (output);
		// In delete mode the header swaps its delete-mode button for the edit-mode one.
		Assert.Equal ("image ButtonEditMode", Shown (shows[0], "Canvas/WorkspacePanel/WorkspaceHeaderPortrait/ButtonEditModePortrait"));
		Assert.Null (Shown (shows[0], "Canvas/WorkspacePanel/WorkspaceHeaderPortrait/ButtonDeleteModePortrait"));
		// Each wire prints three segment lines, hence Length / 3: tapping a lamp's input removes
		// its one wire, tapping the output removes the rest, and deleting the part after rewiring
		// leaves none.
		Assert.Equal (new[] { "2 11", "1 01", "0 00", "0 00" }, shows.Take (4).Select (show => Wires (show).Length / 3 + " " + Glows (show)));
		// Tapping the part in delete mode removes Node0 itself.
		Assert.Equal (new[] { "Node1", "Node2" }, shows[3].Split ('\n').Where (line => line.StartsWith ("Node") && !line.Contains ('/')).Select (line => line.Split (':')[0]));
		// A part added afterwards is named Node3, not Node0; by now the header offers delete mode
		// again and wiring works, lighting only Node1.
		Assert.Equal ("1 10", Wires (shows[4]).Length / 3 + " " + Glows (shows[4]));
		Assert.Equal ("image ButtonDeleteMode", Shown (shows[4], "Canvas/WorkspacePanel/WorkspaceHeaderPortrait/ButtonDeleteModePortrait"));
	}

	[Fact]
	public void DragAPartPanTheViewAndZoomWithinItsBounds () {
		// At's 160 pixels per unit match a camera size of 6 on a 1920-high screen, 1920 / (2 × 6).
		// Node0 is dragged to (-2, 1), so its output sits at -0.7; dragging from an empty spot 1
		// unit to the right pans the view, after which every printed position is 1 greater in x.
		string output = Play (NewCircuit + Add ("HighConstant") + Add ("Lamp") + "drag Node1 " + At (3.3f, 2)
			+ "\ntap Node0/objOutput0\ntap Node1/objInput0\ndrag Node0 " + At (-2, 1) + "\nshow\ndrag " + At (0, -5) + " " + At (1, -5)
			+ "\nshow\npinch 300\nshow\npinch -2000\nshow\nscroll -1\nshow\nscroll 1\nshow");
		string[] shows = Shows (output);
		Assert.Equal ("material WireActive at (-0.7, 1) scale (0.1, 1.4) rotation -90", Shown (shows[0], "Wire(Clone)/objLine0"));
		Assert.Equal (new[] { "sprite HighConstant at (-1, 1)", "sprite Lightbulb at (4.3, 2)", "material WireActive at (0.3, 1) scale (0.1, 1.4) rotation -90" },
			new[] { "Node0", "Node1", "Wire(Clone)/objLine0" }.Select (path => Shown (shows[1], path)));
		// Camera size starts at 6, pinching in reaches 4, pinching out hard gives 60, scrolling
		// out further keeps 60 and scrolling in steps to 59; the background scale stays 0.8 and
		// 0.2 times the camera size.
		Assert.Equal (new[] { "6 (4.8, 1.2)", "6 (4.8, 1.2)", "4 (3.2, 0.8)", "60 (48, 12)", "60 (48, 12)", "59 (47.2, 11.8)" },
			shows.Select (show => show.Split ("camera size ")[1].Split ('\n')[0] + " " + Shown (show, "imgBackground").Split ("scale ")[1]));
	}

	[Fact]
	public void OnlyWorkspaceAndPickerTurnToLandscapeAndTheCanvasScaleFollowsTheLongerSide () {
		// Rotating on Start, or after leaving, changes nothing; the workspace and picker follow
		// LandscapeLeft and then the turn back to Portrait.
		string output = Play ("rotate LandscapeLeft\nshow\n" + NewCircuit + "show\npress WorkspaceAddComponent\nshow\nrotate Portrait\nshow\n"
			+ "rotate LandscapeRight\nback\nback\nshow");
		string[] shows = Shows (output);
		// Substring from 7 skips the screen prefix and keeps size and orientation up to the comma.
		Assert.Equal (new[] { "1080x1920 Portrait", "1920x1080 LandscapeLeft", "1920x1080 LandscapeLeft", "1080x1920 Portrait", "1080x1920 Portrait" },
			shows.Select (show => show.Substring (7, show.IndexOf (',') - 7)));
		// The canvas scale stays 2.11 in every orientation.
		Assert.All (shows, show => Assert.Contains ("canvas scale 2.11,", show));
		Assert.NotNull (Shown (shows[1], "Canvas/WorkspacePanel/WorkspaceHeaderLandscape"));
		Assert.Null (Shown (shows[1], "Canvas/WorkspacePanel/WorkspaceHeaderPortrait"));
		// The same 90.9 moves from the list's horizontal offset in landscape to its vertical one
		// in portrait.
		Assert.Equal ("image AddComponentList offsets (90.9, 0)", Shown (shows[2], "Canvas/AddComponentPanel/AddComponentList"));
		Assert.NotNull (Shown (shows[2], "Canvas/AddComponentPanel/AddComponentHeaderLandscape"));
		Assert.Equal ("image AddComponentList to (0, -90.9)", Shown (shows[3], "Canvas/AddComponentPanel/AddComponentList"));
		Assert.NotNull (Shown (shows[3], "Canvas/AddComponentPanel/AddComponentHeaderPortrait"));
		Assert.Equal ("Start", Panel (shows[4]));
		// A 1280x720 screen prints as portrait 720x1280, and its scale falls in step with the
		// longer side: 2.11 × 1280 / 1920 ≈ 1.41.
		Assert.StartsWith ("screen 720x1280 Portrait, canvas scale 1.41,", Shows (Play ("show", "--screen", "1280x720"))[0]);
	}

	/// <summary>
	/// Two characters, Node1's glow then Node2's, each 1 where the glow line is printed.
	/// </summary>
	private static string Glows (string show) {
		return (Shown (show, "Node1/objGlow") == null ? "0" : "1") + (Shown (show, "Node2/objGlow") == null ? "0" : "1");
	}

	/// <summary>
	/// Every wire segment line in a show, three per wire.
	/// </summary>
	private static string[] Wires (string show) {
		return show.Split ('\n').Where (line => line.StartsWith ("Wire(Clone)/")).ToArray ();
	}
}
