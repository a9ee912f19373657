/*
 * Stand-in browser side of the sankey diagram (013): the sfBlazor.Sankey functions the component
 * calls through JS interop. It measures the container and the character widths of each font,
 * reports pointer, key and resize events back to the component's JSInvokable handlers, and
 * removes the reveal clip once the animation is over.
 */
window.sfBlazor = window.sfBlazor || {};
window.sfBlazor.Sankey = {
    initializeSankey: function (dataId, element, dotnetRef) {
        if (!element) { return; }
        element.setAttribute('data-sankey-id', dataId);
        var args = function (e) {
            var svg = element.querySelector('svg');
            var box = (svg || element).getBoundingClientRect();
            var outer = element.getBoundingClientRect();
            var point = e.changedTouches ? e.changedTouches[0] : e;
            return {
                type: e.type,
                mouseX: point.clientX - box.left,
                mouseY: point.clientY - box.top,
                svgOffsetX: box.left - outer.left,
                svgOffsetY: box.top - outer.top,
                target: e.target && e.target.id ? e.target.id : ''
            };
        };
        element.addEventListener('mousemove', function (e) { dotnetRef.invokeMethodAsync('OnChartMouseMove', args(e)); });
        element.addEventListener('click', function (e) { dotnetRef.invokeMethodAsync('OnChartMouseClick', args(e)); });
        element.addEventListener('mouseleave', function (e) { dotnetRef.invokeMethodAsync('OnChartMouseLeave', args(e)); });
        element.addEventListener('touchend', function (e) { dotnetRef.invokeMethodAsync('OnMouseEnd', args(e)); });
        element.addEventListener('pointerup', function (e) { if (e.pointerType !== 'mouse') { dotnetRef.invokeMethodAsync('OnMouseEnd', args(e)); } });
        element.addEventListener('keydown', function (e) {
            if (e.key === 'Tab' || e.key.indexOf('Arrow') === 0 || (e.ctrlKey && e.key.toLowerCase() === 'p')) { e.preventDefault(); }
            dotnetRef.invokeMethodAsync('OnChartKeyDown', { key: e.key, shiftKey: e.shiftKey, ctrlKey: e.ctrlKey });
        });
        if (window.ResizeObserver && element.parentElement) {
            var timer;
            new ResizeObserver(function () {
                clearTimeout(timer);
                timer = setTimeout(function () {
                    var rect = element.parentElement.getBoundingClientRect();
                    dotnetRef.invokeMethodAsync('OnSankeyResize', JSON.stringify({ Width: rect.width, Height: rect.height }));
                }, 300);
            }).observe(element.parentElement);
        }
    },
    getSankeyParentSize: function (id) {
        var element = document.getElementById(id);
        var parent = element ? (element.parentElement || element) : null;
        if (!parent) { return { left: 0, top: 0, width: 0, height: 0 }; }
        var rect = parent.getBoundingClientRect();
        return { left: rect.left, top: rect.top, width: rect.width, height: rect.height };
    },
    getSankeyCharCollectionSize: function (fontKeys) {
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
    removeClipPathsFromGroups: function (id) {
        document.querySelectorAll('[clip-path="url(#' + id + '_revealClip)"]').forEach(function (group) {
            group.removeAttribute('clip-path');
        });
    }
};
