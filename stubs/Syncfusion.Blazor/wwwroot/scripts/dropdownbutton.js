/*
 * Stand-in browser side of the drop-down and split buttons (Parts/RibbonSplitButtons.cs): while a
 * popup is open, a press outside the button's wrapper (button and popup) asks the component to
 * close it.
 */
window.sfBlazor = window.sfBlazor || {};
window.sfBlazor.DropDownButton = (function () {
    var handlers = {};

    function unbind(popupId) {
        if (handlers[popupId]) {
            document.removeEventListener('mousedown', handlers[popupId], true);
            delete handlers[popupId];
        }
    }

    return {
        bindOutsideClick: function (popupId, dotNetRef) {
            unbind(popupId);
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
                dotNetRef.invokeMethodAsync('ClosePopupOnOutsideClick');
            };
            document.addEventListener('mousedown', handlers[popupId], true);
        },

        unbindOutsideClick: function (popupId) {
            unbind(popupId);
        }
    };
})();
