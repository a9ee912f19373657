/*
 * Stand-in browser side of the AI assist view (003 SfAIAssistView), replacing the vendor's
 * script: the sfBlazor.AIAssistView functions the component calls through JS interop. The prompt
 * editor is a contenteditable div: its text is reported to UpdateFooterState as it changes, Enter
 * is kept from adding a line (the component sends on Enter), Escape stops a running response.
 * The conversation area scrolls; its position is reported to UpdateScrollButton. The component's
 * inline styles come as data-sf-style attributes, which are applied as they appear. Read aloud
 * uses the browser's speech synthesis; copy uses the clipboard. The base layout is 003's
 * styles/aiassistview.css, linked on the first initialize.
 */
window.sfBlazor = window.sfBlazor || {};
window.sfBlazor.AIAssistView = (function () {
    var instances = {};

    function textOf(html) {
        // Responses are HTML: their text is read through an inert document, so nothing in them runs.
        var doc = new DOMParser().parseFromString(html || '', 'text/html');
        return doc.body ? doc.body.textContent : '';
    }

    function editorText(inst) {
        return inst.textArea ? inst.textArea.innerText.replace(/\n$/, '') : '';
    }

    function scroller(inst) {
        return inst.element ? inst.element.querySelector('.e-view-container') : null;
    }

    function atBottom(el) {
        return !el || el.scrollHeight - el.scrollTop - el.clientHeight < 2;
    }

    function applyStyles(root) {
        if (!root) { return; }
        var nodes = [root].concat(Array.prototype.slice.call(root.querySelectorAll('[data-sf-style]')));
        nodes.forEach(function (node) {
            var style = node.getAttribute && node.getAttribute('data-sf-style');
            if (style !== null && style !== undefined && node.__sfStyle !== style) {
                node.__sfStyle = style;
                style.split(';').forEach(function (rule) {
                    var at = rule.indexOf(':');
                    if (at > 0) {
                        node.style.setProperty(rule.substring(0, at).trim(), rule.substring(at + 1).trim());
                    }
                });
            }
        });
    }

    function report(inst, fromInput) {
        var el = inst.textArea;
        var value = editorText(inst);
        var expanded = !!el && el.scrollHeight > 40;
        var scrollbar = !!el && el.scrollHeight > el.clientHeight + 1;
        inst.dotNetRef.invokeMethodAsync('UpdateFooterState', value, expanded, scrollbar, fromInput);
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
                attachBtnID: args.attachBtnID,
                uploaderID: args.uploaderID,
                enableScrollToBottom: args.enableScrollToBottom,
                handlers: null
            };
            instances[args.dataId] = inst;
            if (inst.textArea && args.value) {
                inst.textArea.innerText = args.value;
            }
            applyStyles(inst.element);
            if (window.MutationObserver && inst.element) {
                inst.observer = new MutationObserver(function () { applyStyles(inst.element); });
                inst.observer.observe(inst.element, { subtree: true, childList: true, attributes: true, attributeFilter: ['data-sf-style'] });
            }
            inst.onClick = function (e) {
                // The attach button opens the uploader's file picker.
                if (inst.attachBtnID && e.target.closest && e.target.closest('#' + inst.attachBtnID)) {
                    var uploader = document.getElementById(inst.uploaderID);
                    var input = uploader && (uploader.matches('input[type=file]') ? uploader : uploader.querySelector('input[type=file]'));
                    if (input) { input.click(); }
                }
            };
            inst.onScroll = function () {
                if (inst.enableScrollToBottom) {
                    inst.dotNetRef.invokeMethodAsync('UpdateScrollButton', atBottom(scroller(inst)));
                }
            };
            if (inst.element) {
                inst.element.addEventListener('click', inst.onClick);
            }
            var area = scroller(inst);
            if (area) { area.addEventListener('scroll', inst.onScroll); }
            window.sfBlazor.AIAssistView.bindTextAreaEvent(args.dataId);
        },

        bindTextAreaEvent: function (dataId) {
            var inst = instances[dataId];
            if (!inst) { return; }
            // After a view switch the editor is a new element.
            inst.textArea = inst.element ? inst.element.querySelector('.e-assist-textarea') : inst.textArea;
            if (!inst.textArea || inst.handlers) { return; }
            inst.handlers = {
                input: function () { report(inst, true); },
                keydown: function (e) {
                    if (e.key === 'Enter' && !e.shiftKey) {
                        e.preventDefault();
                    } else if (e.key === 'Escape') {
                        inst.dotNetRef.invokeMethodAsync('StopResponseGenerating');
                    }
                },
                paste: function (e) {
                    // Pasted text comes in as plain text, without the source's markup.
                    if (!e.clipboardData) { return; }
                    e.preventDefault();
                    document.execCommand('insertText', false, e.clipboardData.getData('text/plain'));
                }
            };
            Object.keys(inst.handlers).forEach(function (name) { inst.textArea.addEventListener(name, inst.handlers[name]); });
        },

        unBindTextAreaEvent: function (dataId) {
            var inst = instances[dataId];
            if (!inst || !inst.handlers || !inst.textArea) { return; }
            Object.keys(inst.handlers).forEach(function (name) { inst.textArea.removeEventListener(name, inst.handlers[name]); });
            inst.handlers = null;
        },

        getEditorTextContent: function (dataId) {
            var inst = instances[dataId];
            return inst ? editorText(inst) : null;
        },

        updateTextArea: function (args) {
            var inst = instances[args.dataId];
            var el = inst && inst.textArea;
            return !!el && el.scrollHeight > el.clientHeight + 1;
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

        toggleCustomSendIcon: function (dataId) {
            // A custom footer's send icon is shown disabled while the editor is empty.
            var inst = instances[dataId];
            if (!inst || !inst.element) { return; }
            var empty = editorText(inst).trim().length === 0;
            inst.element.querySelectorAll('.e-footer .e-assist-send').forEach(function (icon) {
                icon.classList.toggle('disabled', empty);
            });
        },

        renderPromptAtTheTop: function (dataId) {
            // The latest response gets the height left under the latest prompt, so the prompt
            // scrolls to the top of the conversation area.
            var inst = instances[dataId];
            var area = inst && scroller(inst);
            if (!area) { return 0; }
            var prompts = area.querySelectorAll('.e-prompt-container');
            var last = prompts[prompts.length - 1];
            var height = area.clientHeight - (last ? last.offsetHeight : 0) - 24;
            if (last) { area.scrollTop = last.offsetTop - area.offsetTop; }
            return height > 0 ? Math.round(height) : 0;
        },

        checkIsScrollable: function (dataId) {
            var inst = instances[dataId];
            var area = inst && scroller(inst);
            return !!area && area.scrollHeight > area.clientHeight + 1 && !atBottom(area);
        },

        updateScrollPosition: function (dataId) {
            var inst = instances[dataId];
            var area = inst && scroller(inst);
            if (area) { area.scrollTop = area.scrollHeight; }
        },

        propertyChangeHandler: function (props) {
            var inst = instances[props.dataId];
            if (inst && props.enableScrollToBottom !== undefined) {
                inst.enableScrollToBottom = props.enableScrollToBottom;
            }
        },

        bindPreTagCopy: function (dataId) {
            // Each code block in a response gets a copy button.
            var inst = instances[dataId];
            if (!inst || !inst.element) { return; }
            inst.element.querySelectorAll('.e-response pre').forEach(function (pre) {
                if (pre.querySelector('.e-code-copy')) { return; }
                var button = document.createElement('button');
                button.type = 'button';
                button.className = 'e-code-copy e-icons e-assist-copy';
                button.title = 'Copy';
                button.textContent = 'Copy';
                button.addEventListener('click', function () {
                    var code = pre.querySelector('code') || pre;
                    window.sfBlazor.AIAssistView.copyHandler(code.textContent);
                });
                pre.appendChild(button);
            });
        },

        unBindPreTagCopy: function (dataId) {
            var inst = instances[dataId];
            if (!inst || !inst.element) { return; }
            inst.element.querySelectorAll('.e-response pre .e-code-copy').forEach(function (button) { button.remove(); });
        },

        copyHandler: function (text) {
            var plain = /<[a-z][\s\S]*>/i.test(text || '') ? textOf(text) : (text || '');
            if (navigator.clipboard && navigator.clipboard.writeText) {
                navigator.clipboard.writeText(plain).catch(function () { });
            }
        },

        speakText: function (data) {
            // The component's property names arrive camel-cased (the interop's JSON naming).
            if (!window.speechSynthesis) { return; }
            var inst = instances[data.dataId];
            var utterance = new SpeechSynthesisUtterance(textOf(data.inputText));
            utterance.lang = data.language;
            utterance.pitch = data.speechPitch;
            utterance.rate = data.speechRate;
            utterance.volume = data.volume;
            if (data.voice) {
                var voice = window.speechSynthesis.getVoices().filter(function (v) { return v.name === data.voice; })[0];
                if (voice) { utterance.voice = voice; }
            }
            utterance.onend = function () {
                if (inst) { inst.dotNetRef.invokeMethodAsync('OnSpeechEnded'); }
            };
            window.speechSynthesis.speak(utterance);
        },

        stopSpeech: function () {
            if (window.speechSynthesis) { window.speechSynthesis.cancel(); }
        },

        removeFooterAttachment: function (dataId) {
            // The footer's attachment list is re-rendered by the component; the editor keeps focus.
            var inst = instances[dataId];
            if (inst && inst.textArea) { inst.textArea.focus(); }
        },

        destroy: function (dataId) {
            var inst = instances[dataId];
            if (!inst) { return; }
            window.sfBlazor.AIAssistView.unBindTextAreaEvent(dataId);
            if (inst.observer) { inst.observer.disconnect(); }
            if (inst.element) { inst.element.removeEventListener('click', inst.onClick); }
            var area = scroller(inst);
            if (area) { area.removeEventListener('scroll', inst.onScroll); }
            delete instances[dataId];
        }
    };
})();
