// The build step of Superstructure.Core.csproj that keeps, of the C# that Grpc.Tools generates from
// proto/, only the types the project's own sources do not define already (same namespace and
// name). The first commit holds part of the generated classes; the rest come from here, so each
// type is built once, from the first commit's class where there is one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

public class KeepMissingProtobufTypes : Task
{
    /// <summary>The files protoc wrote.</summary>
    [Required] public ITaskItem[] Generated { get; set; }

    /// <summary>The project's own C# sources.</summary>
    [Required] public ITaskItem[] Sources { get; set; }

    /// <summary>Where the kept part of each generated file is written.</summary>
    [Required] public string OutputDir { get; set; }

    /// <summary>The files to compile instead of the generated ones.</summary>
    [Output] public ITaskItem[] Kept { get; set; }

    static readonly Regex Namespace = new Regex(@"(?m)^\s*namespace\s+([\w.]+)");

    // A type declared at the start of a line, after its attributes and modifiers.
    static readonly Regex Declared = new Regex(
        @"(?m)^\s*(?:\[[^\]\r\n]*\]\s*)*(?:(?:public|internal|private|protected|static|sealed|abstract|partial|readonly|file|unsafe|new|ref)\s+)*" +
        @"(?:class|struct|enum|interface|record(?:\s+(?:class|struct))?)\s+@?(\w+)");

    static readonly Regex LineComment = new Regex(@"//[^\r\n]*");

    // The generated code puts each top-level type at two spaces into its namespace block.
    static readonly Regex TopLevel = new Regex(@"^  (?:public|internal)\s.*?\b(?:class|struct|enum)\s+(\w+)");

    public override bool Execute()
    {
        var defined = new HashSet<string>(StringComparer.Ordinal);
        foreach (var source in Sources)
        {
            var text = LineComment.Replace(File.ReadAllText(source.ItemSpec), "");
            var ns = Namespace.Match(text);
            var prefix = ns.Success ? ns.Groups[1].Value + "." : "";
            foreach (Match m in Declared.Matches(text)) defined.Add(prefix + m.Groups[1].Value);
        }

        Directory.CreateDirectory(OutputDir);
        var kept = new List<ITaskItem>();
        int dropped = 0;
        foreach (var generated in Generated)
        {
            var lines = File.ReadAllLines(generated.ItemSpec);
            var output = new StringBuilder();
            string prefix = "";
            for (int i = 0; i < lines.Length; i++)
            {
                var ns = Namespace.Match(lines[i]);
                if (ns.Success) prefix = ns.Groups[1].Value + ".";
                var top = TopLevel.Match(lines[i]);
                if (top.Success && defined.Contains(prefix + top.Groups[1].Value))
                {
                    // Drop the type with the doc comments and attributes above it, through its
                    // closing brace.
                    RemoveLeadingLines(output);
                    while (i < lines.Length && lines[i] != "  }") i++;
                    dropped++;
                    Log.LogMessage(MessageImportance.Low, "protobuf: {0}{1} is defined by the sources", prefix, top.Groups[1].Value);
                    continue;
                }
                output.Append(lines[i]).Append('\n');
            }
            var path = Path.Combine(OutputDir, Path.GetFileName(generated.ItemSpec));
            var content = output.ToString();
            // Written only when changed, so an unchanged step does not force a recompile.
            if (!File.Exists(path) || File.ReadAllText(path) != content) File.WriteAllText(path, content);
            kept.Add(new TaskItem(path));
        }
        Log.LogMessage(MessageImportance.Normal, "protobuf: {0} generated types left out, defined by the sources", dropped);
        Kept = kept.ToArray();
        return !Log.HasLoggedErrors;
    }

    /// <summary>Takes back the doc comment and attribute lines just written above a type.</summary>
    static void RemoveLeadingLines(StringBuilder output)
    {
        while (true)
        {
            var text = output.ToString();
            int end = text.Length - 1;
            if (end < 0) return;
            int start = text.LastIndexOf('\n', end - 1) + 1;
            var line = text.Substring(start, end - start);
            if (!line.StartsWith("  ///") && !line.StartsWith("  [")) return;
            output.Length = start;
        }
    }
}
