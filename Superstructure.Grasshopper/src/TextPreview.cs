/*
 * Gathers labels with Add into a building list, and Seal turns them into display objects: entries
 * styled Text3d become Text3d objects with their planes and turned planes kept in parallel arrays,
 * and entries styled Dot become TextDots. Draw and Bake read only these sealed arrays, so nothing
 * added appears until Seal runs. Release disposes and empties everything. When drawing, each text
 * uses its turned plane if its own plane is seen from behind along the camera direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Superstructure.Contracts;
using Drawing = System.Drawing;

namespace Superstructure.Grasshopper;

// preview of text: document texts are drawn on their plane, turned round when seen from behind;
// floating texts are drawn as dots
sealed class TextPreview
{
      /// <summary>
      /// Seal keeps only the Text3d and Dot styles, so an entry of any other style is dropped when
      /// the list is cleared.
      /// </summary>
      readonly List<(string Text, TextPlane Plane, Drawing.Color Colour, double Size, TextStyle Style)> _building = [];

      /// <summary>
      /// The text arrays share index i with each other; Seal builds them all from the same filtered
      /// list, so their lengths match.
      /// </summary>
      Text3d[] _texts = [];
      TextPlane[] _textPlanes = [];      // matches _planes[i] index-by-index
      Plane[] _planes = [];
      Plane[] _turned = [];
      Drawing.Color[] _textColours = [];

      /// <summary>
      /// The dots and their colours share index i in the same way.
      /// </summary>
      TextDot[] _dots = [];
      Drawing.Color[] _dotColours = [];

      BoundingBox _box = BoundingBox.Empty;
      public bool Any => _texts.Length > 0 || _dots.Length > 0;
      public BoundingBox Box => _box;

      /// <summary>Discards the building list without touching what is already sealed</summary>
      public void Clear() => _building.Clear();

      public void Add(string text, TextPlane plane, Drawing.Color colour, double size, TextStyle style) =>
            _building.Add((text, plane, colour, size, style));

      public static Plane ToPlane(TextPlane p) => new(
            new Point3d(p.Origin.X, p.Origin.Y, p.Origin.Z),
            new Vector3d(p.X.X, p.X.Y, p.X.Z),
            new Vector3d(p.Y.X, p.Y.Y, p.Y.Z));

      /// <summary>Swaps in what has been added since the last call</summary>
      public void Seal()
      {
            // The old Text3d objects are disposed here because their array is about to be
            // replaced.
            foreach (Text3d t in _texts) t.Dispose();

            var baked = _building.Where(b => b.Style == TextStyle.Text3d).ToList();
            var floating = _building.Where(b => b.Style == TextStyle.Dot).ToList();

            _textPlanes = baked.Select(t => t.Plane).ToArray();
            _planes = _textPlanes.Select(ToPlane).ToArray();
            // The turned planes are worked out once here, so Draw only has to choose between two
            // planes for each text.
            _turned = _textPlanes.Select(p => ToPlane(p.Turned)).ToArray();

            // Index i follows the filtered list, so each text sits on its own plane, centred
            // across and hanging from the top.
            _texts = baked.Select((t, i) => new Text3d(TextStyles.Hanging(t.Text), _planes[i], t.Size)
            {
                  HorizontalAlignment = TextHorizontalAlignment.Center,
                  VerticalAlignment = TextVerticalAlignment.Top,
            }).ToArray();
            _textColours = baked.Select(t => t.Colour).ToArray();

            // The font height is rounded and kept at least 1, so a size of 0.4 gives 1 and a size
            // of 11.6 gives 12.
            _dots = floating.Select(d => new TextDot(d.Text, new Point3d(d.Plane.Origin.X, d.Plane.Origin.Y, d.Plane.Origin.Z))
            {
                  FontHeight = Math.Max(1, (int)Math.Round(d.Size)),
            }).ToArray();
            _dotColours = floating.Select(d => d.Colour).ToArray();

            // The box is reset first so that extents from the previous seal do not linger.
            _box = BoundingBox.Empty;
            foreach (Text3d t in _texts) _box.Union(t.BoundingBox);
            foreach (TextDot d in _dots) _box.Union(d.Point);

            // Calling Seal again with no Add in between leaves the preview empty.
            _building.Clear();
      }

      /// <summary>Abandons everything sealed</summary>
      public void Release()
      {
            foreach (Text3d t in _texts) t.Dispose();
            foreach (TextDot d in _dots) d.Dispose();
            _texts = [];
            _dots = [];
            _textPlanes = [];
            _planes = [];
            _turned = [];
            _textColours = [];
            _dotColours = [];
            _box = BoundingBox.Empty;
            _building.Clear();
      }

      /// <summary>
      /// Picks black or white by weighted brightness: yellow (255,255,0) scores about 226, giving
      /// black text, while blue (0,0,255) scores about 29, giving white.
      /// </summary>
      static Drawing.Color On(Drawing.Color fill) =>
            fill.R * 0.299 + fill.G * 0.587 + fill.B * 0.114 > 150 ? Drawing.Color.Black : Drawing.Color.White;

      public void Draw(IGH_PreviewArgs args, bool selected)
      {
            if (!Any) return;
            DisplayPipeline pipeline = args.Display;
            Drawing.Color colour = args.WireColour;

            if (_texts.Length > 0)
            {
                  args.Viewport.GetCameraFrame(out Plane camera);
                  var viewDir = new Vec3d(camera.ZAxis.X, camera.ZAxis.Y, camera.ZAxis.Z);

                  // Depth testing is off so texts are not hidden by geometry; the push and pop
                  // pair restores the earlier state.
                  pipeline.PushDepthTesting(false);
                  for (int i = 0; i < _texts.Length; i++)
                  {
                        if (!pipeline.IsVisible(_planes[i].Origin)) continue;
                        // The selection colour wins, and an empty stored colour falls back to the
                        // wire colour.
                        Drawing.Color c = selected ? args.WireColour_Selected : _textColours[i].IsEmpty ? colour : _textColours[i];
                        pipeline.Draw3dText(_texts[i], c, _textPlanes[i].SeenFromBehind(viewDir) ? _turned[i] : _planes[i]);
                  }
                  pipeline.PopDepthTesting();
            }

            for (int i = 0; i < _dots.Length; i++)
            {
                  if (!pipeline.IsVisible(_dots[i].Point)) continue;
                  Drawing.Color fill = selected ? args.WireColour_Selected : _dotColours[i].IsEmpty ? colour : _dotColours[i];
                  // The dot's text and border both take the contrasting colour.
                  Drawing.Color text = On(fill);
                  pipeline.DrawDot(_dots[i], fill, text, text);
            }
      }

      public void Bake(global::Rhino.RhinoDoc doc, ObjectAttributes att, List<Guid> ids)
      {
            ObjectAttributes Attributes(Drawing.Color colour)
            {
                  // Each object gets its own copy of the given attributes, or the document
                  // defaults when none are given; an empty colour leaves the colour source as it
                  // was.
                  ObjectAttributes a = att?.Duplicate() ?? doc.CreateDefaultAttributes();
                  if (colour.IsEmpty) return a;
                  a.ObjectColor = colour;
                  a.ColorSource = ObjectColorSource.ColorFromObject;
                  return a;
            }

            for (int i = 0; i < _texts.Length; i++)
            {
                  Guid id = doc.Objects.AddText(_texts[i], Attributes(_textColours[i]));
                  // Only ids of objects actually added are collected.
                  if (id != Guid.Empty) ids.Add(id);
            }
            for (int i = 0; i < _dots.Length; i++)
            {
                  Guid id = doc.Objects.AddTextDot(_dots[i], Attributes(_dotColours[i]));
                  if (id != Guid.Empty) ids.Add(id);
            }
      }
}
