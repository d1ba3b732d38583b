/*
 * Version-info and retrieve calls, each bounded by a caller timeout.
 */
using Belnoto.Loopback.V1;

namespace Superstructure.Core;

internal interface IVersionsGroupTransport
{
    VersionInfoDone VersionInfo(TimeSpan timeout);

    RetrieveDone Retrieve(Retrieve request, TimeSpan timeout);
}
