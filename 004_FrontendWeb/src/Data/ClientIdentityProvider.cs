/*
 * Gives this browser tab its client id: the id that keys every backend call and every
 * EventNotification payload. The id lives in the tab's sessionStorage (wwwroot/js/clientIds.js),
 * so it stays the same across reloads of the tab; clientIds.clearInstanceId drops it. The id is
 * cached per circuit. Where JavaScript cannot be reached (no circuit yet), a new id is made here.
 */
using Microsoft.JSInterop;

namespace Frontend.Web.Data;

public class ClientIdentity
{
    public string InstanceId { get; set; } = "";
}

public class ClientIdentityProvider
{
    private readonly IJSRuntime js;
    private ClientIdentity? identity;

    public ClientIdentityProvider(IJSRuntime js)
    {
        this.js = js;
    }

    public async Task<ClientIdentity> GetAsync()
    {
        if (identity != null)
            return identity;

        string id;
        try
        {
            id = await js.InvokeAsync<string>("clientIds.getInstanceId");
        }
        catch (Exception)
        {
            id = null;
        }
        if (string.IsNullOrEmpty(id))
            id = Guid.NewGuid().ToString("N");
        identity ??= new ClientIdentity { InstanceId = id };
        return identity;
    }
}
