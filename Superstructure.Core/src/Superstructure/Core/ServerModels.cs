using System.Text.Json;
using Grpc.Core;
using Belnoto.Loopback.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

// Report the belnoto server behind this file's /model, for /model's no-argument listing.

public static class ServerModels
{
    // The server behind this file, its models flattened. A failure rides in the returned value.
    public static ServerModelList List(AppHandle app, string endpoint, TimeSpan timeout)
    {
        // Null or padded endpoints become a trimmed string, so every failure path can still report
        // what was asked.
        var asked = endpoint?.Trim() ?? "";

        // No app running means nothing to query from.
        var port = app.LivePortFile();
        if (port is not { } p)
        {
            return ServerModelList.Failed(asked,
                "this file's Superstructure app is not running; Model starts it");
        }

        // Every exception is turned into a failed list, so callers never need their own try.
        try
        {
            // Missing "port" or "token" properties throw here and land in the general catch as a
            // failed list.
            var port0 = p.GetProperty("port").GetInt32();
            var token = p.GetProperty("token").GetString() ?? "";
            using var channel = Grpc.Net.Client.GrpcChannel.ForAddress($"http://127.0.0.1:{port0}");
            var stub = new LoopbackService.LoopbackServiceClient(channel);
            // The running app checks this token; without it the loopback call is rejected.
            var headers = new Metadata { { "x-belnoto-loopback-token", token } };
            // The deadline is absolute UTC, so a timeout of 90 seconds gives up 90 s after this
            // call starts.
            var response = stub.ListServerModels(new ListServerModelsRequest { Endpoint = asked },
                headers, deadline: DateTime.UtcNow + timeout);
            return Decode(response);
        }
        catch (RpcException ex) when (ex.StatusCode == StatusCode.Unimplemented)
        {
            // The app is running but predates the RPC.
            return ServerModelList.Failed(asked,
                "this Superstructure build cannot list the server's models; update the app");
        }
        catch (RpcException ex) when (ex.StatusCode == StatusCode.DeadlineExceeded)
        {
            return ServerModelList.Failed(asked, $"the app did not answer within {timeout.TotalSeconds:0} s");
        }
        catch (RpcException ex)
        {
            return ServerModelList.Failed(asked, $"{ex.StatusCode}: {ex.Status.Detail}");
        }
        catch (Exception ex)
        {
            return ServerModelList.Failed(asked, ex.Message);
        }
    }

    // Internal so the shape is testable without a running app.
    internal static ServerModelList Decode(ListServerModelsResponse r)
    {
        // A server-side error wins even if models were also sent.
        if (r.Error.Length > 0) return ServerModelList.Failed(r.Endpoint, r.Error);

        var models = r.Models.Select(m => new ServerModelInfo(
            m.Name, m.IsDefault, m.Available, m.ActiveSessions,
            m.Branches.Select(b => new ServerBranchInfo(b.Name, b.ActiveSessions, b.Latched, b.Merged)).ToList(),
            m.BranchesError.Length > 0 ? m.BranchesError : null)).ToList();
        return new ServerModelList(r.Endpoint, models, null);
    }
}
