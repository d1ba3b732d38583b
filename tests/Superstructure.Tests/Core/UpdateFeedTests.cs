/*
 * Checks UpdateFeed.Verify against an Ed25519 signature over a JSON manifest. Signed makes a fresh
 * key pair and signs the manifest's UTF-8 bytes, then returns the public key as PEM with the
 * signature in Base64. Verify has to accept that pair and refuse a changed manifest, text that is
 * not Base64, and a signature of the wrong length.
 */
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Superstructure.Core;

namespace Superstructure.Tests.Core;

public class UpdateFeedTests
{
    private const string Manifest = """{"channel":"windows-snapshot","buildNumber":42,"release":"1.2.0"}""";

    // A key pair made here: the feed's own key is not in the repository.
    private static (string Pem, string Signature) Signed(string text)
    {
        var gen = new Ed25519KeyPairGenerator();
        gen.Init(new Ed25519KeyGenerationParameters(new SecureRandom()));
        var pair = gen.GenerateKeyPair();
        var signer = new Ed25519Signer();
        signer.Init(true, pair.Private);
        var bytes = System.Text.Encoding.UTF8.GetBytes(text);
        signer.BlockUpdate(bytes, 0, bytes.Length);
        var pem = new StringWriter();
        var w = new PemWriter(pem);
        w.WriteObject(pair.Public);
        // Flushes the PEM writer so the StringWriter holds the whole key before ToString is
        // called.
        w.Writer.Flush();
        return (pem.ToString(), Convert.ToBase64String(signer.GenerateSignature()));
    }

    [Fact]
    public void A_manifest_signed_with_the_key_verifies()
    {
        var (pem, sig) = Signed(Manifest);
        // A trailing newline on the signature is still accepted.
        Assert.True(UpdateFeed.Verify(Manifest, sig + "\n", pem));
    }

    [Fact]
    public void A_tampered_manifest_does_not()
    {
        var (pem, sig) = Signed(Manifest);
        // Changing the build number from 42 to 43 alters the signed bytes, so the signature no
        // longer matches.
        Assert.False(UpdateFeed.Verify(Manifest.Replace("42", "43"), sig, pem));
    }

    [Fact]
    public void A_broken_signature_does_not()
    {
        var (pem, _) = Signed(Manifest);
        Assert.False(UpdateFeed.Verify(Manifest, "not base64!", pem));
        // 63 zero bytes decode as Base64 but are one byte short of an Ed25519 signature's 64.
        Assert.False(UpdateFeed.Verify(Manifest, Convert.ToBase64String(new byte[63]), pem));
    }
}
