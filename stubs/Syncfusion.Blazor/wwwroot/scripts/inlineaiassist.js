/*
 * Stand-in browser side of the inline AI assistant (003 SfInlineAIAssist), replacing the vendor's
 * script: the sfBlazor.InlineAIAssist functions the component calls through JS interop. The
 * assistant is a popup (its root element starts hidden) shown at a point or under the element it
 * relates to, and closed by Escape or a click outside it; opening and closing are reported to
 * OnPopupOpenAsync / OnPopupCloseAsync. Its editor is a contenteditable div whose text is
 * reported to UpdateFooterState; Enter is kept from adding a line (the component sends on Enter).
 * The base layout is 003's styles/aiassistview.css, linked on the first initialize.
 */
window.sfBlazor = window.sfBlazor || {};
window.sfBlazor.InlineAIAssist = (function () {
    var instances = {};

    function editorText(inst) {
        return inst.textArea ? inst.textArea.innerText.replace(/\n$/, '') : '';
    }

    function size(value) {
        return value === undefined || value === null || value === '' ? 'auto' : (/^\d+(\.\d+)?$/.test(String(value)) ? value + 'px' : String(value));
    }

    function applyPopupArgs(inst) {
        var el = inst.element;
        var args = inst.popupArgs || {};
        if (!el) { return; }
        el.style.position = 'fixed';
        el.style.width = size(args.popupWidth);
        el.style.height = size(args.popupHeight);
        el.style.zIndex = args.zIndex || 1000;
        el.dir = args.enableRtl ? 'rtl' : '';
    }

    function caretToEnd(el) {
        var selection = window.getSelection && window.getSelection();
        if (!selection || !el || document.activeElement !== el) { return; }
        var range = document.createRange();
        range.selectNodeContents(el);
        range.collapse(false);
        selection.removeAllRanges();
        selection.addRange(range);
    }

    function isOpen(inst) {
        return inst.element && inst.element.style.display !== 'none';
    }

    function linkStyles() {
        // The component's base layout ships with 003 as a static asset; it is linked once.
        var href = '_content/Syncfusion.Blazor.InteractiveChat/styles/aiassistview.css';
        if (document.querySelector('link[href$="' + href + '"]')) { return; }
        var link = document.createElement('link');
        link.rel = 'stylesheet';
        link.href = href;
        document.head.appendChild(link);
    }

    return {
        initialize: function (args) {
            linkStyles();
            var inst = {
                dataId: args.dataId,
                element: args.element,
                textArea: document.getElementById(args.textAreaID),
                dotNetRef: args.dotNetRef,
                popupArgs: args.popupArgs || {}
            };
            instances[args.dataId] = inst;
            applyPopupArgs(inst);
            if (inst.textArea) {
                if (args.value) { inst.textArea.innerText = args.value; }
                inst.onInput = function () {
                    var el = inst.textArea;
                    inst.dotNetRef.invokeMethodAsync('UpdateFooterState', editorText(inst), el.scrollHeight > 40, el.scrollHeight > el.clientHeight + 1, true);
                };
                inst.onKeyDown = function (e) {
                    if (e.key === 'Enter' && !e.shiftKey) {
                        e.preventDefault();
                    }
                };
                inst.textArea.addEventListener('input', inst.onInput);
                inst.textArea.addEventListener('keydown', inst.onKeyDown);
            }
            inst.onEscape = function (e) {
                // Escape closes the open popup wherever the focus is within it (editor, toolbar,
                // lists), or on the page body after a click in it (response text, edge).
                var active = document.activeElement;
                if (e.key === 'Escape' && isOpen(inst) && (inst.element.contains(active) || (inst.clickedIn && (!active || active === document.body)))) { window.sfBlazor.InlineAIAssist.hidePopup(inst.dataId); }
            };
            document.addEventListener('keydown', inst.onEscape);
            inst.onOutside = function (e) {
                inst.clickedIn = !!inst.element && inst.element.contains(e.target);
                // A click outside the popup (and outside any of its mention popups) closes it.
                if (!isOpen(inst) || inst.element.contains(e.target) || (e.target.closest && e.target.closest('.e-popup, .e-mention'))) { return; }
                var relate = inst.relateTo ? document.querySelector(inst.relateTo) : null;
                if (relate && relate.contains(e.target)) { return; }
                window.sfBlazor.InlineAIAssist.hidePopup(inst.dataId);
            };
            document.addEventListener('mousedown', inst.onOutside);
        },

        updatePopupProperties: function (dataId, popupArgs) {
            var inst = instances[dataId];
            if (!inst) { return; }
            inst.popupArgs = popupArgs || {};
            applyPopupArgs(inst);
        },

        bindMentionKeyHandler: function (dataId) {
            // The command and response lists are the mention components' own popups, which take
            // their keys themselves; the editor keeps the focus.
            var inst = instances[dataId];
            if (inst && inst.textArea && !inst.textArea.hasAttribute('aria-haspopup')) {
                inst.textArea.setAttribute('aria-haspopup', 'listbox');
            }
        },

        showPopup: function (dataId, relateTo, x, y) {
            var inst = instances[dataId];
            if (!inst || !inst.element) { return; }
            inst.relateTo = relateTo || inst.popupArgs.relateToEl || inst.popupArgs.relateTo || inst.popupArgs.target;
            var relate = inst.relateTo ? document.querySelector(inst.relateTo) : null;
            var left = x || 0;
            var top = y || 0;
            if (relate && !x && !y) {
                var box = relate.getBoundingClientRect();
                left = box.left;
                top = box.bottom + 4;
            }
            inst.element.style.left = left + 'px';
            inst.element.style.top = top + 'px';
            inst.element.style.display = '';
            if (inst.textArea) { inst.textArea.focus(); }
            inst.dotNetRef.invokeMethodAsync('OnPopupOpenAsync');
        },

        hidePopup: function (dataId) {
            var inst = instances[dataId];
            if (!inst || !inst.element || !isOpen(inst)) { return; }
            inst.element.style.display = 'none';
            inst.dotNetRef.invokeMethodAsync('OnPopupCloseAsync');
        },

        positionMentionPopup: function (dataId, popupId) {
            // The command or response list is placed under the editor.
            var inst = instances[dataId];
            var popup = document.getElementById(popupId);
            if (!inst || !inst.textArea || !popup) { return; }
            var box = inst.textArea.getBoundingClientRect();
            popup.style.position = 'fixed';
            popup.style.left = box.left + 'px';
            popup.style.top = box.bottom + 4 + 'px';
            popup.style.zIndex = (inst.popupArgs.zIndex || 1000) + 1;
        },

        setTextAreaFocus: function (dataId) {
            var inst = instances[dataId];
            if (inst && inst.textArea) {
                inst.textArea.focus();
                caretToEnd(inst.textArea);
            }
        },

        emptyFooterValue: function (dataId) {
            var inst = instances[dataId];
            if (inst && inst.textArea) { inst.textArea.innerText = ''; }
        },

        updateFooterValue: function (args) {
            var inst = instances[args.dataId];
            if (!inst || !inst.textArea) { return; }
            inst.textArea.innerText = args.value || '';
            caretToEnd(inst.textArea);
        },

        updateTextArea: function (args) {
            var inst = instances[args.dataId];
            var el = inst && inst.textArea;
            return !!el && el.scrollHeight > el.clientHeight + 1;
        },

        toggleCustomSendIcon: function (dataId) {
            // A custom editor's send icon is shown disabled while the editor is empty.
            var inst = instances[dataId];
            if (!inst || !inst.element) { return; }
            var empty = editorText(inst).trim().length === 0;
            inst.element.querySelectorAll('.e-inline-send').forEach(function (icon) {
                icon.classList.toggle('disabled', empty);
            });
        },

        destroy: function (dataId) {
            var inst = instances[dataId];
            if (!inst) { return; }
            if (inst.textArea) {
                inst.textArea.removeEventListener('input', inst.onInput);
                inst.textArea.removeEventListener('keydown', inst.onKeyDown);
            }
            document.removeEventListener('keydown', inst.onEscape);
            document.removeEventListener('mousedown', inst.onOutside);
            delete instances[dataId];
        }
    };
})();
