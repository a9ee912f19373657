/*
 * Marks a component as rendered interactively on the server, as @rendermode InteractiveServer does
 * for a .razor file.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Frontend.Web;

[AttributeUsage(AttributeTargets.Class)]
public sealed class RenderModeInteractiveServerAttribute : RenderModeAttribute
{
    public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
}
