/*
 * Reads a model's version history once and spreads it over three text twig outputs: revisions,
 * options and collaborators. It waits on the model's session for the history, and on failure
 * reports it and clears the label without setting any output. Parts of the history that were not
 * read, and a model with no source, are reported as remarks while the outputs are still filled.
 */
using Superstructure.Contracts;
using Grasshopper2.Components;
using Grasshopper2.Parameters;
using GrasshopperIO;

namespace Superstructure.Grasshopper2.Components {
    /// <summary>
    /// One rather than three: the version history is one thing asked once.
    /// </summary>
    [IoId("5c2e8f41-9a7b-4d63-b1e0-7f3a9c6d2e18")]
    public sealed class VersionInfoComponent : VersionComponent {
        public VersionInfoComponent() : base("Version info",
            "Get the revisions, options and collaborators of a model.") { }
        public VersionInfoComponent(IReader reader) : base(reader) { }

        protected override string IconName => "version_info";

        protected override void AddInputs(InputAdder inputs)
            => VersionComponent.AddModel(inputs, ResultTexts.Model.Text);

        /// <summary>
        /// The outputs are declared in the order 0, 1, 2 that Process uses when it sets them.
        /// </summary>
        protected override void AddOutputs(OutputAdder outputs) {
            outputs.AddText("Revisions", Nicknames.Of("Revision(s)"),
                "Milestones and baselines, newest first, each as its revision number and name, such as \"v2.3 Stage 3 issue\".",
                Access.Twig);
            outputs.AddText("Options", Nicknames.Of("Option(s)"),
                "Options (branches), main first.", Access.Twig);
            outputs.AddText("Collaborators", Nicknames.Of("Collaborators"),
                "Everyone who has worked on the model, with their number of changes, most first.",
                Access.Twig);
        }

        protected override void Process(IDataAccess access) {
            var model = ResultComponent.Handle(access);
            if (model is null) { return; }

            var info = AppWait.Value(access, model.Session.VersionInfo(),
                "reading the model's revisions", model.Session);
            if (info is null) { return; }
            // On failure the label is cleared and no output is set.
            if (info.Error is { } failed) { AppWait.NoAnswer(access, failed); Label = ""; return; }

            // Each unread part gets its own remark, and the outputs are still set from whatever
            // was read.
            foreach (var missed in info.Unread) {
                access.AddRemark("Not read", "Not read, so missing here: " + missed);
            }
            // An empty source string is the case treated here as a model with no file or server
            // behind it.
            if (info.Source.Length == 0) {
                access.AddRemark("Own revisions",
                    "The model was not opened from a file or the server; these are its own revisions.");
            }

            // The label counts revisions only, not options or collaborators.
            Label = VersionComponent.Describe("revision", info.Revisions.Count);
            access.SetTwig(0, info.Revisions.Select(r => r.ToString()).ToArray());
            access.SetTwig(1, info.Options.ToArray());
            access.SetTwig(2, info.Collaborators.Select(c => c.ToString()).ToArray());
        }
    }
}
