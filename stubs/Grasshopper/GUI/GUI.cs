// Stands in for Grasshopper 1's editor (Grasshopper.GUI): the canvas showing a document, the editor window,
// gradients and sliders, without drawing anything.
using System.Drawing;
using Grasshopper.Kernel;

namespace Grasshopper.GUI
{
    /// <summary>The editor window: shown, unless the host runs without a window.</summary>
    public class GH_DocumentEditor
    {
        public bool Visible { get; set; }
    }
}

namespace Grasshopper.GUI.Canvas
{
    public delegate void DocumentChangedEventHandler(GH_Canvas sender, GH_CanvasDocumentChangedEventArgs e);

    public class GH_CanvasDocumentChangedEventArgs : EventArgs { }

    /// <summary>The canvas: the document it shows.</summary>
    public class GH_Canvas
    {
        GH_Document? _document;

        public GH_Document Document
        {
            get => _document!;
            set
            {
                var old = _document;
                _document = value;
                if (!ReferenceEquals(old, value)) DocumentChanged?.Invoke(this, new GH_CanvasDocumentChangedEventArgs());
            }
        }

        public event DocumentChangedEventHandler? DocumentChanged;

        /// <summary>Nothing is drawn: the stand-in keeps no pixels.</summary>
        public void Refresh() { }
    }
}

namespace Grasshopper.GUI.Base
{
    public enum GH_SliderAccuracy { Float, Integer }

    /// <summary>A slider's range, accuracy and value.</summary>
    public class GH_SliderBase
    {
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; } = 1;
        public int DecimalPlaces { get; set; } = 3;
        public GH_SliderAccuracy Type { get; set; }
        public decimal Value { get; set; }
    }
}

namespace Grasshopper.GUI.Gradient
{
    /// <summary>One colour stop of a gradient, with the colour on either side of it.</summary>
    public class GH_Grip(double parameter, Color left, Color right)
    {
        public double Parameter { get; set; } = parameter;
        public Color ColourLeft { get; set; } = left;
        public Color ColourRight { get; set; } = right;
    }

    /// <summary>Colour stops along 0 to 1; linear between stops, or eased when not linear.</summary>
    public class GH_Gradient
    {
        readonly List<GH_Grip> _grips = new();

        public GH_Gradient() { }

        public GH_Gradient(IEnumerable<float> parameters, IEnumerable<Color> colours)
        {
            foreach (var (t, c) in parameters.Zip(colours)) _grips.Add(new GH_Grip(t, c, c));
            _grips.Sort((a, b) => a.Parameter.CompareTo(b.Parameter));
        }

        public bool Linear { get; set; }
        public int GripCount => _grips.Count;
        public GH_Grip get_Grip(int index) => _grips[index];

        public Color ColourAt(double t)
        {
            if (_grips.Count == 0) return Color.Black;
            if (t <= _grips[0].Parameter) return _grips[0].ColourLeft;
            if (t >= _grips[^1].Parameter) return _grips[^1].ColourRight;
            int i = _grips.FindLastIndex(g => g.Parameter <= t);
            var a = _grips[i];
            var b = _grips[i + 1];
            double span = b.Parameter - a.Parameter;
            double f = span <= 0 ? 0 : (t - a.Parameter) / span;
            if (!Linear) f = f * f * (3 - 2 * f);
            int Mix(int x, int y) => (int)Math.Round(x + (y - x) * f);
            return Color.FromArgb(Mix(a.ColourRight.A, b.ColourLeft.A), Mix(a.ColourRight.R, b.ColourLeft.R),
                                  Mix(a.ColourRight.G, b.ColourLeft.G), Mix(a.ColourRight.B, b.ColourLeft.B));
        }
    }
}
