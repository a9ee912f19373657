/*
 * Stand-in browser side of the drop-down and split buttons (Parts/RibbonSplitButtons.cs) and of the
 * menu's sub-menus (Parts/RibbonMenu.cs): while a popup is open, a press outside the element's
 * parent (a button's wrapper: button and popup) asks the component to close it.
 */
window.sfBlazor = window.sfBlazor || {};
window.sfBlazor.DropDownButton = (function () {
    var handlers = {};
    var bound = 0;
    // The popups one press closes; they are closed after the press, the last bound (a sub-menu
    // inside a drop-down's popup) first, each once the one before is done.
    var pending = [];

    function closePending() {
        var calls = pending.sort(function (a, b) { return b.order - a.order; });
        pending = [];
        calls.reduce(function (done, call) {
            return done.catch(function () { }).then(function () { return call.dotNetRef.invokeMethodAsync('ClosePopupOnOutsideClick'); });
        }, Promise.resolve());
    }

    function unbind(popupId) {
        if (handlers[popupId]) {
            document.removeEventListener('mousedown', handlers[popupId], true);
            delete handlers[popupId];
        }
    }

    return {
        bindOutsideClick: function (popupId, dotNetRef) {
            unbind(popupId);
            var order = ++bound;
            handlers[popupId] = function (e) {
                var popup = document.getElementById(popupId);
                if (!popup) {
                    // The popup is gone (closed, or its button removed before it could unbind).
                    unbind(popupId);
                    return;
                }
                var wrapper = popup.parentElement;
                if (wrapper && wrapper.contains(e.target)) {
                    return;
                }
                unbind(popupId);
                if (!pending.length) {
                    setTimeout(closePending, 0);
                }
                pending.push({ order: order, dotNetRef: dotNetRef });
            };
            document.addEventListener('mousedown', handlers[popupId], true);
        },

        unbindOutsideClick: function (popupId) {
            unbind(popupId);
        }
    };
})();
