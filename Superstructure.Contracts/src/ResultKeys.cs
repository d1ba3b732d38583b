/*
 * String keys for envelope results; the max, min and worst keys extend the plain key.
 */
namespace Superstructure.Contracts;


/// <summary>Keys for the envelope results.</summary>
public static class ResultKeys
{
    public const string EnvelopeMax = "envelope:max";
    public const string EnvelopeMin = "envelope:min";
    public const string EnvelopeWorst = "envelope:worst";
    public const string Envelope = "envelope";
}
