/*
 * Pull, save and save-as calls; each takes a timeout and returns a done message.
 */
using Belnoto.Loopback.V1;

namespace Superstructure.Core;

internal interface IWorkingCopyTransport
{
    PullDone Pull(TimeSpan timeout);

    SaveVersionDone Save(SaveVersion request, TimeSpan timeout);

    SaveVersionAsDone SaveAs(SaveVersionAs request, TimeSpan timeout);
}
