/*
 * Names each state a first install can be in, including downloading and installing.
 */
namespace Superstructure.Contracts;

public enum FirstInstallStage
{
    Installed,
    NotInstalled,
    Declined,
    Unavailable,
    Downloading,
    Installing,
    Finished,
    Failed,
}
