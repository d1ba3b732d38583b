// Stands in for Grasshopper 1's components (Grasshopper.Kernel): parameter registration, the solve that collects
// each input, iterates item, list and tree access over branches and calls SolveInstance, and the data access
// a solve reads inputs and sets outputs through.
using System.Collections;
using System.Drawing;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel;

public interface IGH_Component : IGH_ActiveObject
{
    GH_ComponentParamServer Params { get; }
    string Message { get; set; }
}

/// <summary>A component's inputs and outputs.</summary>
public sealed class GH_ComponentParamServer(IGH_Component owner)
{
    public List<IGH_Param> Input { get; } = new();
    public List<IGH_Param> Output { get; } = new();

    public bool RegisterInputParam(IGH_Param param) => Register(param, Input);
    public bool RegisterOutputParam(IGH_Param param) => Register(param, Output);

    bool Register(IGH_Param param, List<IGH_Param> side)
    {
        if (param is null || side.Contains(param)) return false;
        side.Add(param);
        if (param is GH_DocumentObject held) held.Holder = owner;
        param.Attributes.Parent = owner.Attributes;
        return true;
    }
}

/// <summary>The access a solve has to its component's data, for one iteration.</summary>
public interface IGH_DataAccess
{
    int Iteration { get; }
    bool GetData<T>(int index, ref T destination);
    bool GetDataList<T>(int index, List<T> list);
    bool SetData(int index, object data);
    bool SetDataList(int index, IEnumerable data);
    bool SetDataTree(int index, IGH_Structure tree);
    GH_Path ParameterTargetPath(int index);
    int ParameterTargetIndex(int index);
}

/// <summary>The base of every component: parameters in and out, and a solve per iteration.</summary>
public abstract class GH_Component : GH_ActiveObject, IGH_Component, IGH_PreviewObject, IGH_BakeAwareObject
{
    protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        : base(new GH_InstanceDescription(name, nickname, description, category, subCategory))
    {
        Params = new GH_ComponentParamServer(this);
        RegisterInputParams(new GH_InputParamManager(this));
        RegisterOutputParams(new GH_OutputParamManager(this));
    }

    public GH_ComponentParamServer Params { get; }
    public string Message { get; set; } = "";
    public bool Hidden { get; set; }

    protected abstract void RegisterInputParams(GH_InputParamManager pManager);
    protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
    protected abstract void SolveInstance(IGH_DataAccess DA);
    protected virtual void BeforeSolveInstance() { }
    protected virtual void AfterSolveInstance() { }

    #region solving

    internal override IEnumerable<GH_ActiveObject> Upstream() =>
        Params.Input.OfType<GH_ActiveObject>().SelectMany(p => p.Upstream());

    internal override IEnumerable<GH_ActiveObject> Downstream() =>
        Params.Output.OfType<GH_ActiveObject>().SelectMany(p => p.Downstream());

    /// <summary>
    /// Collects every input, then runs SolveInstance once per iteration: once per branch of the inputs with the
    /// most branches, and within a branch once per item of the longest item-access input. Inputs not optional
    /// that collect nothing stop the solve with a warning.
    /// </summary>
    internal override void Solve()
    {
        ClearRuntimeMessages();
        foreach (var input in Params.Input) input.CollectData();
        foreach (var output in Params.Output) output.ClearData();
        Expired = false;
        if (Locked) return;

        bool missing = false;
        foreach (var input in Params.Input)
            if (!input.Optional && input.VolatileData.IsEmpty)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {input.NickName} failed to collect data");
                missing = true;
            }
        if (missing) return;

        try
        {
            BeforeSolveInstance();
            var walked = Params.Input.Where(p => p.Access != GH_ParamAccess.tree).ToList();
            int branches = Math.Max(1, walked.Select(p => p.VolatileData.PathCount).DefaultIfEmpty(0).Max());
            var lead = walked.Where(p => p.VolatileData.PathCount == branches).FirstOrDefault();
            int iteration = 0;
            for (int b = 0; b < branches; b++)
            {
                var path = lead is null ? new GH_Path(0) : lead.VolatileData.get_Path(b);
                var data = Params.Input.Select(p => BranchOf(p.VolatileData, b)).ToList();
                int items = 1;
                for (int i = 0; i < Params.Input.Count; i++)
                    if (Params.Input[i].Access == GH_ParamAccess.item) items = Math.Max(items, data[i].Count);
                for (int item = 0; item < items; item++)
                    SolveInstance(new GH_DataAccess(this, data, path, item, items, iteration++));
            }
            AfterSolveInstance();
        }
        catch (Exception e)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + e.Message);
        }
    }

    static IList BranchOf(IGH_Structure data, int b) =>
        data.PathCount == 0 ? Array.Empty<object>() : data.get_Branch(Math.Min(b, data.PathCount - 1));

    #endregion

    #region preview and bake

    public virtual bool IsPreviewCapable =>
        Params.Output.Any(p => typeof(IGH_GeometricGoo).IsAssignableFrom(p.Type) || p.Type == typeof(IGH_Goo));

    IEnumerable<IGH_Goo> OutputItems() => Params.Output.SelectMany(p => p.VolatileData.AllData(true));

    public virtual BoundingBox ClippingBox
    {
        get
        {
            var box = BoundingBox.Empty;
            foreach (var item in OutputItems())
                if (item is IGH_GeometricGoo g) box.Union(g.Boundingbox);
            return box;
        }
    }

    public virtual void DrawViewportWires(IGH_PreviewArgs args)
    {
        if (Hidden || Locked) return;
        var colour = Attributes.Selected ? args.WireColour_Selected : args.WireColour;
        foreach (var item in OutputItems())
            if (item is IGH_PreviewData data)
                data.DrawViewportWires(new GH_PreviewWireArgs(args.Display, colour, args.DefaultCurveThickness));
    }

    public virtual void DrawViewportMeshes(IGH_PreviewArgs args)
    {
        if (Hidden || Locked) return;
        var material = Attributes.Selected ? args.ShadeMaterial_Selected : args.ShadeMaterial;
        foreach (var item in OutputItems())
            if (item is IGH_PreviewData data)
                data.DrawViewportMeshes(new GH_PreviewMeshArgs(args.Display, material));
    }

    public virtual bool IsBakeCapable => OutputItems().Any(i => i is IGH_BakeAwareData);

    public virtual void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids) => BakeGeometry(doc, null!, obj_ids);

    public virtual void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
    {
        foreach (var item in OutputItems())
            if (item is IGH_BakeAwareData data && data.BakeGeometry(doc, att, out var id))
                obj_ids.Add(id);
    }

    #endregion

    public override bool Write(GH_IWriter writer)
    {
        base.Write(writer);
        for (int i = 0; i < Params.Input.Count; i++) Params.Input[i].Write(writer.CreateChunk("param_input", i));
        for (int i = 0; i < Params.Output.Count; i++) Params.Output[i].Write(writer.CreateChunk("param_output", i));
        return true;
    }

    public override bool Read(GH_IReader reader)
    {
        base.Read(reader);
        for (int i = 0; i < Params.Input.Count; i++)
            if (reader.FindChunk("param_input", i) is { } chunk) Params.Input[i].Read(chunk);
        for (int i = 0; i < Params.Output.Count; i++)
            if (reader.FindChunk("param_output", i) is { } chunk) Params.Output[i].Read(chunk);
        return true;
    }

    /// <summary>Registers a component's inputs.</summary>
    public sealed class GH_InputParamManager(GH_Component owner)
    {
        public IGH_Param this[int index] => owner.Params.Input[index];
        public int ParamCount => owner.Params.Input.Count;

        public int AddParameter(IGH_Param param)
        {
            owner.Params.RegisterInputParam(param);
            return owner.Params.Input.Count - 1;
        }

        public int AddParameter(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access)
        {
            param.Name = name; param.NickName = nickname; param.Description = description; param.Access = access;
            return AddParameter(param);
        }

        int Add<P>(P param, string name, string nickname, string description, GH_ParamAccess access, object? initial = null) where P : IGH_Param
        {
            int at = AddParameter(param, name, nickname, description, access);
            if (initial is not null && param is IGH_PersistentData persistent)
            {
                persistent.SetPersistent(initial);
                param.Optional = true;
            }
            return at;
        }

        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            Add(new Param_GenericObject(), name, nickname, description, access);
        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            Add(new Param_Number(), name, nickname, description, access);
        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) =>
            Add(new Param_Number(), name, nickname, description, access, @default);
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            Add(new Param_Integer(), name, nickname, description, access);
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) =>
            Add(new Param_Integer(), name, nickname, description, access, @default);
        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) =>
            Add(new Param_Boolean(), name, nickname, description, access, @default);
        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            Add(new Param_String(), name, nickname, description, access);
        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            Add(new Param_Point(), name, nickname, description, access);
        public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default) =>
            Add(new Param_Plane(), name, nickname, description, access, @default);
        public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            Add(new Param_Colour(), name, nickname, description, access);
        public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            Add(new Param_Interval(), name, nickname, description, access);

        public void HideParameter(int index)
        {
            if (this[index] is IGH_PreviewObject preview) preview.Hidden = true;
        }
    }

    /// <summary>Registers a component's outputs.</summary>
    public sealed class GH_OutputParamManager(GH_Component owner)
    {
        public IGH_Param this[int index] => owner.Params.Output[index];
        public int ParamCount => owner.Params.Output.Count;

        public int AddParameter(IGH_Param param)
        {
            owner.Params.RegisterOutputParam(param);
            return owner.Params.Output.Count - 1;
        }

        public int AddParameter(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access)
        {
            param.Name = name; param.NickName = nickname; param.Description = description; param.Access = access;
            return AddParameter(param);
        }

        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            AddParameter(new Param_GenericObject(), name, nickname, description, access);
        public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            AddParameter(new Param_Geometry(), name, nickname, description, access);
        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            AddParameter(new Param_Number(), name, nickname, description, access);
        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            AddParameter(new Param_String(), name, nickname, description, access);
        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            AddParameter(new Param_Point(), name, nickname, description, access);
        public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            AddParameter(new Param_Vector(), name, nickname, description, access);
        public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            AddParameter(new Param_Plane(), name, nickname, description, access);
        public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            AddParameter(new Param_Curve(), name, nickname, description, access);
        public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            AddParameter(new Param_Mesh(), name, nickname, description, access);
        public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            AddParameter(new Param_Colour(), name, nickname, description, access);
        public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            AddParameter(new Param_Interval(), name, nickname, description, access);

        public void HideParameter(int index)
        {
            if (this[index] is IGH_PreviewObject preview) preview.Hidden = true;
        }
    }
}

/// <summary>A persistent parameter's data, set without knowing its goo type.</summary>
internal interface IGH_PersistentData
{
    void SetPersistent(object value);
}

/// <summary>One iteration's view of a component's data.</summary>
internal sealed class GH_DataAccess(GH_Component component, List<IList> branches, GH_Path path, int item, int items, int iteration)
    : IGH_DataAccess
{
    public int Iteration { get; } = iteration;

    IGH_Param Input(int index) => component.Params.Input[index];

    public bool GetData<T>(int index, ref T destination)
    {
        if (index < 0 || index >= branches.Count) return false;
        var branch = branches[index];
        if (branch.Count == 0) return false;
        var data = Input(index).Access == GH_ParamAccess.item ? branch[Math.Min(item, branch.Count - 1)] : branch[0];
        if (data is null) return false;
        if (data is T same) { destination = same; return true; }
        T cast = default!;
        if (!GH_Convert.Cast(data, ref cast))
        {
            component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                $"Invalid cast: {(data as IGH_Goo)?.TypeName ?? data.GetType().Name} » {typeof(T).Name}");
            return false;
        }
        destination = cast;
        return true;
    }

    public bool GetDataList<T>(int index, List<T> list)
    {
        if (index < 0 || index >= branches.Count) return false;
        var branch = branches[index];
        if (branch.Count == 0) return false;
        foreach (var data in branch)
        {
            if (data is null) { if (default(T) is null) list.Add(default!); continue; }
            if (data is T same) { list.Add(same); continue; }
            T cast = default!;
            if (GH_Convert.Cast(data, ref cast)) list.Add(cast);
            else component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                $"Invalid cast: {(data as IGH_Goo)?.TypeName ?? data.GetType().Name} » {typeof(T).Name}");
        }
        return true;
    }

    IGH_Param Output(int index) => component.Params.Output[index];

    public GH_Path ParameterTargetPath(int index) =>
        Output(index).Access != GH_ParamAccess.item && items > 1 ? path.AppendElement(item) : path;

    public int ParameterTargetIndex(int index) => Output(index).Access == GH_ParamAccess.item ? item : 0;

    public bool SetData(int index, object data)
    {
        if (index < 0 || index >= component.Params.Output.Count) return false;
        Output(index).AddVolatileData(ParameterTargetPath(index), item, data);
        return true;
    }

    public bool SetDataList(int index, IEnumerable data)
    {
        if (index < 0 || index >= component.Params.Output.Count) return false;
        var output = Output(index);
        var target = ParameterTargetPath(index);
        if (output is IGH_Branches branched) branched.EnsureBranch(target);
        if (data is not null)
            foreach (var value in data) output.AddVolatileData(target, 0, value);
        return true;
    }

    public bool SetDataTree(int index, IGH_Structure tree)
    {
        if (index < 0 || index >= component.Params.Output.Count || tree is null) return false;
        var output = Output(index);
        for (int b = 0; b < tree.PathCount; b++)
        {
            var at = tree.get_Path(b);
            if (output is IGH_Branches branched) branched.EnsureBranch(at);
            foreach (var value in tree.get_Branch(b)) output.AddVolatileData(at, 0, value);
        }
        return true;
    }
}

/// <summary>A parameter whose volatile data can take an empty branch.</summary>
internal interface IGH_Branches
{
    void EnsureBranch(GH_Path path);
}

/// <summary>A component able to run its work as tasks. Here the work always runs in the solve itself.</summary>
public abstract class GH_TaskCapableComponent<T> : GH_Component
{
    protected GH_TaskCapableComponent(string name, string nickname, string description, string category, string subCategory)
        : base(name, nickname, description, category, subCategory) { }

    /// <summary>Whether the component would like its work run as tasks.</summary>
    public bool UseTasks { get; set; }

    /// <summary>Whether the solve is the pass that only queues tasks; the host runs no such pass.</summary>
    protected bool InPreSolve => false;

    protected List<Task<T>> TaskList { get; } = new();

    /// <summary>
    /// Grasshopper hands out a token that is cancelled when the running solution is cancelled. This
    /// stub always gives CancellationToken.None, which never signals, so a solve that checks it
    /// never stops early.
    /// </summary>
    protected CancellationToken CancelToken => CancellationToken.None;

    /// <summary>The result of a queued task for this iteration; none are queued here.</summary>
    protected bool GetSolveResults(IGH_DataAccess da, out T result)
    {
        // In Grasshopper, this returns the finished task's result for the iteration once a
        // pre-solve pass has queued tasks. This stub ignores da and always fails with a default
        // result, so a solve that computes its own result when none comes back always does the
        // work inline, whatever UseTasks holds.
        result = default!;
        return false;
    }
}
