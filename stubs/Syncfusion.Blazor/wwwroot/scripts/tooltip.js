// Stand-in browser side of SfTooltip (replaces the vendor's tooltip script). Shows the tip that
// the component rendered hidden next to the hovered (or clicked/focused) target and hides it again.
(function () {
    const sf = window.sfBlazor = window.sfBlazor || {};
    const instances = {};
    const gap = 8;

    function targetOf(inst, node) {
        if (!(node instanceof Element)) {
            return null;
        }
        if (inst.options.target) {
            const found = node.closest(inst.options.target);
            return found && (!inst.root.contains || inst.root === document || inst.root.contains(found)) ? found : null;
        }
        return inst.wrapper.contains(node) ? inst.wrapper : null;
    }

    function rootOf(inst) {
        if (inst.options.targetContainer) {
            return document.querySelector(inst.options.targetContainer) || document;
        }
        return inst.options.target ? document : inst.wrapper;
    }

    function place(inst, target) {
        const popup = inst.popup;
        const o = inst.options;
        popup.style.display = 'block';
        const r = target.getBoundingClientRect();
        const pw = popup.offsetWidth;
        const ph = popup.offsetHeight;
        const pos = o.position || 'TopCenter';
        let top;
        let left;
        if (pos.startsWith('Top') || pos.startsWith('Bottom')) {
            top = pos.startsWith('Top') ? r.top - ph - gap : r.bottom + gap;
            left = pos.endsWith('Left') ? r.left : pos.endsWith('Right') ? r.right - pw : r.left + (r.width - pw) / 2;
        } else {
            left = pos.startsWith('Left') ? r.left - pw - gap : r.right + gap;
            top = pos.endsWith('Top') ? r.top : pos.endsWith('Bottom') ? r.bottom - ph : r.top + (r.height - ph) / 2;
        }
        top += o.offsetY || 0;
        left += o.offsetX || 0;
        left = Math.max(0, Math.min(left, window.innerWidth - pw));
        top = Math.max(0, Math.min(top, window.innerHeight - ph));
        popup.style.top = top + 'px';
        popup.style.left = left + 'px';
    }

    async function show(inst, target) {
        if (inst.options.disabled || !target) {
            return;
        }
        inst.current = target;
        if (inst.options.hasOpenHandler && inst.dotnet) {
            try {
                if (await inst.dotnet.invokeMethodAsync('BeforeOpen')) {
                    return;
                }
            } catch (e) {
                return;
            }
            if (inst.current !== target) {
                return;
            }
        }
        place(inst, target);
    }

    function hide(inst) {
        inst.current = null;
        inst.popup.style.display = 'none';
    }

    function bind(inst) {
        const mode = (inst.options.opensOn || 'Auto').toLowerCase();
        inst.root = rootOf(inst);
        inst.handlers = [];
        const on = (type, fn) => {
            inst.root.addEventListener(type, fn, true);
            inst.handlers.push([type, fn]);
        };
        if (mode.includes('click')) {
            on('click', e => {
                const t = targetOf(inst, e.target);
                if (t && inst.current !== t) {
                    show(inst, t);
                } else {
                    hide(inst);
                }
            });
        }
        if (mode.includes('focus')) {
            on('focusin', e => show(inst, targetOf(inst, e.target)));
            on('focusout', () => hide(inst));
        }
        if (mode === 'auto' || mode.includes('hover')) {
            on('mouseover', e => {
                const t = targetOf(inst, e.target);
                if (t && t !== inst.current) {
                    show(inst, t);
                }
            });
            on('mouseout', e => {
                if (inst.current && !(e.relatedTarget instanceof Node && inst.current.contains(e.relatedTarget))) {
                    hide(inst);
                }
            });
        }
    }

    function unbind(inst) {
        (inst.handlers || []).forEach(([type, fn]) => inst.root.removeEventListener(type, fn, true));
        inst.handlers = [];
    }

    sf.Tooltip = {
        initialize(id, wrapper, popup, options, dotnet) {
            const inst = { wrapper, popup, options: options || {}, dotnet, current: null };
            instances[id] = inst;
            bind(inst);
        },
        update(id, options) {
            const inst = instances[id];
            if (!inst) {
                return;
            }
            unbind(inst);
            inst.options = options || {};
            bind(inst);
            if (inst.options.disabled) {
                hide(inst);
            } else if (inst.current) {
                place(inst, inst.current);
            }
        },
        open(id, element) {
            const inst = instances[id];
            if (!inst) {
                return;
            }
            const target = element || (inst.options.target ? inst.root.querySelector(inst.options.target) : inst.wrapper);
            show(inst, target);
        },
        close(id) {
            const inst = instances[id];
            if (inst) {
                hide(inst);
            }
        },
        destroy(id) {
            const inst = instances[id];
            if (inst) {
                unbind(inst);
                delete instances[id];
            }
        }
    };
})();
