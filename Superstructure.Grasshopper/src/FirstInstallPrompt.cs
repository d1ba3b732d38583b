using System;
using System.Linq;
using System.Threading;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.UI;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>
/// Offers to install the engine when it is missing, once the Grasshopper editor is on
/// screen, and shows the download while it happens.
/// </summary>
internal static class FirstInstallPrompt
{
    /// <summary>
    /// Static fields are shared across the session and touched only on the UI thread, apart from
    /// _size in Open.
    /// </summary>
    private static long? _size;
    private static int _watched;
    private static bool _showing;
    private static ProgressWindow _progress;

    /// <summary>
    /// Called when the plugin is loaded: offers the install once the editor is shown,
    /// if the factory says to ask.
    /// </summary>
    public static void OnLoad(ISessionFactory factory, bool headless)
    {
        Watch(factory);
        // Watching starts even when no prompt is shown, so progress and completion are followed
        // either way.
        if (!factory.AskOnLoad(PluginBuild.Number, headless))
            return;
        _size = factory.FirstInstallSize();
        // The editor is not on screen when Rhino has only just started, so the dialog waits
        // for it instead of appearing behind Rhino's own window.
        RhinoApp.InvokeOnUiThread(new Action(() => WhenEditorShown(() => Show(factory))));
    }

    public static void Open()
    {
        ISessionFactory factory;
        try
        {
            // Loading the factory can throw; the message is shown and nothing else happens.
            factory = CoreLoader.Factory;
        }
        catch (Exception exception)
        {
            Dialogs.ShowMessage(exception.Message, "Install Superstructure", ShowMessageButton.OK, ShowMessageIcon.Warning);
            return;
        }
        Watch(factory);
        // The size may take a while to read, so it is read off the UI thread.
        System.Threading.Tasks.Task.Run(() =>
        {
            // A size read once, here or in OnLoad, is reused rather than read again.
            _size ??= factory.FirstInstallSize();
            RhinoApp.InvokeOnUiThread(new Action(() => Show(factory)));
        });
    }

    /// <summary>Whether the first install can start; false when the engine's factory cannot be loaded.</summary>
    public static bool CanStart
    {
        get
        {
            try
            {
                return CoreLoader.Factory.FirstInstall.CanStart;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>Writes one line to the Command Line, on the UI thread.</summary>
    public static void Say(string line)
    {
        RhinoApp.InvokeOnUiThread(new Action<string>(RhinoApp.WriteLine), line);
    }

    private static void Watch(ISessionFactory factory)
    {
        // Subscribes at most once, however often OnLoad and Open run, so each change is followed a
        // single time.
        if (Interlocked.Exchange(ref _watched, 1) == 1)
            return;
        // The event may be raised off the UI thread, so Follow is marshalled back to it before
        // touching windows.
        factory.FirstInstallChanged += () =>
            RhinoApp.InvokeOnUiThread(new Action(() => Follow(factory)));
    }

    private static void WhenEditorShown(Action show)
    {
        if (EditorShown())
        {
            show();
            return;
        }
        // Checks again whenever Rhino is idle, until the editor is visible.
        EventHandler idle = null;
        // The handler removes itself before showing, so the dialog appears only once.
        idle = (s, e) =>
        {
            if (!EditorShown()) return;
            RhinoApp.Idle -= idle;
            show();
        };
        RhinoApp.Idle += idle;
    }

    private static bool EditorShown()
    {
        GH_DocumentEditor editor = Instances.DocumentEditor;
        return editor is not null && editor.Visible;
    }

    private static void Show(ISessionFactory factory)
    {
        // _showing stops a second prompt while one is modal, for instance when Open is called
        // during it.
        if (_showing || !factory.FirstInstall.CanStart)
            return;
        _showing = true;
        try
        {
            using var dialog = new PromptDialog(FirstInstallText.Details(_size));
            // Closing the dialog without a button counts as Not now, through the abort button.
            if (dialog.ShowModal(RhinoEtoApp.MainWindow))
                factory.StartFirstInstall(Say);
            else
                factory.DeclineFirstInstall();
        }
        finally
        {
            _showing = false;
        }
    }

    private static void Follow(ISessionFactory factory)
    {
        FirstInstallState state = factory.FirstInstall;
        if (state.Stage == FirstInstallStage.Downloading)
        {
            // One progress window serves the whole download; its Closed handler clears the field,
            // so a closed window is never reported to.
            if (_progress is null)
            {
                _progress = new ProgressWindow { Owner = RhinoEtoApp.MainWindow };
                _progress.Closed += (o, e) => _progress = null;
                _progress.Show();
            }
            _progress.Report(state);
        }
        else
        {
            _progress?.Close();
        }
        // The failure message is shown only when the failure follows a download seen here, not for
        // a failure already present.
        if (state.Stage == FirstInstallStage.Failed && _last == FirstInstallStage.Downloading)
            Dialogs.ShowMessage("Superstructure could not be downloaded: " + state.Error + ".",
                "Install Superstructure", ShowMessageButton.OK, ShowMessageIcon.Warning);
        // Comparing with the last stage announces the install once, not on every later change.
        if (state.Stage == FirstInstallStage.Installed && _last != FirstInstallStage.Installed)
            SayInstalled();
        _last = state.Stage;
    }

    private static FirstInstallStage _last = FirstInstallStage.NotInstalled;

    /// <summary>
    /// Tells every component of this plugin that reported the engine as missing that it is
    /// installed now, then repaints the canvas.
    /// </summary>
    private static void SayInstalled()
    {
        foreach (GH_Document document in Instances.DocumentServer)
        {
            foreach (GH_ActiveObject active in document.Objects.OfType<GH_ActiveObject>())
            {
                if (active.GetType().Assembly != typeof(FirstInstallPrompt).Assembly)
                    continue;
                AppWait.Retell(active, FirstInstallText.SaysNotInstalled,
                    "Superstructure is installed: recompute (F5)");
            }
        }
        try
        {
            Instances.ActiveCanvas?.Refresh();
        }
        catch (Exception)
        {
            // The messages are set already; repainting is only cosmetic.
        }
    }

    /// <summary>The prompt, asking before anything is downloaded.</summary>
    private sealed class PromptDialog : Dialog<bool>
    {
        public PromptDialog(string details)
        {
            Title = "Install Superstructure";
            Resizable = false;
            Topmost = true;
            Padding = new Padding(16);
            var install = new Button { Text = "Install" };
            var later = new Button { Text = "Not now" };
            install.Click += (s, e) => Close(true);
            later.Click += (s, e) => Close(false);
            DefaultButton = install;
            AbortButton = later;
            PositiveButtons.Add(install);
            NegativeButtons.Add(later);

            // The heading is set larger and the details smaller than the body text.
            float size = SystemFonts.Default().Size;
            Label heading = Wrapping("Superstructure is not installed yet");
            heading.Font = SystemFonts.Bold(size + 2);
            Label info = Wrapping(details);
            info.Font = SystemFonts.Default(size - 1);
            Content = new StackLayout
            {
                Spacing = 10,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Items =
                {
                    heading,
                    Wrapping("This Grasshopper plugin sends your definition to the Superstructure app, which runs the analysis. Install it to use the plugin; it's free."),
                    info,
                },
            };
        }

        internal static Label Wrapping(string text)
        {
            return new Label
            {
                Text = text,
                Wrap = WrapMode.Word,
                Width = 420,
                TextAlignment = TextAlignment.Left,
            };
        }
    }

    /// <summary>The download, shown while it happens.</summary>
    private sealed class ProgressWindow : Form
    {
        private readonly Label _line;
        private readonly ProgressBar _bar;

        public ProgressWindow()
        {
            _line = new Label { Width = 360 };
            // Indeterminate until the progress is known.
            _bar = new ProgressBar { MinValue = 0, MaxValue = 100, Indeterminate = true };
            Title = "Install Superstructure";
            Resizable = false;
            Minimizable = false;
            Maximizable = false;
            ShowInTaskbar = false;
            Padding = new Padding(16);
            Content = new StackLayout
            {
                Spacing = 8,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items = { _line, _bar },
            };
        }

        public void Report(FirstInstallState s)
        {
            _line.Text = FirstInstallText.Progress(s);
            // A negative progress means unknown and shows the bar as indeterminate; otherwise 0 to
            // 1 maps to percent, so 0.374 shows as 37.
            _bar.Indeterminate = s.Progress < 0;
            if (s.Progress >= 0)
                _bar.Value = (int)Math.Round(s.Progress * 100);
        }
    }
}
