// Stand-in: Syncfusion.Blazor.SfBaseComponent (replaces the vendor's component base), written from
// the members the parts call. It tracks parameter changes (NotifyPropertyChanges/PropertyChanges),
// calls OnAfterScriptRendered after the first interactive render, forwards InvokeMethod to the
// browser through IJSRuntime (a missing script or function is tolerated) and disposes through
// ComponentDispose. Partial, so other parts' helpers may add members under Parts/.
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor
{
    public abstract partial class SfBaseComponent : ComponentBase, IDisposable
    {
        [Inject]
        protected internal IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected internal SyncfusionService SyncfusionService { get; set; }

        /// <summary>Script modules a component says it needs (informative; scripts load by function name).</summary>
        protected internal SfScriptModules ScriptModules { get; set; }

        /// <summary>Parameters that changed in this parameter pass (name → new value).</summary>
        protected internal Dictionary<string, object> PropertyChanges { get; set; } = new Dictionary<string, object>();

        /// <summary>The values those parameters had before (name → old value).</summary>
        protected internal Dictionary<string, object> PrevChanges { get; set; } = new Dictionary<string, object>();

        /// <summary>A reference through which the browser script calls the component's [JSInvokable] methods.</summary>
        protected internal DotNetObjectReference<object> DotnetObjectReference { get; set; }

        protected internal bool IsRendered { get; set; }

        protected internal bool IsDisposed { get; set; }

        protected override async Task OnInitializedAsync()
        {
            DotnetObjectReference ??= DotNetObjectReference.Create<object>(this);
            await base.OnInitializedAsync().ConfigureAwait(true);
        }

        protected override async Task OnParametersSetAsync()
        {
            // Each parameter pass starts with no recorded changes.
            PropertyChanges.Clear();
            PrevChanges.Clear();
            await base.OnParametersSetAsync().ConfigureAwait(true);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender && !IsDisposed)
            {
                IsRendered = true;
                await OnAfterScriptRendered().ConfigureAwait(true);
            }
            PropertyChanges.Clear();
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
        }

        /// <summary>Called once after the first interactive render; the parts set up their browser side here.</summary>
        internal virtual Task OnAfterScriptRendered() => Task.CompletedTask;

        /// <summary>Called once from Dispose; the parts release their browser side here.</summary>
        internal virtual void ComponentDispose()
        {
        }

        /// <summary>
        /// Records a changed parameter: when <paramref name="publicValue"/> differs from
        /// <paramref name="privateValue"/> the change is put in PropertyChanges and the new value
        /// is returned; otherwise the stored value is returned.
        /// </summary>
        protected internal T NotifyPropertyChanges<T>(string propertyName, T publicValue, T privateValue)
        {
            if (SfBaseUtils.Equals(publicValue, privateValue))
            {
                return privateValue;
            }
            PropertyChanges[propertyName] = publicValue;
            PrevChanges[propertyName] = privateValue;
            return publicValue;
        }

        /// <summary>Calls a browser function; a missing script or function, prerendering or a closed circuit is tolerated.</summary>
        public Task InvokeMethod(string methodName, params object[] methodParams)
        {
            return SfBaseUtils.InvokeMethod(JSRuntime, methodName, methodParams);
        }

        /// <summary>Calls a browser function and returns its result, or default when it cannot run.</summary>
        public Task<T> InvokeMethod<T>(string methodName, bool isObjectReturnType, params object[] methodParams)
        {
            return SfBaseUtils.InvokeMethod<T>(JSRuntime, methodName, methodParams);
        }

        /// <summary>True when the component renders without interactivity (static server rendering or prerendering).</summary>
        protected internal bool IsStaticServerRendering()
        {
            return !RendererInfo.IsInteractive;
        }

        /// <summary>Releases the browser-side instance kept under <paramref name="dataId"/>; the stand-in scripts keep none globally.</summary>
        protected internal Task WindowInstanceDispose(string dataId)
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                IsDisposed = true;
                ComponentDispose();
                DotnetObjectReference?.Dispose();
            }
        }
    }
}
