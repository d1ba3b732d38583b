// Stand-in for Grasshopper 2's user-interface types the plug-in touches (Grasshopper2.UI.*): names and
// ribbon places, icons, push buttons and the input panel, and the application settings.
using System.Reflection;
using System.Xml.Linq;

namespace Grasshopper2.UI
{
    /// <summary>Where an object is filed on the ribbon; Hidden keeps it off the toolbar.</summary>
    public enum Rank { Hidden = -1 }

    /// <summary>An object's name and description, and its place on the ribbon.</summary>
    public sealed record Nomen(string Name, string Info, string? Chapter = null, string? Section = null,
        int Place = 0, Rank Rank = 0, string? SortKey = null);
}

namespace Grasshopper2.UI.Icon
{
    public interface IIcon
    {
        /// <summary>The icon's drawing, as SVG text.</summary>
        string Svg { get; }
    }
}

namespace Grasshopper2.UI.Icon.Vector
{
    using Grasshopper2.UI.Icon;

    /// <summary>An icon drawn from SVG.</summary>
    public sealed class SvgIcon : IIcon
    {
        private SvgIcon(string svg) => Svg = svg;

        public string Svg { get; }

        /// <summary>Parses the SVG; text that is not an svg element throws.</summary>
        public static SvgIcon FromXml(string xml)
        {
            var root = XDocument.Parse(xml).Root;
            if (root is null || root.Name.LocalName != "svg")
                throw new FormatException("An SVG icon needs an svg root element.");
            return new SvgIcon(xml);
        }

        public static SvgIcon FromResource(Assembly assembly, string resource)
        {
            using var stream = assembly.GetManifestResourceStream(resource)
                ?? throw new System.IO.FileNotFoundException($"No resource named {resource} in {assembly.GetName().Name}.");
            using var reader = new System.IO.StreamReader(stream);
            return FromXml(reader.ReadToEnd());
        }
    }
}

namespace Grasshopper2.UI.Toolbar
{
    using Grasshopper2.UI.Icon;

    /// <summary>A button; pressing it runs its action while it is enabled.</summary>
    public sealed class PushButton(IIcon? icon, Nomen nomen, Action action)
    {
        public IIcon? Icon { get; } = icon;
        public Nomen Nomen { get; } = nomen;
        public bool Enabled { get; init; } = true;

        /// <summary>Runs the action; a disabled button does nothing and says false.</summary>
        public bool Press()
        {
            if (!Enabled) return false;
            action();
            return true;
        }
    }
}

namespace Grasshopper2.UI.InputPanel
{
    using Grasshopper2.UI.Toolbar;

    /// <summary>The panel of an object's extra inputs: categories holding bars of buttons.</summary>
    public sealed class InputPanel
    {
        private readonly List<(string Category, IReadOnlyList<PushButton> Buttons)> _bars = [];
        private string _category = "";

        /// <summary>Each bar added, under the category it was added in.</summary>
        public IReadOnlyList<(string Category, IReadOnlyList<PushButton> Buttons)> Bars => _bars;

        public IDisposable BeginCategory(string name)
        {
            var outer = _category;
            _category = name;
            return new End(() => _category = outer);
        }

        public void AddBar(bool wide, IReadOnlyList<PushButton> buttons) => _bars.Add((_category, buttons.ToList()));

        private sealed class End(Action end) : IDisposable
        {
            public void Dispose() => end();
        }
    }
}

namespace Grasshopper2
{
    /// <summary>One application setting.</summary>
    public sealed class Setting<T>(T value)
    {
        public T Value { get; set; } = value;
    }

    public static class Settings
    {
        /// <summary>Whether the interface is drawn dark.</summary>
        public static Setting<bool> DarkMode { get; } = new(false);
    }
}
