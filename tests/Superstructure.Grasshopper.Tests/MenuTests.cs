/*
 * Tests the context menus of parameters and components. Each test builds a document through Host,
 * solves it, builds a menu with AppendMenuItems, clicks an entry by its text and checks what the
 * click wired, opened or showed. Dialog answers are queued before a click in
 * OpenFileDialog.Answers or Dialogs.ListBoxAnswers, and shown messages are read back from
 * Dialogs.Shown; actions that show their message from a worker are awaited by polling. AppDocument
 * and one test's server folder set process-wide environment variables, which is why Host.cs turns
 * off test parallelization for the assembly.
 */
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper.Components;

namespace Superstructure.Grasshopper.Tests;

/// <summary>Context menus, built with Mono's WinForms: run under an X display (xvfb-run -a).</summary>
public class MenuTests
{
    /// <summary>
    /// Builds a fresh drop-down on every call, so the menu reflects the object's current state;
    /// Single fails the test if no entry, or more than one, has that text.
    /// </summary>
    static ToolStripMenuItem Item(IGH_DocumentObject obj, string text)
    {
        var menu = new ToolStripDropDown();
        obj.AppendMenuItems(menu);
        return menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
    }

    [Fact]
    public void Add_value_list_on_a_choice_input_wires_a_list_of_its_choices()
    {
        // The node is labelled N7, so choosing Label on the tag's Show input makes its text output
        // N7.
        var doc = Host.Document();
        var node = doc.Place<NodeComponent>();
        doc.Feed(node.In("N"), new Point3d(0, 0, 0));
        doc.Feed(node.In("Lb"), "N7");
        var tag = doc.Place<TagComponent>();
        tag.In("O").AddSource(node.Out("Node"));
        doc.Solve();

        // The menu belongs to the Sh input parameter, not to the component, and is enabled while
        // Sh has no source.
        var add = Item(tag.In("Sh"), "Add value list");
        Assert.True(add.Enabled);
        add.PerformClick();

        var list = Assert.IsType<GH_ValueList>(Assert.Single(tag.In("Sh").Sources));
        Assert.Equal("Label", list.SelectedItems.Single().Name);
        Assert.Equal("N7", tag.Out("Text").Items().Single().ToString());
        // Once Sh has the list as its source, a rebuilt menu disables the entry, so a second list
        // cannot be stacked on it.
        Assert.False(Item(tag.In("Sh"), "Add value list").Enabled);
    }

    [Fact]
    public void Add_value_list_on_a_restraint_lists_the_restraint_names()
    {
        var doc = Host.Document();
        var support = doc.Place<SupportComponent>();
        doc.Feed(support.In("Pt"), new Point3d(0, 0, 0));
        // The cast fails the test unless the Re input is a RestraintReleaseParam, whose own menu
        // offers the list.
        var restraint = (RestraintReleaseParam)support.In("Re");
        doc.Solve();

        Item(restraint, "Add value list").PerformClick();

        var list = Assert.IsType<GH_ValueList>(Assert.Single(restraint.Sources));
        Assert.Contains("Fixed", list.ListItems.Select(i => i.Name));
        // The wired list starts on Pinned, and the support then produces an item.
        Assert.Equal("Pinned", list.SelectedItems.Single().Name);
        Assert.NotEmpty(support.Out("Support").Items());
    }

    [Fact]
    public void The_model_menu_opens_the_local_file_picked_and_none_when_the_dialog_is_cancelled()
    {
        // A model file, saved by Save model on the definition's first change.
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ssm");
        var saving = Host.AppDocument();
        var beam = saving.Place<LineMemberComponent>();
        // The floating axis source is kept so that the beam can be changed after the first solve.
        var axis = saving.Feed(beam.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(5, 0, 0)));
        var saved = saving.Place<ModelComponent>();
        saved.In("Mem").AddSource(beam.Out("Line member"));
        var save = saving.Place<SaveComponent>();
        save.In("SSM").AddSource(saved.Out("SSM"));
        saving.Feed(save.In("F"), file);
        saving.Solve();
        // Changing the axis to 6 m and expiring re-solves; the members later opened from the file
        // must match saved's members after this change.
        axis.SetPersistentData(new Line(new Point3d(0, 0, 0), new Point3d(6, 0, 0)));
        axis.ExpireSolution(true);
        var doc = Host.AppDocument();
        var model = doc.Place<ModelComponent>();

        // With no answer queued, the dialog is cancelled, so the model's SSM input gets no
        // persistent data.
        Item(model, "Open local file…").PerformClick();

        Assert.Contains(global::Rhino.UI.Dialogs.Shown, s => s.StartsWith("open file"));
        Assert.Equal(0, ((ModelParam)model.In("SSM")).PersistentData.DataCount);

        global::Rhino.UI.OpenFileDialog.Answers.Enqueue(file);
        Item(model, "Open local file…").PerformClick();
        // The file is deleted before the assertions, so the click must already have read it.
        File.Delete(file);
        Assert.Contains($"Opened {file} · main at its latest", model.Out("Log").Items().Select(i => i.ToString()));
        Assert.Equal(saved.Out("Mem").Items().Select(i => i.ToString()), model.Out("Mem").Items().Select(i => i.ToString()));
        var menu = new ToolStripDropDown();
        model.AppendMenuItems(menu);
        // In a document that reaches the app, the menu carries no install entry.
        Assert.DoesNotContain(menu.Items.OfType<ToolStripMenuItem>(), i => i.Text == "Install Superstructure…");
    }

    /// <summary>Waits for a message shown from a worker, as the menu's actions show them, that starts with the plug-in's words.</summary>
    static void ShownSoon(string start)
    {
        // Polls up to 300 times at 100 ms, about 30 s; ToArray takes a snapshot because a worker
        // may add to Shown while it is read.
        for (var waited = 0; waited < 300 && !global::Rhino.UI.Dialogs.Shown.ToArray().Any(s => s.StartsWith(start)); waited++) Thread.Sleep(100);
        // Asserting again after the loop turns a timeout into a failed assertion instead of a
        // silent pass.
        Assert.Contains(global::Rhino.UI.Dialogs.Shown.ToArray(), s => s.StartsWith(start));
    }

    [Fact]
    public void Show_in_app_and_open_from_server_tell_what_the_app_answers()
    {
        var doc = Host.AppDocument();
        var beam = doc.Place<LineMemberComponent>();
        doc.Feed(beam.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(5, 0, 0)));
        var model = doc.Place<ModelComponent>();
        model.In("Mem").AddSource(beam.Out("Line member"));
        doc.Solve();

        Item(model, "Show in app").PerformClick();
        ShownSoon("message: Show in app: Show in app: ");

        // The server's models are listed through the app, which reaches no server here.
        Item(model, "Open from server…").PerformClick();
        // The app reaches no server, so listing fails, the message is shown and nothing is opened.
        ShownSoon("message: Open from server: Could not list the models on the app's sync server: ");
        Assert.Equal(0, ((ModelParam)model.In("SSM")).PersistentData.DataCount);
    }

    [Fact]
    public void A_model_saved_to_a_link_is_listed_on_the_server_and_opened_from_it()
    {
        // The server's shared area is a folder the app is pointed at, inherited when the Core starts it.
        var folder = Directory.CreateTempSubdirectory("superstructure-server-").FullName;
        // Set before AppDocument so that the app inherits the folder; it is cleared in finally so
        // that later tests see no server folder.
        Environment.SetEnvironmentVariable("BELNOTO_SERVER_MODELS", folder);
        try
        {
            var beam = new AppTests.Beam(10);
            var save = beam.Doc.Place<SaveComponent>();
            save.In("SSM").AddSource(beam.Model.Out("SSM"));
            // The link names model tower on the server, so the save writes tower.ssm into the
            // folder.
            beam.Doc.Feed(save.In("F"), ModelUrl.For("", "tower"));
            beam.Doc.Solve();
            // Saved on the first change: the load doubled.
            beam.Load.SetPersistentData(new Vector3d(0, 0, -20));
            beam.Load.ExpireSolution(true);
            // Checked right after the expiry: the save on change has already written the file.
            Assert.True(File.Exists(Path.Combine(folder, "tower.ssm")));

            var doc = Host.AppDocument();
            var model = doc.Place<ModelComponent>();
            var reactions = doc.Place<ReactionsValuesComponent>();
            reactions.In("SSM").AddSource(model.Out("SSM"));
            doc.Feed(reactions.In("Ca"), "Live");
            // Queued before the click, so the list box of server models picks tower.
            global::Rhino.UI.Dialogs.ListBoxAnswers.Enqueue("tower");
            Item(model, "Open from server…").PerformClick();

            // The pick is answered off the UI thread, and the solve it starts runs there.
            Assert.True(SpinWait.SpinUntil(() => reactions.Out("S").Items().Any(), TimeSpan.FromSeconds(60)));
            Assert.Contains("Opened shared tower · main at its latest", model.Out("Log").Items().Select(i => i.ToString()));
            // The reactions of the model opened from the server sum to 100, to six decimal places.
            Assert.Equal(100, AppTests.Sum(reactions), 6);
        }
        finally
        {
            Environment.SetEnvironmentVariable("BELNOTO_SERVER_MODELS", null);
            Directory.Delete(folder, true);
        }
    }
}
