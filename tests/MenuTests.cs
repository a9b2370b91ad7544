/*
 * Walks the menus with buttons and the back key, reduces each show to the panel it prints, and
 * checks the new-circuit panel's three name marks and when its accept moves on.
 */
using System.Linq;
using Xunit;

public class MenuTests : Session {
	[Fact]
	public void MenusAndTheBackKeyOnEveryPanel () {
		// Abc gives the list an entry that opens CircuitInfo, and Recovery one that opens its own
		// panel.
		Write ("Abc", "[END]");
		Write ("Recovery", "[END]");
		string output = Play (@"back
show
press ButtonHelp
back
show
press ButtonAbout
show
back
press ButtonNewCircuit
back
show
press ButtonLoadCircuit
item Abc
press CircuitInfoRename
back
show
press CircuitInfoCopy
back
press CircuitInfoDelete
back
show
back
show
item Recovery
back
show
back
show
press ButtonNewCircuit
type X
press NewCircuitAccept
press WorkspaceAddComponent
press AddComponentInputs
back
show
back
show
back
show
press ButtonHelp
press ButtonHelpBack
show
press ButtonAbout
press ButtonAboutBack
show
press ButtonNewCircuit
press NewCircuitBack
show
back
show");
		// Back from a category page stays in the picker, and back from an empty workspace returns
		// to Start without the keep prompt.
		Assert.Equal (new[] { "Start", "Start", "About", "Start", "CircuitInfo", "CircuitInfo", "LoadCircuit", "LoadCircuit", "Start", "AddComponent", "Workspace", "Start",
			"Start", "Start", "Start" },
			Shows (output).Select (Panel));
		// The back key on Start quits, so the last show never runs
		Assert.EndsWith ("> back\n", output);
		// The Exit button ends the run before the following show.
		Assert.DoesNotContain ("> show", Play ("press ButtonExit\nshow"));
	}

	[Fact]
	public void NewCircuitMarksFollowTheNameAndAcceptOpensTheWorkspaceOnlyForAGoodName () {
		Write ("Abc", "[END]");
		// Recovery is refused as not unique even though only Abc exists on disk here; Ab1 passes,
		// as digits count alongside letters.
		string[] names = { "a/b", "", "Abc", "Recovery", "Ab1" };
		string output = Play ("press ButtonNewCircuit\n" + string.Concat (names.Select (name => "type " + name + "\nshow\npress NewCircuitAccept\n")) + "show");
		string[] shows = Shows (output);
		string[] marks = shows.Take (5).Select (show => string.Join (" ", new[] { "OnlyLettersAndNumbers", "Unique", "NotEmpty" }
			.Select (mark => Shown (show, "Canvas/NewCircuitPanel/newCircuit" + mark) == "image greenCheck" ? "ok" : "no"))).ToArray ();
		Assert.Equal (new[] { "no ok ok", "ok ok no", "ok no ok", "ok no ok", "ok ok ok" }, marks);
		Assert.Equal (new[] { "NewCircuit", "NewCircuit", "NewCircuit", "NewCircuit", "NewCircuit", "Workspace" }, shows.Select (Panel));
	}
}
