/*
 * Piece of the stand-in browser side of the spreadsheet (001), loaded by spreadsheet.js: grid.
 * Clipboard (Ctrl+C/X/V, the ribbon and context menu actions, the copy indicator, paste of text
 * or HTML tables copied outside the page), the fill handle at the selection's corner (drag to
 * fill a series or copies; Ctrl+D and Ctrl+R fill down and right), column and row resizing by
 * dragging a header's edge, selecting a range by dragging over cells and whole rows and columns
 * from their headers, the right click that tells the component where the context menu opens,
 * header highlighting, formula suggestions while a formula is typed and restoring the scroll
 * position after undo/redo. Each sends the component the JSInvokable calls it expects
 * (SpreadsheetJSInteropAdaptor).
 */
(function () {
    var SI = window.sfBlazor.SpreadsheetStandIn;
    var S = window.sfBlazor.Spreadsheet;
    // ExternalPasteValues appends; pasted text goes over in pieces below the message size limit.
    var CHUNK = 16000;

    var CSS = [
        '.e-spreadsheet .e-column-header .e-resize-cursor{position:absolute;right:0;top:0;width:6px;height:100%;cursor:col-resize;z-index:1}',
        '.e-spreadsheet .e-row-header td.e-header-cell.e-row-resize{cursor:row-resize}',
        '.e-spreadsheet .e-header-cell.e-highlight{background:#d6e8dc!important;color:#217346}',
        '.e-spreadsheet .e-grid-box{position:absolute;box-sizing:border-box;pointer-events:none;z-index:3;display:none}',
        '.e-spreadsheet .e-copy-indicator{border:2px dashed #217346}',
        '.e-spreadsheet .e-fill-preview{border:1px dashed #555}',
        '.e-spreadsheet .e-autofill{position:absolute;width:7px;height:7px;box-sizing:border-box;background:#217346;border:1px solid #fff;cursor:crosshair;z-index:4;display:none}',
        '.e-spreadsheet .e-resize-guide{position:fixed;background:#217346;z-index:5;pointer-events:none}',
        '.e-spreadsheet .e-sheet-content .e-dropdown-wrapper{z-index:4}',
        '.e-spreadsheet .formula-suggestions-container[aria-expanded="true"]{display:block!important;position:fixed!important;width:0!important;height:0;z-index:1100}',
        '.e-spreadsheet .formula-suggestions-container .e-ddl-value,.e-spreadsheet .formula-suggestions-container .e-ddl-icon,.e-spreadsheet .formula-suggestions-container .e-ddl-backdrop{display:none}',
        '.e-spreadsheet .formula-suggestions-container .e-list-item .e-formula-description{display:block;font-size:11px;color:#666;white-space:normal}'
    ].join('\n');

    // "B2:C4" (the last of several ranges; a sheet prefix is dropped) -> {r0, c0, r1, c1}
    function bounds(range) {
        var ends = String(range || '').trim().split(' ').pop().split('!').pop().split(':');
        var a = SI.parse(ends[0]), b = SI.parse(ends[1] || ends[0]);
        if (!a || !b) { return null; }
        return { r0: Math.min(a.row, b.row), c0: Math.min(a.col, b.col), r1: Math.max(a.row, b.row), c1: Math.max(a.col, b.col) };
    }

    function rangeText(b) { return SI.address(b.r0, b.c0) + ':' + SI.address(b.r1, b.c1); }

    function sheetOf(s) { return (s.options && s.options.currentSheet) || {}; }

    // The active sheet tab shows the sheet's name.
    function sheetName(s) {
        var tab = s.element.querySelector('.e-sheet-tab [role="tab"][aria-selected="true"]');
        return (tab && tab.textContent.trim()) || sheetOf(s).name || '';
    }

    function selection(s) { return bounds(s.range) || bounds(s.active) || { r0: 1, c0: 1, r1: 1, c1: 1 }; }

    function panelOf(s) { return s.element.querySelector('.e-main-panel'); }

    // Places a box over the cells of a range in the scrolled panel; hidden when its corner cells
    // are not rendered.
    function placeBox(s, box, b) {
        var panel = panelOf(s);
        var first = b && SI.cell(s.element, SI.address(b.r0, b.c0));
        var last = b && SI.cell(s.element, SI.address(b.r1, b.c1));
        if (!panel || !first || !last) { box.style.display = 'none'; return null; }
        var p = panel.getBoundingClientRect(), f = first.getBoundingClientRect(), l = last.getBoundingClientRect();
        var rect = { left: f.left - p.left + panel.scrollLeft, top: f.top - p.top + panel.scrollTop, right: l.right - p.left + panel.scrollLeft, bottom: l.bottom - p.top + panel.scrollTop };
        box.style.left = rect.left + 'px';
        box.style.top = rect.top + 'px';
        box.style.width = (rect.right - rect.left) + 'px';
        box.style.height = (rect.bottom - rect.top) + 'px';
        box.style.display = 'block';
        return rect;
    }

    function part(s, cls) {
        var panel = panelOf(s);
        var node = panel && panel.querySelector(':scope > .' + cls.split(' ').pop());
        if (!node && panel) {
            node = document.createElement('div');
            node.className = cls;
            panel.appendChild(node);
        }
        return node;
    }

    // Copy indicator, fill handle and header highlight follow the selection, scroll and re-render.
    function refresh(s) {
        var indicator = part(s, 'e-grid-box e-copy-indicator');
        if (indicator) {
            if (s.clip && s.clip.sheet === sheetName(s)) { placeBox(s, indicator, s.clip.bounds); } else { indicator.style.display = 'none'; }
        }
        var handle = part(s, 'e-autofill');
        if (handle) {
            var sel = selection(s);
            var last = (s.options && s.options.allowAutofill !== false) && !s.fill && !SI.editing(s) ? SI.cell(s.element, SI.address(sel.r1, sel.c1)) : null;
            var panel = panelOf(s);
            if (last && String(s.range || '').trim().indexOf(' ') < 0) {
                var p = panel.getBoundingClientRect(), r = last.getBoundingClientRect();
                handle.style.left = (r.right - p.left + panel.scrollLeft - 4) + 'px';
                handle.style.top = (r.bottom - p.top + panel.scrollTop - 4) + 'px';
                handle.style.display = 'block';
            } else {
                handle.style.display = 'none';
            }
        }
        highlight(s, s.range);
    }

    function queueRefresh(s) {
        if (s.refreshQueued) { return; }
        s.refreshQueued = true;
        requestAnimationFrame(function () { s.refreshQueued = false; refresh(s); });
    }

    function highlight(s, range) {
        s.element.querySelectorAll('.e-header-cell.e-highlight').forEach(function (h) { h.classList.remove('e-highlight'); });
        var b = bounds(range);
        if (!b) { return; }
        s.element.querySelectorAll('.e-column-header th.e-header-cell[colindex]').forEach(function (th) {
            var c = parseInt(th.getAttribute('colindex'), 10);
            if (c >= b.c0 && c <= b.c1) { th.classList.add('e-highlight'); }
        });
        s.element.querySelectorAll('.e-row-header tr[aria-rowindex]').forEach(function (tr) {
            var r = parseInt(tr.getAttribute('aria-rowindex'), 10);
            if (r >= b.r0 && r <= b.r1 && tr.firstElementChild) { tr.firstElementChild.classList.add('e-highlight'); }
        });
    }

    // ---- Clipboard ----

    // The shown texts of the rendered cells of a range, tab and line separated.
    function rangeTextValues(s, b) {
        var lines = [];
        for (var r = b.r0; r <= b.r1; r++) {
            var cells = [];
            for (var c = b.c0; c <= b.c1; c++) {
                var td = SI.cell(s.element, SI.address(r, c));
                cells.push(td ? td.textContent : '');
            }
            lines.push(cells.join('\t'));
        }
        return lines.join('\n');
    }

    function normal(text) { return String(text || '').replace(/\r/g, '').replace(/\n+$/, ''); }

    // Keeps the copied or cut range (shown by the indicator) and tells the component, which then
    // holds the clipboard state and sends the values back (updateClipboardValue).
    function copy(s, cut, range, clipboardData) {
        var b = bounds(range) || selection(s);
        var text = rangeTextValues(s, b);
        s.clip = { bounds: b, sheet: sheetName(s), cut: cut, texts: [normal(text)] };
        if (clipboardData) {
            clipboardData.setData('text/plain', text);
        } else if (navigator.clipboard && navigator.clipboard.writeText) {
            navigator.clipboard.writeText(text).catch(function () { });
        }
        refresh(s);
        s.dotnetRef.invokeMethodAsync('CopyValuesUpdate', [b.r0 - 1, b.r1 - 1], [b.c0 - 1, b.c1 - 1], { range: rangeText(b) }, cut ? 'Cut' : 'Copy');
    }

    function clearClip(s) {
        s.clip = null;
        refresh(s);
    }

    function escapeHtml(text) {
        return String(text).replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;');
    }

    // Text from outside: an HTML table as it is, else tab separated lines made into one; the size
    // of the table decides the pasted range.
    function externalTable(text, html) {
        if (html && /<table/i.test(html)) {
            var doc = new DOMParser().parseFromString(html, 'text/html');
            var rows = doc.querySelectorAll('tr');
            var cols = 0;
            rows.forEach(function (tr) {
                var n = 0;
                tr.querySelectorAll('td,th').forEach(function (td) { n += parseInt(td.getAttribute('colspan') || '1', 10); });
                cols = Math.max(cols, n);
            });
            if (rows.length && cols) { return { html: html, rows: rows.length, cols: cols }; }
        }
        var lines = normal(text).split('\n');
        var width = 1;
        var body = lines.map(function (line) {
            var cells = line.split('\t');
            width = Math.max(width, cells.length);
            return '<tr>' + cells.map(function (v) { return '<td>' + escapeHtml(v) + '</td>'; }).join('') + '</tr>';
        }).join('');
        return { html: '<table>' + body + '</table>', rows: lines.length, cols: width };
    }

    function sized(b, rows, cols) { return { r0: b.r0, c0: b.c0, r1: b.r0 + rows - 1, c1: b.c0 + cols - 1 }; }

    // Pastes the copied range when the clipboard text is the copied one (or unreadable), else the
    // text from outside; the pasted range is selected afterwards.
    function paste(s, text, html) {
        var sel = selection(s);
        var internal = s.clip && (text == null || s.clip.texts.indexOf(normal(text)) >= 0);
        var target, call;
        if (internal) {
            var src = s.clip.bounds;
            target = sized(sel, src.r1 - src.r0 + 1, src.c1 - src.c0 + 1);
            var action = s.clip.cut ? 'cutpaste' : 'copypaste';
            call = s.dotnetRef.invokeMethodAsync('UpdateCellByCopyRange', action, rangeText(src), rangeText(target), s.clip.sheet, sheetName(s), false, { range: rangeText(src) });
            if (s.clip.cut) { s.clip = null; }
        } else if (text || html) {
            var table = externalTable(text, html);
            target = sized(sel, table.rows, table.cols);
            var chunks = [];
            for (var i = 0; i < table.html.length; i += CHUNK) { chunks.push(table.html.substring(i, i + CHUNK)); }
            call = chunks.reduce(function (done, chunk) {
                return done.then(function () { return s.dotnetRef.invokeMethodAsync('ExternalPasteValues', chunk); });
            }, Promise.resolve()).then(function () {
                return s.dotnetRef.invokeMethodAsync('UpdateCellByCopyRange', 'paste', rangeText(target), rangeText(target), sheetName(s), sheetName(s), true, { range: rangeText(target) });
            });
        } else {
            return;
        }
        call.then(function () {
            SI.selectCells(s, SI.address(target.r0, target.c0), SI.address(target.r1, target.c1));
            refresh(s);
        });
    }

    // ---- Autofill ----

    // The range filled when the handle is dragged from the source to a cell, with its direction.
    function fillTarget(src, p) {
        var down = p.row - src.r1, up = src.r0 - p.row, right = p.col - src.c1, left = src.c0 - p.col;
        var vertical = Math.max(down, up), horizontal = Math.max(right, left);
        if (vertical <= 0 && horizontal <= 0) { return null; }
        if (vertical >= horizontal) {
            return down > 0 ? { r0: src.r1 + 1, c0: src.c0, r1: p.row, c1: src.c1, direction: 'Down' }
                : { r0: p.row, c0: src.c0, r1: src.r0 - 1, c1: src.c1, direction: 'Up' };
        }
        return right > 0 ? { r0: src.r0, c0: src.c1 + 1, r1: src.r1, c1: p.col, direction: 'Right' }
            : { r0: src.r0, c0: p.col, r1: src.r1, c1: src.c0 - 1, direction: 'Left' };
    }

    function union(a, b) { return { r0: Math.min(a.r0, b.r0), c0: Math.min(a.c0, b.c0), r1: Math.max(a.r1, b.r1), c1: Math.max(a.c1, b.c1) }; }

    function cellAt(x, y) {
        var el = document.elementFromPoint(x, y);
        var td = el && el.closest && el.closest('.e-sheet-content td.e-cell[data-uid]');
        return td ? SI.parse(td.getAttribute('data-uid')) : null;
    }

    function startFill(s, e) {
        e.preventDefault();
        e.stopPropagation();
        s.element.focus({ preventScroll: true });
        var src = selection(s);
        s.fill = { src: src, target: null };
        refresh(s);
        var preview = part(s, 'e-grid-box e-fill-preview');
        function move(ev) {
            var p = cellAt(ev.clientX, ev.clientY);
            if (!p) { return; }
            s.fill.target = fillTarget(src, p);
            placeBox(s, preview, s.fill.target ? union(src, s.fill.target) : src);
        }
        function up() {
            document.removeEventListener('mousemove', move);
            document.removeEventListener('mouseup', up);
            preview.style.display = 'none';
            var fill = s.fill.target;
            s.fill = null;
            if (!fill) { refresh(s); return; }
            var name = sheetName(s);
            var all = union(src, fill);
            // The filled range is selected first: the component records the selection for undo.
            SI.selectCells(s, SI.address(all.r0, all.c0), SI.address(all.r1, all.c1));
            s.dotnetRef.invokeMethodAsync('UpdateCellCopyRange', 'Autofill', rangeText(all), name + '!' + rangeText(src), name + '!' + rangeText(fill),
                [src.r0, src.c0, src.r1, src.c1], [fill.r0, fill.c0, fill.r1, fill.c1], (s.options && s.options.activeSheet) || 0, fill.direction, false).then(function () {
                    s.fillMenuAt = all;
                    placeFillMenu(s);
                });
        }
        document.addEventListener('mousemove', move);
        document.addEventListener('mouseup', up);
    }

    // The fill options button the component shows after a fill sits at the filled range's corner.
    function placeFillMenu(s) {
        var button = s.element.querySelector('.e-dragfill-ddb');
        var wrapper = button && button.parentElement;
        var content = s.element.querySelector('.e-sheet-content');
        var b = s.fillMenuAt;
        var last = b && SI.cell(s.element, SI.address(b.r1, b.c1));
        if (!wrapper || !content || !last) { return; }
        var c = content.getBoundingClientRect(), r = last.getBoundingClientRect();
        wrapper.style.position = 'absolute';
        wrapper.style.left = (r.right - c.left + 2) + 'px';
        wrapper.style.top = (r.bottom - c.top + 2) + 'px';
    }

    // A press on a cell (selected by the main script) and a drag over others selects the range
    // between them.
    function dragSelect(s, anchor) {
        var last = anchor;
        function move(ev) {
            var p = cellAt(ev.clientX, ev.clientY);
            var target = p && SI.address(p.row, p.col);
            if (!target || target === last) { return; }
            last = target;
            SI.markSelection(s.dataId, anchor + ':' + last, anchor);
        }
        function up() {
            document.removeEventListener('mousemove', move);
            document.removeEventListener('mouseup', up);
            if (last !== anchor) { SI.selectCells(s, anchor, last); }
        }
        document.addEventListener('mousemove', move);
        document.addEventListener('mouseup', up);
    }

    // ---- Resize ----

    function guide(s, vertical, at) {
        var g = part(s, 'e-resize-guide');
        var box = s.element.querySelector('.e-sheet').getBoundingClientRect();
        if (vertical) {
            g.style.left = at + 'px'; g.style.top = box.top + 'px'; g.style.width = '1px'; g.style.height = box.height + 'px';
        } else {
            g.style.top = at + 'px'; g.style.left = box.left + 'px'; g.style.height = '1px'; g.style.width = box.width + 'px';
        }
        g.style.display = at == null ? 'none' : 'block';
    }

    // Drags a column's right edge or a row's bottom edge; the component may refuse the resize
    // (preventResizeAction) and then gets no end call.
    function startResize(s, e, kind, key, header) {
        e.preventDefault();
        e.stopPropagation();
        s.element.focus({ preventScroll: true });
        var column = kind === 'column';
        var box = header.getBoundingClientRect();
        var start = column ? e.clientX : e.clientY;
        var min = column ? box.left : box.top;
        s.resize = { kind: kind, prevented: false };
        guide(s, column, start);
        if (column) { s.dotnetRef.invokeMethodAsync('ColumnResizeStarted', key); } else { s.dotnetRef.invokeMethodAsync('RowResizeStarted', key); }
        function move(ev) {
            if (s.resize.prevented) { return; }
            guide(s, column, Math.max(min, column ? ev.clientX : ev.clientY));
        }
        function up(ev) {
            document.removeEventListener('mousemove', move);
            document.removeEventListener('mouseup', up);
            guide(s, column, null);
            var prevented = s.resize.prevented;
            s.resize = null;
            var delta = Math.round(Math.max(min, column ? ev.clientX : ev.clientY) - start);
            if (prevented || !delta) { return; }
            if (column) { s.dotnetRef.invokeMethodAsync('ColumnResizeEnded', key, delta); } else { s.dotnetRef.invokeMethodAsync('RowResizeEnded', key, delta); }
        }
        document.addEventListener('mousemove', move);
        document.addEventListener('mouseup', up);
    }

    // The row whose bottom edge is at the pointer in a row header: this one, or the one above when
    // the pointer is at the top of this one.
    function rowEdge(header, y) {
        if (!header || header.kind !== 'row') { return null; }
        var box = header.el.getBoundingClientRect();
        if (box.bottom - y <= 4) { return header; }
        var above = header.el.parentElement.previousElementSibling;
        if (y - box.top <= 2 && above && above.hasAttribute('aria-rowindex')) {
            return { kind: 'row', index: parseInt(above.getAttribute('aria-rowindex'), 10), el: above.firstElementChild };
        }
        return null;
    }

    // ---- Header selection and right click ----

    // Whole columns or rows from a header press (shift extends from the active header).
    // Only marks the rows or columns while a header drag goes on (tell false), then tells the
    // component.
    function selectHeaders(s, kind, from, to, tell) {
        var sheet = sheetOf(s);
        var rows = sheet.rowCount || 1000, cols = sheet.columnCount || 200;
        var b = kind === 'column' ? { r0: 1, c0: Math.min(from, to), r1: rows, c1: Math.max(from, to) }
            : { r0: Math.min(from, to), c0: 1, r1: Math.max(from, to), c1: cols };
        var anchor = kind === 'column' ? SI.address(1, from) : SI.address(from, 1);
        var range = rangeText(b);
        s.active = anchor;
        SI.markSelection(s.dataId, range, anchor);
        if (tell !== false) { s.dotnetRef.invokeMethodAsync('UpdateSelectedRange', range, kind === 'column' ? 'ColumnSelected' : 'RowSelected', b.r0 - 1, false); }
    }

    function headerOf(target) {
        var th = target.closest('.e-column-header th.e-header-cell[colindex]');
        if (th) { return { kind: 'column', index: parseInt(th.getAttribute('colindex'), 10), el: th }; }
        var tr = target.closest('.e-row-header tr[aria-rowindex]');
        if (tr) { return { kind: 'row', index: parseInt(tr.getAttribute('aria-rowindex'), 10), el: tr.firstElementChild }; }
        return null;
    }

    function inSelection(s, row, col) {
        var b = selection(s);
        return row >= b.r0 && row <= b.r1 && col >= b.c0 && col <= b.c1;
    }

    // A right click selects the cell or header it is on when that is outside the selection, then
    // names the target to the component before the context menu opens (contextmenu.js).
    function onContextMenu(s, e) {
        var target = e.target;
        if (SI.editing(s)) { e.stopPropagation(); return; }
        var td = target.closest('.e-sheet-content td.e-cell[data-uid]');
        var header = headerOf(target);
        var tab = target.closest('.e-sheet-tab-panel .e-toolbar-item, .e-sheet-tab-panel [role="tab"]');
        if (td) {
            var uid = td.getAttribute('data-uid');
            var p = SI.parse(uid);
            if (!inSelection(s, p.row, p.col)) { SI.selectCells(s, uid, uid); }
            s.dotnetRef.invokeMethodAsync('MouseDownHandler', 'Content', sheetName(s), uid, true, p.row - 1, null);
        } else if (header) {
            var sel = selection(s), sheet = sheetOf(s);
            var whole = header.kind === 'column' ? sel.r0 === 1 && sel.r1 === (sheet.rowCount || 1000) && header.index >= sel.c0 && header.index <= sel.c1
                : sel.c0 === 1 && sel.c1 === (sheet.columnCount || 200) && header.index >= sel.r0 && header.index <= sel.r1;
            if (!whole) { selectHeaders(s, header.kind, header.index, header.index); }
            s.dotnetRef.invokeMethodAsync('MouseDownHandler', 'Header', sheetName(s), null, true, 0, null);
        } else if (tab) {
            s.dotnetRef.invokeMethodAsync('MouseDownHandler', 'Footer', tab.textContent.trim(), null, true, 0, null);
        } else {
            // Elsewhere (ribbon, formula bar) the browser's own menu shows.
            e.stopPropagation();
        }
    }

    function attach(s) {
        var root = s.element;
        SI.addStyles('e-spreadsheet-grid-style', CSS);
        s.onMark = function () { queueRefresh(s); };
        root.addEventListener('scroll', function () { queueRefresh(s); }, true);
        // After a re-render (virtual scrolling reuses cell elements for other rows) the selection
        // marks go back onto the cells they belong to.
        if (window.MutationObserver) {
            new MutationObserver(function () {
                if (s.remarkQueued) { return; }
                s.remarkQueued = true;
                requestAnimationFrame(function () {
                    s.remarkQueued = false;
                    if (s.range) { SI.markSelection(s.dataId, s.range, s.active); } else { refresh(s); }
                });
            }).observe(root, { childList: true, subtree: true, characterData: true });
        }
        root.addEventListener('mousedown', function (e) {
            if (e.target.classList.contains('e-autofill') && e.button === 0) { startFill(s, e); return; }
            var fillButton = root.querySelector('.e-dragfill-ddb:not(.e-hide)');
            if (fillButton && !fillButton.parentElement.contains(e.target) && e.target.closest('.e-sheet-panel')) {
                s.fillMenuAt = null;
                s.dotnetRef.invokeMethodAsync('UpdateAutofillUI', '');
            }
            if (e.button !== 0 || SI.editing(s)) { return; }
            var td = e.target.closest('.e-sheet-content td.e-cell[data-uid]');
            if (td && !e.shiftKey) { dragSelect(s, td.getAttribute('data-uid')); return; }
            var cursor = e.target.closest('.e-column-header .e-resize-cursor');
            if (cursor) {
                var th = cursor.closest('th.e-header-cell');
                if (s.options && s.options.allowResizing === false) { return; }
                startResize(s, e, 'column', th.getAttribute('uid'), th);
                return;
            }
            var header = headerOf(e.target);
            var edge = rowEdge(header, e.clientY);
            if (edge && !(s.options && s.options.allowResizing === false)) {
                startResize(s, e, 'row', edge.index, edge.el);
                return;
            }
            if (header) {
                e.preventDefault();
                var active = SI.parse(s.active || 'A1');
                var from = e.shiftKey && active ? (header.kind === 'column' ? active.col : active.row) : header.index;
                var to = header.index;
                selectHeaders(s, header.kind, from, to, false);
                root.focus();
                // A drag over more headers of the same kind extends the selection.
                var move = function (ev) {
                    var el = document.elementFromPoint(ev.clientX, ev.clientY);
                    var over = el && headerOf(el);
                    if (over && over.kind === header.kind && over.index !== to) { to = over.index; selectHeaders(s, header.kind, from, to, false); }
                };
                var up = function () {
                    document.removeEventListener('mousemove', move);
                    document.removeEventListener('mouseup', up);
                    selectHeaders(s, header.kind, from, to);
                };
                document.addEventListener('mousemove', move);
                document.addEventListener('mouseup', up);
            }
        });
        root.addEventListener('mousemove', function (e) {
            var header = !s.resize && headerOf(e.target);
            var td = rowEdge(header, e.clientY) ? header.el : null;
            root.querySelectorAll('.e-row-resize').forEach(function (h) { if (h !== td) { h.classList.remove('e-row-resize'); } });
            if (td) { td.classList.add('e-row-resize'); }
        });
        root.addEventListener('contextmenu', function (e) { onContextMenu(s, e); });
        // While a formula is typed the component filters its suggestions (SheetKeyDown).
        var editor = SI.editorOf(s);
        if (editor) {
            editor.addEventListener('input', function () {
                var text = editor.innerText.replace(/\n$/, '');
                if (text.charAt(0) !== '=' && !s.formulaTyped) { return; }
                s.formulaTyped = text.charAt(0) === '=';
                s.dotnetRef.invokeMethodAsync('SheetKeyDown', s.active, s.range || s.active, text, '');
            });
        }
        // The fill handle hides while the cell editor is open.
        root.addEventListener('focusin', function () { queueRefresh(s); });
        root.addEventListener('focusout', function () { queueRefresh(s); });
        // Keys and clipboard events while the sheet has the focus (a clipboard event's target is
        // where the page's text selection lies, which may be outside the sheet).
        function sheetEvent() {
            if (SI.editing(s)) { return false; }
            var t = document.activeElement || root;
            if (t !== root && !(t.closest && t.closest('.e-sheet-panel'))) { return false; }
            return !(t.tagName === 'INPUT' || t.tagName === 'TEXTAREA' || t.isContentEditable);
        }
        root.addEventListener('copy', function (e) {
            if (!sheetEvent(e) || (s.options && s.options.enableClipboard === false)) { return; }
            e.preventDefault();
            copy(s, false, s.range, e.clipboardData);
        });
        root.addEventListener('cut', function (e) {
            if (!sheetEvent(e) || (s.options && s.options.enableClipboard === false)) { return; }
            e.preventDefault();
            copy(s, true, s.range, e.clipboardData);
        });
        root.addEventListener('paste', function (e) {
            if (!sheetEvent(e) || (s.options && s.options.enableClipboard === false)) { return; }
            e.preventDefault();
            paste(s, e.clipboardData.getData('text/plain'), e.clipboardData.getData('text/html'));
        });
        root.addEventListener('keydown', function (e) {
            var key = e.key.toLowerCase();
            if ((e.ctrlKey || e.metaKey) && (key === 'd' || key === 'r') && sheetEvent()) {
                // Ctrl+D fills the selection down from its first row, Ctrl+R right from its first
                // column (no fill options menu afterwards).
                e.preventDefault();
                var b = selection(s), down = key === 'd';
                var src = down ? { r0: b.r0, c0: b.c0, r1: b.r0, c1: b.c1 } : { r0: b.r0, c0: b.c0, r1: b.r1, c1: b.c0 };
                var fill = down ? { r0: b.r0 + 1, c0: b.c0, r1: b.r1, c1: b.c1 } : { r0: b.r0, c0: b.c0 + 1, r1: b.r1, c1: b.c1 };
                if (fill.r0 > fill.r1 || fill.c0 > fill.c1) { return; }
                var name = sheetName(s);
                s.dotnetRef.invokeMethodAsync('UpdateCellCopyRange', 'Autofill', rangeText(b), name + '!' + rangeText(src), name + '!' + rangeText(fill),
                    [src.r0, src.c0, src.r1, src.c1], [fill.r0, fill.c0, fill.r1, fill.c1], (s.options && s.options.activeSheet) || 0, down ? 'Down' : 'Right', true);
                return;
            }
            var t = e.target;
            if (e.key === 'Escape' && s.clip && !SI.editing(s) && !(t.tagName === 'INPUT' || t.tagName === 'TEXTAREA' || t.isContentEditable)) {
                clearClip(s);
                s.dotnetRef.invokeMethodAsync('PasteDisabled');
            }
        });
        refresh(s);
    }

    var initialize = S.initialize;

    Object.assign(S, {
        initialize: function (dataId, element) {
            var result = initialize.apply(this, arguments);
            var s = element && SI.get(dataId);
            if (s) { attach(s); }
            return result;
        },
        // Ribbon and context menu Cut/Copy/Paste (cellRange may name the range, else the selection).
        clipboardActions: function (dataId, action, cellRange) {
            var s = SI.get(dataId);
            if (!s) { return; }
            if (action === 'Copy' || action === 'Cut') {
                copy(s, action === 'Cut', cellRange || s.range, null);
            } else if (action === 'Paste') {
                if (navigator.clipboard && navigator.clipboard.readText) {
                    navigator.clipboard.readText().then(function (text) { paste(s, text, null); }, function () { paste(s, null, null); });
                } else {
                    paste(s, null, null);
                }
            }
        },
        // The component's copy of the values goes to the system clipboard too.
        updateClipboardValue: function (dataId, rows) {
            var s = SI.get(dataId);
            if (!s || !s.clip || !Array.isArray(rows)) { return; }
            var text = rows.map(function (row) {
                return (row.cells || []).map(function (c) { return c.value == null ? '' : c.value; }).join('\t');
            }).join('\n');
            s.clip.texts.push(normal(text));
        },
        clearCopyIndicator: function (dataId) {
            var s = SI.get(dataId);
            if (s) { clearClip(s); }
        },
        preventResizeAction: function (dataId, prevent, type) {
            var s = SI.get(dataId);
            if (s && s.resize && s.resize.kind === type) {
                s.resize.prevented = !!prevent;
                if (prevent) { guide(s, type === 'column', null); }
            }
        },
        highlightHeaders: function (dataId, sheetIndex, range) {
            var s = SI.get(dataId);
            if (s) { highlight(s, range); }
        },
        // The formula suggestions open under the cell editor.
        positionFormulaSuggestions: function (dataId) {
            var s = SI.get(dataId);
            var list = s && s.element.querySelector('.formula-suggestions-container');
            var editor = s && SI.editorOf(s);
            if (!list || !editor) { return; }
            requestAnimationFrame(function () {
                var box = editor.getBoundingClientRect();
                list.style.left = box.left + 'px';
                list.style.top = box.bottom + 'px';
            });
        },
        updateScroller: function (dataId, activeCell) { S.scrollToCell(dataId, activeCell); },
        // After undo/redo: the stored scroll position and selection come back.
        scrollbarUpdation: function (dataId, selectedRange, activeCell, sheet, sheetIndex, scrollTop, scrollLeft) {
            var s = SI.get(dataId);
            var panel = s && panelOf(s);
            if (!panel) { return; }
            panel.scrollTop = scrollTop || 0;
            panel.scrollLeft = scrollLeft || 0;
            SI.markSelection(dataId, selectedRange, activeCell);
        },
        // After undo/redo the keys go to the sheet again (unless a picture or chart is selected).
        finalizeActiveElement: function (dataId, isOverlayActive) {
            var s = SI.get(dataId);
            if (s && !isOverlayActive && !SI.editing(s)) { s.element.focus({ preventScroll: true }); }
        },
        // The sheet panel takes the room the formula bar leaves or needs.
        toggleFormulaBar: function (dataId) {
            requestAnimationFrame(function () { S.updateSheetPanelSize(dataId); });
        },
        updateWorkbookOptions: function (dataId, isProtected) {
            var s = SI.get(dataId);
            if (s && s.options) { s.options.isWorkbookProtected = !!isProtected; }
        }
    });
})();
