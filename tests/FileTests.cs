/*
 * Plays scripted command streams through the player against a per-test data folder and checks both
 * the .cir text written to disk and what each show prints. Files are seeded with Write, often as a
 * bare [END], and the screen is read with Shows, Shown and Panel, so assertions name panels and
 * object paths rather than raw output. The tests cover saving and its banner, the circuit list,
 * reopening, rename, copy and delete, the keep-circuit prompt on leaving, the recovery file
 * written on pause or quit, and the name checks shared by four panels.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// xUnit builds a fresh instance for every test, so each one gets its own temporary Data folder
/// from Session, which Dispose deletes again.
/// </summary>
public class FileTests : Session {
	[Fact]
	public void SaveWritesTheTaggedLinesAndShowsTheBannerForTwoSecondsButNotForAnEmptyCircuit () {
		// Four shows are taken: right after saving, 1.8 seconds later, 2.1 seconds later, and
		// after saving a second, empty circuit named Empty. Pressing KeepCircuitDelete after an
		// explicit save still leaves Test.cir on disk, since it is read below.
		string output = Play (NewCircuit + Add ("HighConstant") + Add ("Lamp") + "tap Node0/objOutput0\ntap Node1/objInput0\npress WorkspaceSave\nshow\nwait 1.8\nshow\n"
			+ "wait 0.3\nshow\nback\npress KeepCircuitDelete\n" + NewCircuit.Replace ("Test", "Empty") + "press WorkspaceSave\nshow");
		// Each node is one block of tags closed by [CREATENODE], and the file ends with [END], the
		// same shape Session.Block builds. Node0 has no inputs, so its three connection tags stay
		// empty; Node1's input 0 is marked active and fed from node 0, output 0. Both parts sit at
		// (0, 0) because new parts land at the centre.
		Assert.Equal ("[NodeIndex]0\n[NodePositionX]0\n[NodePositionY]0\n[NodeType]9\n[NodeConnectionActive]\n[NodeConnectionNode]\n[NodeConnectionOutput]\n[CREATENODE]\n"
			+ "[NodeIndex]1\n[NodePositionX]0\n[NodePositionY]0\n[NodeType]8\n[NodeConnectionActive][0]True[/0]\n[NodeConnectionNode][0]0[/0]\n[NodeConnectionOutput][0]0[/0]\n[CREATENODE]\n[END]\n",
			File.ReadAllText (Path.Combine (Data, "Test.cir")));
		// The banner is seen at 0 and 1.8 seconds but is gone by 2.1, which brackets a two-second
		// display; the empty save shows none.
		Assert.Equal (new[] { true, true, false, false }, Shows (output).Select (show => show.Contains ("SavedBanner/BannerText: text")));
		// Saving a circuit with no parts writes no file.
		Assert.False (File.Exists (Path.Combine (Data, "Empty.cir")));
	}

	[Fact]
	public void LoadCircuitAsksForAnAdAndListsEveryCircuitWhoseEntriesOpenItsPanel () {
		// Beta is written before Alpha; the assertions below sort what they read, so the list's
		// own order is left unchecked.
		foreach (string name in new[] { "Beta", "Alpha", "Recovery" }) {
			Write (name, "[END]");
		}
		string output = Play ("press ButtonLoadCircuit\nshow\nitem Alpha\nshow\npress CircuitInfoBack\nitem Recovery\nshow\npress RecoveryBack\nshow\npress ButtonLoadCircuitBack\nshow");
		// Opening the list prints the ad line straight after the command echo.
		Assert.Contains ("> press ButtonLoadCircuit\n[ad] an AdBuddiz ad would show here\n", output);
		string[] shows = Shows (output);
		string[] lines = shows[0].Split ('\n');
		// Three entries at 80 units each give the list content a height of 240.
		Assert.Equal ("image CircuitList size (0, 240)", Shown (shows[0], "Canvas/LoadCircuitPanel/CircuitListContent"));
		// Each cloned entry's line is followed by its name text line and then its icon line, which
		// the next assertion reads by offset.
		int[] entries = Enumerable.Range (0, lines.Length).Where (i => lines[i].Contains ("CircuitItem(Clone): ")).ToArray ();
		Assert.Equal (new[] { "Alpha CircuitIcon", "Beta CircuitIcon", "Recovery RecoveryIcon" },
			entries.Select (i => lines[i + 1].Split ('"')[1] + " " + lines[i + 2].Split ("image ")[1]).OrderBy (entry => entry));
		// Entries step down 80 units, and the first, at the origin, prints no position; sorting as
		// strings puts -160 before -80.
		Assert.Equal (new[] { "image CircuitItem", "image CircuitItem at (0, -160)", "image CircuitItem at (0, -80)" },
			entries.Select (i => lines[i].Split (": ")[1]).OrderBy (entry => entry));
		// Tapping an ordinary entry opens its info panel with the name filled in.
		Assert.Equal ("text \"Alpha\"", Shown (shows[1], "Canvas/CircuitInfoPanel/CircuitInfoName"));
		// The Recovery entry opens the Recovery panel instead of CircuitInfo, and each back button
		// returns one level: Recovery to LoadCircuit, then LoadCircuit to Start.
		Assert.Equal (new[] { "Recovery", "LoadCircuit", "Start" }, shows.Skip (2).Select (Panel));
	}

	[Fact]
	public void OpenBringsBackTheSavedPartsNamesPositionsAndWires () {
		// The high constant's output 0 feeds both the lamp and input 5 of the multiplexer, so one
		// output carries two wires. At turns world points into screen points, e.g. At (2.875f,
		// 2.125f) is 1000,1300. The circuit is saved from the keep-circuit prompt, then reopened
		// from the list.
		string output = Play (NewCircuit + Add ("HighConstant") + Add ("Lamp") + Add ("41Multiplexer") + "drag Node2 " + At (0, -3.5f) + "\ndrag Node1 " + At (2.875f, 2.125f)
			+ "\ntap Node0/objOutput0\ntap Node1/objInput0\ntap Node0/objOutput0\ntap Node2/objInput5\nshow\nback\npress KeepCircuitSave\nshow\n"
			+ "press ButtonLoadCircuit\nitem Test\npress CircuitInfoOpen\nshow");
		string[] shows = Shows (output);
		// After saving from the prompt the scene holds no nodes.
		Assert.DoesNotContain ("Node", shows[1]);
		// Reopened, the lamp is lit again from the high constant.
		Assert.Contains ("Node1/objGlow", shows[2]);
		Assert.Contains ("Node2/objInput5: sprite connectActiveSprite", shows[2]);
		// The whole printout after reopening must match the one taken before saving, positions and
		// wire segments included.
		Assert.Equal (shows[0], shows[2]);
	}

	[Fact]
	public void RenameCopyAndDeleteACircuitFile () {
		Write ("Abc", "[END]\n");
		Write ("Other", "[END]");
		// Renaming to the existing name Other is refused and stays on RenameCircuit; a.b is
		// refused by the copy panel. Good names move on: rename returns to CircuitInfo, copy
		// returns to the list. The delete prompt names Copy1, its back button returns to
		// CircuitInfo, and confirming returns to the list without it.
		string output = Play ("press ButtonLoadCircuit\nitem Abc\npress CircuitInfoRename\ntype Other\npress RenameCircuitAccept\nshow\npress RenameCircuitBack\nshow\n"
			+ "press CircuitInfoRename\ntype New1\npress RenameCircuitAccept\nshow\npress CircuitInfoCopy\ntype a.b\npress CopyCircuitAccept\nshow\npress CopyCircuitBack\nshow\n"
			+ "press CircuitInfoCopy\ntype Copy1\npress CopyCircuitAccept\nshow\nitem Copy1\npress CircuitInfoDelete\nshow\npress DeleteCircuitBack\nshow\n"
			+ "press CircuitInfoDelete\npress DeleteCircuitDelete\nshow");
		string[] shows = Shows (output);
		// Each show is reduced to its panel plus the sorted quoted text of every line that
		// mentions both Name and text.
		Assert.Equal (new[] { "RenameCircuit", "CircuitInfo Abc", "CircuitInfo New1", "CopyCircuit", "CircuitInfo New1", "LoadCircuit Copy1 New1 Other",
			"DeleteCircuit Copy1", "CircuitInfo Copy1", "LoadCircuit New1 Other" }, shows.Select (show => string.Join (" ", new[] { Panel (show) }
			.Concat (show.Split ('\n').Where (line => line.Contains ("Name") && line.Contains ("text")).Select (line => line.Split ('"')[1]).OrderBy (name => name)))));
		// New1.cir keeps Abc's trailing newline, so renaming carries the file's content over
		// unchanged, and Copy1.cir is gone after the delete.
		Assert.Equal (new[] { "New1.cir [END]\n", "Other.cir [END]" },
			Directory.GetFiles (Data).Order ().Select (file => Path.GetFileName (file) + " " + File.ReadAllText (file)));
	}

	[Fact]
	public void LeavingTheWorkspaceAsksToKeepAnythingButAnEmptyCircuit () {
		// Five shows: leaving an empty circuit goes straight to Start; leaving one with a lamp
		// opens KeepCircuit; KeepCircuitBack returns to the workspace with the lamp;
		// KeepCircuitDelete and KeepCircuitSave both end on Start.
		string output = Play (NewCircuit + "back\nshow\n" + NewCircuit.Replace ("Test", "Dropped") + Add ("Lamp") + "back\nshow\npress KeepCircuitBack\nshow\n"
			+ "back\npress KeepCircuitDelete\nshow\n" + NewCircuit.Replace ("Test", "Kept") + Add ("Lamp") + "back\npress KeepCircuitSave\nshow");
		// Counting lines that start with Node0: tells whether the circuit's first part is still in
		// the scene behind each panel.
		Assert.Equal (new[] { "Start 0", "KeepCircuit 1", "Workspace 1", "Start 0", "Start 0" },
			Shows (output).Select (show => Panel (show) + " " + show.Split ('\n').Count (line => line.StartsWith ("Node0: "))));
		Assert.Equal ("text \"Dropped\"", Shown (Shows (output)[1], "Canvas/KeepCircuitPanel/keepCircuitNameText"));
		// Only the circuit saved from the prompt reaches disk: Test was empty and Dropped was
		// deleted.
		Assert.Equal (new[] { "Kept.cir" }, Directory.GetFiles (Data).Select (Path.GetFileName));
		// The saved file holds the lamp's type number, 8, as written for the lamp in the save test
		// above.
		Assert.Contains ("[NodeType]8\n", File.ReadAllText (Path.Combine (Data, "Kept.cir")));
	}

	[Fact]
	public void PauseAndQuitWriteRecoveryWhichRestoresUnderANewName () {
		string recovery = Path.Combine (Data, "Recovery.cir");
		Write ("Abc", "[END]");
		// Pausing writes Recovery.cir from the open workspace, and discarding the circuit
		// afterwards leaves that file in place.
		Play (NewCircuit + Add ("HighConstant") + "pause\nback\npress KeepCircuitDelete");
		Assert.Contains ("[NodeType]9\n", File.ReadAllText (recovery));
		// Quitting while the picker is open overwrites Recovery.cir with the newer circuit, so its
		// type number changes from 9 to 10.
		Play (NewCircuit + Add ("LowConstant") + "press WorkspaceAddComponent\nquit");
		Assert.Contains ("[NodeType]10\n", File.ReadAllText (recovery));
		// Pausing with an empty circuit leaves the previous recovery content untouched.
		Play (NewCircuit + "pause");
		Assert.Contains ("[NodeType]10\n", File.ReadAllText (recovery));
		// Restoring needs a fresh name: Abc is taken, so the first accept stays on Recovery, while
		// Restored opens the workspace with the low constant. After WorkspaceSave and back, the
		// keep-circuit name text reads Restored.
		string output = Play ("press ButtonLoadCircuit\nitem Recovery\ntype Abc\npress RecoveryAccept\nshow\ntype Restored\npress RecoveryAccept\nshow\n"
			+ "press WorkspaceSave\nback\nshow");
		string[] shows = Shows (output);
		Assert.Equal ("Recovery", Panel (shows[0]));
		Assert.Equal ("sprite LowConstant at (0, 0)", Shown (shows[1], "Node0"));
		Assert.Equal ("text \"Restored\"", Shown (shows[2], "Canvas/KeepCircuitPanel/keepCircuitNameText"));
		// The restored save matches the recovery file exactly, and Recovery.cir itself remains
		// afterwards.
		Assert.Equal (File.ReadAllText (recovery), File.ReadAllText (Path.Combine (Data, "Restored.cir")));
	}

	[Fact]
	public void NameChecksOnTheFourNamePanels () {
		Write ("Abc", "[END]");
		Write ("Recovery", "[END]");
		// Panel, how to open it, its accept handler, the panel a good name leads to and that name; rename goes last, as it takes Abc away
		string[] panels = {
			"newCircuit|press ButtonNewCircuit|NewCircuitAccept|Workspace|New one",
			"copyCircuit|press ButtonLoadCircuit\nitem Abc\npress CircuitInfoCopy|CopyCircuitAccept|LoadCircuit|Copy one",
			"recovery|press ButtonLoadCircuit\nitem Recovery|RecoveryAccept|Workspace|Restored one",
			"renameCircuit|press ButtonLoadCircuit\nitem Abc\npress CircuitInfoRename|RenameCircuitAccept|CircuitInfo|Renamed one"
		};
		// Each of the 33 symbols is wrapped as a, symbol, b, giving three-character names; then
		// come the empty name, the existing Abc and Recovery in two spellings.
		string[] names = "/\\:*\"<>|'?=!#¤%&´`@£$-+()[]{};.,_".Select (symbol => "a" + symbol + "b").Concat (new[] { "", "Abc", "Recovery", "recovery" }).ToArray ();
		// Length 3 picks out the symbol names, all but Abc, which fail only OnlyLettersAndNumbers;
		// the empty name fails only NotEmpty; Abc and both Recovery spellings fail only Unique.
		// The panel's own good name, appended last, passes all three.
		string[] expected = names.Select (name => name.Length == 3 && name != "Abc" ? "no ok ok" : name == "" ? "ok ok no" : "ok no ok").Append ("ok ok ok").ToArray ();
		foreach (string[] panel in panels.Select (panel => panel.Split ('|'))) {
			// For every name the script types it, shows, then presses accept, so each show
			// captures the marks before its accept; the good name's accept leads to the next panel
			// and the trailing show.
			string[] shows = Shows (Play (panel[1] + "\n" + string.Concat (names.Append (panel[4]).Select (name => "type " + name + "\nshow\npress " + panel[2] + "\n")) + "show"));
			// The stage is read from the first show, e.g. CopyCircuit, and each mark path joins it
			// with the panel's lower-case prefix, as in Canvas/CopyCircuitPanel/copyCircuitUnique.
			string stage = Panel (shows[0]);
			Assert.Equal (expected, shows.Take (expected.Length).Select (show => string.Join (" ", new[] { "OnlyLettersAndNumbers", "Unique", "NotEmpty" }
				.Select (mark => Shown (show, "Canvas/" + stage + "Panel/" + panel[0] + mark) == "image greenCheck" ? "ok" : "no"))));
			// Every refused accept leaves the panel in place; only the good name reaches panel[3].
			Assert.Equal (Enumerable.Repeat (stage, expected.Length).Append (panel[3]), shows.Select (Panel));
		}
	}

	[Fact]
	public void LoadReadsTagsInAnyOrderAndASourceAfterItsTarget () {
		// Tags come in shuffled order within each block, Node5's input refers to Node7, which is
		// defined after it, and a third block follows [END].
		Write ("Hand", "[NodeType]8\n[NodeConnectionOutput][0]0[/0]\n[NodeIndex]5\n[NodeConnectionNode][0]7[/0]\n[NodePositionY]1.5\n[NodeConnectionActive][0]True[/0]\n"
			+ "[NodePositionX]-2\n[CREATENODE]\n[NodePositionX]3\n[NodeIndex]7\n[NodeType]9\n[NodePositionY]0\n[CREATENODE]\n[END]\n[NodeIndex]9\n[NodeType]10\n[CREATENODE]\n");
		string show = Shows (Open ("Hand", "show"))[0];
		// Only Node5 and Node7 appear, so the block after [END] is not loaded. Connectors sit 1.3
		// units left or right of their part, and the lamp glows from the high constant.
		Assert.Equal (new[] { "Node5: sprite Lightbulb at (-2, 1.5)", "Node5/objInput0: sprite connectActiveSprite at (-3.3, 1.5)", "Node5/objGlow: sprite LightbulbGlow at (-2, 1.5)",
			"Node7: sprite HighConstant at (3, 0)", "Node7/objOutput0: sprite connectActiveSprite at (4.3, 0)" }, show.Split ('\n').Where (line => line.StartsWith ("Node")));
		// The single wire prints three segments, all in the active material.
		Assert.Equal (3, show.Split ('\n').Count (line => line.StartsWith ("Wire(Clone)/") && line.Contains ("WireActive")));
	}
}
