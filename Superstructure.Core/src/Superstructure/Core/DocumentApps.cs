using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Superstructure.Contracts;

namespace Superstructure.Core;

// The handle a document owns, and the claim that keeps one app to one
// document: no document means none, and a second document can never be
// answered for by the first document's app.
public static class DocumentApps
{
  private static readonly Dictionary<Guid, AppHandle> Handles = new();

  public static AppHandle For(Guid ns)
  {
    // One handle per namespace for the session's life, so every caller shares one launch clock and
    // one claim.
    lock (Handles) return Handles.TryGetValue(ns, out var h) ? h : Handles[ns] = new(ns);
  }

  public static string? Claim(AppHandle app, DocumentIdentity document) => Claim(app,
    document.Document, document.FilePath, Environment.ProcessId,
    app.LivePortFile(), app.Launching);

  // A document's namespace key lives in every copy of it, so a copy can
  // inherit an open document's app. The live file, or a start already
  // under way, records which file the app serves.
  public const string CopyRefusal =
    "this file is a copy of an open one and could not be given a model " +
    "of its own; close the other file, then recompute";

  // The same file open in another Rhino serves that Rhino's own model,
  // and root objects are session-scoped GUIDs that mean different
  // geometry there, so it is refused rather than shared.
  public const string OtherRhinoRefusal =
    "this file is open in another Rhino; close it there, then recompute";

  // `servedRhino` is what the live file knows; while an app is starting
  // the claim already made still counts, since the same document and
  // the same file mean the same Rhino.
  internal static string? Claim(AppHandle app, object document,
    string filePath, int rhinoPid, JsonElement? live, bool launching)
  {
    lock (Handles)
    {
      string? servedPath = null;
      int? servedRhino = null;
      if (live is { } file)
      {
        if (file.TryGetProperty("rhino_pid", out var p) &&
          p.TryGetInt32(out var rp)) servedRhino = rp;
        // The live file's gh_file is believed unless this Rhino already owns the claim; then the
        // path recorded at claim time is used.
        if (app.Owner is null || servedRhino != rhinoPid)
          servedPath = file.TryGetProperty("gh_file", out var f) ? f.GetString() ?? "" : "";
        else servedPath = app.FilePath;
      }
      else if (launching && app.Owner is not null)
      {
        servedPath = app.FilePath;
        servedRhino = rhinoPid;
      }
      // A claim already made describes a start already under way: the
      // same document in the same Rhino, or a start another document is
      // counting on.
      var refusal = Refusal(app.Owner is not null && ReferenceEquals(
        app.Owner.TryGetTarget(out var other) ? other : null, document),
        filePath, servedPath, servedRhino, rhinoPid);
      // A refusal leaves the existing owner and path untouched.
      if (refusal is not null) return refusal;
      // A granted claim moves the app to this document and its current path, including a rename.
      app.Owner = new WeakReference<object>(document);
      app.FilePath = filePath;
      return null;
    }
  }

  internal static string? Refusal(bool sameDocument, string filePath,
    string? servedPath, int? servedRhino, int rhinoPid)
  {
    // Nothing served and nothing starting: any document may claim.
    if (servedPath is null) return null;
    // Another Rhino's app: refused as the other Rhino's when it serves this path or no path, as a
    // copy otherwise.
    if (servedRhino is { } other && other != rhinoPid)
      return filePath.Length > 0 && (servedPath.Length == 0 || SamePath(filePath, servedPath))
        ? OtherRhinoRefusal : CopyRefusal;
    if (sameDocument) return null;
    // A different document in this Rhino shares only when both name the same file; an unsaved one
    // never does.
    return filePath.Length > 0 && SamePath(filePath, servedPath) ? null : CopyRefusal;
  }

  internal static bool SamePath(string a, string b)
  {
    // Empty paths never match, so two unsaved documents are never taken for one file.
    if (a.Length == 0 || b.Length == 0) return false;
    try { return string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase); }
    catch (Exception) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
  }
}
