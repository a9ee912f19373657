using ComponentExamples.Components;
using Syncfusion.Blazor;

var builder = WebApplication.CreateBuilder(args);
// The stand-in scripts come from the component libraries' static assets, in any environment.
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddSyncfusionBlazor();
// The spreadsheet injects an HttpClient (opening and saving files).
builder.Services.AddScoped(sp => new HttpClient());

var app = builder.Build();
app.UseStaticFiles();
app.UseAntiforgery();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
