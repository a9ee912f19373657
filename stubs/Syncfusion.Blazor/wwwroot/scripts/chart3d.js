/*
 * Stand-in browser side of the 3-D chart (005): the sfBlazor.Chart3D functions the component calls
 * through JS interop. It measures elements and character widths, reports pointer, key and resize
 * events to the component's JSInvokable handlers, rotates the chart by dragging (Chart3DRotate),
 * shows the point tooltip, marks selected and highlighted points, and plays the reveal animation.
 */
window.sfBlazor = window.sfBlazor || {};
(function () {
    var charts = {};
    var pointPattern = /-series-(\d+)-point-(\d+)/;

    function bounds(element) {
        if (!element) { return { left: 0, top: 0, width: 0, height: 0 }; }
        var rect = element.getBoundingClientRect();
        return { left: rect.left, top: rect.top, width: rect.width, height: rect.height };
    }

    function pointOf(target) {
        var id = target && target.id ? target.id : '';
        var match = pointPattern.exec(id);
        return match ? { series: parseInt(match[1], 10), point: parseInt(match[2], 10) } : null;
    }

    function seriesInfo(state, index) {
        var clip = document.getElementById(state.element.id + '_Chart3DSeriesClipRect_' + index);
        var data = clip ? (clip.getAttribute('data-series') || '') : '';
        var parts = data.split(',');
        var points = [];
        var series = (state.series || [])[index];
        try { points = series && series.chartPoints ? JSON.parse(series.chartPoints) : []; } catch (e) { points = []; }
        return { name: parts[0] || ('Series ' + (index + 1)), enableTooltip: parts[7] !== 'false', points: points };
    }

    function mouseArgs(state, e) {
        var svg = state.element.querySelector('svg') || state.element;
        var box = svg.getBoundingClientRect();
        var p = e.changedTouches ? e.changedTouches[0] : e;
        return {
            type: e.type, pointerType: e.pointerType || (e.changedTouches ? 'touch' : 'mouse'),
            mouseX: p.clientX - box.left, mouseY: p.clientY - box.top, clientX: p.clientX, clientY: p.clientY,
            target: e.target && e.target.id ? e.target.id : '', id: e.target && e.target.id ? e.target.id : ''
        };
    }

    function tooltipElement(state) {
        if (!state.tooltip) {
            var div = document.createElement('div');
            div.id = state.element.id + '_3d_text_tooltip';
            div.style.cssText = 'position:absolute;pointer-events:none;z-index:2;display:none;padding:4px 8px;border-radius:4px;font:12px sans-serif;white-space:nowrap;';
            state.element.appendChild(div);
            state.tooltip = div;
        }
        return state.tooltip;
    }

    function showTooltip(state, e, hit) {
        var options = state.interaction || {};
        var tooltip = options.tooltip || {};
        if (!tooltip.enable) { return; }
        var info = seriesInfo(state, hit.series);
        if (!info.enableTooltip) { return; }
        var raw = info.points[hit.point] || {};
        var point = { x: raw.x !== undefined ? raw.x : raw.X, y: raw.y !== undefined ? raw.y : raw.Y, text: raw.text !== undefined ? raw.text : raw.Text, tooltip: raw.tooltip !== undefined ? raw.tooltip : raw.Tooltip };
        if (typeof point.x === 'string' && /^\d{4}-\d\d-\d\dT/.test(point.x)) { point.x = new Date(point.x).toLocaleDateString(); }
        var text = (point.tooltip || '') !== '' ? point.tooltip : (point.x + ' : ' + (point.text || point.y));
        var args = mouseArgs(state, e);
        var host = state.element.getBoundingClientRect();
        var x = e.clientX - host.left + 12;
        var y = e.clientY - host.top - 30;
        if (options.templateString) {
            state.dotnetRef.invokeMethodAsync('Chart3DSetTooltipTemplateElementSizeAsync', x, y, [{
                pointX: point.x, pointY: point.y, pointIndex: hit.point, pointText: point.text || '', seriesIndex: hit.series, seriesName: info.name, x: point.x, y: point.y
            }]);
            return;
        }
        var div = tooltipElement(state);
        div.style.background = state.dark ? '#F4F4F4' : '#000816';
        div.style.color = state.dark ? '#333232' : '#DBDBDB';
        div.style.left = x + 'px';
        div.style.top = y + 'px';
        if (options.tooltipEventCalled) {
            // With a TooltipRendering handler the tooltip waits for its answer (set3DTooltipArgsData),
            // which a cancelled event never sends; moves over the same point keep what it left.
            if (state.lastTip !== hit.series + '_' + hit.point) {
                state.lastTip = hit.series + '_' + hit.point;
                div.style.display = 'none';
                state.dotnetRef.invokeMethodAsync('Chart3DTooltipEventTriggered', {
                    data: { pointX: point.x, pointY: point.y, pointIndex: hit.point, pointText: point.text || '', seriesIndex: hit.series, seriesName: info.name, x: point.x, y: point.y },
                    headerText: info.name, text: text
                });
            }
            return;
        }
        div.textContent = info.name + ': ' + text;
        div.style.display = 'block';
    }

    function hideTooltip(state) {
        state.lastTip = null;
        if (state.tooltip) { state.tooltip.style.display = 'none'; }
        if ((state.interaction || {}).templateString) { state.dotnetRef.invokeMethodAsync('Chart3DRemoveTemplateTooltip'); }
    }

    function matches(mode, hit, series, point) {
        if (mode === 'Series') { return hit.series === series; }
        if (mode === 'Cluster') { return hit.point === point; }
        return hit.series === series && hit.point === point;
    }

    function mark(state, kind, mode, hits) {
        var cls = 'e-chart3d-' + kind;
        state.element.querySelectorAll('[id*="-region-series-"]').forEach(function (node) {
            node.classList.remove(cls, cls + '-dimmed');
            if (!hits.length) { return; }
            var own = pointOf(node);
            var selected = hits.some(function (hit) { return matches(mode, hit, own.series, own.point); });
            node.classList.add(selected ? cls : cls + '-dimmed');
        });
    }

    function select(state, hit) {
        var options = state.interaction || {};
        var mode = options.selectionMode || 'None';
        if (mode === 'None') { return; }
        var list = state.selected || [];
        var index = list.findIndex(function (s) { return s.series === hit.series && s.point === hit.point; });
        if (index >= 0) { list.splice(index, 1); } else if (options.isMultiSelect) { list.push(hit); } else { list = [hit]; }
        state.selected = list;
        mark(state, 'selection', mode, list);
        state.dotnetRef.invokeMethodAsync('Chart3DSelectionChange', list.map(function (s) { return { seriesIndex: s.series, pointIndex: s.point }; }));
    }

    function wire(state) {
        var element = state.element;
        var drag = null;
        state.handlers = {
            mousedown: function (e) {
                if ((state.interaction || {}).enableRotation && !(e.target && e.target.id && e.target.id.indexOf('legend') >= 0)) {
                    drag = { x: e.clientX, y: e.clientY, tilt: state.tilt, rotation: state.rotation, moved: false };
                }
                state.dotnetRef.invokeMethodAsync('OnChart3DMouseDown', mouseArgs(state, e));
            },
            mousemove: function (e) {
                if (drag && (e.buttons & 1)) {
                    var dx = e.clientX - drag.x;
                    var dy = e.clientY - drag.y;
                    if (Math.abs(dx) + Math.abs(dy) > 2) {
                        drag.moved = true;
                        state.rotation = drag.rotation + dx * 0.5;
                        state.tilt = Math.max(-90, Math.min(90, drag.tilt - dy * 0.5));
                        hideTooltip(state);
                        var now = Date.now();
                        if (!state.lastRotate || now - state.lastRotate > 60) {
                            state.lastRotate = now;
                            state.dotnetRef.invokeMethodAsync('Chart3DRotate', state.tilt, state.rotation);
                        }
                        return;
                    }
                }
                var hit = pointOf(e.target);
                if (hit) {
                    showTooltip(state, e, hit);
                    if ((state.interaction || {}).highlightMode && state.interaction.highlightMode !== 'None') { mark(state, 'highlight', state.interaction.highlightMode, [hit]); }
                } else {
                    hideTooltip(state);
                    mark(state, 'highlight', 'Point', []);
                }
                var now2 = Date.now();
                if (!state.lastMove || now2 - state.lastMove > 100) {
                    state.lastMove = now2;
                    state.dotnetRef.invokeMethodAsync('OnChart3DMouseMove', mouseArgs(state, e));
                }
            },
            mouseup: function (e) {
                var moved = drag && drag.moved;
                if (moved) { state.dotnetRef.invokeMethodAsync('Chart3DRotate', state.tilt, state.rotation); }
                drag = null;
                state.wasDrag = moved;
                state.dotnetRef.invokeMethodAsync('OnChart3DMouseUp', mouseArgs(state, e));
            },
            click: function (e) {
                if (state.wasDrag) { state.wasDrag = false; return; }
                var hit = pointOf(e.target);
                if (hit) { select(state, hit); }
                state.dotnetRef.invokeMethodAsync('OnChart3DMouseClick', mouseArgs(state, e));
            },
            mouseleave: function () {
                drag = null;
                hideTooltip(state);
                mark(state, 'highlight', 'Point', []);
            },
            keydown: function (e) {
                var key = e.ctrlKey && (e.key === 'p' || e.key === 'P') ? 'CtrlP' : e.key === '=' ? 'Equal' : e.key === '-' ? 'Minus' : e.key;
                if (key === 'CtrlP') { e.preventDefault(); }
                state.dotnetRef.invokeMethodAsync('OnChart3DKeyboardNavigations', key, e.target && e.target.id ? e.target.id : '');
            }
        };
        Object.keys(state.handlers).forEach(function (name) { element.addEventListener(name, state.handlers[name]); });
        if (window.ResizeObserver && element.parentElement) {
            var timer;
            state.observer = new ResizeObserver(function () {
                clearTimeout(timer);
                timer = setTimeout(function () {
                    var rect = element.parentElement.getBoundingClientRect();
                    if (state.size && Math.abs(state.size.width - rect.width) < 1 && Math.abs(state.size.height - rect.height) < 1) { return; }
                    state.size = { width: rect.width, height: rect.height };
                    state.dotnetRef.invokeMethodAsync('OnChart3DResize', JSON.stringify({ Width: rect.width, Height: rect.height }));
                }, 300);
            });
            state.observer.observe(element.parentElement);
            var first = element.parentElement.getBoundingClientRect();
            state.size = { width: first.width, height: first.height };
        }
    }

    function apply(state, interaction, axes, series) {
        state.interaction = interaction || state.interaction || {};
        state.axes = axes || state.axes;
        state.series = series || state.series;
        state.tilt = state.interaction.tilt || 0;
        state.rotation = state.interaction.rotation || 0;
        state.dark = /Dark|HighContrast/i.test(state.interaction.theme || '');
        if (state.interaction.selectedDataIndexes) {
            state.selected = state.interaction.selectedDataIndexes.map(function (s) { return { series: s.series, point: s.point }; });
        }
    }

    window.sfBlazor.Chart3D = {
        initialize3D: function (dataId, element, dotnetRef, instance, interaction, axes, series) {
            if (!element) { return; }
            if (charts[dataId]) { this.destroy3D(dataId); }
            var state = { element: element, dotnetRef: dotnetRef, instance: instance || {} };
            apply(state, interaction, axes, series);
            charts[dataId] = state;
            wire(state);
        },
        destroy3D: function (dataId) {
            var state = charts[dataId];
            if (!state) { return; }
            Object.keys(state.handlers || {}).forEach(function (name) { state.element.removeEventListener(name, state.handlers[name]); });
            if (state.observer) { state.observer.disconnect(); }
            if (state.tooltip && state.tooltip.parentNode) { state.tooltip.parentNode.removeChild(state.tooltip); }
            delete charts[dataId];
        },
        set3DSvgDimensions: function (svg, width, height) {
            if (svg && svg.setAttribute) { svg.setAttribute('width', width); svg.setAttribute('height', height); }
        },
        get3DCharCollectionSize: function (fontKeys) {
            var context = document.createElement('canvas').getContext('2d');
            var widths = [];
            (fontKeys || []).forEach(function (key) {
                var parts = key.split('_');
                context.font = (parts[1] || 'normal') + ' ' + (parts[0] || '400') + ' 100px ' + (parts.slice(2).join('_') || 'sans-serif');
                for (var code = 33; code <= 590; code++) {
                    widths.push(String(Math.round(context.measureText(String.fromCharCode(code)).width)));
                }
            });
            return JSON.stringify(widths);
        },
        get3DCharSizeByFontKeys: function (keys) {
            var context = document.createElement('canvas').getContext('2d');
            var result = {};
            (keys || []).forEach(function (key) {
                var parts = key.split('_');
                var text = parts[0];
                context.font = (parts[2] || 'normal') + ' ' + (parts[1] || '400') + ' 100px ' + (parts.slice(3).join('_') || 'sans-serif');
                result[key] = { X: context.measureText(text).width, Y: 133 };
            });
            return JSON.stringify(result);
        },
        get3DElementBoundsById: function (id) {
            return bounds(document.getElementById(id));
        },
        get3DParentElementBoundsById: function (id) {
            var element = document.getElementById(id);
            return bounds(element ? (element.parentElement || element) : null);
        },
        get3DRefreshElementBoundsById: function (id) {
            var element = document.getElementById(id);
            return bounds(element ? (element.parentElement || element) : null);
        },
        get3DBrowserDeviceInfo: function () {
            var touch = 'ontouchstart' in window || navigator.maxTouchPoints > 0;
            return { isDevice: /Mobi|Android/i.test(navigator.userAgent), isIE: false, isPointer: !!window.PointerEvent, isTouch: touch };
        },
        set3DUserInteractionBase: function (dataId, interaction, axes, series) {
            var state = charts[dataId];
            if (state) { apply(state, interaction, axes, series); }
        },
        set3DHighlightSelectionOptions: function (dataId, interaction) {
            var state = charts[dataId];
            if (state) { apply(state, interaction); }
        },
        select3DDataIndex: function (dataId) {
            var state = charts[dataId];
            if (!state) { return; }
            mark(state, 'selection', (state.interaction || {}).selectionMode || 'Point', state.selected || []);
        },
        set3DTooltipArgsData: function (dataId, headerText, text) {
            var state = charts[dataId];
            if (state && state.tooltip && state.lastTip) {
                state.tooltip.textContent = (headerText ? headerText + ': ' : '') + (text || '');
                state.tooltip.style.display = 'block';
            }
        },
        get3DDatalabelTemplateSize: function (ids) {
            return JSON.stringify((ids || []).map(function (id) {
                var rect = bounds(document.getElementById(id));
                return { X: rect.width, Y: rect.height };
            }));
        },
        doInitial3DAnimation: function (infos) {
            (infos || []).forEach(function (info) {
                var rect = document.getElementById(info.clipPathId);
                if (!rect) { return; }
                var width = parseFloat(rect.getAttribute('width')) || 0;
                var height = parseFloat(rect.getAttribute('height')) || 0;
                var start = null;
                rect.setAttribute('visibility', 'visible');
                var step = function (time) {
                    if (start === null) { start = time; }
                    var progress = Math.min(1, (time - start - (info.delay || 0)) / (info.duration || 1000));
                    progress = Math.max(0, progress);
                    if (info.isInvertedAxis) {
                        rect.setAttribute('width', String(width * progress));
                    } else {
                        rect.setAttribute('y', String(height * (1 - progress)));
                        rect.setAttribute('height', String(height * progress));
                    }
                    if (progress < 1) { window.requestAnimationFrame(step); }
                };
                window.requestAnimationFrame(step);
            });
        },
        focusTarget3D: function (id) {
            var element = document.getElementById(id);
            if (element && element.focus) { element.focus(); return true; }
            return false;
        },
        set3DAttribute: function (id, attribute, value) {
            var element = document.getElementById(id);
            if (element) { element.setAttribute(attribute, value); }
        }
    };
})();
