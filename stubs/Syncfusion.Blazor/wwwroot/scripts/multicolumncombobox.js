/*
 * Stand-in for the browser side of the vendor's multi-column combo box (part 002). Plain script,
 * only the functions that SfMultiColumnComboBox calls: initialize, renderPopup, focusIn, focusOut,
 * closePopup, destroy. It turns keys on a writable input into KeyActionHandler actions, places the
 * popup under the input, asks for more rows when the popup is scrolled to its end
 * (PopupScrollEndAsync), and hides it on a click outside (Hide) or on closePopup
 * (ClosePopupActionAsync).
 */
(function () {
    'use strict';
    window.sfBlazor = window.sfBlazor || {};
    var instances = {};

    function keyAction(instance, e) {
        var open = instance.isOpen;
        if (instance.input && instance.input.readOnly) {
            return null;
        }
        switch (e.key) {
            case 'ArrowDown': return e.altKey ? 'open' : (open ? 'down' : 'open');
            case 'ArrowUp': return e.altKey ? 'hide' : (open ? 'up' : null);
            case 'Home': return open ? 'home' : null;
            case 'End': return open ? 'end' : null;
            case 'Enter': return open ? 'enter' : null;
            case 'Escape': return open ? 'escape' : null;
            case 'Tab': return open ? 'tab' : null;
            default: return null;
        }
    }

    function place(instance) {
        var popup = instance.popup;
        if (!popup || !instance.container) {
            return;
        }
        var props = instance.props || {};
        var rect = instance.container.getBoundingClientRect();
        var width = props.popupWidth;
        popup.style.position = 'fixed';
        popup.style.left = rect.left + 'px';
        popup.style.top = rect.bottom + 'px';
        popup.style.width = (!width || width === '100%' || width === 'auto') ? rect.width + 'px' : width;
        popup.style.maxHeight = props.popupHeight || '300px';
        popup.style.overflow = 'auto';
        popup.style.zIndex = props.zIndex || 1000;
        popup.style.display = 'block';
        popup.style.visibility = 'visible';
    }

    window.sfBlazor.MultiColumnComboBox = {
        initialize: function (dataId, container, input, dotnetRef, props) {
            var instance = { container: container, input: input, dotnetRef: dotnetRef, props: props, isOpen: false, popup: null };
            instance.onKeyDown = function (e) {
                var action = keyAction(instance, e);
                if (!action) {
                    return;
                }
                if (action !== 'tab') {
                    e.preventDefault();
                }
                dotnetRef.invokeMethodAsync('KeyActionHandler', { action: action });
            };
            instance.onDocumentDown = function (e) {
                if (!instance.isOpen) {
                    return;
                }
                var target = e.target;
                if ((container && container.contains(target)) || (instance.popup && instance.popup.contains(target))) {
                    return;
                }
                dotnetRef.invokeMethodAsync('Hide', false);
            };
            instance.onScroll = function () {
                if (instance.isOpen) {
                    place(instance);
                }
            };
            if (input) {
                input.addEventListener('keydown', instance.onKeyDown);
            }
            document.addEventListener('mousedown', instance.onDocumentDown);
            window.addEventListener('resize', instance.onScroll);
            window.addEventListener('scroll', instance.onScroll, true);
            instances[dataId] = instance;
        },

        renderPopup: function (dataId, popup, popupHolder, props, appendTo) {
            var instance = instances[dataId];
            if (!instance) {
                return;
            }
            instance.popup = popup;
            instance.props = props || instance.props;
            instance.isOpen = true;
            place(instance);
            // Scrolled to its end, the popup asks for the next rows, once for each height it has.
            instance.endHeight = 0;
            popup.onscroll = function () {
                if (popup.scrollTop + popup.clientHeight >= popup.scrollHeight - 1 && popup.scrollHeight !== instance.endHeight) {
                    instance.endHeight = popup.scrollHeight;
                    instance.dotnetRef.invokeMethodAsync('PopupScrollEndAsync');
                }
            };
        },

        focusIn: function (dataId) {
            var instance = instances[dataId];
            if (instance && instance.input && document.activeElement !== instance.input) {
                instance.input.focus();
            }
        },

        focusOut: function (dataId) {
            var instance = instances[dataId];
            if (instance && instance.input) {
                instance.input.blur();
            }
        },

        closePopup: function (dataId, args, props) {
            var instance = instances[dataId];
            if (!instance) {
                return;
            }
            instance.props = props || instance.props;
            instance.isOpen = false;
            if (instance.popup) {
                instance.popup.style.display = 'none';
            }
            return instance.dotnetRef.invokeMethodAsync('ClosePopupActionAsync');
        },

        destroy: function (dataId) {
            var instance = instances[dataId];
            if (!instance) {
                return;
            }
            if (instance.input) {
                instance.input.removeEventListener('keydown', instance.onKeyDown);
            }
            document.removeEventListener('mousedown', instance.onDocumentDown);
            window.removeEventListener('resize', instance.onScroll);
            window.removeEventListener('scroll', instance.onScroll, true);
            delete instances[dataId];
        }
    };
})();
