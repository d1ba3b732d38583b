using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>A model at an earlier point of its life or on another
/// option, read through the app.
///
/// Two of them, one per kind of <see cref="RetrieveAsk"/>: revisions
/// and options.</summary>
public abstract class RetrieveComponent : VersionsComponent
{
    /// <summary>The input to fill with the model's choices, kept to fill
    /// it again if the solution runs more than once.</summary>
    private ChoiceParam _choiceInput;

    /// <summary>The input's parameter.</summary>
    protected abstract ChoiceParam MakeChoiceInput();

    /// <summary>The question put, from what the input holds.</summary>
    protected abstract RetrieveAsk Ask(IGH_DataAccess da);

    /// <summary>What the input may hold, given the model as it is now.</summary>
    protected abstract IReadOnlyList<string> Choices(VersionInfoReport info);

    protected RetrieveComponent(string name, string description) : base(name, description) { }

    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));
        // The input is kept so that SolveInstance can refresh its choices on every run.
        _choiceInput = MakeChoiceInput();
        p.AddParameter(_choiceInput);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p) => p.AddParameter(
        new ModelParam(),
        "Superstructure Model", "SSM", "Model as it was read.", GH_ParamAccess.item);

    protected override void SolveInstance(IGH_DataAccess da)
    {
        var view = ResultsInput.Handle(this, da, 0);
        if (view is null) return;

        // The version info is read first, so the input's choices follow the model even when the
        // ask below fails.
        var info = AppWait.Value(this, view.Session.VersionInfo(), "reading the model's revisions", view.Session);
        if (info is null) return;
        // Choices are replaced only after an error-free read, so a failed read leaves the last
        // good list in place.
        if (info.Error is null)
            _choiceInput?.SetNames(Choices(info));

        var ask = Ask(da);
        // A null ask has already been reported by Ask, so nothing more is added here.
        if (ask is null) return;

        // When the ask points where the model already is, the given model is passed on without
        // asking the app again.
        if (ask.KeepsThePoint)
        {
            Message = "As given";
            da.SetData(0, new ModelGoo(view));
            return;
        }

        var report = AppWait.Value(this, view.Session.Retrieve(view, ask), "reading from where the model was opened", view.Session);
        if (report is null) return;
        if (report.Error is { } error)
        {
            AppWait.NoAnswer(this, error);
            Message = "";
            return;
        }

        // For example, "v2.3 Stage 3 issue", or just "v2.3" when the label is empty.
        Message = report.Label.Length > 0 ? $"{report.VersionNumber} {report.Label}" : report.VersionNumber;
        da.SetData(0, new ModelGoo(report.Version));
    }
}

/// <summary>A model at one of its revisions — milestones and baselines
/// by their number or name, or by how many changes back from the model.</summary>
public sealed class RetrieveRevisionComponent : RetrieveComponent
{
    public RetrieveRevisionComponent() : base("Get revision", "Get a model at one of its revisions.") { }
    public override Guid ComponentGuid => new("a3d71c95-4e28-4b0f-9c62-1e8b5f7a3d40");
    protected override System.Drawing.Bitmap Icon => Icons.Get("version");

    protected override ChoiceParam MakeChoiceInput() => new(Array.Empty<string>())
    {
        Name = "Revision",
        NickName = Nicknames.Of("Revision(s)"),
        Access = GH_ParamAccess.item,
        Optional = true,
        Description =
            "Milestone or baseline by name, revision number such as v2.3, or number of changes back from the model given. Default: 0. Right-click for a value list.",
    };

    protected override RetrieveAsk Ask(IGH_DataAccess da)
    {
        object input = null;
        da.GetData(1, ref input);
        // Goo is unwrapped to its plain value, so Parse sees a number or text rather than a
        // Grasshopper wrapper.
        if (input is IGH_Goo goo) input = goo.ScriptVariable();

        // An input that cannot be parsed gives a warning with the reason, and no model is output.
        var revision = RevisionAsk.Parse(input, out var reason);
        if (revision is null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Revision: {reason}");
            return null;
        }

        return RetrieveAsk.RevisionOf(revision);
    }

    protected override IReadOnlyList<string> Choices(VersionInfoReport info)
        => info.Revisions.Select(r => r.ToString()).ToList();
}

/// <summary>A model at one of its options, at its latest.</summary>
public sealed class RetrieveOptionComponent : RetrieveComponent
{
    public RetrieveOptionComponent() : base("Get option", "Get an option of a model, at its latest.") { }
    public override Guid ComponentGuid => new("e61f4a28-3c97-4b5d-8a10-9d2c7e4f6b53");
    protected override System.Drawing.Bitmap Icon => Icons.Get("branch");

    protected override ChoiceParam MakeChoiceInput() => new(Array.Empty<string>())
    {
        Name = "Option",
        NickName = Nicknames.Of("Option(s)"),
        Access = GH_ParamAccess.item,
        Optional = true,
        Description = "Option (branch) to get. Default: main. Right-click for a value list.",
    };

    protected override RetrieveAsk Ask(IGH_DataAccess da)
    {
        string option = null;
        // With nothing connected, the option stays null and is passed on to OptionAt as is.
        da.GetData(1, ref option);
        return RetrieveAsk.OptionAt(option);
    }

    /// <summary>
    /// The value list offers the options exactly as the version info reports them.
    /// </summary>
    protected override IReadOnlyList<string> Choices(VersionInfoReport info) => info.Options;
}
