using Google.Protobuf;
using Superstructure.Contracts;

namespace Superstructure.Core
{
    /// The state kept for one followed model: its path, branch and cache.
    internal sealed class OptionState(string path, string branch, BindingCache cache)
    {
        public string Path { get; } = path;
        public string Branch { get; set; } = branch;
        public bool Joined { get; set; }
        public BindingCache Cache { get; set; } = cache;

        /// <summary>
        /// Null here is distinct from an empty set.
        /// </summary>
        public HashSet<string>? ParentRows { get; set; }
        public bool Recovered { get; set; }
        public DiffOutcome? Last { get; set; }
        public Superstructure.Contracts.ModelVersion? Version { get; set; }

        /// The parent this model descends from, its mirror, and the head and
        /// tick positions kept alongside them.
        public string Parent { get; set; } = "";
        /// <summary>
        /// The mirror belongs to this state for its whole life; only its contents change.
        /// </summary>
        public Mirror Mirror { get; } = new();
        /// <summary>
        /// The ByteString positions start empty rather than null, so they can be compared or
        /// serialised before anything is recorded.
        /// </summary>
        public ByteString Head { get; set; } = ByteString.Empty;
        public ByteString CachedAt { get; set; } = ByteString.Empty;
        public string ParentName { get; set; } = "";
        public ByteString ParentTick { get; set; } = ByteString.Empty;
        public ByteString ParentRowsAt { get; set; } = ByteString.Empty;

        /// Stale rows kept aside, compared by ordinal key.
        public HashSet<string> KeptStale { get; } = new(StringComparer.Ordinal);
    }
}
