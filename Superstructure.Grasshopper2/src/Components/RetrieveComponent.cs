/*
 * Reads a model from the first input, reads its version history to offer presets for the second
 * input, then has a subclass turn that second input into a retrieval question. Unless the question
 * keeps the model as given, it waits on the model's session to retrieve the asked version and
 * outputs it with a label. The two sealed subclasses differ only in the question: one parses a
 * revision text, the other names an option. The choices are stored in a field during Process and
 * applied to the text input in PostProcess, so the presets follow the last history read without an
 * error.
 */
using Superstructure.Contracts;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using GrasshopperIO;

namespace Superstructure.Grasshopper2.Components {
    /// <summary>
    /// One shape for the two, each filling in the question: a revision by its milestone,
    /// its number, or its distance back from the model given; an option by its tip.
    /// Separate components because the question is understood on sight, and a
    /// component is one question.
    /// </summary>
    public abstract class RetrieveComponent : VersionComponent {
        /// <summary>
        /// Set in Process only when the history read reports no error, otherwise kept from an
        /// earlier run; stays null until the first such read.
        /// </summary>
        private IReadOnlyList<string>? _choices;

        /// <summary>
        /// A null result means the input gave no usable question, and Process stops without setting
        /// the output.
        /// </summary>
        protected abstract RetrieveAsk? Ask(IDataAccess access);
        protected abstract IReadOnlyList<string> Choices(VersionInfoReport info);
        protected abstract void AddChoice(InputAdder inputs);

        protected RetrieveComponent(string name, string description)
            : base(name, description) { }
        protected RetrieveComponent(IReader reader) : base(reader) { }

        /// <summary>
        /// The model goes to index 0 and the subclass's choice to index 1; Ask and PostProcess both
        /// read index 1, so this order must hold.
        /// </summary>
        protected override void AddInputs(InputAdder inputs) {
            VersionComponent.AddModel(inputs, ResultTexts.Model.Text);
            AddChoice(inputs);
        }

        protected override void AddOutputs(OutputAdder outputs)
            => outputs.AddGeneric("Superstructure Model", "SSM",
                "Model as it was read.", Access.Item);

        protected override void Process(IDataAccess access) {
            var model = ResultComponent.Handle(access);
            if (model is null) { return; }

            // The history is read first so that the choice can offer what it holds.
            var info = AppWait.Value(access, model.Session.VersionInfo(),
                "reading the model's revisions", model.Session);
            if (info is null) { return; }
            // A failed history read keeps the earlier choices and does not stop the retrieval;
            // only a null info does.
            if (info.Error is null) { _choices = Choices(info); }

            var ask = Ask(access);
            if (ask is null) { return; }
            if (ask.KeepsThePoint) {
                // The model itself, passed on as given.
                Label = "As given";
                // The input's meta data is passed along with the unchanged model.
                access.SetItem(0, model, access.GetMeta(0));
                return;
            }

            var done = AppWait.Value(access, model.Session.Retrieve(model, ask),
                "reading from where the model was opened", model.Session);
            if (done is null) { return; }
            // On failure the label is cleared so no earlier version name stays shown.
            if (done.Error is { } failed) { AppWait.NoAnswer(access, failed); Label = ""; return; }

            // For example, version number "v2.3" with label "Stage 3 issue" gives "v2.3 Stage 3
            // issue"; an empty label gives just "v2.3".
            Label = done.Label.Length > 0
                ? $"{done.VersionNumber} {done.Label}"
                : done.VersionNumber;
            access.SetItem(0, done.Version);
        }

        /// <summary>
        /// The choice offers what the model's history holds as presets.
        /// </summary>
        protected override void PostProcess(Solution solution, FleetingCustomData customData) {
            base.PostProcess(solution, customData);
            // Presets are applied only when a choice input exists at index 1 and it is a text
            // parameter.
            if (_choices is null || Parameters is null || Parameters.InputCount <= 1) { return; }
            if (Parameters.Input(1) is TextParameter text) {
                ChoicePresets.Set(text, _choices);
            }
        }
    }

    [IoId("a3d71c95-4e28-4b0f-9c62-1e8b5f7a3d40")]
    public sealed class RetrieveRevisionComponent : RetrieveComponent {
        public RetrieveRevisionComponent() : base("Get revision",
            "Get a model at one of its revisions.") { }
        public RetrieveRevisionComponent(IReader reader) : base(reader) { }

        protected override string IconName => "version";

        protected override void AddChoice(InputAdder inputs) =>
            inputs.AddText("Revision",
                Nicknames.Of("Revision(s)"),
                "Milestone or baseline by name, revision number such as v2.3, or number of changes back from the model given. Default: 0.",
                Access.Item, Requirement.MayBeMissing);

        protected override RetrieveAsk? Ask(IDataAccess access) {
            // A missing input passes null on to the parser rather than stopping here.
            var asked = access.GetItem<string>(1, out var told) ? told : null;
            var ask = RevisionAsk.Parse(asked, out var problem);
            // A parse failure raises a warning with the parser's problem and returns null, so no
            // retrieval is attempted.
            if (ask is null) { access.AddWarning("Revision",
                "Revision: " + problem); }
            return ask is null ? null : RetrieveAsk.RevisionOf(ask);
        }

        /// <summary>
        /// The presets are the revisions' text forms, the same texts the version info component
        /// outputs.
        /// </summary>
        protected override IReadOnlyList<string> Choices(VersionInfoReport info) =>
            [.. info.Revisions.Select(r => r.ToString())];
    }

    [IoId("e61f4a28-3c97-4b5d-8a10-9d2c7e4f6b53")]
    public sealed class RetrieveOptionComponent : RetrieveComponent {
        public RetrieveOptionComponent() : base("Get option",
            "Get an option of a model, at its latest.") { }
        public RetrieveOptionComponent(IReader reader) : base(reader) { }

        protected override string IconName => "branch";

        protected override void AddChoice(InputAdder inputs) =>
            inputs.AddText("Option",
                Nicknames.Of("Option(s)"), "Option (branch) to get. Default: main.",
                Access.Item, Requirement.MayBeMissing);

        protected override RetrieveAsk? Ask(IDataAccess access) {
            var asked = access.GetItem<string>(1, out var told) ? told : null;
            // The option text, or null when missing, goes to OptionAt unchecked.
            return RetrieveAsk.OptionAt(asked);
        }

        protected override IReadOnlyList<string> Choices(VersionInfoReport info) => info.Options;
    }
}
