/*
 * Piece of the stand-in browser side of the spreadsheet (001), loaded by spreadsheet.js: overlays.
 * Pictures and charts lie over the sheet content at their pixel position. Pictures are drawn here
 * (an img in a div of the overlay layer); charts are rendered by the component (a div whose id is
 * the chart id, with data-chart-top/left/width/height) and only placed here. A click selects an
 * overlay (a frame with eight resize handles) and tells the component (CheckOverlayActive); a drag
 * moves it, a handle resizes it (RearrangeImage / RearrangeChart); Delete removes it
 * (DeleteImage / DeleteChart); Ctrl+C, Ctrl+X and Ctrl+V copy, cut and paste it
 * (ImageCutCopyOperation / ImagePasteOperation, ChartClipCopyOperation / ChartClipPasteOperation).
 * Insert > Image opens a file picker and sends the picture in base64 pieces (SetImageChunks,
 * FinalizeImageUpload).
 */
(function () {
    var S = window.sfBlazor.Spreadsheet;
    var X = window.sfBlazor.SpreadsheetStandIn;
    // Base64 characters per piece: a multiple of 4 (each piece is decoded alone), well under the
    // 32 KB a Blazor Server message may carry.
    var CHUNK = 16000;
    var MAX_WIDTH = 480, MAX_HEIGHT = 320, MIN_SIZE = 10;
    var DIRS = ['nw', 'n', 'ne', 'e', 'se', 's', 'sw', 'w'];

    var CSS = [
        '.e-spreadsheet .e-ss-overlay{position:absolute;z-index:1;box-sizing:border-box;background:#fff;cursor:move}',
        '.e-spreadsheet .e-ss-overlay.e-ss-chart{border:1px solid #d0d0d0}',
        '.e-spreadsheet .e-ss-overlay>img{display:block;width:100%;height:100%;pointer-events:none;user-select:none}',
        '.e-spreadsheet .e-ss-overlay-layer{position:absolute;left:0;top:0;width:0;height:0;z-index:2}',
        '.e-spreadsheet .e-ss-overlay-frame{position:absolute;z-index:2;box-sizing:border-box;border:1px solid #217346;pointer-events:none;display:none}',
        '.e-spreadsheet .e-ss-handle{position:absolute;width:8px;height:8px;margin:-5px 0 0 -5px;background:#fff;border:1px solid #217346;border-radius:50%;pointer-events:auto}',
        '.e-spreadsheet .e-chart-type-btn{display:inline-block;margin:1px;padding:2px 6px;font-size:12px}'
    ].join('\n');
    var CURSORS = { nw: 'nwse-resize', se: 'nwse-resize', ne: 'nesw-resize', sw: 'nesw-resize', n: 'ns-resize', s: 'ns-resize', e: 'ew-resize', w: 'ew-resize' };
    var HANDLE_AT = { nw: [0, 0], n: [50, 0], ne: [100, 0], e: [100, 50], se: [100, 100], s: [50, 100], sw: [0, 100], w: [0, 50] };

    function content(s) { return s.element.querySelector('.e-sheet-content'); }

    function find(s, id) {
        if (!id) { return null; }
        return s.element.querySelector('.e-ss-overlay[data-overlay-id="' + CSS_escape(id) + '"]') ||
            s.element.querySelector('.e-sheet-content [id="' + CSS_escape(id) + '"]');
    }

    function CSS_escape(text) { return String(text).replace(/["\\]/g, '\\$&'); }

    function isChart(el) { return !!el && el.classList.contains('e-ss-chart'); }

    // The layer of the pictures and the selection frame, the last child of the sheet content (it is
    // made again when the component renders the sheet content anew).
    function layer(s) {
        var host = content(s);
        if (!host) { return null; }
        var el = host.querySelector(':scope > .e-ss-overlay-layer');
        if (!el) {
            el = document.createElement('div');
            el.className = 'e-ss-overlay-layer';
            var frame = document.createElement('div');
            frame.className = 'e-ss-overlay-frame';
            DIRS.forEach(function (dir) {
                var handle = document.createElement('div');
                handle.className = 'e-ss-handle';
                handle.setAttribute('data-dir', dir);
                handle.style.left = HANDLE_AT[dir][0] + '%';
                handle.style.top = HANDLE_AT[dir][1] + '%';
                handle.style.cursor = CURSORS[dir];
                frame.appendChild(handle);
            });
            el.appendChild(frame);
            host.appendChild(el);
        }
        return el;
    }

    function frameOf(s) { var l = layer(s); return l ? l.querySelector('.e-ss-overlay-frame') : null; }

    function geometry(el) {
        return { top: parseFloat(el.style.top) || 0, left: parseFloat(el.style.left) || 0, width: parseFloat(el.style.width) || el.offsetWidth, height: parseFloat(el.style.height) || el.offsetHeight };
    }

    function place(el, g) {
        el.style.top = Math.round(g.top) + 'px';
        el.style.left = Math.round(g.left) + 'px';
        el.style.width = Math.round(g.width) + 'px';
        el.style.height = Math.round(g.height) + 'px';
    }

    function showFrame(s) {
        var frame = frameOf(s);
        if (!frame) { return; }
        var el = find(s, s.overlay.selected);
        if (!el) { frame.style.display = 'none'; return; }
        place(frame, geometry(el));
        frame.style.display = 'block';
    }

    // Sheet position (pixels from the sheet's top-left corner) of a rendered cell.
    function cellPosition(s, address) {
        var td = X.cell(s.element, address), host = content(s);
        if (!td || !host) { return { top: 0, left: 0 }; }
        var a = td.getBoundingClientRect(), b = host.getBoundingClientRect();
        return { top: Math.round(a.top - b.top), left: Math.round(a.left - b.left) };
    }

    // Zero-based row and column of the cell under a sheet position, from the rendered cells
    // (default sizes past them).
    function cellAt(s, top, left) {
        var host = content(s);
        var result = { row: Math.max(0, Math.floor(top / 20)), col: Math.max(0, Math.floor(left / 64)) };
        if (!host) { return result; }
        var origin = host.getBoundingClientRect();
        var rows = host.querySelectorAll('.e-content-table tr[aria-rowindex]');
        rows.forEach(function (tr) {
            var r = tr.getBoundingClientRect();
            if (r.top - origin.top <= top) { result.row = parseInt(tr.getAttribute('aria-rowindex'), 10) - 1; }
        });
        if (rows.length) {
            rows[0].querySelectorAll('td.e-cell[data-uid]').forEach(function (td) {
                var r = td.getBoundingClientRect(), p = X.parse(td.getAttribute('data-uid'));
                if (p && r.left - origin.left <= left) { result.col = p.col - 1; }
            });
        }
        return result;
    }

    function mimeOf(base64) {
        if (/^\/9j\//.test(base64)) { return 'image/jpeg'; }
        if (/^R0lGOD/.test(base64)) { return 'image/gif'; }
        if (/^PHN2Z|^PD94bW/.test(base64)) { return 'image/svg+xml'; }
        if (/^UklGR/.test(base64)) { return 'image/webp'; }
        return 'image/png';
    }

    // Draws (or moves) a picture; src is base64 without a data: prefix.
    function drawImage(s, image) {
        var host = layer(s);
        if (!host || !image || !image.id) { return null; }
        var el = find(s, image.id);
        if (!el) {
            el = document.createElement('div');
            el.className = 'e-ss-overlay e-ss-image';
            el.setAttribute('data-overlay-id', image.id);
            el.id = image.id;
            el.appendChild(document.createElement('img'));
            host.insertBefore(el, frameOf(s));
        }
        if (image.src && typeof image.src === 'string') {
            var img = el.querySelector('img');
            img.src = 'data:' + mimeOf(image.src) + ';base64,' + image.src;
            img.alt = image.id;
            img.draggable = false;
        }
        place(el, { top: image.top, left: image.left, width: image.width, height: image.height });
        if (s.overlay.selected === image.id) { showFrame(s); }
        return el;
    }

    function nextPictureId(s) {
        var max = 0;
        s.element.querySelectorAll('.e-ss-image[data-overlay-id]').forEach(function (el) {
            var m = /^Picture_(\d+)$/.exec(el.getAttribute('data-overlay-id'));
            if (m) { max = Math.max(max, parseInt(m[1], 10)); }
        });
        s.overlay.pictureCount = Math.max(s.overlay.pictureCount || 0, max) + 1;
        return 'Picture_' + s.overlay.pictureCount;
    }

    // Selects an overlay (or none) and tells the component.
    function select(s, id) {
        var changed = s.overlay.selected !== id;
        s.overlay.selected = id || null;
        showFrame(s);
        if (changed || id) {
            s.dotnetRef.invokeMethodAsync('CheckOverlayActive', !!id, id || '');
        }
        if (id) { s.element.focus({ preventScroll: true }); }
    }

    function deleteSelected(s) {
        var id = s.overlay.selected, el = find(s, id);
        if (!el) { return; }
        s.overlay.selected = null;
        showFrame(s);
        if (isChart(el)) {
            // The component removes the chart's element when it renders without it.
            s.dotnetRef.invokeMethodAsync('DeleteChart', id);
        } else {
            el.remove();
            s.dotnetRef.invokeMethodAsync('DeleteImage', id);
        }
    }

    function copySelected(s, isCut) {
        var id = s.overlay.selected, el = find(s, id);
        if (!el) { return; }
        var g = geometry(el);
        s.overlay.clip = { kind: isChart(el) ? 'chart' : 'image', id: id, width: g.width, height: g.height, isCut: isCut };
        if (isCut) { s.overlay.selected = null; showFrame(s); }
        if (isChart(el)) {
            s.dotnetRef.invokeMethodAsync('ChartClipCopyOperation', id, isCut ? 'Cut' : 'Copy');
        } else {
            s.dotnetRef.invokeMethodAsync('ImageCutCopyOperation', id, isCut ? 'Cut' : 'Copy');
        }
    }

    // Pastes the copied picture or chart at the active cell.
    function paste(s) {
        var clip = s.overlay.clip;
        if (!clip) { return false; }
        var panel = s.element.querySelector('.e-main-panel');
        var scrollTop = panel ? Math.round(panel.scrollTop) : 0, scrollLeft = panel ? Math.round(panel.scrollLeft) : 0;
        var active = s.active || 'A1', p = X.parse(active), at = cellPosition(s, active);
        if (clip.kind === 'chart') {
            s.dotnetRef.invokeMethodAsync('ChartClipPasteOperation', active, scrollTop, scrollLeft);
        } else {
            s.overlay.pastedImage = true;
            s.dotnetRef.invokeMethodAsync('ImagePasteOperation', clip.id, nextPictureId(s), at.top, at.left, clip.width, clip.height,
                clip.isCut, { ScrollTop: scrollTop, ScrollLeft: scrollLeft }, p.row - 1, p.col - 1);
        }
        if (clip.isCut) { s.overlay.clip = null; }
        return true;
    }

    // Reads a chosen picture, sends it in pieces and draws it at the active cell.
    function upload(s, file) {
        var reader = new FileReader();
        reader.onload = function () {
            var dataUrl = String(reader.result);
            var base64 = dataUrl.substring(dataUrl.indexOf(',') + 1);
            var probe = new window.Image();
            probe.onload = function () {
                var width = probe.naturalWidth || 100, height = probe.naturalHeight || 100;
                var scale = Math.min(1, MAX_WIDTH / width, MAX_HEIGHT / height);
                width = Math.max(1, Math.round(width * scale));
                height = Math.max(1, Math.round(height * scale));
                var active = s.active || 'A1', p = X.parse(active), at = cellPosition(s, active);
                var id = nextPictureId(s);
                var sent = Promise.resolve();
                for (var i = 0; i < base64.length; i += CHUNK) {
                    (function (piece, first) {
                        sent = sent.then(function () { return s.dotnetRef.invokeMethodAsync('SetImageChunks', piece, id, first); });
                    })(base64.substring(i, i + CHUNK), i === 0);
                }
                sent.then(function () {
                    return s.dotnetRef.invokeMethodAsync('FinalizeImageUpload', id, at.top, at.left, height, width, p.row - 1, p.col - 1);
                }).then(function () {
                    drawImage(s, { id: id, src: base64, top: at.top, left: at.left, width: width, height: height });
                    select(s, id);
                });
            };
            probe.src = dataUrl;
        };
        reader.readAsDataURL(file);
    }

    // Moves or resizes the selected overlay with the mouse; the component gets the result.
    function drag(s, el, dir, e) {
        var start = geometry(el), x0 = e.clientX, y0 = e.clientY, moved = false;
        function onMove(ev) {
            var dx = ev.clientX - x0, dy = ev.clientY - y0, g = { top: start.top, left: start.left, width: start.width, height: start.height };
            if (!dir) {
                g.top = Math.max(0, start.top + dy);
                g.left = Math.max(0, start.left + dx);
            } else {
                if (dir.indexOf('e') >= 0) { g.width = Math.max(MIN_SIZE, start.width + dx); }
                if (dir.indexOf('s') >= 0) { g.height = Math.max(MIN_SIZE, start.height + dy); }
                if (dir.indexOf('w') >= 0) { g.width = Math.max(MIN_SIZE, start.width - dx); g.left = Math.max(0, start.left + start.width - g.width); }
                if (dir.indexOf('n') >= 0) { g.height = Math.max(MIN_SIZE, start.height - dy); g.top = Math.max(0, start.top + start.height - g.height); }
            }
            moved = moved || dx !== 0 || dy !== 0;
            place(el, g);
            showFrame(s);
        }
        function onUp() {
            document.removeEventListener('mousemove', onMove);
            document.removeEventListener('mouseup', onUp);
            if (!moved) { return; }
            var g = geometry(el), at = cellAt(s, g.top, g.left), id = s.overlay.selected;
            if (isChart(el)) {
                el.setAttribute('data-chart-top', g.top);
                el.setAttribute('data-chart-left', g.left);
                s.dotnetRef.invokeMethodAsync('RearrangeChart', id, g.top, g.left, g.height, g.width, at.row, at.col);
            } else {
                s.dotnetRef.invokeMethodAsync('RearrangeImage', id, g.top, g.left, g.height, g.width, at.row, at.col);
            }
        }
        document.addEventListener('mousemove', onMove);
        document.addEventListener('mouseup', onUp);
    }

    // The state of a spreadsheet with its overlay listeners (bound on first use).
    function stateOf(dataId) {
        var s = X.get(dataId);
        if (!s) { return null; }
        if (!s.overlay) {
            s.overlay = { selected: null, clip: null, charts: {}, pictureCount: 0 };
            X.addStyles('e-spreadsheet-overlay-style', CSS);
            bind(s);
        }
        return s;
    }

    function bind(s) {
        var root = s.element;
        root.addEventListener('mousedown', function (e) {
            if (e.button !== 0) { return; }
            var handle = e.target.closest && e.target.closest('.e-ss-handle');
            var el = !handle && e.target.closest && e.target.closest('.e-ss-overlay, .e-sheet-content .e-ss-chart');
            if (handle && s.overlay.selected) {
                e.preventDefault();
                e.stopPropagation();
                drag(s, find(s, s.overlay.selected), handle.getAttribute('data-dir'), e);
            } else if (el) {
                e.preventDefault();
                e.stopPropagation();
                var id = el.getAttribute('data-overlay-id') || el.id;
                if (s.overlay.selected !== id) { select(s, id); } else { root.focus({ preventScroll: true }); }
                drag(s, el, null, e);
            } else if (s.overlay.selected && e.target.closest && e.target.closest('.e-sheet-panel')) {
                select(s, null);
            }
        }, true);
        root.addEventListener('keydown', function (e) {
            var key = (e.key || '').toLowerCase(), ctrl = e.ctrlKey || e.metaKey;
            if (X.editing(s)) { return; }
            if (!s.overlay.selected) {
                // A cell copy replaces a copied picture or chart.
                if (ctrl && (key === 'c' || key === 'x')) { s.overlay.clip = null; }
                if (ctrl && key === 'v' && s.overlay.clip) { e.preventDefault(); e.stopPropagation(); paste(s); }
                return;
            }
            var handled = true;
            if (key === 'delete' || key === 'backspace') { deleteSelected(s); }
            else if (key === 'escape') { select(s, null); }
            else if (ctrl && (key === 'c' || key === 'x')) { copySelected(s, key === 'x'); }
            else if (ctrl && key === 'v') { if (s.overlay.clip) { paste(s); } }
            else { handled = false; }
            if (handled) { e.preventDefault(); e.stopPropagation(); }
        }, true);
    }

    // Insert > Image: a file picker for one picture.
    S.imageInsert = function (dataId) {
        var s = stateOf(dataId);
        if (!s) { return; }
        var input = s.element.querySelector('input.e-ss-image-input');
        if (!input) {
            input = document.createElement('input');
            input.type = 'file';
            input.accept = 'image/*';
            input.className = 'e-ss-image-input';
            input.style.display = 'none';
            input.addEventListener('change', function () {
                var file = input.files && input.files[0];
                input.value = '';
                if (file) { upload(s, file); }
            });
            s.element.appendChild(input);
        }
        input.click();
    };

    // A picture of the sheet (sheet switch, open) or a pasted one (isPaste: it is selected).
    S.createImage = function (dataId, image, isPaste) {
        var s = stateOf(dataId);
        if (!s) { return; }
        drawImage(s, image);
        if (isPaste && image && image.id) { select(s, image.id); }
    };

    S.removeImage = function (dataId, id) {
        var s = stateOf(dataId), el = s && find(s, id);
        if (!el || isChart(el)) { return; }
        el.remove();
        if (s.overlay.selected === id) { s.overlay.selected = null; showFrame(s); }
    };

    S.updateImagePositions = function (dataId, images) {
        var s = stateOf(dataId);
        if (!s) { return; }
        (images || []).forEach(function (image) { if (find(s, image.id)) { drawImage(s, image); } });
    };

    // Undo/redo of a picture: zero size without data removes it, else it is drawn at the
    // recorded place (and drawn anew when it was removed) and selected. The component is told the
    // selection either way (it marks an overlay active while the sheet has pictures).
    S.updateImageUndoRedo = function (dataId, args) {
        var s = stateOf(dataId);
        if (!s || !args || !args.id) { return; }
        var el = find(s, args.id);
        if (!args.src && !args.width && !args.height) {
            if (el) { el.remove(); }
            s.overlay.selected = null;
            showFrame(s);
            s.dotnetRef.invokeMethodAsync('CheckOverlayActive', false, '');
            return;
        }
        if (el || typeof args.src === 'string') {
            drawImage(s, args);
            select(s, args.id);
        }
    };

    // Clipboard requests of the component for the selected picture (CopyImage, CutImage,
    // PasteImage) or chart (CopyChart, CutChart, PasteChart).
    S.clipboardImageActions = function (dataId, action) {
        var s = stateOf(dataId);
        if (!s) { return; }
        if (action === 'PasteImage') { paste(s); } else if (s.overlay.selected) { copySelected(s, action === 'CutImage'); }
    };

    S.clipboardChartActions = function (dataId, action) {
        var s = stateOf(dataId);
        if (!s) { return; }
        if (action === 'PasteChart') { paste(s); } else if (s.overlay.selected) { copySelected(s, action === 'CutChart'); }
    };

    // A rendered chart becomes an overlay at its recorded place; a chart new to this spreadsheet
    // (inserted or pasted, not loaded with the workbook) is selected.
    S.upgradeChartToOverlay = function (dataId, chartId, range, isInitialLoad) {
        var s = stateOf(dataId), el = s && find(s, chartId);
        if (!el) { return; }
        el.classList.add('e-ss-overlay', 'e-ss-chart');
        el.setAttribute('data-range', range || '');
        place(el, {
            top: parseFloat(el.getAttribute('data-chart-top')) || 0, left: parseFloat(el.getAttribute('data-chart-left')) || 0,
            width: parseFloat(el.getAttribute('data-chart-width')) || 480, height: parseFloat(el.getAttribute('data-chart-height')) || 290
        });
        var known = s.overlay.charts[chartId];
        s.overlay.charts[chartId] = true;
        if (!known && isInitialLoad === false) { select(s, chartId); } else if (s.overlay.selected === chartId) { showFrame(s); }
    };

    // While a chart is selected the cell selection is not shown.
    S.removeChartSelection = function (dataId, range, isDeselect) {
        var s = stateOf(dataId);
        if (s && !isDeselect) { X.markSelection(dataId, ''); }
    };

    S.removeChartOverlay = function (dataId, chartId) {
        var s = stateOf(dataId);
        if (s && s.overlay.selected === chartId) { s.overlay.selected = null; showFrame(s); }
    };

    // Clear Contents / Clear All with a picture or chart selected remove it.
    S.removeActiveOverlay = function (dataId) {
        var s = stateOf(dataId);
        if (s) { deleteSelected(s); }
    };

    // On a sheet switch the pictures of the previous sheet go (its charts are the component's).
    S.removeSheetOverlays = function (dataId) {
        var s = stateOf(dataId);
        if (!s) { return; }
        s.element.querySelectorAll('.e-ss-image').forEach(function (el) { el.remove(); });
        if (s.overlay.selected && !find(s, s.overlay.selected)) { s.overlay.selected = null; }
        showFrame(s);
    };
})();
