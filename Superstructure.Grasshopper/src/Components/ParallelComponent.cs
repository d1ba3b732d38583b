using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// A component whose work runs as a task: the inputs are gathered on the solver's thread,
/// the work itself runs in parallel, and its outputs and notes are set once it is done.
/// </summary>
public abstract class ParallelComponent : GH_TaskCapableComponent<ParallelComponent.Outcome>
{
    /// <summary>The levels at which a component's messages are counted and collected.</summary>
    private static readonly GH_RuntimeMessageLevel[] Levels =
        [GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark];

    /// <summary>
    /// What one piece of work yields, carried back to the component's own thread.
    ///
    /// <para><see cref="Goo"/> is set on the first output; <see cref="Outputs"/> are set on
    /// the outputs in order, a list as a list; both null is work that yields nothing.</para>
    /// </summary>
    public sealed class Outcome
    {
        /// <summary>
        /// This is the outcome used when nothing was gathered or returned. It sets no outputs and
        /// carries no notes.
        /// </summary>
        internal static readonly Outcome Nothing = new(goo: null, []);

        internal Outcome(IGH_Goo? goo, Notes notes) { Goo = goo; Notes = notes; }

        private Outcome(IReadOnlyList<object> outputs, Notes notes) { Outputs = outputs; Notes = notes; }

        internal static Outcome Many(IReadOnlyList<object> outputs, Notes notes) => new(outputs, notes);

        /// <summary>The value for the first output, or null.</summary>
        public IGH_Goo? Goo { get; }

        /// <summary>The values for the outputs in order, or null.</summary>
        public IReadOnlyList<object>? Outputs { get; }

        /// <summary>The notes said along the way, for the component to show.</summary>
        internal Notes Notes { get; }
    }

    protected ParallelComponent(string name, string nickname, string description, string category, string subcategory)
        : base(name, nickname, description, category, subcategory)
    {
        // Without this, the pre-solve pass is skipped and all work runs on the solver's thread.
        UseTasks = true;
    }

    #region solving

    /// <summary>
    /// Reads the inputs and returns the work to run, or <c>null</c> when there is none.
    /// </summary>
    private protected abstract Func<Outcome> Gather(IGH_DataAccess da);

    /// <summary>In the pre-solve pass, queues the work as a task along with the notes said while
    /// gathering; afterwards sets its outcome, or that of the work run here, on the outputs.</summary>
    protected sealed override void SolveInstance(IGH_DataAccess da)
    {
        if (InPreSolve)
        {
            // The counts are taken before gathering, so that Since picks up only the messages
            // raised while reading the inputs.
            var counts = Counts();   // what the component had already said, before this solve began

            // Gather runs on the solver's thread, because input access is only valid there.
            Func<Outcome> work = Gather(da);
            var said = Since(counts);
            // With no work, a completed task still carries the gathering notes, so they are shown
            // after the solve.
            TaskList.Add(work is null
                ? Task.FromResult(new Outcome(goo: null, said))
                : Task.Run(() =>
                {
                    // This runs off the solver's thread. Messages from the work reach the
                    // component only through its Notes.
                    var outcome = work();
                    // Gathering notes come first, then the work's notes, keeping the order they
                    // were raised in.
                    said.AddRange(outcome.Notes);
                    // The form of the outcome is kept: either one goo, or a list of outputs.
                    return outcome.Outputs is null ? new Outcome(outcome.Goo, said) : Outcome.Many(outcome.Outputs, said);
                }, CancelToken));
            return;
        }

        // With no queued result, for instance when tasks are not used, the work is gathered and
        // run here instead.
        if (!GetSolveResults(da, out Outcome? outcome) || outcome is null)
            outcome = Gather(da)?.Invoke() ?? Outcome.Nothing;

        // The notes said for this outcome become the component's messages, each once.
        outcome.Notes.To(this);

        // A single goo always goes to the first output.
        if (outcome.Goo is not null) da.SetData(0, outcome.Goo);
        var items = outcome.Outputs;
        // Items beyond the number of outputs are dropped, and null items leave their output unset.
        if (items is not null)
            for (var i = 0; i < items.Count && i < Params.Output.Count; i++)
            {
                // A string is enumerable but is one value, and a goo may be enumerable but is one
                // item. Only other collections are set as lists.
                if (items[i] is System.Collections.IEnumerable multiple and not string
                    && multiple is not IGH_Goo) da.SetDataList(i, multiple);
                else if (items[i] is not null)
                    da.SetData(i, items[i]);
            }
    }

    /// <summary>How many messages the component has at each level, before a solve begins.</summary>
    private int[] Counts() => Levels.Select(l => RuntimeMessages(l).Count).ToArray();

    /// <summary>The messages added at each level since then, in order.</summary>
    private Notes Since(int[] counts)
    {
        // New messages are appended after the existing ones. Skipping the earlier count at each
        // level therefore leaves only what was said since.
        var notes = new Notes();
        for (var i = 0; i < Levels.Length; i++)
            foreach (var text in RuntimeMessages(Levels[i]).Skip(counts[i]))
                notes.Add(Levels[i], text);
        return notes;
    }
    #endregion
}
