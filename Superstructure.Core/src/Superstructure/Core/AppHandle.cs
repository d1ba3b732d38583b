using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Superstructure.Core;

// A model the plugin serves: its own windowed app, or one document's app.
public sealed class AppHandle
{
  /// <summary>
  /// Held weakly, so a closed document's handle does not keep that document alive; a dead target
  /// counts as no claim.
  /// </summary>
  internal WeakReference<object>? Owner;
  private volatile bool _launching;
  private volatile bool _startFailed;
  private DateTime _launchedAt = DateTime.MinValue;
  internal string FilePath = "";

  internal AppHandle(Guid? ns) => Namespace = ns;

  public static readonly AppHandle Windowed = new(null);

  // Null is the windowed app's handle: its port file stays at the root of
  // the config folder.
  public Guid? Namespace { get; }

  // The user's config folder, where the port files live.
  public static string ConfigDir => UserConfigFolder.Current;

  // A document's own file, under config dir/grasshopper/: one shared file
  // would overwrite every other document's.
  public string PortFilePath => PortFileFor(Namespace);

  /// <summary>
  /// A document's file is named by its namespace in "D" form, e.g. config/grasshopper/0f8e…-….json;
  /// the windowed app's is config/loopback.json.
  /// </summary>
  public static string PortFileFor(Guid? ns) => ns is { } g
    ? Path.Combine(ConfigDir, "grasshopper", $"{g:D}.json")
    : Path.Combine(ConfigDir, "loopback.json");

  internal bool Launching => _launching;
  internal bool StartFailed => _startFailed;

  // Fires when a windowless start settles: its live file has appeared, or
  // the app it reached proved too old to serve a document.
  internal event Action? LaunchSettled;

  // This app's live port file, if the runtime has written one (matching
  // pid), and the path to start when it has not.
  internal JsonElement? LivePortFile() => ReadLive(PortFilePath);

  /// <summary>
  /// A file whose pid no longer runs is stale, as is one that fails to parse or lacks a pid: each
  /// reads as no live app.
  /// </summary>
  internal static JsonElement? ReadLive(string file)
  {
    if (!File.Exists(file)) return null;
    try
    {
      var doc = JsonDocument.Parse(File.ReadAllText(file));
      var r = doc.RootElement;
      return ProcessAlive(r.GetProperty("pid").GetInt32()) ? r : null;
    }
    catch (Exception) { return null; }
  }

  internal static bool ProcessAlive(int pid)
  {
    // GetProcessById throws ArgumentException when no such process runs; both throws read as not
    // alive.
    try { return !Process.GetProcessById(pid).HasExited; }
    catch (ArgumentException) { return false; }
    catch (InvalidOperationException) { return false; }
  }

  // The app starts windowless. --grasshopper tells the app it serves
  // Grasshopper, and a document's start knows the Rhino process and the
  // file it serves.
  internal ProcessStartInfo StartInfo(string exe, int rhinoPid, string ghFile)
  {
    var info = new ProcessStartInfo(exe)
    {
      UseShellExecute = false,
      CreateNoWindow = true,
      WorkingDirectory = Path.GetDirectoryName(exe) ?? "",
    };
    info.ArgumentList.Add("--headless");
    if (Namespace is { } ns)
    {
      // The namespace goes in "D" form so the app names its port file as PortFileFor does.
      info.ArgumentList.Add("--grasshopper=" + ns.ToString("D"));
      info.ArgumentList.Add("--rhino-pid=" +
        rhinoPid.ToString(CultureInfo.InvariantCulture));
      // An unsaved document has no path, and then the argument is left off.
      if (ghFile.Length > 0) info.ArgumentList.Add("--gh-file=" + ghFile);
    }
    return info;
  }

  // The development seam: BELNOTO_APP_EXE names an app to start in place
  // of the user's install, so a run under development starts its own
  // head.
  internal static string? ExeOverride
  {
    get
    {
      var path = Environment.GetEnvironmentVariable("BELNOTO_APP_EXE");
      // An empty or missing path falls back to the normal choice instead of failing to start.
      return path is { Length: > 0 } && File.Exists(path) ? path : null;
    }
  }

  // The recorded port file's app is the app the user asked for; the
  // install reads are its fallback.
  internal string ExeToStart()
  {
    if (ExeOverride is { } dev) return dev;
    try
    {
      var file = PortFilePath;
      if (File.Exists(file))
      {
        using var doc = JsonDocument.Parse(File.ReadAllText(file));
        if (doc.RootElement.TryGetProperty("exe", out var e) &&
          e.GetString() is { Length: > 0 } exe &&
          File.Exists(exe)) return exe;
      }
    }
    catch (Exception) { }
    // Reached when there is no recorded file, its exe is gone, or it does not parse.
    return Session.InstalledApp;
  }

  // An installed app too old to serve a document's model answers a
  // document's start with the windowed app's own file. Its mark lasts
  // while the same app stays unchanged on disk.
  private (string Exe, DateTime Time)? _tooOld;

  public const string TooOldApp =
    "the installed Superstructure app is older than this plugin and " +
    "cannot serve a Grasshopper file on its own; update Superstructure";

  private const uint DocumentAppRevision = 2;

  internal string? TooOld(string exe)
  {
    lock (_launchLock)
    {
      // A mark is dropped once the exe path differs or the file's write time changes, so an update
      // clears it without a restart.
      if (_tooOld is not { } old) return null;
      var (seen, time) = old;
      if (string.Equals(seen, exe, StringComparison.OrdinalIgnoreCase) &&
        WriteTime(exe) == time) return TooOldApp;
      _tooOld = null;
      return null;
    }
  }

  internal void MarkTooOld(string exe)
  {
    lock (_launchLock) { _tooOld = (exe, WriteTime(exe)); }
  }

  private static DateTime WriteTime(string file)
  {
    try { return File.GetLastWriteTimeUtc(file); }
    catch (Exception) { return DateTime.MinValue; }
  }

  // One launch each half minute: a windowless start that wrote nothing is
  // a break this plugin cannot fix, and must not recur on every settle,
  // every switch to the document, and every preload that reaches it.
  private readonly object _launchLock = new();

  internal bool Launch(string exe, TimeSpan wait, string ghFile)
  {
    DateTime launchedAt;
    lock (_launchLock)
    {
      // Refuses while a start is being watched, and within thirty seconds of the last one even if
      // it settled.
      if (_launching || DateTime.UtcNow - _launchedAt <
        TimeSpan.FromSeconds(30)) return false;
      // The clock is set before Process.Start, so a start that throws still counts against the
      // thirty seconds.
      launchedAt = _launchedAt = DateTime.UtcNow;
      try
      {
        // Disposing the Process only frees the handle; the started app keeps running.
        using var started = Process.Start(StartInfo(exe, Environment.ProcessId, ghFile));
        if (started is null) return false;
      }
      catch (Exception) { _startFailed = true; return false; }
      // Set inside the lock, so a second caller between the start and the watcher sees the launch
      // under way.
      _launching = true;
    }
    // The windowless flags are taken on faith: a premature exit with no
    // live file is an older app's refusal, not a broken start.
    var windowedPortFile = PortFileFor(null);
    Task.Run(async () =>
    {
      // Polls every 250 ms until `wait` runs out; a timeout with no file marks the start failed.
      var deadline = DateTime.UtcNow + wait;
      try
      {
      while (DateTime.UtcNow < deadline)
      {
        if (LivePortFile() is not null)
        {
          _startFailed = false;
          _launching = false;
          LaunchSettled?.Invoke();
          return;
        }
        // A start too old to know --grasshopper still writes the
        // windowed file this plugin reads: anything but that file is
        // its own start's answer, and waiting it out times out into
        // a wrong "will not start". The file must be news—one left
        // by an earlier app than the one this start reached is that
        // app's own answer.
        if (Namespace is not null &&
          StartedOlderApp(ReadLive(windowedPortFile), WriteTime(windowedPortFile), launchedAt))
        {
          MarkTooOld(exe);
          _launching = false;
          LaunchSettled?.Invoke();
          return;
        }
        await Task.Delay(250).ConfigureAwait(false);
      }
      _startFailed = true;
      }
      finally
      {
        // Cleared on every exit path, including an exception in a LaunchSettled handler.
        _launching = false;
      }
    });
    // True means a start was handed over, not that the app is up.
    return true;
  }

  // A file written before the launch was handed over is not the answer
  // this start gets; one that names no revision, or an older one, is the
  // installed app's own windowed file.
  internal static bool StartedOlderApp(JsonElement? windowed, DateTime writtenUtc, DateTime launchedUtc) =>
    windowed is { } doc && writtenUtc >= launchedUtc &&
    (!doc.TryGetProperty("revision", out var rev) || !rev.TryGetUInt32(out var n) ||
      n < DocumentAppRevision);

  // A document whose app is already quitting relaunches for the next
  // recompute; two computes racing through one settle must not read that
  // quit window as death. The note for one pid keeps its first time and
  // lasts up to a minute while that pid is live, twenty seconds while no
  // app is; a new pid's note replaces it.
  private (int Pid, long At)? _restarting;

  internal void NoteRestarting(int pid, long nowMs)
  {
    // The same pid keeps its first time, so repeated notes cannot stretch the window past a
    // minute.
    lock (_launchLock) { _restarting = _restarting is { } note && note.Pid == pid ? note : (pid, nowMs); }
  }

  internal bool AwaitingRestart(int? livePid, long nowMs)
  {
    lock (_launchLock)
    {
      if (_restarting is not { } note) return false;
      var (pid, at) = note;
      var age = nowMs - at;
      // E.g. noted at 0 ms: the same live pid still counts as restarting at 59 999 ms; with no app
      // live, only until 19 999 ms.
      if (((livePid is { } p && p == pid) && age < 60_000) ||
        (livePid is null && age < 20_000)) return true;
      _restarting = null;
      return false;
    }
  }

  // The restart is known now, so the next launch connects without
  // waiting out its settle window.
  internal void ResetLaunchClock()
  {
    // MinValue puts the last launch far outside the thirty-second window.
    lock (_launchLock) { _launchedAt = DateTime.MinValue; }
  }
}
