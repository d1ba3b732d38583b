// Stands in for the Grasshopper 1 object model (Grasshopper.Kernel): descriptions, document objects, active
// objects with their runtime messages, and the canvas attributes (position and size) of each object.
using System.Drawing;
using System.Windows.Forms;
using GH_IO.Serialization;

namespace Grasshopper.Kernel;

public interface IGH_InstanceDescription
{
    string Name { get; set; }
    string NickName { get; set; }
    string Description { get; set; }
    string Category { get; set; }
    string SubCategory { get; set; }
    Guid InstanceGuid { get; }
}

/// <summary>The names and place on the ribbon of an object, and its identity in a document.</summary>
public class GH_InstanceDescription : IGH_InstanceDescription
{
    public GH_InstanceDescription() { }

    public GH_InstanceDescription(string name, string nickname, string description, string category, string subcategory)
    {
        Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subcategory;
    }

    public GH_InstanceDescription(IGH_InstanceDescription other)
        : this(other.Name, other.NickName, other.Description, other.Category, other.SubCategory) { }

    public virtual string Name { get; set; } = "";
    public virtual string NickName { get; set; } = "";
    public virtual string Description { get; set; } = "";
    public virtual string Category { get; set; } = "";
    public virtual string SubCategory { get; set; } = "";
    public Guid InstanceGuid { get; internal set; } = Guid.NewGuid();
}

public delegate void ObjectChangedEventHandler(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e);

public class GH_ObjectChangedEventArgs(GH_ObjectEventType type) : EventArgs
{
    public GH_ObjectEventType Type { get; } = type;
}

public interface IGH_DocumentObject : IGH_InstanceDescription, GH_ISerializable
{
    Guid ComponentGuid { get; }
    GH_Exposure Exposure { get; }
    IGH_Attributes Attributes { get; set; }
    void CreateAttributes();
    GH_Document OnPingDocument();
    void ExpireSolution(bool recompute);
    void AddedToDocument(GH_Document document);
    void RemovedFromDocument(GH_Document document);
    void DocumentContextChanged(GH_Document document, GH_DocumentContext context);
    Guid RecordUndoEvent(string name);
    bool AppendMenuItems(ToolStripDropDown menu);
    event ObjectChangedEventHandler ObjectChanged;
}

public interface IGH_ActiveObject : IGH_DocumentObject
{
    bool Locked { get; set; }
    void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
    IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
    void ClearRuntimeMessages();
}

/// <summary>The base of every object that can sit in a document.</summary>
public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
{
    IGH_Attributes? m_attributes;
    internal GH_Document? m_document;

    protected GH_DocumentObject() { }
    protected GH_DocumentObject(IGH_InstanceDescription tag) : base(tag) { }

    public abstract Guid ComponentGuid { get; }
    public virtual GH_Exposure Exposure => GH_Exposure.primary;
    protected virtual Bitmap Icon => null!;
    /// <summary>The icon the ribbon and canvas show.</summary>
    public Bitmap Icon_24x24 => Icon;

    /// <summary>The object's canvas attributes, made when first asked for.</summary>
    public IGH_Attributes Attributes
    {
        get { if (m_attributes is null) CreateAttributes(); return m_attributes!; }
        set => m_attributes = value;
    }

    public virtual void CreateAttributes() => m_attributes = new GH_Attributes(this);

    /// <summary>The object that holds this one (a component for its parameters), or null.</summary>
    internal IGH_DocumentObject? Holder { get; set; }

    /// <summary>The document this object, or the object holding it, sits in.</summary>
    public GH_Document OnPingDocument() => m_document ?? Holder?.OnPingDocument()!;

    public virtual void AddedToDocument(GH_Document document) { }
    public virtual void RemovedFromDocument(GH_Document document) { }
    public virtual void DocumentContextChanged(GH_Document document, GH_DocumentContext context) { }

    /// <summary>Marks this object and everything downstream for a new solution; with recompute, runs one.</summary>
    public virtual void ExpireSolution(bool recompute)
    {
        ExpireDownStreamObjects();
        if (recompute) OnPingDocument()?.NewSolution(false);
    }

    internal virtual void ExpireDownStreamObjects() { }

    public Guid RecordUndoEvent(string name) => OnPingDocument()?.UndoUtil.RecordGenericObjectEvent(name, this) ?? Guid.Empty;

    public event ObjectChangedEventHandler? ObjectChanged;
    protected void OnObjectChanged(GH_ObjectEventType type) => ObjectChanged?.Invoke(this, new GH_ObjectChangedEventArgs(type));

    /// <summary>Builds the object's context menu: its own items after the standard ones.</summary>
    public virtual bool AppendMenuItems(ToolStripDropDown menu)
    {
        // The only standard item this stub adds is a disabled entry showing the nickname, after
        // which the object's own items follow. Grasshopper's menu also carries standard items such
        // as Preview, Enabled, Bake and Help.
        Menu_AppendItem(menu, NickName, null!, false);
        AppendAdditionalMenuItems(menu);
        return true;
    }

    public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) =>
        Menu_AppendItem(menu, text, click, true, false);

    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled) =>
        Menu_AppendItem(menu, text, click, enabled, false);

    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked)
    {
        var item = new ToolStripMenuItem(text) { Enabled = enabled, Checked = @checked };
        if (click is not null) item.Click += click;
        menu.Items.Add(item);
        return item;
    }

    public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
    {
        var separator = new ToolStripSeparator();
        menu.Items.Add(separator);
        return separator;
    }

    public virtual bool Write(GH_IWriter writer)
    {
        writer.SetGuid("InstanceGuid", InstanceGuid);
        writer.SetString("Name", Name);
        writer.SetString("NickName", NickName);
        var pivot = Attributes.Pivot;
        writer.SetDouble("PivotX", pivot.X);
        writer.SetDouble("PivotY", pivot.Y);
        return true;
    }

    public virtual bool Read(GH_IReader reader)
    {
        if (reader.ItemExists("InstanceGuid")) InstanceGuid = reader.GetGuid("InstanceGuid");
        if (reader.ItemExists("Name")) Name = reader.GetString("Name");
        if (reader.ItemExists("NickName")) NickName = reader.GetString("NickName");
        if (reader.ItemExists("PivotX"))
            Attributes.Pivot = new PointF((float)reader.GetDouble("PivotX"), (float)reader.GetDouble("PivotY"));
        return true;
    }
}

/// <summary>An object that takes part in solutions and says what went wrong in runtime messages.</summary>
public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
{
    readonly List<(GH_RuntimeMessageLevel Level, string Text)> _messages = new();

    protected GH_ActiveObject() { }
    protected GH_ActiveObject(IGH_InstanceDescription tag) : base(tag) { }

    public virtual bool Locked { get; set; }

    /// <summary>Whether the object waits for the next solution.</summary>
    internal bool Expired { get; set; } = true;

    public virtual void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
    {
        lock (_messages)
            if (!_messages.Contains((level, text))) _messages.Add((level, text));
    }

    public virtual IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
    {
        lock (_messages) return _messages.Where(m => m.Level == level).Select(m => m.Text).ToList();
    }

    public virtual void ClearRuntimeMessages()
    {
        lock (_messages) _messages.Clear();
    }

    /// <summary>Runs this object's part of a solution.</summary>
    internal abstract void Solve();

    /// <summary>The objects whose results this one reads.</summary>
    internal abstract IEnumerable<GH_ActiveObject> Upstream();

    /// <summary>The objects that read this one's results.</summary>
    internal abstract IEnumerable<GH_ActiveObject> Downstream();

    internal override void ExpireDownStreamObjects()
    {
        if (Expired && _expiring) return;
        _expiring = true;
        try
        {
            Expired = true;
            foreach (var next in Downstream()) next.ExpireDownStreamObjects();
        }
        finally { _expiring = false; }
    }
    bool _expiring;
}

/// <summary>Where an object is drawn on the canvas.</summary>
public interface IGH_Attributes
{
    IGH_DocumentObject DocObject { get; }
    IGH_Attributes Parent { get; set; }
    IGH_Attributes GetTopLevel { get; }
    bool Selected { get; set; }
    RectangleF Bounds { get; set; }
    PointF Pivot { get; set; }
    PointF InputGrip { get; }
    void ExpireLayout();
    void PerformLayout();
}

/// <summary>Canvas attributes: a box around the pivot, sized by what the object shows.</summary>
public class GH_Attributes(IGH_DocumentObject owner) : IGH_Attributes
{
    const float Row = 20f;
    bool _laidOut;
    RectangleF _bounds;

    public IGH_DocumentObject DocObject { get; } = owner;
    public IGH_Attributes Parent { get; set; } = null!;
    public IGH_Attributes GetTopLevel => Parent?.GetTopLevel ?? this;
    public bool Selected { get; set; }
    public PointF Pivot { get; set; }

    public RectangleF Bounds
    {
        get { if (!_laidOut) PerformLayout(); return _bounds; }
        set { _bounds = value; _laidOut = true; }
    }

    public PointF InputGrip => new(Bounds.Left, Bounds.Top + Bounds.Height / 2);

    public void ExpireLayout() => _laidOut = false;

    /// <summary>A component is as tall as its longer side of parameters; a parameter inside one takes its row.</summary>
    public virtual void PerformLayout()
    {
        if (Parent is { DocObject: IGH_Component host } && DocObject is IGH_Param param)
        {
            var box = Parent.Bounds;
            var inputs = host.Params.Input;
            var outputs = host.Params.Output;
            int at = inputs.IndexOf(param);
            bool input = at >= 0;
            if (!input) at = outputs.IndexOf(param);
            int rows = Math.Max(1, input ? inputs.Count : outputs.Count);
            float h = box.Height / rows;
            _bounds = new RectangleF(input ? box.Left : box.Right - 30, box.Top + at * h, 30, h);
        }
        else
        {
            // The size comes from a fixed rule in this stub: 50 plus 7 per character of the
            // nickname or the longest list item name, whichever is longer, and 20 per row.
            // Grasshopper's layout measures the text instead. For example, a plain object with a
            // 4-character nickname gets a 78 by 20 box centred on the pivot.
            float width = 50 + 7 * Math.Max(DocObject.NickName?.Length ?? 0, Widest());
            float height = Row * Math.Max(1, Rows());
            _bounds = new RectangleF(Pivot.X - width / 2, Pivot.Y - height / 2, width, height);
        }
        _laidOut = true;
    }

    int Rows() => DocObject switch
    {
        IGH_Component c => Math.Max(c.Params.Input.Count, c.Params.Output.Count),
        Special.GH_ValueList { ListMode: Special.GH_ValueListMode.CheckList } l => l.ListItems.Count,
        _ => 1,
    };

    int Widest() => DocObject is Special.GH_ValueList list && list.ListItems.Count > 0 ? list.ListItems.Max(i => i.Name.Length) : 0;
}
