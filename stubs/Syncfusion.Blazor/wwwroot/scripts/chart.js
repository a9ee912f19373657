// Stand-in browser side of SfChart (replaces the vendor's chart script): reports the chart
// element's size, turns mouse-wheel, selection and pan gestures on the plot area into zoom calls
// (the visible part of each axis as fractions of the current view), and shows the tooltip of the
// point nearest to the mouse.
(function () {
    const sf = window.sfBlazor = window.sfBlazor || {};
    const charts = {};

    function svgPoint(inst, e) {
        const svg = inst.element.querySelector('svg');
        if (!svg) {
            return null;
        }
        const rect = svg.getBoundingClientRect();
        const box = svg.viewBox && svg.viewBox.baseVal;
        const sx = box && box.width ? box.width / rect.width : 1;
        const sy = box && box.height ? box.height / rect.height : 1;
        return { x: (e.clientX - rect.left) * sx, y: (e.clientY - rect.top) * sy, sx: sx, sy: sy, rect: rect };
    }

    function inPlot(inst, p) {
        const plot = inst.options.plot;
        return plot && p && p.x >= plot.x && p.x <= plot.x + plot.width && p.y >= plot.y && p.y <= plot.y + plot.height;
    }

    function fractions(inst, p) {
        const plot = inst.options.plot;
        return { fx: (p.x - plot.x) / plot.width, fy: 1 - (p.y - plot.y) / plot.height };
    }

    function call(inst, method, ...args) {
        if (inst.dotnet) {
            inst.dotnet.invokeMethodAsync(method, ...args).catch(() => { });
        }
    }

    function onWheel(inst, e) {
        if (!inst.options.wheel) {
            return;
        }
        const p = svgPoint(inst, e);
        if (!inPlot(inst, p)) {
            return;
        }
        e.preventDefault();
        const f = fractions(inst, p);
        const scale = e.deltaY < 0 ? 0.8 : 1.25;
        const x1 = f.fx - f.fx * scale;
        const y1 = f.fy - f.fy * scale;
        call(inst, 'OnZoomSelection', x1, x1 + scale, y1, y1 + scale);
    }

    function onDown(inst, e) {
        if (e.button !== 0 || !(inst.options.selection || inst.options.pan)) {
            return;
        }
        const p = svgPoint(inst, e);
        if (!inPlot(inst, p)) {
            return;
        }
        e.preventDefault();
        const pan = inst.mode === 'pan' || (!inst.options.selection && inst.options.pan);
        const start = p;
        let box = null;
        if (!pan) {
            box = document.createElement('div');
            box.style.cssText = 'position:absolute;border:1px solid #3f51b5;background:rgba(63,81,181,.15);pointer-events:none;z-index:3';
            inst.element.appendChild(box);
        }
        const host = inst.element.getBoundingClientRect();
        const move = ev => {
            if (!box) {
                return;
            }
            const mode = inst.options.mode;
            const plot = inst.options.plot;
            const q = svgPoint(inst, ev);
            let x1 = Math.min(start.x, q.x), x2 = Math.max(start.x, q.x), y1 = Math.min(start.y, q.y), y2 = Math.max(start.y, q.y);
            if (mode === 'X') { y1 = plot.y; y2 = plot.y + plot.height; }
            if (mode === 'Y') { x1 = plot.x; x2 = plot.x + plot.width; }
            box.style.left = (start.rect.left - host.left + x1 / start.sx) + 'px';
            box.style.top = (start.rect.top - host.top + y1 / start.sy) + 'px';
            box.style.width = ((x2 - x1) / start.sx) + 'px';
            box.style.height = ((y2 - y1) / start.sy) + 'px';
        };
        const up = ev => {
            document.removeEventListener('mousemove', move);
            document.removeEventListener('mouseup', up);
            if (box) {
                box.remove();
            }
            const q = svgPoint(inst, ev);
            const a = fractions(inst, start);
            const b = fractions(inst, q);
            if (pan) {
                const dx = a.fx - b.fx;
                const dy = a.fy - b.fy;
                if (Math.abs(dx) > 0.002 || Math.abs(dy) > 0.002) {
                    call(inst, 'OnPan', inst.options.mode === 'Y' ? 0 : dx, inst.options.mode === 'X' ? 0 : dy);
                }
                return;
            }
            if (Math.abs(q.x - start.x) < 5 && Math.abs(q.y - start.y) < 5) {
                return;
            }
            const clamp = v => Math.max(0, Math.min(1, v));
            call(inst, 'OnZoomSelection', clamp(a.fx), clamp(b.fx), clamp(a.fy), clamp(b.fy));
        };
        document.addEventListener('mousemove', move);
        document.addEventListener('mouseup', up);
    }

    function text(value, point, name) {
        return String(value).split('${point.x}').join(point[3]).split('${point.y}').join(point[4]).split('${series.name}').join(name);
    }

    function onMove(inst, e) {
        const tip = inst.options.tooltip;
        if (!tip || !tip.points || !tip.points.length) {
            hideTip(inst);
            return;
        }
        const p = svgPoint(inst, e);
        if (!inPlot(inst, p)) {
            hideTip(inst);
            return;
        }
        let best = null;
        let bestDistance = Infinity;
        for (const point of tip.points) {
            const dx = point[0] - p.x;
            const dy = point[1] - p.y;
            const d = dx * dx + dy * dy;
            if (d < bestDistance) {
                bestDistance = d;
                best = point;
            }
        }
        if (!best) {
            hideTip(inst);
            return;
        }
        if (!inst.tip) {
            inst.tip = document.createElement('div');
            inst.tip.className = 'e-chart-tooltip';
            inst.tip.style.cssText = 'position:absolute;pointer-events:none;z-index:4;background:#363f4c;color:#fff;padding:4px 8px;border-radius:4px;font-size:12px;white-space:nowrap';
            inst.element.appendChild(inst.tip);
        }
        const header = tip.header ? text(tip.header, best, best[2]) : (best[2] ? '<b>' + best[2] + '</b>' : '');
        const body = text(tip.format || '${point.x} : <b>${point.y}</b>', best, best[2]);
        inst.tip.innerHTML = (header ? header + '<br/>' : '') + body;
        const host = inst.element.getBoundingClientRect();
        inst.tip.style.left = (p.rect.left - host.left + best[0] / p.sx + 10) + 'px';
        inst.tip.style.top = (p.rect.top - host.top + best[1] / p.sy - 10 - inst.tip.offsetHeight) + 'px';
        inst.tip.style.borderLeft = '3px solid ' + best[5];
        inst.tip.style.display = 'block';
    }

    function hideTip(inst) {
        if (inst.tip) {
            inst.tip.style.display = 'none';
        }
    }

    sf.Chart = {
        initialize(id, element, dotnet, options) {
            if (!element) {
                return;
            }
            const inst = { element, dotnet, options: options || {}, mode: 'zoom' };
            charts[id] = inst;
            inst.wheel = e => onWheel(inst, e);
            inst.down = e => onDown(inst, e);
            element.addEventListener('wheel', inst.wheel, { passive: false });
            element.addEventListener('mousedown', inst.down);
            inst.move = e => onMove(inst, e);
            inst.leave = () => hideTip(inst);
            element.addEventListener('mousemove', inst.move);
            element.addEventListener('mouseleave', inst.leave);
            let timer = 0;
            const report = () => {
                const r = element.getBoundingClientRect();
                if (r.width > 0 && r.height > 0) {
                    call(inst, 'OnChartResize', Math.round(r.width), Math.round(r.height));
                }
            };
            if (window.ResizeObserver) {
                inst.observer = new ResizeObserver(() => {
                    clearTimeout(timer);
                    timer = setTimeout(report, 50);
                });
                inst.observer.observe(element);
            }
            report();
        },
        update(id, options) {
            const inst = charts[id];
            if (inst) {
                inst.options = options || {};
            }
        },
        setDragMode(id, mode) {
            const inst = charts[id];
            if (inst) {
                inst.mode = mode;
            }
        },
        destroy(id) {
            const inst = charts[id];
            if (!inst) {
                return;
            }
            inst.element.removeEventListener('wheel', inst.wheel);
            inst.element.removeEventListener('mousedown', inst.down);
            inst.element.removeEventListener('mousemove', inst.move);
            inst.element.removeEventListener('mouseleave', inst.leave);
            if (inst.observer) {
                inst.observer.disconnect();
            }
            delete charts[id];
        }
    };
})();
