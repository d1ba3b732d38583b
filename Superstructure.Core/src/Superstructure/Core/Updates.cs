using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.OpenSsl;

namespace Superstructure.Core
{
    /// Verified updates. The app asks a static feed what the latest build of
    /// its update channel is; a payload is downloaded and checked against the
    /// hash the signed manifest pins.
    ///
    /// The manifest names the payload and carries its SHA-256; the ".sig"
    /// beside it is the Ed25519 signature over those exact bytes. A payload is
    /// used only when it matches the hash in a manifest that verifies, and the
    /// manifest is never used without a verifying signature. A tampered feed
    /// installs nothing.
    public sealed record UpdateManifest(
        string Channel,
        uint BuildNumber,
        string Release,
        string ZipName,
        ulong ZipSizeBytes,
        string ZipSha256,
        uint MinSupportedBuild,
        string InstallerName,
        string InstallerSha256,
        string YakName,
        string YakSha256)
    {
        /// Whether the release offers an installer.
        public bool HasInstaller => InstallerName.Length > 0;

        /// Whether the release offers a plugin package. Its hash is pinned
        /// like every payload's.
        public bool HasYak => YakName.Length > 0;
    }

    public static class UpdateFeed
    {
        /// The default feed; BELNOTO_UPDATE_URL overrides it outright.
        public const string DefaultBaseUrl = "https://updates.example/";

        public static string BaseUrl
        {
            get
            {
                var o = Environment.GetEnvironmentVariable("BELNOTO_UPDATE_URL");
                var b = string.IsNullOrEmpty(o) ? DefaultBaseUrl : o;
                return b.EndsWith('/') ? b : b + "/";
            }
        }

        /// <summary>
        /// Only "1", "true", "yes" or "on" disable the check, in any case and ignoring surrounding
        /// spaces; an unset or other value leaves it on.
        /// </summary>
        public static bool Disabled => IsTruthy(Environment.GetEnvironmentVariable("BELNOTO_NO_UPDATE_CHECK"));

        internal static bool IsTruthy(string? v)
        {
            if (v == null)
                return false;
            v = v.Trim();
            return v == "1"
                || v.Equals("true", StringComparison.OrdinalIgnoreCase)
                || v.Equals("yes", StringComparison.OrdinalIgnoreCase)
                || v.Equals("on", StringComparison.OrdinalIgnoreCase);
        }

        /// The public half of the signing key, embedded as PEM text.
        public static string PublicKeyPem
        {
            get
            {
                using var stream = typeof(UpdateFeed).Assembly
                                       .GetManifestResourceStream("Superstructure.Core.update-signing.pub.pem")
                                   ?? throw new InvalidOperationException(
                                       "the update signing key is not embedded in Superstructure.Core");
                using var reader = new StreamReader(stream);
                // CRLF is folded to LF so the key reads the same whichever line endings the
                // resource was stored with.
                return reader.ReadToEnd().Replace("\r\n", "\n");
            }
        }

        /// The signing half: take the manifest bytes and an Ed25519 signature
        /// over them (RFC 8032, 64 raw bytes) and say whether the signature is
        /// good. The public key is PEM text; anything that is not Ed25519 fails.
        public static bool Verify(string manifestJson, string signatureBase64, string publicKeyPem)
        {
            byte[] sig;
            try
            {
                // Surrounding whitespace, including a trailing newline from the ".sig" file, is
                // trimmed before decoding; a string that is not Base64 is a failed check rather
                // than an exception.
                sig = Convert.FromBase64String(signatureBase64.Trim());
            }
            catch (FormatException)
            {
                return false;
            }

            // An Ed25519 signature is exactly 64 bytes, so any other length cannot verify and is
            // turned away before the key is read.
            if (sig.Length != 64)
                return false;

            object key;
            try
            {
                // A PEM that cannot be read is a failed check, not a thrown error, so a damaged
                // key never lets the caller fall through to using the manifest.
                key = new PemReader(new StringReader(publicKeyPem)).ReadObject();
            }
            catch (Exception)
            {
                return false;
            }

            // Any other key type, or a null from an empty PEM, fails here, so only an Ed25519 key
            // can vouch for a manifest.
            if (key is not Ed25519PublicKeyParameters pub)
                return false;

            // The signature covers the UTF-8 bytes of the text exactly as fetched; re-serialising
            // or reformatting the JSON first would break verification.
            var data = System.Text.Encoding.UTF8.GetBytes(manifestJson);
            var verifier = new Ed25519Signer();
            verifier.Init(false, pub);
            verifier.BlockUpdate(data, 0, data.Length);
            return verifier.VerifySignature(sig);
        }

        /// The one place a manifest becomes a value. Missing or mistyped
        /// fields read as empty or zero, and a manifest that then fails a
        /// check is rejected with the reason rather than used.
        public static UpdateManifest? Parse(string json, string expectedChannel, out string? why)
        {
            why = null;
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json);
            }
            catch (JsonException e)
            {
                why = "the manifest is not JSON: " + e.Message;
                return null;
            }

            using (doc)
            {
                var root = doc.RootElement;
                // These readers never throw: a missing field or one of the wrong kind reads as ""
                // or 0, and the checks below reject what that leaves unusable.
                string Str(string name) => root.TryGetProperty(name, out var p) && p.ValueKind == JsonValueKind.String
                    ? p.GetString() ?? ""
                    : "";
                // A number may arrive either as a JSON number or as a numeric string; a negative,
                // fractional or overflowing value reads as 0.
                uint U32(string name) => root.TryGetProperty(name, out var p)
                                         && ((p.ValueKind == JsonValueKind.Number && p.TryGetUInt32(out var u))
                                             || (p.ValueKind == JsonValueKind.String && uint.TryParse(p.GetString(), out u)))
                    ? u
                    : 0;
                ulong U64(string name) => root.TryGetProperty(name, out var p)
                                          && ((p.ValueKind == JsonValueKind.Number && p.TryGetUInt64(out var u))
                                              || (p.ValueKind == JsonValueKind.String && ulong.TryParse(p.GetString(), out u)))
                    ? u
                    : 0;

                // A root that is an array or scalar cannot be read by the helpers above, so it is
                // rejected before any field is taken.
                if (root.ValueKind != JsonValueKind.Object)
                {
                    why = "the manifest is not an object";
                    return null;
                }

                var m = new UpdateManifest(
                    Str("channel"),
                    U32("buildNumber"),
                    Str("release"),
                    Str("zipName"),
                    U64("zipSizeBytes"),
                    Str("zipSha256"),
                    U32("minSupportedBuild"),
                    Str("installerName"),
                    Str("installerSha256"),
                    Str("yakName"),
                    Str("yakSha256"));
                // The channel is compared ordinally and case-sensitively, so a manifest signed for
                // one channel cannot be replayed to another.
                if (m.Channel != expectedChannel)
                {
                    why = $"the manifest is for channel \"{m.Channel}\", not \"{expectedChannel}\"";
                    return null;
                }

                // Build 0 is what a missing or unreadable buildNumber reads as, so it can never
                // pass for a real build.
                if (m.BuildNumber == 0)
                {
                    why = "the manifest carries build 0";
                    return null;
                }

                // A floor above the build itself would demand a version the manifest does not
                // offer.
                if (m.MinSupportedBuild > m.BuildNumber)
                {
                    why = "the manifest's forced floor is above its own build";
                    return null;
                }

                // The zip is required, unlike the installer and plugin package, so an empty name
                // or hash fails here.
                if (!IsBareFileName(m.ZipName) || !IsLowerHex64(m.ZipSha256))
                {
                    why = "the manifest's payload entry is malformed";
                    return null;
                }

                // An asset is offered whole or not at all; a name without its hash,
                // or a name that is not a bare file name, is a feed we do not trust
                // with so much as the filename.
                if (!PairOk(m.InstallerName, m.InstallerSha256))
                {
                    why = "the manifest's installer entry is malformed";
                    return null;
                }

                if (!PairOk(m.YakName, m.YakSha256))
                {
                    why = "the manifest's plugin package entry is malformed";
                    return null;
                }

                return m;
            }
        }

        /// <summary>
        /// Both empty means the asset is not offered; exactly one empty, or a bad name or hash,
        /// rejects the whole manifest.
        /// </summary>
        static bool PairOk(string name, string sha)
            => (name.Length == 0 && sha.Length == 0) || (IsBareFileName(name) && IsLowerHex64(sha));

        /// The asset names come out of a manifest we only just checked the
        /// signature of, but they still never become a path with a separator
        /// in it: a bare file name, every time, checked before any file is made.
        internal static bool IsBareFileName(string name)
            => name.Length > 0
               && !name.Contains('/')
               && !name.Contains('\\')
               && !name.Contains("..")
               && !name.Contains(':');

        /// <summary>
        /// Only lowercase is accepted because Download compares against a lowercased hex digest
        /// with plain string equality.
        /// </summary>
        internal static bool IsLowerHex64(string s)
        {
            if (s.Length != 64)
                return false;
            foreach (var c in s)
                if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f')))
                    return false;
            return true;
        }

        /// Fetch the signed manifest: its bytes and the signature over them,
        /// checked before a single field of the manifest is believed.
        public static UpdateManifest? Fetch(
            HttpClient http, string baseUrl, string manifestName, string publicKeyPem, string channel,
            out string? why)
        {
            string json;
            string sigText;
            try
            {
                // The manifest and its signature are two separate requests; any network or HTTP
                // failure in either reports the base URL and returns null.
                json = http.GetStringAsync(baseUrl + manifestName).GetAwaiter().GetResult();
                sigText = http.GetStringAsync(baseUrl + manifestName + ".sig").GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                why = "could not look up the latest build at " + baseUrl + ": " + e.Message;
                return null;
            }

            // Parse is reached only after the signature verifies, so no field of an unsigned
            // manifest is ever read.
            if (!Verify(json, sigText, publicKeyPem))
            {
                why = "the update manifest's signature does not verify; the feed at " + baseUrl + " is not trusted";
                return null;
            }

            return Parse(json, channel, out why);
        }

        /// How long the connection may sit silent between bytes before a
        /// download is abandoned.
        public static TimeSpan ReadStall { get; internal set; } = TimeSpan.FromMinutes(1);

        /// Download one named release asset into [directory] and require the
        /// hash the signed manifest pinned, before anything is allowed to run
        /// it. The name is a bare file name only: none of the manifest is
        /// turned into a path with a directory in it.
        public static string? Download(HttpClient http, string baseUrl, string name, string sha256, string directory, Action<double>? progress, out string? why)
        {
            why = null;
            // Path.Combine with a bare file name keeps the file inside the directory; callers are
            // expected to pass names Parse already accepted.
            Directory.CreateDirectory(directory);
            var file = Path.Combine(directory, name);
            try
            {
                using var r = http.GetAsync(baseUrl + name, HttpCompletionOption.ResponseHeadersRead)
                                  .GetAwaiter().GetResult();
                r.EnsureSuccessStatusCode();
                // Without a Content-Length, total stays 0 and no progress is reported, since a
                // fraction cannot be formed.
                long total = r.Content.Headers.ContentLength ?? 0;
                using var src = r.Content.ReadAsStream();
                using var dst = File.Create(file);
                var buf = new byte[65536];
                long done = 0;

                // A connection that stops sending without closing (a TCP blackhole,
                // or a feed that has hung) is not an exception, so a plain ReadAsync
                // would wait for it forever. Each read is bounded by ReadStall:
                // progress resets the clock, and a healthy transfer over a healthy
                // connection never goes that long with nothing.
                using var stall = new CancellationTokenSource();
                while (true)
                {
                    // Re-arming the timer before every read means only a silent gap longer than
                    // ReadStall times out, not a long but steady download.
                    stall.CancelAfter(ReadStall);
                    int n;
                    try
                    {
                        n = src.ReadAsync(buf.AsMemory(), stall.Token).AsTask().GetAwaiter().GetResult();
                    }
                    catch (OperationCanceledException)
                    {
                        // The cancellation becomes a TimeoutException so the outer catch reports
                        // it as a stalled download and deletes the partial file.
                        throw new TimeoutException("no data for " + ReadStall.TotalSeconds.ToString("0") + " s");
                    }
                    if (n == 0)
                        break;
                    dst.Write(buf, 0, n);
                    done += n;
                    if (total > 0)
                        progress?.Invoke((double) done / total);
                }
            }
            catch (Exception e)
            {
                why = "could not download " + name + ": " + e.Message;
                try
                {
                    // A partial file is removed so it can never be mistaken for a complete
                    // download; a failed delete is ignored because the error is already recorded.
                    File.Delete(file);
                }
                catch
                {
                }

                return null;
            }

            string got;
            using (var f = File.OpenRead(file))
                got = Convert.ToHexString(SHA256.HashData(f)).ToLowerInvariant();

            // The hash is taken of the file as written to disk, and a mismatch deletes it, so the
            // caller only ever receives a path to bytes the manifest pinned.
            if (got != sha256)
            {
                why = name + " does not match the hash the signed manifest pins; not used";
                try
                {
                    File.Delete(file);
                }
                catch
                {
                }

                return null;
            }

            return file;
        }

        /// The installer runs without restarting the machine and writes its
        /// log to [logPath].
        public static string InstallerArguments(string logPath)
            => "/NORESTART /LOG=\"" + logPath + "\"";

        public static string InstallerLogPath(DateTime now)
            => Path.Combine(Path.GetTempPath(), "Superstructure",
                "install-" + now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture) + ".log");

        public static string? RunInstaller(string path, string logPath)
        {
            // The log is written by the process we are about to start, so the
            // directory it will open into has to exist before that.
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(logPath)!);
                // UseShellExecute lets Windows show its elevation prompt for the installer; the
                // call blocks until the installer exits.
                using (var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path, InstallerArguments(logPath))
                {
                    UseShellExecute = true
                }) ?? throw new InvalidOperationException("the installer did not start"))
                {
                    p.WaitForExit();
                    return InstallerOutcome(p.ExitCode, logPath);
                }
            }
            catch (Exception e)
            {
                return "the installer could not run: " + e.Message;
            }
        }

        /// An installer's exit code says whether it worked: 0 is success, 2 and
        /// 5 are a cancelled install, anything else is a failure, reported with
        /// the log that says why.
        public static string? InstallerOutcome(int exitCode, string logPath)
            => exitCode switch
            {
                0 => null,
                2 or 5 => "the installer was cancelled",
                _ => $"the installer ended with code {exitCode}; its log is {logPath}",
            };

        /// A release .zip carries the .app bundle, and updating is unpacking it
        /// and putting it where the install lives. The archive is unpacked into
        /// a directory of its own first, and that directory becomes the app
        /// only once it holds a launchable build, so a truncated download never
        /// leaves the install without its app.
        public static string? UnpackAppBundle(string zipPath, string installRoot, Func<string, string, string?> unzip)
        {
            // A fresh GUID-named staging directory means two unpacks, or leftovers from a crashed
            // one, never share files.
            var staging = Path.Combine(installRoot, ".unpacking-" + Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(staging);
                var why = unzip(zipPath, staging);
                if (why != null)
                    return why;
                var built = Path.Combine(staging, "Superstructure.app");
                // The bundle's main executable.
                var bundleMain = Path.Combine(built, "Contents", "MacOS", "Superstructure");
                if (!File.Exists(bundleMain))
                    return "the downloaded app has no Superstructure.app/Contents/MacOS/Superstructure";
                // The execute bit is set on the main executable in case the unzip step dropped it;
                // without it the bundle will not launch.
                if (!OperatingSystem.IsWindows())
                    File.SetUnixFileMode(bundleMain,
                        File.GetUnixFileMode(bundleMain)
                        | UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);
                var app = Path.Combine(installRoot, "Superstructure.app");
                // The old app is removed only after the new bundle has been found complete, and
                // Directory.Move needs the target to be absent.
                if (Directory.Exists(app))
                    Directory.Delete(app, true);
                Directory.Move(built, app);
                return null;
            }
            catch (Exception e)
            {
                return "could not unpack the app: " + e.Message;
            }
            finally
            {
                // The staging directory is removed on every path; after a successful move it holds
                // only what remained outside the bundle.
                try { Directory.Delete(staging, true); } catch { }
            }
        }

        /// Unpacks a zip with macOS's ditto, which keeps the bundle's file
        /// modes, such as the executable bit, as they were zipped.
        public static string? Ditto(string zipPath, string destination)
        {
            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo("/usr/bin/ditto")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true
                };
                // Arguments go through ArgumentList so paths with spaces or quotes reach ditto as
                // single arguments without shell quoting.
                foreach (var a in new[] { "-x", "-k", zipPath, destination })
                    psi.ArgumentList.Add(a);
                using var p = System.Diagnostics.Process.Start(psi) ?? throw new InvalidOperationException("ditto did not start");
                // Standard error is read to the end before waiting, so a full pipe cannot block
                // ditto while this waits for it to exit.
                var err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode == 0 ? null : $"ditto ended with code {p.ExitCode}: {err.Trim()}";
            }
            catch (Exception e)
            {
                return "could not run ditto: " + e.Message;
            }
        }
    }
}
