// Stand-in for Grasshopper 2's conversions (Grasshopper2.Types.Conversion): the server that turns a value
// into another type, through its own standard conversions and the static methods of every registered
// ConversionRepository (void Name(TSource source, out TTarget target), ranked by their Merit).
using System.Globalization;
using System.Reflection;
using Rhino.Geometry;

namespace Grasshopper2.Types
{
    /// <summary>Why a value could not be converted.</summary>
    public sealed class ConversionException(string message) : Exception(message);
}

namespace Grasshopper2.Types.Conversion
{
    /// <summary>How much of the value a conversion keeps: Exact first.</summary>
    public enum Merit { Exact = 0, Fair = 1, Poor = 2 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MeritAttribute(Merit merit) : Attribute
    {
        public Merit Merit { get; } = merit;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExplanationAttribute(string text) : Attribute
    {
        public string Text { get; } = text;
    }

    /// <summary>A class of static conversion methods; the host finds its subclasses in each plug-in.</summary>
    public abstract class ConversionRepository
    {
        protected static Exception CustomError(Type source, Type target, string message) =>
            new ConversionException(message);

        protected static Exception InvalidConversion(Type source, Type target) =>
            new ConversionException($"This {source.Name} cannot be made into a {target.Name}.");

        protected static Exception MissingConversion(Type source, Type target) =>
            new ConversionException($"There is no conversion from {source.Name} to {target.Name}.");
    }

    public static class ConversionServer
    {
        private sealed record Method(Type Source, Type Target, Merit Merit, string Explanation, MethodInfo Info);

        private static readonly List<Method> Methods = [];
        private static readonly HashSet<Type> Repositories = [];

        /// <summary>Every conversion registered, as source, target, merit and explanation.</summary>
        public static IReadOnlyList<(Type Source, Type Target, Merit Merit, string Explanation)> Conversions
        {
            get { lock (Methods) return Methods.Select(m => (m.Source, m.Target, m.Merit, m.Explanation)).ToList(); }
        }

        /// <summary>Adds a repository's public static conversion methods.</summary>
        public static void Register(Type repository)
        {
            if (!typeof(ConversionRepository).IsAssignableFrom(repository))
                throw new ArgumentException($"{repository.Name} is not a conversion repository.");
            lock (Methods)
            {
                if (!Repositories.Add(repository)) return;
                foreach (var m in repository.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    var p = m.GetParameters();
                    if (m.ReturnType != typeof(void) || p.Length != 2 || !p[1].IsOut || p[0].ParameterType.IsByRef)
                        continue;
                    Methods.Add(new Method(p[0].ParameterType, p[1].ParameterType.GetElementType()!,
                        m.GetCustomAttribute<MeritAttribute>()?.Merit ?? Merit.Fair,
                        m.GetCustomAttribute<ExplanationAttribute>()?.Text ?? "", m));
                }
            }
        }

        /// <summary>The value as a T; false (and the default) where it cannot be made one.</summary>
        public static bool Convert<T>(object? value, out T target) =>
            Convert(value, out target, out _);

        /// <summary>As <see cref="Convert{T}(object, out T)"/>, with why a conversion failed.</summary>
        public static bool Convert<T>(object? value, out T target, out string? error)
        {
            target = default!;
            error = null;
            if (value is null) return false;
            if (value is T same)
            {
                target = same;
                return true;
            }
            if (Standard(value, typeof(T)) is { } made)
            {
                target = (T)made;
                return true;
            }
            Method[] candidates;
            lock (Methods)
                candidates = Methods
                    .Where(m => m.Source.IsInstanceOfType(value) && typeof(T).IsAssignableFrom(m.Target))
                    .OrderBy(m => m.Merit).ToArray();
            foreach (var m in candidates)
            {
                var args = new object?[] { value, null };
                try
                {
                    m.Info.Invoke(null, args);
                }
                catch (TargetInvocationException e)
                {
                    error = e.InnerException?.Message ?? e.Message;
                    continue;
                }
                if (args[1] is T result)
                {
                    target = result;
                    return true;
                }
            }
            error ??= $"A {value.GetType().Name} cannot be made into a {typeof(T).Name}.";
            return false;
        }

        /// <summary>The host's own conversions between numbers, text and Rhino's geometry.</summary>
        private static object? Standard(object value, Type target)
        {
            var inv = CultureInfo.InvariantCulture;
            if (target == typeof(string))
                return value switch
                {
                    IFormattable f => f.ToString(null, inv),
                    _ => value.ToString(),
                };
            if (target == typeof(double))
                return value switch
                {
                    int or long or float or decimal or short => System.Convert.ToDouble(value, inv),
                    string s when double.TryParse(s, NumberStyles.Float, inv, out var d) => d,
                    _ => null,
                };
            if (target == typeof(int))
                return value switch
                {
                    long l when l is >= int.MinValue and <= int.MaxValue => (int)l,
                    double d when Math.Abs(d - Math.Round(d)) < 1e-9 && Math.Abs(d) < int.MaxValue => (int)Math.Round(d),
                    string s when int.TryParse(s, NumberStyles.Integer, inv, out var i) => i,
                    _ => null,
                };
            if (target == typeof(bool))
                return value switch
                {
                    string s when bool.TryParse(s, out var b) => b,
                    int i => i != 0,
                    double d => d != 0,
                    _ => null,
                };
            if (target == typeof(Point3d))
                return value switch
                {
                    Point p => p.Location,
                    Plane pl => pl.Origin,
                    _ => null,
                };
            if (target == typeof(Plane))
                return value switch
                {
                    Point3d p => new Plane(p, Vector3d.ZAxis),
                    _ => null,
                };
            if (target == typeof(Interval))
                return value switch
                {
                    double d => new Interval(d, d),
                    int i => new Interval(i, i),
                    _ => null,
                };
            if (target == typeof(Curve))
            {
                Curve? curve = value switch
                {
                    Line l => new LineCurve(l),
                    Polyline p => new PolylineCurve(p),
                    Arc a => new ArcCurve(a),
                    Circle c => new ArcCurve(c),
                    _ => null,
                };
                return curve;
            }
            if (target == typeof(GeometryBase))
                return value switch
                {
                    Point3d p => new Point(p),
                    Line l => new LineCurve(l),
                    Polyline p => new PolylineCurve(p),
                    _ => null,
                };
            return null;
        }
    }
}
