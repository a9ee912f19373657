/*
 * Code-behind for the connection page component, which receives ConnectionInfo, ToastNotification,
 * NCPClient, UIApparence and NavigationManager from dependency injection and implements disposal
 * with empty bodies.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.Net.Http.Headers;
using Syncfusion.Blazor.Popups;
using System;

namespace Frontend.Web.Components.Pages.Connection
{
    public partial class Connection : ComponentBase, IDisposable
    {
        #region Private Properties

        [Inject] private ConnectionInfo ConnectionInfo { get; set; }
        [Inject] private ToastNotification ToastNotification { get; set; }
        [Inject] private NCPClient NCPClient { get; set; }
        [Inject] private UIApparence UIApparence { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }

        #endregion

        public void Dispose()
        {
        }

        /// <summary>
        /// Disposal through IDisposable runs this explicit implementation, not the public Dispose
        /// above.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
    }
}
