/*
 * Stand-in browser side of the ribbon (007): the sfBlazor.Ribbon functions the component calls
 * through JS interop. It applies the ribbon's data-sf-style attributes as inline styles (also for
 * elements Blazor adds later), keeps the props the component sends, shows and hides the
 * backstage and gallery popups, closes overflow drop-downs on a click outside them (through the
 * component's UpdateDropdownPopupClosingState) and a gallery popup (through its
 * GalleryPopupDocumentClickHandler), closes the file menu on Escape and shows key tips over their
 * elements on screen: every tab's, the selected tab's others, the backstage items' once the
 * backstage has opened (a typed key tip clicks its element). The layout pass (refreshLayout, and
 * on a window resize) measures the active tab's groups against the ribbon's width and, through
 * the component's ToggleOverflowDropdownsInBulk, one call a step: in the classic layout collapses
 * collapsible groups from the last one while too wide and expands the first collapsed one while
 * its width fits again; in the simplified layout moves items from the end into the overflow
 * popup and brings the last moved back the same way. The base layout ships with 007 as
 * styles/ribbon.css and is linked on the first initialize.
 */
window.sfBlazor = window.sfBlazor || {};
window.sfBlazor.Ribbon = (function () {
    var instances = {};

    function linkStyles() {
        var href = '_content/Syncfusion.Blazor.Ribbon/styles/ribbon.css';
        if (document.querySelector('link[href$="' + href + '"]')) {
            return;
        }
        var link = document.createElement('link');
        link.rel = 'stylesheet';
        link.href = href;
        document.head.appendChild(link);
    }

    function applyStyle(element) {
        var style = element.getAttribute('data-sf-style');
        if (style !== null && element.getAttribute('data-sf-applied') !== style) {
            element.style.cssText += ';' + style;
            element.setAttribute('data-sf-applied', style);
        }
    }

    function applyStyles(root) {
        if (root.hasAttribute && root.hasAttribute('data-sf-style')) {
            applyStyle(root);
        }
        if (root.querySelectorAll) {
            root.querySelectorAll('[data-sf-style]').forEach(applyStyle);
        }
    }

    function instance(dataId) {
        return instances[dataId] || (instances[dataId] = { props: {}, listeners: [], widths: {}, moved: {} });
    }

    function listen(inst, key, type, handler) {
        unlisten(inst, key);
        document.addEventListener(type, handler, true);
        inst.listeners.push({ key: key, type: type, handler: handler });
    }

    function unlisten(inst, key) {
        inst.listeners = inst.listeners.filter(function (l) {
            if (l.key === key) {
                document.removeEventListener(l.type, l.handler, true);
                return false;
            }
            return true;
        });
    }

    function removeKeyTips(inst) {
        (inst.keyTipElements || []).forEach(function (el) { el.remove(); });
        inst.keyTipElements = [];
        unlisten(inst, 'keytips');
    }

    function keyTipsOf(inst) {
        var props = inst.props || {};
        var list = [];
        var direct = props.directKeyTips || {};
        Object.keys(direct).forEach(function (k) { list = list.concat(direct[k] || []); });
        // Every tab's own tip, so any tab can be chosen; the other tips of the selected tab only.
        var tabs = props.tabIndexBasedKeyTips || {};
        Object.keys(tabs).forEach(function (i) { list = list.concat(tabs[i].tab || []); });
        var byTab = tabs[props.selectedTab];
        if (byTab) {
            ['group', 'item', 'launcher'].forEach(function (k) { list = list.concat(byTab[k] || []); });
        }
        // Only tips of elements on screen; while the backstage is open, only those inside it.
        var backstage = inst.element && document.getElementById(inst.element.id + '_backstagepopup');
        var open = backstage && backstage.style.display !== 'none' ? backstage : null;
        return list.filter(function (t) {
            var el = t.keyTip && document.getElementById(t.id);
            return el && el.getClientRects().length && (!open || open.contains(el));
        });
    }

    function showKeyTips(inst) {
        var tips = keyTipsOf(inst);
        tips.forEach(function (t) {
            var target = document.getElementById(t.id);
            var rect = target.getBoundingClientRect();
            var tip = document.createElement('div');
            tip.className = 'e-ribbon-keytip';
            tip.textContent = t.keyTip;
            tip.style.cssText = 'position:fixed;z-index:2000;padding:0 4px;font-size:11px;background:#333;color:#fff;border-radius:3px;' +
                'left:' + (rect.left + rect.width / 2 - 6) + 'px;top:' + (rect.bottom - 8) + 'px';
            document.body.appendChild(tip);
            inst.keyTipElements.push(tip);
        });
        var typed = '';
        listen(inst, 'keytips', 'keydown', function (e) {
            if (e.key === 'Escape') {
                removeKeyTips(inst);
                return;
            }
            if (e.key.length !== 1) {
                return;
            }
            typed += e.key.toUpperCase();
            var match = tips.filter(function (t) { return t.keyTip.toUpperCase() === typed; })[0];
            var partial = tips.some(function (t) { return t.keyTip.toUpperCase().indexOf(typed) === 0; });
            if (match) {
                e.preventDefault();
                removeKeyTips(inst);
                // The backstage's own items get their tips once it has opened.
                inst.backstageKeyTips = match.type === 'backstage';
                var el = document.getElementById(match.id);
                // A control wrapped in a span (a combo box) opens through its drop-down icon.
                var clickable = el && (el.matches('button, [role=button], input') ? el : el.querySelector('button, input, .e-input-group-icon')) || el;
                if (clickable) {
                    clickable.click();
                }
            } else if (!partial) {
                removeKeyTips(inst);
            }
        });
    }

    function wait(ms) {
        return new Promise(function (resolve) { setTimeout(resolve, ms); });
    }

    // The active tab's content: its groups, the gap between them, and by how much they are wider
    // than the ribbon (negative: the room left).
    function measure(inst) {
        var tab = inst.props.tab;
        var content = tab && tab.id && document.getElementById(tab.id + '_content');
        if (!content || !content.getClientRects().length) {
            return null;
        }
        var style = getComputedStyle(content);
        var gap = parseFloat(style.columnGap) || 0;
        var groups = Array.prototype.filter.call(content.children, function (g) {
            return g.classList.contains('e-ribbon-group') && g.getClientRects().length;
        });
        var width = groups.reduce(function (sum, g) { return sum + Math.max(g.getBoundingClientRect().width, g.scrollWidth); }, 0);
        var room = content.clientWidth - parseFloat(style.paddingLeft) - parseFloat(style.paddingRight);
        return { tabId: tab.id, content: content, groups: groups, gap: gap, excess: width + gap * Math.max(groups.length - 1, 0) - room };
    }

    // The next step each way: shrink (collapse a group / move an item out) or grow (the reverse,
    // with the width it will take back). Each returns the bulk entry and the widths it changes.
    function classicStep(inst, m, grow) {
        var collapsible = (inst.props.tab.groups || []).filter(function (g) { return g.isCollapsible; });
        var isCollapsed = function (g) { return !!document.getElementById(g.id + '_overflow_container'); };
        if (!grow) {
            var last = collapsible.filter(function (g) { return !isCollapsed(g) && document.getElementById(g.id); }).pop();
            if (!last) {
                return null;
            }
            var element = document.getElementById(last.id);
            return { id: last.id, width: Math.max(element.getBoundingClientRect().width, element.scrollWidth), entry: { groupId: last.id, itemId: '', value: true, isItem: false } };
        }
        var first = collapsible.filter(function (g) { return isCollapsed(g) && inst.widths[g.id]; })[0];
        if (!first) {
            return null;
        }
        return { id: first.id, width: inst.widths[first.id] - document.getElementById(first.id).getBoundingClientRect().width, entry: { groupId: first.id, itemId: '', value: false, isItem: false } };
    }

    function simplifiedStep(inst, m, grow) {
        var moved = inst.moved[m.tabId] || (inst.moved[m.tabId] = []);
        if (!grow) {
            var items = [];
            m.groups.forEach(function (g) {
                g.querySelectorAll('.e-ribbon-item').forEach(function (el) {
                    if (!el.closest('.e-dropdown-popup') && /_container$/.test(el.id) && el.getClientRects().length) {
                        items.push({ element: el, groupId: g.id });
                    }
                });
            });
            var last = items.pop();
            if (!last) {
                return null;
            }
            var id = last.element.id.replace(/_container$/, '');
            var gap = parseFloat(getComputedStyle(last.element.parentElement).columnGap) || 0;
            return { id: id, groupId: last.groupId, width: last.element.getBoundingClientRect().width + gap, entry: { groupId: last.groupId, itemId: id, value: true, isItem: true } };
        }
        var top = moved[moved.length - 1];
        return top ? { id: top.id, width: top.width, entry: { groupId: top.groupId, itemId: top.id, value: false, isItem: true } } : null;
    }

    function toggle(inst, entries) {
        return inst.dotNetRef.invokeMethodAsync('ToggleOverflowDropdownsInBulk', JSON.stringify(entries)).then(function () { return wait(30); });
    }

    // One layout pass: shrinks step by step while too wide, or else grows while the next step's
    // width fits (a grow that still overflows is undone, and the pass ends).
    function layoutPass(inst) {
        if (inst.busy) {
            inst.again = true;
            return Promise.resolve();
        }
        inst.busy = true;
        var simplified = inst.props.activeLayout === 'Simplified';
        if (inst.layout !== inst.props.activeLayout) {
            // A layout switch puts every moved item back in place.
            inst.layout = inst.props.activeLayout;
            inst.moved = {};
        }
        var step = simplified ? simplifiedStep : classicStep;
        var mode = null;
        var run = function () {
            var m = inst.dotNetRef && measure(inst);
            if (!m) {
                return Promise.resolve();
            }
            if (simplified) {
                // Groups the classic layout collapsed are expanded in the simplified one.
                var collapsed = (inst.props.tab.groups || []).filter(function (g) { return inst.widths[g.id] && document.getElementById(g.id + '_overflow_container'); });
                if (collapsed.length) {
                    return toggle(inst, collapsed.map(function (g) { return { groupId: g.id, itemId: '', value: false, isItem: false }; })).then(run);
                }
            }
            var moved = simplified && (inst.moved[m.tabId] || (inst.moved[m.tabId] = []));
            if (m.excess > 0.5) {
                // After a grow, too wide means it did not fit after all: it is undone and the
                // pass ends.
                var undo = mode === 'grow';
                var shrink = step(inst, m, false);
                if (!shrink) {
                    return Promise.resolve();
                }
                mode = 'shrink';
                if (simplified) {
                    moved.push({ id: shrink.id, groupId: shrink.groupId, width: shrink.width });
                } else {
                    inst.widths[shrink.id] = shrink.width;
                }
                return toggle(inst, [shrink.entry]).then(undo ? null : run);
            }
            var grow = mode !== 'shrink' && step(inst, m, true);
            if (!grow || m.excess + grow.width > 0.5) {
                return Promise.resolve();
            }
            mode = 'grow';
            if (simplified) {
                moved.pop();
            }
            return toggle(inst, [grow.entry]).then(run);
        };
        return run().catch(function () { }).then(function () {
            inst.busy = false;
            if (inst.again) {
                inst.again = false;
                return layoutPass(inst);
            }
        });
    }

    return {
        initialize: function (options) {
            linkStyles();
            var inst = instance(options.dataId);
            inst.element = options.element;
            inst.dotNetRef = options.dotNetRef;
            if (!inst.onResize) {
                inst.onResize = function () {
                    clearTimeout(inst.resizeTimer);
                    inst.resizeTimer = setTimeout(function () { layoutPass(inst); }, 100);
                };
                window.addEventListener('resize', inst.onResize);
            }
            if (inst.element && window.MutationObserver) {
                var root = inst.element;
                applyStyles(root);
                inst.observer = new MutationObserver(function (mutations) {
                    mutations.forEach(function (mutation) {
                        if (mutation.type === 'attributes') {
                            applyStyle(mutation.target);
                        } else {
                            mutation.addedNodes.forEach(function (node) {
                                if (node.nodeType === 1) {
                                    applyStyles(node);
                                }
                            });
                        }
                    });
                });
                inst.observer.observe(root, { subtree: true, childList: true, attributes: true, attributeFilter: ['data-sf-style'] });
            }
        },

        updateRibbonProps: function (props, dotNetRef) {
            var inst = instance(props.dataId);
            Object.keys(props).forEach(function (k) { inst.props[k] = props[k]; });
            if (dotNetRef) {
                inst.dotNetRef = dotNetRef;
            }
        },

        refreshLayout: function (options) {
            layoutPass(instance(options.dataId));
        },

        showHideKeyTips: function (options) {
            var inst = instance(options.dataId);
            removeKeyTips(inst);
            if (!options.showKeytip || inst.props.enableKeyTips === false) {
                return;
            }
            showKeyTips(inst);
        },

        createBackstagePopup: function (options) {
            var popup = document.getElementById(options.ID + '_backstagepopup');
            if (!popup) {
                return;
            }
            var inst = instance(options.dataId);
            inst.ribbonId = options.ID;
            popup.style.display = 'none';
            popup.style.position = 'absolute';
            popup.style.zIndex = '1500';
            popup.style.width = options.width === 'auto' ? '100%' : options.width;
            popup.style.height = options.height;
            if (options.enableRtl) {
                popup.classList.add('e-rtl');
            }
        },

        showHideBackstagePopup: function (options) {
            var inst = instance(options.dataId);
            var popup = document.getElementById(options.ID + '_backstagepopup');
            if (!popup) {
                return;
            }
            popup.style.display = options.isShowPopup ? 'block' : 'none';
            popup.classList.toggle('e-popup-open', options.isShowPopup);
            popup.classList.toggle('e-popup-close', !options.isShowPopup);
            if (!options.isShowPopup) {
                unlisten(inst, 'backstage');
                return;
            }
            if (inst.backstageKeyTips) {
                inst.backstageKeyTips = false;
                showKeyTips(inst);
            }
            var button = document.getElementById(options.ID + '_backstage');
            listen(inst, 'backstage', 'mousedown', function (e) {
                if (popup.contains(e.target) || (button && button.contains(e.target))) {
                    return;
                }
                popup.style.display = 'none';
                popup.classList.remove('e-popup-open');
                popup.classList.add('e-popup-close');
                unlisten(inst, 'backstage');
                if (inst.dotNetRef) {
                    inst.dotNetRef.invokeMethodAsync('UpdateBackstageClosingState');
                }
            });
        },

        createGalleryPopup: function (options) {
            var popup = document.getElementById(options.itemId + '_popupContainer');
            if (!popup) {
                return;
            }
            popup.style.position = 'absolute';
            popup.style.zIndex = '1000';
            popup.style.background = '#fff';
            popup.style.border = '1px solid #ccc';
            popup.style.width = options.popupWidth;
            popup.style.height = options.popupHeight;
            popup.style.overflow = 'auto';
        },

        showHideGalleryPopup: function (options) {
            var inst = instance(options.dataId);
            var key = 'gallery:' + options.itemId;
            var popup = document.getElementById(options.itemId + '_popupContainer');
            if (!popup) {
                return;
            }
            var show = popup.style.display === 'none';
            popup.style.display = show ? 'block' : 'none';
            if (!show) {
                unlisten(inst, key);
                return;
            }
            // A press outside the popup and its button raises the gallery's PopupClosing through
            // the component; unless that is cancelled, the popup closes.
            var button = document.getElementById(options.itemId + '_popupButton');
            var onPress = function (e) {
                if (popup.contains(e.target) || (button && button.contains(e.target))) {
                    return;
                }
                unlisten(inst, key);
                var args = { type: e.type, detail: e.detail, button: e.button, buttons: e.buttons, clientX: e.clientX, clientY: e.clientY, screenX: e.screenX, screenY: e.screenY,
                    ctrlKey: e.ctrlKey, shiftKey: e.shiftKey, altKey: e.altKey, metaKey: e.metaKey };
                inst.dotNetRef.invokeMethodAsync('GalleryPopupDocumentClickHandler', args, options.itemId).then(function (cancel) {
                    if (cancel) {
                        listen(inst, key, 'mousedown', onPress);
                    } else {
                        popup.style.display = 'none';
                    }
                });
            };
            listen(inst, key, 'mousedown', onPress);
        },

        switchGalleryItems: function (options) {
            // All gallery items stay in place; the bar wraps them by CSS.
            instance(options.dataId).props.activeLayout = options.activeLayout;
        },

        bindOrUnbindOverflowClick: function (options) {
            var inst = instance(options.dataId);
            var key = 'overflow:' + options.targetId;
            if (options.shouldRemoveListener) {
                unlisten(inst, key);
                return;
            }
            listen(inst, key, 'mousedown', function (e) {
                var popup = document.getElementById(options.popupId);
                // The drop-down button and its popup share one wrapper.
                var wrapper = popup && popup.parentElement;
                if (!popup || (wrapper && wrapper.contains(e.target))) {
                    return;
                }
                unlisten(inst, key);
                if (inst.dotNetRef) {
                    inst.dotNetRef.invokeMethodAsync('UpdateDropdownPopupClosingState', options.targetId);
                }
            });
        },

        bindOrUnbindOverflowKeyDown: function (options) {
            var inst = instance(options.dataId);
            if (options.shouldRemoveListener) {
                unlisten(inst, 'popupkeys');
                return;
            }
            listen(inst, 'popupkeys', 'keydown', function (e) {
                if (e.key !== 'Escape' || !options.isFilemenu || !inst.element) {
                    return;
                }
                var button = document.getElementById(inst.element.id + '_filemenu');
                if (button) {
                    button.click();
                }
            });
        },

        destroy: function (dataId) {
            var inst = instances[dataId];
            if (!inst) {
                return;
            }
            removeKeyTips(inst);
            window.removeEventListener('resize', inst.onResize);
            clearTimeout(inst.resizeTimer);
            if (inst.observer) {
                inst.observer.disconnect();
            }
            inst.listeners.slice().forEach(function (l) { unlisten(inst, l.key); });
            delete instances[dataId];
        }
    };
})();
