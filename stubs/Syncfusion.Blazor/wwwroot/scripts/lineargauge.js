/*
 * Stand-in for the browser side of the linear gauge (replaces the vendor's script behind
 * Syncfusion.Blazor.LinearGauge). It holds only the sfBlazor.LinearGauge functions that SfLinearGauge
 * calls: initialize, getElementBounds, getElementSize, updateCollection, animationProcess,
 * pointerAnimationProcess, cancelAnimation and dispose. initialize measures the host, turns the
 * gauge's data-sf-style attributes into inline styles (also for elements Blazor adds later) and
 * wires the mouse: hovering a pointer, range or the title asks the gauge for a tooltip
 * (TriggerTooltip, with client coordinates and element bounds), dragging a pointer whose EnableDrag
 * is set reports TriggerDragStart/TriggerDrag/TriggerDragEnd with coordinates relative to the gauge,
 * and mouse down, up and leave and window resizes are passed on; it also loads sfexport.js. Load
 * in the page with <script src="_content/Syncfusion.Blazor/scripts/lineargauge.js"></script>.
 */
(function () {
    'use strict';

    var gauges = {};
    var idPattern = /_AxisIndex_(\d+)_+(Bar|MarkerPointer|Range)_(\d+)$/;

    function byId(id) {
        return id ? document.getElementById(id) : null;
    }

    function bounds(element) {
        if (!element) {
            return null;
        }
        var r = element.getBoundingClientRect();
        return { x: r.x, y: r.y, left: r.left, top: r.top, right: r.right, bottom: r.bottom, width: r.width, height: r.height };
    }

    // "height:400;width:50%" becomes "height:400px;width:50%": bare sizes are pixels.
    function toCss(text) {
        return String(text || '').replace(/\b(height|width|top|left)\s*:\s*(-?[\d.]+)\s*(;|$)/gi, '$1:$2px$3');
    }

    function applyStyle(element) {
        var style = element.getAttribute('data-sf-style');
        if (style !== null && element.getAttribute('data-sf-applied') !== style) {
            element.style.cssText += ';' + toCss(style);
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

    function parseSize(value, available, fallback) {
        if (value === null || value === undefined || String(value).trim() === '') {
            return fallback;
        }
        value = String(value).trim();
        var number = parseFloat(value);
        if (isNaN(number)) {
            return fallback;
        }
        return value.charAt(value.length - 1) === '%' ? available * number / 100 : number;
    }

    function measure(state) {
        var element = state.element;
        var parent = element.parentElement;
        var availableWidth = (parent && parent.clientWidth) || element.clientWidth || 600;
        var availableHeight = (parent && parent.clientHeight) || 450;
        return {
            width: parseSize(state.instance.width, availableWidth, element.clientWidth || availableWidth),
            height: parseSize(state.instance.height, availableHeight, 450),
            isIE: false
        };
    }

    function parseTarget(state, target) {
        var id = target && target.id ? target.id : '';
        if (id.indexOf(state.id) !== 0) {
            return null;
        }
        if (id === state.id + '_LinearGaugeTitle') {
            return { id: id, axis: 0, index: 0, kind: 'Title' };
        }
        var match = idPattern.exec(id);
        return match ? { id: id, axis: parseInt(match[1], 10), index: parseInt(match[3], 10), kind: match[2] } : null;
    }

    function relative(state, event) {
        var r = state.element.getBoundingClientRect();
        return { x: event.clientX - r.left, y: event.clientY - r.top };
    }

    function call(state, method) {
        var args = Array.prototype.slice.call(arguments, 2);
        if (state.dotnet) {
            state.dotnet.invokeMethodAsync.apply(state.dotnet, [method].concat(args)).catch(function () { });
        }
    }

    function canDrag(state, target) {
        var list = state.enableDrag[target.axis];
        return target.kind !== 'Range' && target.kind !== 'Title' && !!(list && list[target.index]);
    }

    function onDocumentMove(state, event) {
        if (state.drag && !state.dragFrame) {
            var point = relative(state, event);
            var drag = state.drag;
            state.dragFrame = window.requestAnimationFrame(function () {
                state.dragFrame = 0;
                call(state, 'TriggerDrag', drag.id, drag.axis, drag.index, point.x, point.y);
            });
        }
    }

    function onMouseMove(state, event) {
        if (state.drag) {
            return;
        }
        var target = parseTarget(state, event.target);
        var id = target ? target.id : '';
        if (id === state.tooltipId) {
            return;
        }
        state.tooltipId = id;
        var empty = {};
        if (!target) {
            call(state, 'TriggerTooltip', '', -1, -1, event.clientX, event.clientY, empty, empty, empty, empty);
            return;
        }
        call(state, 'TriggerTooltip', id, target.axis, target.index, event.clientX, event.clientY,
            bounds(state.element) || empty,
            bounds(byId(state.id + '_AxisLine_' + target.axis)) || empty,
            bounds(byId(state.id + '_MajorTicksLine_' + target.axis)) || empty,
            bounds(event.target) || empty);
    }

    function onMouseDown(state, event) {
        var target = parseTarget(state, event.target);
        var point = relative(state, event);
        if (target && canDrag(state, target)) {
            state.drag = target;
            event.preventDefault();
            call(state, 'TriggerDragStart', target.axis, target.index);
        }
        call(state, 'TriggerMouseDownEvent', point.x, point.y, target ? target.axis : -1,
            target && target.kind !== 'Range' ? target.index : -1, target && target.kind === 'Range' ? target.index : -1, -1);
    }

    function onMouseUp(state, event) {
        var point = relative(state, event);
        if (state.drag) {
            var drag = state.drag;
            state.drag = null;
            call(state, 'TriggerDragEnd', drag.axis, drag.index, state.id, drag.id, point.x, point.y);
        }
        if (state.element.contains(event.target)) {
            var target = parseTarget(state, event.target);
            call(state, 'TriggerMouseUpEvent', point.x, point.y, target ? target.axis : -1,
                target && target.kind !== 'Range' ? target.index : -1, target && target.kind === 'Range' ? target.index : -1, -1);
        }
    }

    function onMouseLeave(state, event) {
        var point = relative(state, event);
        state.tooltipId = '';
        if (!state.drag) {
            call(state, 'TriggerMouseLeaveEvent', point.x, point.y, -1, -1, -1, -1);
        }
    }

    function onResize(state) {
        window.clearTimeout(state.resizeTimer);
        state.resizeTimer = window.setTimeout(function () {
            var size = measure(state);
            call(state, 'TriggerResizeEvent', size.width, size.height);
        }, 300);
    }

    function stopAnimations(state) {
        state.frames.forEach(function (frame) { window.cancelAnimationFrame(frame); });
        state.frames = [];
        window.clearTimeout(state.loadTimer);
    }

    function showAll(state) {
        var element = state.element;
        element.querySelectorAll('[id^="' + state.id + '_PointersGroup_"], [id^="' + state.id + '_PointersGroup_"] *').forEach(function (node) {
            node.style.visibility = 'visible';
        });
        element.querySelectorAll('.' + CSS.escape(state.id + '_Animation')).forEach(function (node) {
            node.style.opacity = '1';
        });
        var annotations = byId(state.id + '_AnnotationGroup');
        if (annotations) {
            annotations.style.opacity = '1';
        }
    }

    function animateTo(state, element, dx, dy, duration) {
        var start = null;
        element.style.transform = 'translate(' + dx + 'px,' + dy + 'px)';
        function step(time) {
            start = start === null ? time : start;
            var progress = Math.min((time - start) / duration, 1);
            var remaining = 1 - progress;
            element.style.transform = remaining > 0 ? 'translate(' + (dx * remaining) + 'px,' + (dy * remaining) + 'px)' : '';
            if (progress < 1) {
                state.frames.push(window.requestAnimationFrame(step));
            }
        }
        state.frames.push(window.requestAnimationFrame(step));
    }

    function parseList(text) {
        try {
            return typeof text === 'string' ? JSON.parse(text) : (text || []);
        } catch (e) {
            return [];
        }
    }

    var api = {
        initialize: function (element, instance, dotnet, style, allowAnimation) {
            if (!element || !element.id) {
                return null;
            }
            if (gauges[element.id]) {
                api.dispose(element.id, true);
            }
            var state = {
                id: element.id, element: element, instance: instance || {}, dotnet: dotnet,
                enableDrag: [], frames: [], drag: null, tooltipId: '', dragFrame: 0
            };
            gauges[element.id] = state;
            if (style) {
                element.style.cssText += ';' + toCss(style);
            }
            applyStyles(element);
            state.observer = new MutationObserver(function (mutations) {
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
            state.observer.observe(element, { subtree: true, childList: true, attributes: true, attributeFilter: ['data-sf-style'] });
            state.handlers = {
                move: function (e) { onMouseMove(state, e); },
                drag: function (e) { onDocumentMove(state, e); },
                down: function (e) { onMouseDown(state, e); },
                up: function (e) { onMouseUp(state, e); },
                leave: function (e) { onMouseLeave(state, e); },
                resize: function () { onResize(state); }
            };
            element.addEventListener('mousemove', state.handlers.move);
            element.addEventListener('mousedown', state.handlers.down);
            element.addEventListener('mouseleave', state.handlers.leave);
            document.addEventListener('mouseup', state.handlers.up);
            document.addEventListener('mousemove', state.handlers.drag, true);
            window.addEventListener('resize', state.handlers.resize);
            return measure(state);
        },

        getElementBounds: function (id) {
            return bounds(byId(id));
        },

        getElementSize: function (id) {
            var state = gauges[id];
            return state ? measure(state) : null;
        },

        updateCollection: function (id, collection) {
            var state = gauges[id];
            if (state && collection) {
                state.enableDrag = parseList(collection.enableDragCollection);
            }
        },

        animationProcess: function (id, duration, allowAnimation) {
            var state = gauges[id];
            if (!state || !allowAnimation || state.loadTimer) {
                return;
            }
            state.element.querySelectorAll('.' + CSS.escape(id + '_Animation')).forEach(function (node) {
                node.style.transition = 'opacity ' + duration + 'ms';
                node.style.opacity = '0';
            });
            window.requestAnimationFrame(function () {
                state.element.querySelectorAll('.' + CSS.escape(id + '_Animation')).forEach(function (node) {
                    node.style.opacity = '1';
                });
            });
            state.loadTimer = window.setTimeout(function () {
                showAll(state);
                call(state, 'EndAnimation');
            }, duration || 0);
        },

        pointerAnimationProcess: function (id, pointers) {
            var state = gauges[id];
            if (!state || !pointers) {
                return;
            }
            parseList(pointers.animationSettings).forEach(function (setting) {
                var element = byId(setting.AnimationId) || byId(String(setting.AnimationId).replace('__', '_'));
                if (!element || !(setting.Duration > 0) || setting.PointerType === 'Bar') {
                    return;
                }
                var shift = ((setting.PointerValue - setting.PreviousPointerValue) / (setting.Delta || 1)) * setting.RectHeight;
                if (setting.Orientation === 'Vertical') {
                    animateTo(state, element, 0, setting.IsInversed ? -shift : shift, setting.Duration);
                } else {
                    animateTo(state, element, setting.IsInversed ? shift : -shift, 0, setting.Duration);
                }
            });
        },

        cancelAnimation: function (id) {
            var state = gauges[id];
            if (state) {
                stopAnimations(state);
                showAll(state);
            }
        },

        dispose: function (id, keepReference) {
            var state = gauges[id];
            if (!state) {
                return;
            }
            stopAnimations(state);
            window.clearTimeout(state.resizeTimer);
            state.observer.disconnect();
            state.element.removeEventListener('mousemove', state.handlers.move);
            state.element.removeEventListener('mousedown', state.handlers.down);
            state.element.removeEventListener('mouseleave', state.handlers.leave);
            document.removeEventListener('mouseup', state.handlers.up);
            document.removeEventListener('mousemove', state.handlers.drag, true);
            window.removeEventListener('resize', state.handlers.resize);
            delete gauges[id];
            if (!keepReference) {
                call(state, 'DisposeDotNetReference');
            }
        }
    };

    window.sfBlazor = window.sfBlazor || {};
    window.sfBlazor.LinearGauge = api;
    // The gauge's PDF export calls sfExport.exportToImage straight, so its script comes with the gauge's.
    import('./sfexport.js');
}());
