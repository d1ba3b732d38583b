// Stands in for Rhino's object picker and command results (Rhino.Input.Custom.GetObject, Rhino.Input.GetResult,
// Rhino.Commands.Result). What the user picks is given by the host or a test as queued answers: the objects of the
// active document that pass the filters are picked; with no answer queued, a pick answers cancelled.
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Nothing }
}

namespace Rhino.Input
{
    public enum GetResult { Cancel, Nothing, Object }
}

namespace Rhino.Input.Custom
{
    public delegate bool GetObjectGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex);

    public class GetObject
    {
        private readonly List<ObjRef> _picked = new();
        private GetObjectGeometryFilter? _filter;
        private Commands.Result _result = Commands.Result.Nothing;

        /// <summary>Ids a host or a test queues for the next pick; with none, a pick is cancelled.</summary>
        public static Queue<Guid[]> Answers { get; } = new();

        public ObjectType GeometryFilter { get; set; } = ObjectType.AnyObject;
        public bool GroupSelect { get; set; }

        /// <summary>The prompt is not shown: the answers are queued.</summary>
        public void SetCommandPrompt(string prompt) { }
        public void SetCustomGeometryFilter(GetObjectGeometryFilter filter) => _filter = filter;

        public GetResult Get() => Pick(1, 1);

        public GetResult GetMultiple(int minimumNumber, int maximumNumber) => Pick(minimumNumber, maximumNumber);

        public Commands.Result CommandResult() => _result;

        public int ObjectCount => _picked.Count;

        public ObjRef Object(int index) => _picked[index];

        private GetResult Pick(int minimum, int maximum)
        {
            _picked.Clear();
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null || !Answers.TryDequeue(out var ids))
            {
                _result = Commands.Result.Cancel;
                return GetResult.Cancel;
            }
            foreach (var id in ids)
            {
                if (maximum > 0 && _picked.Count >= maximum) break;
                if (doc.Objects.FindId(id) is not { } obj || !Passes(obj)) continue;
                _picked.Add(new ObjRef(obj));
            }
            _result = _picked.Count >= Math.Max(1, minimum) ? Commands.Result.Success : Commands.Result.Nothing;
            return _result == Commands.Result.Success ? GetResult.Object : GetResult.Nothing;
        }

        private bool Passes(RhinoObject obj)
        {
            var type = obj.Geometry.ObjectType;
            // A brep of one face passes a surface filter; a brep of several the polysurface filter.
            var types = type == ObjectType.Brep && obj.Geometry is Brep b
                ? (b.Faces.Count == 1 ? ObjectType.Surface | ObjectType.Brep : ObjectType.PolysrfFilter | ObjectType.Brep)
                : type;
            if (GeometryFilter != ObjectType.AnyObject && GeometryFilter != ObjectType.None && (GeometryFilter & types) == 0)
                return false;
            return _filter?.Invoke(obj, obj.Geometry, ComponentIndex.Unset) ?? true;
        }
    }
}
