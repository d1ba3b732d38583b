// Stands in for Grasshopper 1's special objects (Grasshopper.Kernel.Special): value lists, number sliders,
// boolean toggles, the gradient control and clusters, each giving its data to the parameters it is wired into.
using System.Drawing;
using System.Globalization;
using GH_IO.Serialization;
using Grasshopper.GUI.Base;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Special;

public enum GH_ValueListMode { CheckList, DropDown }

/// <summary>One entry of a value list: the name shown and the expression it gives.</summary>
public class GH_ValueListItem(string name, string expression)
{
    public string Name { get; set; } = name;
    public string Expression { get; set; } = expression;
    public bool Selected { get; set; }

    /// <summary>The expression's value: quoted text as text, whole numbers, numbers, booleans, else the text.</summary>
    public IGH_Goo Value
    {
        get
        {
            // Only literals are read here, unlike Grasshopper, which evaluates the expression. For
            // example, "1+1" fails the integer, number and boolean parses and comes back as the
            // text "1+1", not the number 2.
            var e = Expression.Trim();
            if (e.Length >= 2 && e[0] == '"' && e[^1] == '"') return new GH_String(e[1..^1]);
            if (int.TryParse(e, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return new GH_Integer(i);
            if (double.TryParse(e, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return new GH_Number(d);
            if (bool.TryParse(e, out var b)) return new GH_Boolean(b);
            return new GH_String(e);
        }
    }
}

/// <summary>A list of named values; the selected ones are its data.</summary>
public class GH_ValueList : GH_Param<IGH_Goo>
{
    public GH_ValueList() : base(new GH_InstanceDescription("Value List", "List", "Provides a list of preset values to choose from", "Params", "Input"))
    {
        foreach (var (name, value) in new[] { ("One", "1"), ("Two", "2"), ("Three", "3"), ("Four", "4") })
            ListItems.Add(new GH_ValueListItem(name, value));
        ListItems[0].Selected = true;
    }

    public override Guid ComponentGuid => new("f276a854-64e5-4c26-a139-b53e326e5dd3");
    public GH_ValueListMode ListMode { get; set; } = GH_ValueListMode.DropDown;
    public List<GH_ValueListItem> ListItems { get; } = new();
    public List<GH_ValueListItem> SelectedItems => ListItems.Where(i => i.Selected).ToList();

    public override void CollectData()
    {
        m_data.Clear();
        foreach (var item in SelectedItems) m_data.Append(item.Value, new GH_Path(0));
    }

    public override bool Write(GH_IWriter writer)
    {
        base.Write(writer);
        writer.SetInt32("ListMode", (int)ListMode);
        writer.SetInt32("ListCount", ListItems.Count);
        for (int i = 0; i < ListItems.Count; i++)
        {
            var item = writer.CreateChunk("ListItem", i);
            item.SetString("Name", ListItems[i].Name);
            item.SetString("Expression", ListItems[i].Expression);
            item.SetBoolean("Selected", ListItems[i].Selected);
        }
        return true;
    }

    public override bool Read(GH_IReader reader)
    {
        base.Read(reader);
        ListMode = (GH_ValueListMode)reader.GetInt32("ListMode");
        ListItems.Clear();
        for (int i = 0; i < reader.GetInt32("ListCount"); i++)
        {
            var item = reader.FindChunk("ListItem", i);
            ListItems.Add(new GH_ValueListItem(item.GetString("Name"), item.GetString("Expression")) { Selected = item.GetBoolean("Selected") });
        }
        return true;
    }
}

/// <summary>A number chosen on a slider.</summary>
public class GH_NumberSlider : GH_Param<GH_Number>
{
    public GH_NumberSlider() : base(new GH_InstanceDescription("Number Slider", "Slider", "Numeric slider for single values", "Params", "Input")) { }

    public override Guid ComponentGuid => new("66c2bac4-b489-4a99-aabf-45abc4aaea7b");
    public GH_SliderBase Slider { get; } = new();

    /// <summary>Sets the value within the slider's range, rounded to its accuracy.</summary>
    public bool SetSliderValue(decimal value)
    {
        var clamped = Math.Clamp(value, Slider.Minimum, Slider.Maximum);
        Slider.Value = Slider.Type == GH_SliderAccuracy.Float ? Math.Round(clamped, Slider.DecimalPlaces) : Math.Round(clamped);
        ExpireSolution(false);
        return true;
    }

    public override void CollectData()
    {
        m_data.Clear();
        m_data.Append(new GH_Number((double)Slider.Value), new GH_Path(0));
    }

    public override bool Write(GH_IWriter writer)
    {
        base.Write(writer);
        writer.SetDouble("Minimum", (double)Slider.Minimum);
        writer.SetDouble("Maximum", (double)Slider.Maximum);
        writer.SetInt32("Accuracy", (int)Slider.Type);
        writer.SetInt32("DecimalPlaces", Slider.DecimalPlaces);
        writer.SetDouble("Value", (double)Slider.Value);
        return true;
    }

    public override bool Read(GH_IReader reader)
    {
        base.Read(reader);
        Slider.Minimum = (decimal)reader.GetDouble("Minimum");
        Slider.Maximum = (decimal)reader.GetDouble("Maximum");
        Slider.Type = (GH_SliderAccuracy)reader.GetInt32("Accuracy");
        Slider.DecimalPlaces = reader.GetInt32("DecimalPlaces");
        Slider.Value = (decimal)reader.GetDouble("Value");
        return true;
    }
}

/// <summary>True or false, flipped by a click.</summary>
public class GH_BooleanToggle : GH_Param<GH_Boolean>
{
    public GH_BooleanToggle() : base(new GH_InstanceDescription("Boolean Toggle", "Toggle", "Boolean (true/false) toggle", "Params", "Input")) { }

    public override Guid ComponentGuid => new("8f9b3a8d-3605-4a8d-9062-afcd5f4fc9f5");
    public bool Value { get; set; }

    public override void CollectData()
    {
        m_data.Clear();
        m_data.Append(new GH_Boolean(Value), new GH_Path(0));
    }

    public override bool Write(GH_IWriter writer)
    {
        base.Write(writer);
        writer.SetBoolean("Value", Value);
        return true;
    }

    public override bool Read(GH_IReader reader)
    {
        base.Read(reader);
        Value = reader.GetBoolean("Value");
        return true;
    }
}

/// <summary>
/// A gradient: gives the colour at each parameter t between the limits L0 and L1; with no t, the colour at
/// each of its grips.
/// </summary>
public class GH_GradientControl : GH_Component
{
    public GH_GradientControl() : base("Gradient", "Gradient", "Represents a multiple colour gradient", "Params", "Input") { }

    public override Guid ComponentGuid => new("9bf9ce9b-b7f9-4058-97d4-b3a9a95126cc");
    public GH_Gradient Gradient { get; set; } = new([0f, 1f], [Color.Black, Color.White]);

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        pManager.AddNumberParameter("Lower limit", "L0", "Lower limit of the gradient range", GH_ParamAccess.item, 0);
        pManager.AddNumberParameter("Upper limit", "L1", "Upper limit of the gradient range", GH_ParamAccess.item, 1);
        pManager.AddNumberParameter("Parameter", "t", "Parameters at which to sample the gradient", GH_ParamAccess.list);
        pManager[2].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager) =>
        pManager.AddColourParameter("Colour", "C", "Colours along the gradient", GH_ParamAccess.list);

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        double l0 = 0, l1 = 1;
        DA.GetData(0, ref l0);
        DA.GetData(1, ref l1);
        var t = new List<double>();
        if (!DA.GetDataList(2, t))
        {
            DA.SetDataList(0, Enumerable.Range(0, Gradient.GripCount).Select(i => Gradient.ColourAt(Gradient.get_Grip(i).Parameter)).ToList());
            return;
        }
        double span = l1 - l0;
        DA.SetDataList(0, t.Select(v => Gradient.ColourAt(span == 0 ? 0 : (v - l0) / span)).ToList());
    }
}

/// <summary>A component holding a document of its own.</summary>
public class GH_Cluster : GH_Component, IGH_DocumentOwner
{
    readonly GH_Document _inner;

    public GH_Cluster() : base("Cluster", "Cluster", "Contains a cluster of objects", "Params", "Util")
    {
        _inner = new GH_Document { Owner = this };
    }

    public override Guid ComponentGuid => new("bc2ce241-b63c-4f5c-adc4-296292956189");

    /// <summary>The nested document; the password of a protected cluster is not asked here.</summary>
    public GH_Document Document(string password) => _inner;

    public GH_Document OwnerDocument() => OnPingDocument();

    protected override void RegisterInputParams(GH_InputParamManager pManager) { }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
    /// <summary>
    /// No parameters are registered, and solving only re-runs the nested document without passing
    /// data in or out. This is unlike Grasshopper, whose cluster inputs and outputs follow the
    /// hooks inside the nested document and carry data across them.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA) => _inner.NewSolution(false);
}
