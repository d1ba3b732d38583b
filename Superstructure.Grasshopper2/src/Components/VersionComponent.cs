using Grasshopper2.Components;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using GrasshopperIO;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// Base for the components that work on a model, each run as a task and
/// named by its <see cref="IconName"/>.
/// </summary>
public abstract class VersionComponent : Component
{
  protected VersionComponent(string name, string description)
    : base(Places.Nomen(name, description, "Model"))
  {
    // Set in both constructors, as a component read from a file skips the other one.
    Threading = ThreadingState.Task;
  }

  protected VersionComponent(IReader reader) : base(reader)
  {
    Threading = ThreadingState.Task;
  }

  /// <summary>The name of the component's icon.</summary>

  protected abstract string IconName { get; }

  protected override global::Grasshopper2.UI.Icon.IIcon IconInternal
    => Icons.Get(IconName) ?? base.IconInternal;

  /// <summary>
  /// The model input.
  /// </summary>
  protected static void AddModel(InputAdder inputs, string text)
    => inputs.AddGeneric("Superstructure Model", "SSM", text, Access.Item, Requirement.Needed);

  protected override void BeforeProcess(Solution solution)
  {
    base.BeforeProcess(solution);
    Parameters.MetaMixingBehaviour = MixingBehaviour.ShiftPath;
  }

  protected static string Describe(string what, int count)
    => $"{count} {what}{(count == 1 ? "" : "s")}";
}
