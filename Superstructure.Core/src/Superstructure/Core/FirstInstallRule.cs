using System;
using System.Net.Http;
using Superstructure.Contracts;

namespace Superstructure.Core;

// What the first-install panel reads: the stage setup is in, and the size
// of what setup would download.
public static class FirstInstallRule
{
  internal static FirstInstallState State(AppPlatform platform, bool appInstalled, AppInstall.Status s)
  {
    // While installing, progress is -1 (unknown); only the running stage reports a figure.
    if (s.Running)
      return new(s.Installing ? FirstInstallStage.Installing : FirstInstallStage.Downloading,
        s.Step, s.Installing ? -1 : s.Progress, null);
    // An installed app hides any earlier error or decline.
    if (appInstalled)
      return new(s.Finished ? FirstInstallStage.Finished : FirstInstallStage.Installed, "", -1, null);
    if (platform.Unavailable is { } why)
      return new(FirstInstallStage.Unavailable, why, -1, null);
    // An error outranks a decline.
    return s.Error is { } e ? new(FirstInstallStage.Failed, "", -1, e)
      : new(s.Declined ? FirstInstallStage.Declined : FirstInstallStage.NotInstalled, "", -1, null);
  }

  // The plugin's reading of whether setup is open—the one question both
  // the dialog's Needed stage and the next loading's re-entry share.
  public static FirstInstallState Now =>
    State(AppPlatform.Current, Session.AppInstalled(), AppInstall.Shared.Now);

  // What the setup action would download right now, from the manifest the
  // same action verifies before installing: the installer on Windows, the
  // zip on macOS. Null when the feed or the size is unavailable, and an
  // absent length reads as an unknown size.
  public static long? DownloadSize(AppPlatform platform)
  {
    try
    {
      // Fifteen seconds covers both the manifest fetch and the HEAD request.
      using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
      var baseUrl = UpdateFeed.BaseUrl;
      var manifest = UpdateFeed.Fetch(http, baseUrl, platform.ManifestName, UpdateFeed.PublicKeyPem, platform.Channel, out _);
      if (manifest is null) return null;
      if (platform.Install == AppPlatform.Step.UnpackAppBundle)
        return manifest.ZipSizeBytes > 0 ? (long)manifest.ZipSizeBytes : null;
      if (!manifest.HasInstaller) return null;
      using var head = http.Send(new HttpRequestMessage(HttpMethod.Head, baseUrl + manifest.InstallerName));
      // A HEAD without Content-Length, or a failed one, gives null.
      return head.IsSuccessStatusCode ? head.Content.Headers.ContentLength : null;
    }
    catch (Exception) { return null; }
  }
}
