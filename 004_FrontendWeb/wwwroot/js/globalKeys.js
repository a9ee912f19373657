// Page-wide keyboard hook for StartPage (Ctrl+Alt+V shows the version), the screen size, and
// whether Ctrl was held while the page loaded (StartupProfile then opens the profile choice).
(function () {
    let ctrlAtStartup = false;
    const startupWindowMs = 3000;
    const loadedAt = Date.now();
    const noteCtrl = function (e) {
        if (e.ctrlKey && Date.now() - loadedAt < startupWindowMs) ctrlAtStartup = true;
    };
    window.addEventListener("keydown", noteCtrl, true);

    let dotnetRef = null;
    const onKey = function (e) {
        if (!dotnetRef) return;
        dotnetRef.invokeMethodAsync("OnGlobalKeyDown", {
            key: e.key, code: e.code, ctrl: e.ctrlKey, alt: e.altKey, shift: e.shiftKey
        }).catch(function () { });
    };

    window.globalKeys = {
        register: function (ref) {
            if (!dotnetRef) window.addEventListener("keydown", onKey);
            dotnetRef = ref;
        },
        getScreenResolution: function () {
            return { width: window.screen.width, height: window.screen.height };
        },
        wasCtrlAtStartup: function () {
            return ctrlAtStartup;
        }
    };
})();
