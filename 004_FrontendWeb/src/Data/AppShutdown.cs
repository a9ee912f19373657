/*
 * Counts open browser tabs by Blazor circuit ID and stops the application's processes once none
 * remain for a whole countdown. AppShutdownCircuitHandler forwards each circuit's connection up
 * and down events to AppShutdown, which guards the ID set and the single pending countdown with
 * one lock. A disconnect that empties the set starts the countdown, a connect cancels it, and
 * KillAll runs only if the set is still empty afterwards.
 */
using Microsoft.AspNetCore.Components.Server.Circuits;
using NLog;
using System.Diagnostics;
using System.IO;

namespace Frontend.Web.Data;

// Shuts the application down when the last browser tab closes, unless remote access is allowed.
// A short grace period lets a tab that connects again cancel the shutdown.
internal sealed class AppShutdown {
    /// <summary>
    /// A reload or reconnect within these ten seconds cancels the shutdown.
    /// </summary>
    private static readonly TimeSpan LastTabClosedGracePeriod = TimeSpan.FromSeconds(10);

    private const string KILL_SCRIPT = @"C:\Users\encoderuser\Desktop\Kill Encoder Studio.cmd";

    private readonly Logger logger = LogManager.GetCurrentClassLogger();
    private readonly object gate = new();
    /// <summary>
    /// A reconnect adds an ID that is already present, which the set ignores, so each tab counts
    /// once.
    /// </summary>
    private readonly HashSet<string> connectedCircuits = [];
    private readonly bool isRemoteHost;

    private CancellationTokenSource? pendingShutdown;

    public AppShutdown(ConfigService configService) {
        // Read once at startup: changing the setting means restarting the application.
        this.isRemoteHost = configService.Load().AllowRemoteAccess != 0;
    }

    public bool IsRemoteHost => this.isRemoteHost;

    public void OnTabConnected(string circuitId) {
        lock (this.gate) {
            this.connectedCircuits.Add(circuitId);
            if (this.pendingShutdown is not null) {
                this.logger.Info("A tab connected again; KillAll cancelled.");
                this.pendingShutdown.Cancel();
                this.pendingShutdown = null;
            }
        }
    }

    public void OnTabDisconnected(string circuitId) {
        CancellationToken token;

        lock (this.gate) {
            this.connectedCircuits.Remove(circuitId);
            // Several tabs closing together start only one countdown, since a pending one makes
            // later disconnects return here.
            if (this.connectedCircuits.Count > 0 || this.pendingShutdown is not null) {
                return;
            }
            if (this.isRemoteHost) {
                this.logger.Info("Last tab closed; AllowRemoteAccess is on, so the application keeps running.");
                return;
            }

            // The token is captured under the lock while the wait runs outside it, which lets a
            // connect cancel mid-delay.
            this.pendingShutdown = new();
            token = this.pendingShutdown.Token;
        }

        this.logger.Info($"Last tab closed; KillAll in {LastTabClosedGracePeriod.TotalSeconds} s unless a tab connects.");
        _ = KillAllAfterGracePeriodAsync(token);
    }

    private async Task KillAllAfterGracePeriodAsync(CancellationToken token) {
        try {
            await Task.Delay(LastTabClosedGracePeriod, token);
        }
        catch (TaskCanceledException) {
            return;
        }

        lock (this.gate) {
            // Checked again under the lock, since a connect can land just as the delay finishes.
            if (token.IsCancellationRequested || this.connectedCircuits.Count > 0) {
                return;
            }
        }

        this.logger.Info("No tab connected; running KillAll.");
        KillAll();
    }

    public void KillAll() {
        try {
            // Runs the kill script if that file exists; otherwise PowerShell force-stops
            // BackendWeb and FrontendWeb, ignoring any that are not running.
            Process.Start(File.Exists(KILL_SCRIPT)
                ? new ProcessStartInfo {
                    FileName = "cmd.exe",
                    Arguments = "/c \"\"" + KILL_SCRIPT + "\"\"",
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
                : new ProcessStartInfo {
                    FileName = "powershell",
                    Arguments = "-NoProfile -Command \"Get-Process BackendWeb,FrontendWeb -ErrorAction SilentlyContinue | Stop-Process -Force\"",
                    UseShellExecute = false,
                    CreateNoWindow = true
                });
        }
        catch (Exception ex) {
            // A failure is only logged, not rethrown.
            this.logger.Warn("KillAll failed: " + ex.Message);
        }
    }
}

internal sealed class AppShutdownCircuitHandler : CircuitHandler {
    private readonly AppShutdown appShutdown;

    public AppShutdownCircuitHandler(AppShutdown appShutdown) {
        this.appShutdown = appShutdown;
    }

    // Fires when the tab's Blazor circuit starts a new SignalR connection and on every mid-session reconnect.
    public override Task OnConnectionUpAsync(Circuit circuit, CancellationToken cancellationToken) {
        this.appShutdown.OnTabConnected(circuit.Id);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Fires on every connection loss, including a temporary one that the grace period absorbs.
    /// </summary>
    public override Task OnConnectionDownAsync(Circuit circuit, CancellationToken cancellationToken) {
        this.appShutdown.OnTabDisconnected(circuit.Id);
        return Task.CompletedTask;
    }
}
